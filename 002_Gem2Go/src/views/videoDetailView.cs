/*
 * Shows one video record. loadDetailData requests it by detailonr and onrgnr and continues only if
 * exactly one record comes back. On the main thread it builds a videoItem and adds the start
 * elements without a date and the actions grid. It then adds a video player if there is a URL,
 * followed by the HTML text. The player is kept in a field so scroll events can reach it and the
 * back button can release it.
 */
using System;
using System.Collections.Generic;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class videoDetailView : MasterDetailView
    {
        /// <summary>
        /// Stays null unless the record has a video URL, which is why the back handler checks for
        /// null.
        /// </summary>
        private VideoViewRender video;

        public videoDetailView()
        {
        }

        public override bool CanShare()
        {
            return true;
        }

        public override bool OnBackButtonPressed()
        {
            // The player is released before the base back handling runs, so playback does not
            // outlive the page.
            if (video != null)
                video.ReleaseVideoPlayer();
            return base.OnBackButtonPressed();
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, MasterDetailView.DetailLoadingData data)
        {
            var videolist = connection.getDataList<jsonVideoItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
            // With zero or several records nothing is rendered, unlike the verordnung detail,
            // which takes the first entry.
            if (videolist != null && videolist.Count == 1)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    bool hasScrollContent = false;

                    //Daten
                    videoItem item = new videoItem();
                    item.loadFromJson(connection.Gnr, false, videolist[0]);
                    LoadStartElements(item.Image, item.Title, null, !hasActionBarItems(), false, true);
                    addActionsGrid();

                    if (!String.IsNullOrEmpty(item.videourl))
                    {
                        if (hasScrollContent)
                        {
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        hasScrollContent = true;

                        video = new VideoViewRender();

                        // Every scroll of the page calls IsScrolling on the player, through the
                        // captured field.
                        scrollView.Scrolled += (s, e) =>
                        {
                            video.IsScrolling();
                        };

                        // The height is fixed at 400, while the width follows the app container
                        // width.
                        video.HeightRequest = 400;
                        video.VerticalOptions = LayoutOptions.FillAndExpand;
                        video.HorizontalOptions = LayoutOptions.FillAndExpand;
                        video.WidthRequest = LayoutSettings.appContainerWidth;
                        video.FileSource = item.videourl;
                        addContainer(ContainerType.FullWidth, video);
                    }

                    // The text follows the video directly, with no separator line.
                    if (!String.IsNullOrEmpty(item.text))
                    {
                        var webview = new WebViewRender(false, false, true);
                        webview.HtmlBodyContent = item.text;
                        addContainer(ContainerType.FullWidth, webview);
                    }
                });
            }
        }
    }
}
