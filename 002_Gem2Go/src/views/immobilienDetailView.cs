/*
 * Shows the detail page of one property listing with prices, rooms, area, address and provider.
 * loadDetailData first makes sure data.SourceItem holds an immobilieListItem, fetching by detail
 * ids and taking the first listing when needed. On the main thread it then stacks sections: action
 * bar web link, image and title, HTML description, a label/value grid, a map with one pin and the
 * provider logo. itemData is shared with getOnMapClickData, which builds a single pin from it, and
 * detailGrid with OnSizeAllocated, which resizes its label column whenever the page is laid out.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using gem2go.data;
using gem2go.data.sql;
using System.Text;
using static Xamarin.Forms.Device;
using gem2go.data.json;

namespace Gem2Go.views
{
    public class immobilienDetailView : MasterDetailView
    {

        #region private & internal data

        /// <summary>
        /// Set inside the main-thread callback of loadDetailData; until then it is null and
        /// getOnMapClickData returns null.
        /// </summary>
        private immobilieListItem itemData { get; set; }

        /// <summary>
        /// Created in loadDetailData; OnSizeAllocated only touches it once it exists and has
        /// columns.
        /// </summary>
        private Grid detailGrid;

        #endregion

        /// <summary>
        /// typId is not used by this constructor.
        /// </summary>
        public immobilienDetailView(string typId = null)
        {
        }

        public override bool CanShare()
        {
            return true;
        }


        protected override void OnSizeAllocated(double width, double height)
        {
            if (detailGrid != null && detailGrid.ColumnDefinitions.Count > 0)
            {
                // Label column gets half of the width left after the 10-unit column spacing and
                // both content margins. Example: width 400, margins 10 and 10 gives (400 - 10 - 10
                // - 10) / 2 = 185; the value column takes the rest as Star.
                detailGrid.ColumnDefinitions[0].Width = ((width - 10d - LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) - LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight)) / 2);
            }
            base.OnSizeAllocated(width, height);
        }

        public override mapViewData getOnMapClickData()
        {
            if (itemData == null)
                return null;

            mapViewData result = new mapViewData();
            result.Pins = new List<mapViewDataPin>();

            // A single pin from the listing's coordinates, titled with the listing title.
            result.Pins.Add(new mapViewDataPin() { Latitude = itemData.Latitude, Longitude = itemData.Longitude, PinTitle = itemData.Title });

            return result;
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // Fetches only when no listing item was passed in, querying by the detail object
            // number and its gnr.
            if (data != null && (data.SourceItem == null || !(data.SourceItem is immobilieListItem)))
            {
                // .Result blocks until the response arrives.
                List<jsonImmobilien> immos_detail = connection.getDataList<jsonImmobilien>(data.Funktion.ToString(),
                    new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
                    new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;

                if (immos_detail != null && immos_detail.Count > 0)
                {
                    List<immobilieListItem> immos_liste = new List<immobilieListItem>();
                    // Only the first response element's listings are used; each is built from JSON
                    // and also given that whole response object through loadTypen.
                    foreach (var itm in immos_detail[0].immobilien)
                    {
                        immobilieListItem lli = new immobilieListItem();
                        lli.loadFromJson(connection.Gnr, true, itm);
                        lli.loadTypen(immos_detail[0]);
                        immos_liste.Add(lli);
                    }
                    // If the first response holds no listings, SourceItem is left as it was.
                    if (immos_liste.Count > 0)
                        data.SourceItem = immos_liste[0];
                }
            }

            // When no listing item exists by now, because the fetch was empty or failed, nothing
            // is built.
            if (data != null && data.SourceItem is immobilieListItem)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Tracks whether a section was already added, so separator lines go only
                    // between sections and never before the first.
                    bool linesshown = false;

                    StackLayout mainstack = new StackLayout();

                    itemData = data.SourceItem as immobilieListItem;

                    if (!string.IsNullOrEmpty(itemData.DetailUrl))
                        addActionBarItem(ActionType.Web, itemData.DetailUrl);

                    // The last argument is true only when no action-bar item exists, which depends
                    // on whether the detail URL was added just above.
                    LoadStartElements(itemData.BildUrl, itemData.Title, null, !hasActionBarItems());
                    addActionsGrid();

                    if (!string.IsNullOrEmpty(itemData.Beschreibung))
                    {
                        if (linesshown)
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        linesshown = true;

                        WebViewRender wv = new WebViewRender(false, false, true);
                        wv.HtmlBodyContent = itemData.Beschreibung;
                        addContainer(ContainerType.FullWidth, wv);
                    }

                    // Appends one auto-height row: a right-aligned label in column 0 and a bold
                    // left-aligned value in column 1, both at the new last row index. When ale is
                    // given, tapping the value label raises OnSwitchContent with it.
                    Action<Grid, string, string, ActionLoadEventArgs> addTableSol = (Grid g, string label, string value, ActionLoadEventArgs ale) =>
                    {
                        g.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

                        TextLabel lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                        lbl.Text = label;
                        lbl.HorizontalTextAlignment = TextAlignment.End;
                        g.Children.Add(lbl, 0, g.RowDefinitions.Count - 1);

                        lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                        lbl.Text = value;
                        lbl.HorizontalTextAlignment = TextAlignment.Start;
                        g.Children.Add(lbl, 1, g.RowDefinitions.Count - 1);

                        if (ale != null)
                        {
                            TapGestureRecognizer tgr = new TapGestureRecognizer();
                            tgr.Tapped += (s, e) =>
                            {
                                this.OnSwitchContent(this, ale);
                                return;
                            };
                            lbl.GestureRecognizers.Add(tgr);
                        }
                    };

                    detailGrid = new Grid() { ColumnSpacing = 10, RowSpacing = 0 };
                    // Same width formula as OnSizeAllocated, based on appContainerWidth, so the
                    // first layout already matches later resizes.
                    detailGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength((LayoutSettings.appContainerWidth - 10 - LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) - LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight)) / 2, GridUnitType.Absolute) });
                    detailGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });

                    if (!string.IsNullOrEmpty(itemData.FilterArtText))
                    {
                        addTableSol(detailGrid, AppResourceTexts.lblImmoArt, itemData.FilterArtText, null);
                    }
                    if (!string.IsNullOrEmpty(itemData.FilterTypText))
                    {
                        addTableSol(detailGrid, AppResourceTexts.lblImmoTyp, itemData.FilterTypText, null);
                    }
                    // Zero or negative room counts are hidden, as are non-positive purchase prices
                    // below.
                    if (itemData.AnzahlZimmer>0)
                    {
                        addTableSol(detailGrid, AppResourceTexts.lblImmoZimmer, itemData.AnzahlZimmer.ToString(), null);
                    }
                    if (!string.IsNullOrEmpty(itemData.Flaeche))
                    {
                        addTableSol(detailGrid, AppResourceTexts.lblImmoFlaeche, itemData.Flaeche + "m²", null);
                    }
                    if (itemData.KaufPreis>0)
                    {
                        addTableSol(detailGrid, AppResourceTexts.lblImmoKaufpreis, itemData.KaufPreis.ToString() + "€", null);
                    }
                    if (!string.IsNullOrEmpty(itemData.Kaufpreis_qm))
                    {
                        addTableSol(detailGrid, AppResourceTexts.lblImmoKaufpreisQm, itemData.Kaufpreis_qm + "€/m²", null);
                    }
                    if (!string.IsNullOrEmpty(itemData.MietPreis))
                    {
                        addTableSol(detailGrid, AppResourceTexts.lblImmoMiete, itemData.MietPreis + "€", null);
                    }
                    if (!string.IsNullOrEmpty(itemData.ObjektArt))
                    {
                        addTableSol(detailGrid, AppResourceTexts.lblImmoObjektart, itemData.ObjektArt, null);
                    }
                    // The address row appears only when both postcode and town are present.
                    // Example: street "Main St", number "5", postcode "1234", town "Town" gives
                    // "Main St 5\r\n1234 Town"; with no street or number it is just "1234 Town"
                    // without a line break.
                    if (!string.IsNullOrEmpty(itemData.Plz) && !string.IsNullOrEmpty(itemData.Ort))
                    {
                        StringBuilder sb = new StringBuilder();
                        if (!string.IsNullOrEmpty(itemData.Strasse))
                        {
                            sb.AppendFormat("{0}",itemData.Strasse);
                        }
                        if (!string.IsNullOrEmpty(itemData.Hnr))
                        {
                            // Argument {1} is written before the number, so the space only appears
                            // when a street was already appended.
                            sb.AppendFormat("{1}{0}", itemData.Hnr, sb.Length>0?" ":"");
                        }
                        if (sb.Length > 0)
                        {
                            if (!string.IsNullOrEmpty(itemData.Plz) || !string.IsNullOrEmpty(itemData.Ort))
                            {
                                sb.Append("\r\n");
                            }
                        }
                        if (!string.IsNullOrEmpty(itemData.Plz))
                        {
                            sb.AppendFormat("{0}", itemData.Plz);
                        }
                        if (!string.IsNullOrEmpty(itemData.Ort))
                        {
                            sb.AppendFormat( "{1}{0}", itemData.Ort , !string.IsNullOrEmpty(itemData.Plz)?" ":"");
                        }
                        addTableSol(detailGrid, AppResourceTexts.lblImmoObjektadresse, sb.ToString(),null);
                    }
                    if (!string.IsNullOrEmpty(itemData.ProviderName))
                    {
                        // The provider name is tappable only when a provider URL exists; that URL
                        // also gets its own tappable row.
                        addTableSol(detailGrid,
                            AppResourceTexts.lblImmoAnbieter, 
                            itemData.ProviderName,
                            string.IsNullOrEmpty(itemData.ProviderUrl)?null: new ActionLoadEventArgs { TypeOfAction = ActionType.Web, ActionValue = itemData.ProviderUrl }
                            );
                    }
                    if (!string.IsNullOrEmpty(itemData.ProviderUrl))
                    {
                        addTableSol(detailGrid, AppResourceTexts.lblImmoWeb, itemData.ProviderUrl, new ActionLoadEventArgs { TypeOfAction = ActionType.Web, ActionValue = itemData.ProviderUrl });
                    }
                    // The Details section, with its header label, is added only when at least one
                    // row went into the grid.
                    if (detailGrid.Children.Count > 0)
                    {
                        if (linesshown)
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        linesshown = true;

                        TextLabel alertTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        alertTitle.Text = AppResourceTexts.lblDetails;

                        addContainer(ContainerType.Content, detailGrid, alertTitle);
                    }

                    // The map is shown when at least one coordinate is not NaN, always preceded by
                    // a line regardless of linesshown, and it also switches on the map bar button.
                    if (!double.IsNaN(itemData.Latitude) || !double.IsNaN(itemData.Longitude))
                    {
                        // Line
                        addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

                        addContainer(ContainerType.FullWidth,
                            ViewContainer.GetMap(new mapViewDataPin() { Latitude = itemData.Latitude, Longitude = itemData.Longitude, PinTitle = itemData.Title }, connection, this),
                            true, true);
                        OnBarButtons(MainPage.BarButtons.ButtonMap, true);
                    }


                    if (!string.IsNullOrEmpty(itemData.ProviderLogoUrl))
                    {
                        // Provider item gets a label text, the logo URL with "objId=5" replaced by
                        // "objId=4", and null; a second actions grid is then added with true.
                        addActionBarItem(ActionType.Provider,
                            new List<string> {
                                AppResourceTexts.lblServiceVon,
                                itemData.ProviderLogoUrl.Replace("objId=5","objId=4"),
                                null}
                            );
                        addActionsGrid(true);
                    }
                });
            }
        }
    } // class
} // namespace
