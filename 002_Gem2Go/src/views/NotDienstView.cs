/*
 * Provides a list view and a detail view for emergency-service entries. The list view downloads
 * entries for a tile and type, sets the time format strings, and posts the items to the main
 * thread. A subtitle is shown only when a nonzero NotDienstTyp was requested. The detail view
 * makes no download of its own: it takes the notdienstItem already in data.SourceItem. It then
 * builds action bar, header, times, contact, info, extra HTML and map blocks in a fixed order,
 * separated by lines. The stored itemData also feeds the map-click data.
 */
using System;
using System.Collections.Generic;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class notdienstListView : MasterListView
    {
        /// <summary>
        /// Set in loadListData and read by ListHasSubtitle, so the subtitle answer is only
        /// meaningful after loading.
        /// </summary>
        bool listWithTyp;
        public notdienstListView() : base(true, true)
        {
        }

        protected override bool ListHasSubtitle()
        {
            return listWithTyp;
        }

        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.getNotdienstDetail;
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // A type of 0 means the list has no subtitle.
            listWithTyp = data.NotDienstTyp != 0;
            // Blocks on .Result; sends tile GUID, tile id and service type as kachelgid, kachelid
            // and typ.
            var notdienstlist = connection.getDataList<jsonNotdienstListItem>(data.Funktion.ToString(),
                new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()),
                new KeyValuePair<string, string>("kachelid", data.KachelId.ToString()),
                new KeyValuePair<string, string>("typ", data.NotDienstTyp.ToString())).Result;
            // A null result adds nothing.
            if (notdienstlist != null)
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (var item in notdienstlist)
                    {
                        var notdienst = new notdienstItem();
                        notdienst.loadFromJson(connection.Gnr, true, item);
                        // Format strings are assigned after loadFromJson for the all-day and
                        // until-end-of-day time texts.
                        notdienst.AllDayLongFormatString = AppResourceTexts.lblAllDay;
                        notdienst.UntilEndOfDayFormatString = AppResourceTexts.lblTimeFrom;

                        Items.Add(notdienst);
                    }
                });
        }
    }

    public class notdienstDetailView : MasterDetailView
    {
        /// <summary>
        /// Null until the main-thread block in loadDetailData runs; getOnMapClickData returns null
        /// until then.
        /// </summary>
        notdienstItem itemData { get; set; }

        public notdienstDetailView(string typId = null)
        {
        }

        public override bool CanShare()
        {
            return true;
        }

        public override mapViewData getOnMapClickData()
        {
            if (itemData == null)
                return null;
            // One pin with the entry's coordinates and title.
            var mapData = new mapViewData() { Pins = new List<mapViewDataPin>() };
            mapData.Pins.Add(new mapViewDataPin() { Latitude = itemData.Latitude, Longitude = itemData.Longitude, PinTitle = itemData.Title });
            return mapData;
        }

        /// <summary>
        /// Builds nothing unless SourceItem is a notdienstItem; connection is only passed on to the
        /// map.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            if (data != null && data.SourceItem is notdienstItem)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Each block after the first that sets this gets a separator line before it;
                    // with times and contact present the order is times, line, contact.
                    var contentAdded = false;
                    // This is the same instance as SourceItem, so the assignments below change
                    // that object.
                    itemData = data.SourceItem as notdienstItem;
                    itemData.IsList = false;
                    itemData.AllDayLongFormatString = AppResourceTexts.lblAllDay;
                    itemData.UntilEndOfDayFormatString = AppResourceTexts.lblTimeFrom;

                    TextLabel headerLabel;

                    // Used only for the phone action, which appears only when a phone number
                    // exists.
                    var contactData = new ContactData()
                    {
                        Vorname = itemData.Vorname,
                        Nachname = itemData.Name,
                        TitelVorangestellt = itemData.Titel,
                        Telefon1 = itemData.Tel,
                        Strasse = itemData.Strasse,
                        Hausnummer = itemData.HNr,
                        Plz = itemData.Plz,
                        Ort = itemData.Ort,
                    };
                    if (!string.IsNullOrEmpty(itemData.Tel))
                        addActionBarItem(MasterDetailView.ActionType.Telefon, contactData);

                    LoadStartElements(null, headerTitle: itemData.Title,
                                           headerSubTitle: itemData.SubTitle);
                    addActionsGrid(false);

                    if (!string.IsNullOrEmpty(itemData.Zeiten))
                    {
                        if (contentAdded)
                            addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine());
                        contentAdded = true;

                        headerLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        headerLabel.Text = AppResourceTexts.lblNotdienstZeiten;

                        var replacedText = itemData.Zeiten;
                        var webHtmlView = new WebViewRender(true, false, true);
                        webHtmlView.HtmlBodyContent = replacedText;

                        addContainer(MasterDetailView.ContainerType.FullWidth, webHtmlView, headerLabel);
                    }

                    // addContactBlock may return null, in which case no contact section and no
                    // line are added.
                    var contactBlock = addContactBlock(AppResourceTexts.contactContact, new ContactBlockData()
                    {
                        Vorname = itemData.Vorname,
                        Nachname = itemData.Name,
                        TitelVorangestellt = itemData.Titel,
                        Telefon1 = itemData.Tel,
                        Strasse = itemData.Strasse,
                        Hausnummer = itemData.HNr,
                        Plz = itemData.Plz,
                        Ort = itemData.Ort,
                    });
                    if (contactBlock != null)
                    {
                        if (contentAdded)
                            addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine());
                        contentAdded = true;
                        addContainer(MasterDetailView.ContainerType.Content, contactBlock);
                    }

                    // Info HTML is shown full width without a header label.
                    if (!string.IsNullOrEmpty(itemData.Info))
                    {
                        if (contentAdded)
                            addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine());
                        contentAdded = true;
                        var webHtmlView = new WebViewRender(false, false, true);
                        webHtmlView.HtmlBodyContent = itemData.Info;
                        addContainer(MasterDetailView.ContainerType.FullWidth, webHtmlView);
                    }

                    // This block neither checks nor sets contentAdded, so no separator line
                    // precedes it and it does not cause one for the map.
                    if (!string.IsNullOrEmpty(itemData.VorHtml))
                    {
                        var webHtmlView = new WebViewRender(true, false, true);
                        // Link clicks are enabled only when App.KioskGnr is positive.
                        if (App.KioskGnr > 0)
                        {
                            webHtmlView.AllowLinkKlick = true;
                            webHtmlView.OnNavigateTo += (s, u) =>
                            {
                                var url = u.ToString();
                                // http and https links open in a generic view through
                                // OnSwitchContent and return true; other URLs return true unless
                                // they are about:blank.
                                if (url.StartsWith("http"))
                                {
                                    OnSwitchContent(this, new LoadContentEventArgs
                                    {
                                        SourceItemData = new htmlLinkItem() { Url = url },
                                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.getSingleMediaThumb,
                                        Target = LoadContentEventArgs.SwitchTarget.GenericView
                                    });
                                    return true;
                                }
                                return url != "about:blank";
                            };
                        }
                        webHtmlView.HtmlBodyContent = itemData.VorHtml;
                        addContainer(MasterDetailView.ContainerType.FullWidth, webHtmlView);
                    }

                    // Runs when either coordinate is not NaN, adds the map and enables the map bar
                    // button.
                    if (!double.IsNaN(itemData.Latitude) || !double.IsNaN(itemData.Longitude))
                    {
                        if (contentAdded)
                            addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine());
                        contentAdded = true;
                        addContainer(MasterDetailView.ContainerType.FullWidth,
                            ViewContainer.GetMap(new mapViewDataPin() { Latitude = itemData.Latitude, Longitude = itemData.Longitude, PinTitle = itemData.Title }, connection, this));
                        OnBarButtons(MainPage.BarButtons.ButtonMap, true);
                    }
                });
            }
        }
    }
}
