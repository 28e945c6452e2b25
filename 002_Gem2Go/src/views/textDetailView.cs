/*
 * Loads the text for a detail view from one of three sources: a built-in imprint text or server
 * data for a privacy item, a text item already held locally, or a server request for any other
 * item. In each case the result is posted to the main thread, passed to OnShowDetail as a Text
 * action, and followed by calcCountOfTabs. Server calls block on Result, so this method waits for
 * the response on its calling thread.
 */
using System.Collections.Generic;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Gem2Go;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public partial class textDetailView : MasterDetailView
    {
        public textDetailView() : base() { }

        /// <summary>
        /// The cases are checked in order and the first two return early, so a datenschutzItem is
        /// handled this way even when DetailOnr is 0.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data) 
        {
            // GEM2GO-App
            if(data.SourceItem is datenschutzItem)
            {
                System.Collections.Generic.List<jsonTextListItem> text = null;

                // Without an app no request is made; the list holds one entry carrying the imprint
                // text from the app resources.
                if(!((datenschutzItem)data.SourceItem).HasApp)
                {
                    text = new List<jsonTextListItem>();
                    text.Add(new jsonTextListItem { text = AppResourceTexts.txtImpressum });
                }
                else
                {
                    // Only onrgnr is sent here, and the result goes to the view without a null
                    // check.
                    text = connection.getDataList<jsonTextListItem>(Gem2GoHttpConnection.Gem2GoFunktion.dl_gem2gomasterdata.ToString(),
                         new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
                }

                // OnShowDetail and calcCountOfTabs run on the UI thread, with the tab count
                // recalculated after the detail is shown.
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.OnShowDetail(this, new ActionLoadEventArgs()
                    {
                        TypeOfAction = ActionType.Text,
                        ActionList = text
                        
                    });
                calcCountOfTabs();
                });
                return;
            }


            // Inhalt
            if (data.DetailOnr == 0 && data.SourceItem != null && data.SourceItem is textItem) 
            {
                // This path needs no server call: the local item's fields are copied one-to-one
                // into a single list entry.
                textItem textItem = (textItem)data.SourceItem;

                Device.BeginInvokeOnMainThread(() =>
                {
                    this.OnShowDetail(this, new ActionLoadEventArgs()
                    {
                        TypeOfAction = ActionType.Text,
                        ActionList = new List<jsonTextListItem>() 
                        {
                            new jsonTextListItem()
                            {   GnrAnzeigen = textItem.GnrAnzeigen,
                                Headline = textItem.Headline,
                                text     = textItem.Text,
                                Info     = textItem.Info,
                                Info1    = textItem.Info1,
                                Info2    = textItem.Info2,
                                Logo     = textItem.Logo,
                                NoData   = textItem.NoData
                            }
                        },
                    });
                calcCountOfTabs();
                });
                return;
            }


            

            // alles andere
            {
                // The endpoint comes from the caller's data, and both detailonr and onrgnr are
                // sent.
                Gem2GoHttpConnection.Gem2GoFunktion gem2goFunktion = data.Funktion;

                List<jsonTextListItem> text = connection.getDataList<jsonTextListItem>(gem2goFunktion.ToString(),
                             new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
                             new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;


                // Only a result with exactly one entry is shown; a null, empty or longer list
                // leaves the view unchanged.
                if (text != null && text.Count == 1) 
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.OnShowDetail(this, new ActionLoadEventArgs()
                        {
                            TypeOfAction = ActionType.Text,
                            ActionList = text
                        });
                    calcCountOfTabs();
                    });
                }
            }
        }
    }
}
