/*
 * Builds the detail page for a single municipality info record. loadDetailData fetches a list of
 * jsonGemeindeInfo and continues only when exactly one entry comes back. It stores that entry's
 * onr in the loading data, then on the main thread fills itemData and appends the page sections in
 * a fixed order: header, action items, opening hours, times, contact block, extra HTML, map and
 * contact data. A local flag puts a separator line before each flagged section except the first
 * one added. getOnMapClickData reads the same itemData, so its pin reflects whatever the last load
 * wrote.
 */
using System;
using System.Collections.Generic;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class gemeindeinfoDetailView : MasterDetailView
    {
        /// <summary>
        /// The item is created once and then filled in place by loadFromJson, so getOnMapClickData
        /// called before a load reads the item's default values.
        /// </summary>
        public gemeindeinfoDetailView() : base()
        {
            this.itemData = new gemeindeinfoItem();
        }

        private gemeindeinfoItem itemData { get; set; }

        /// <summary>
        /// Sharing is offered unconditionally for this view.
        /// </summary>
        public override bool CanShare()
        {
            return true;
        }

        /// <summary>
        /// Returns a payload with exactly one pin. Coordinates are passed as stored, without the
        /// NaN checks that loadDetailData applies before showing its map.
        /// </summary>
        public override mapViewData getOnMapClickData()
        {
            if (this.itemData == null)
            {
                return null;
            }
            mapViewData mapData = new mapViewData()
            {
                Pins = new List<mapViewDataPin>()
            };
            // Pin title falls back from Title to Ortname to the generic municipality label.
            // Example: Title empty and Ortname "Au" gives "Au".
            mapData.Pins.Add(new mapViewDataPin()
            {
                Latitude = this.itemData.Latitude,
                Longitude = this.itemData.Longitude,
                PinTitle = !string.IsNullOrEmpty(this.itemData.Title) ? this.itemData.Title : !string.IsNullOrEmpty(this.itemData.Ortname) ? this.itemData.Ortname : AppResourceTexts.lblGemeinde,
                PinIcon = this.itemData.MapIcon,
                PinIconDesc = this.itemData.MapIconDesc
            });
            return mapData;
        }

        /// <summary>
        /// getDataList is awaited synchronously through Result, so this call blocks until the
        /// request finishes. A null list, an empty list or several entries leave the page unbuilt
        /// and DetailOnr unchanged.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // daten holen
            List<jsonGemeindeInfo> gemeindeInfolist = connection.getDataList<jsonGemeindeInfo>(data.Funktion.ToString()).Result;

            // Only a single match is treated as a valid detail record.
            if(gemeindeInfolist != null && gemeindeInfolist.Count == 1)
            {
                // ONR setzen
                data.DetailOnr = gemeindeInfolist[0].onrAsInt;

                #region "ui aufbauen"

                // UI changes are queued to the main thread. BeginInvokeOnMainThread does not wait,
                // so loadDetailData returns before any section exists, and itemData is only filled
                // inside this lambda.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    // Set by each section that uses separators, so a line goes between sections
                    // but never before the first one. The header, action items, actions grid and
                    // extra-HTML block neither read nor set it.
                    bool bContentAdded = false;

                    // itemdata befüllen
                    this.itemData.loadFromJson(connection.Gnr, false, gemeindeInfolist[0]);

                    // header laden
                    this.LoadStartElements(this.itemData.Image, (this.itemData.AmtsBez + " " + this.itemData.Bezeichnung).Trim());

                    // action buttons
                    if(!string.IsNullOrEmpty(this.itemData.Tel1))
                    {
                        // At most one phone action is added: Tel1 if present, else Tel2. Either
                        // number goes into Telefon1.
                        this.addActionBarItem(ActionType.Telefon, new ContactData()
                        {
                            Telefon1 = this.itemData.Tel1,
                            Nachname = this.itemData.Bezeichnung
                        });
                    }
                    else if (!string.IsNullOrEmpty(this.itemData.Tel2))
                    {
                        this.addActionBarItem(ActionType.Telefon, new ContactData()
                        {
                            Telefon1 = this.itemData.Tel2,
                            Nachname = this.itemData.Bezeichnung
                        });

                    }

                    // The mail action uses the plain Email, not the certified address.
                    if(!string.IsNullOrEmpty(this.itemData.Email))
                    {
                        this.addActionBarItem(ActionType.Mail, new ContactData()
                        {
                            EMail = this.itemData.Email,
                            Nachname = this.itemData.Bezeichnung
                        });
                    }

                    if (!string.IsNullOrEmpty(this.itemData.Bezeichnung))
                    {
                        // The contact action requires Bezeichnung. The name gets the AmtsBez
                        // prefix and a space when set, Tel2 becomes Mobile, and the certified
                        // email wins over the plain one. Example: AmtsBez "Gemeinde", Bezeichnung
                        // "Au" gives "Gemeinde Au".
                        this.addActionBarItem(ActionType.Contact, new ContactData()
                        {
                            Nachname = (!string.IsNullOrEmpty(this.itemData.AmtsBez) ? (this.itemData.AmtsBez + " ") : "") + this.itemData.Bezeichnung,
                            Mobile = this.itemData.Tel2,
                            Telefon1 = this.itemData.Tel1,
                            Strasse = this.itemData.Strasse,
                            Plz = this.itemData.Plz,
                            Ort = this.itemData.Ort,
                            EMail = !string.IsNullOrEmpty(this.itemData.ZertifizierteEmail) ? this.itemData.ZertifizierteEmail : this.itemData.Email,
                            Web = this.itemData.Url
                        });
                    }

                    // Runs after every action item above has been registered.
                    this.addActionsGrid();

                    // oeffnungszeiten
                    WebViewRender oeffnungszeitenHtml = null;
                    // The section appears when there is opening-hours HTML or a known status. The
                    // HTML view is built here but added only after the times block is checked, so
                    // both can share one container.
                    if(!string.IsNullOrEmpty(this.itemData.Oeffnungszeiten) ||
                        this.itemData.Oeffnungsstatus != Oeffnungsstatus.NoData)
                    {
                        if(bContentAdded)
                        {
                            this.addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        bContentAdded = true;

                        // title
                        TextLabel titleOeffnungszeitenLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        // The header text is only used by the Open and Closed branches. For any
                        // other status, this title and any status line are dropped, and only the
                        // HTML below is shown.
                        titleOeffnungszeitenLabel.Text = this.itemData.Oeffnungszeitenue;

                        switch(this.itemData.Oeffnungsstatus)
                        {
                            // Open shows a green "now open" label placed before the title label in
                            // one content container.
                            case Oeffnungsstatus.Open:
                                TextLabel statusOpenLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                                statusOpenLabel.Text = AppResourceTexts.lblNowOpen;
                                statusOpenLabel.TextColor = Color.Green;

                                this.addContainer(ContainerType.Content, statusOpenLabel, titleOeffnungszeitenLabel);
                                break;
                            // Closed shows the same layout with a red "now closed" label.
                            case Oeffnungsstatus.Closed:
                                TextLabel statusClosedLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                                statusClosedLabel.Text = AppResourceTexts.lblNowClosed;
                                statusClosedLabel.TextColor = Color.Red;

                                this.addContainer(ContainerType.Content, statusClosedLabel, titleOeffnungszeitenLabel);
                                break;
                        }
                        if (!string.IsNullOrEmpty(this.itemData.Oeffnungszeiten))
                        {
                            oeffnungszeitenHtml = new WebViewRender(true, false, true);
                            oeffnungszeitenHtml.HtmlBodyContent = this.itemData.Oeffnungszeiten;
                        }

                    }

                    // zeiten
                    WebViewRender zeitenHtml = null;
                    TextLabel titleZeitenLabel = null;
                    if (!string.IsNullOrEmpty(this.itemData.Zeiten))
                    {
                        if (bContentAdded)
                        {
                            this.addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        bContentAdded = true;

                        // The times block gets its own header only when no opening-hours HTML
                        // exists; otherwise titleZeitenLabel stays null and the times follow the
                        // opening-hours HTML without a heading.
                        if (string.IsNullOrEmpty(this.itemData.Oeffnungszeiten))
                        {
                            titleZeitenLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                            titleZeitenLabel.Text = AppResourceTexts.lblOpenTimes;
                        }
                        zeitenHtml = new WebViewRender(true, false, true);
                        zeitenHtml.HtmlBodyContent = this.itemData.Zeiten;
                    }

                    // With both HTML parts present, they go into one full-width container, opening
                    // hours first without a label, then times with their optional label. With only
                    // one part, it is added alone.
                    if (oeffnungszeitenHtml != null)
                    {
                        if(zeitenHtml != null)
                        {
                            this.addContainer(ContainerType.FullWidth, oeffnungszeitenHtml, null, zeitenHtml, titleZeitenLabel);
                        }
                        else
                        {
                            this.addContainer(ContainerType.FullWidth, oeffnungszeitenHtml);
                        }
                    }
                    else if (zeitenHtml != null)
                    {
                       this.addContainer(ContainerType.FullWidth, zeitenHtml, titleZeitenLabel);
                    }

                    // contactblock
                    StackLayout contactBlockStack = this.addContactBlock(this.itemData.Title ,new ContactBlockData()
                    {
                        Plz = this.itemData.Plz,
                        Ort = this.itemData.Ort,
                        Strasse = this.itemData.Strasse,
                        Telefon1 = this.itemData.Tel1,
                        Telefon2 = this.itemData.Tel2,
                        EMail = this.itemData.Email,
                        PEC = this.itemData.ZertifizierteEmail,
                        Web = this.itemData.Url
                    });
                    // addContactBlock can return null, in which case neither a separator nor the
                    // contact container is added and the flag is left unchanged.
                    if(contactBlockStack != null)
                    {
                        if(bContentAdded)
                        {
                            this.addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        bContentAdded = true;

                        // als container anhaengen
                        this.addContainer(ContainerType.Content, contactBlockStack, true, true);
                    }

                    // davor html
                    if(!string.IsNullOrEmpty(this.itemData.VorHtml))
                    {
                        // The extra HTML block is added without a separator and does not set
                        // bContentAdded, so the next section's separator depends only on earlier
                        // flagged sections.
                        WebViewRender davorHtml = new WebViewRender(true, false, true);

                        // Link clicks are enabled only when App.KioskGnr is positive. Otherwise no
                        // navigation handler is attached.
                        if(App.KioskGnr > 0)
                        {
                            davorHtml.AllowLinkKlick = true;
                            // URLs starting with "http", which includes https, are routed through
                            // OnSwitchContent to the generic HtmlText view, using a htmlLinkItem
                            // that holds the URL, and the handler returns true. Any other URL
                            // returns true unless it is exactly about:blank.
                            davorHtml.OnNavigateTo += (object s, Uri u) => 
                            {
                                string UrlStr = u.ToString();
                                if (UrlStr.StartsWith("http"))
                                {
                                    // kiosk aufgerufen
                                    this.OnSwitchContent(this, new LoadContentEventArgs()
                                    {
                                        // simulieren
                                        SourceItemData = new htmlLinkItem()
                                        {
                                            Url = UrlStr
                                        },
                                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.HtmlText,
                                        Target = LoadContentEventArgs.SwitchTarget.GenericView
                                    });
                                    return true;
                                }
                                else
                                {
                                    return (UrlStr != "about:blank");
                                }
                            };
                        }

                        davorHtml.HtmlBodyContent = this.itemData.VorHtml;
                        this.addContainer(ContainerType.FullWidth, davorHtml);
                    }

                    // map
                    if(!double.IsNaN(this.itemData.Latitude) || !double.IsNaN(this.itemData.Longitude))
                    {
                        
                        // The separator and flag are set when at least one coordinate is a number,
                        // but the map needs both. Example: Latitude 48.2 with Longitude NaN adds a
                        // line and no map.
                        if (bContentAdded)
                        {
                            this.addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        bContentAdded = true;
                        
                        if (!double.IsNaN(this.itemData.Latitude) && !double.IsNaN(this.itemData.Longitude))
                        {
                            // The title fallback matches getOnMapClickData, so the embedded map
                            // pin and the map-click pin agree.
                            mapViewDataPin pinData = new mapViewDataPin()
                            {
                                Latitude = this.itemData.Latitude,
                                Longitude = this.itemData.Longitude,
                                PinTitle = !string.IsNullOrEmpty(this.itemData.Title) ? this.itemData.Title : !string.IsNullOrEmpty(this.itemData.Ortname) ? this.itemData.Ortname : AppResourceTexts.lblGemeinde,
                                PinIcon = this.itemData.MapIcon,
                                PinIconDesc = this.itemData.MapIconDesc
                            };

                            this.addContainer(ContainerType.FullWidth, ViewContainer.GetMap(pinData, connection, this), true, true);
                            // The map bar button is enabled only when a map was actually added.
                            this.OnBarButtons(MainPage.BarButtons.ButtonMap, true);
                        }
                    }

                    // contactdata
                    if (!string.IsNullOrEmpty(this.itemData.KontaktDaten))
                    {

                        // Contact data is the last section and gets a separator if any flagged
                        // section came before it.
                        if (bContentAdded)
                        {
                            this.addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        }
                        bContentAdded = true;

                        TextLabel contactDataLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        contactDataLabel.Text = AppResourceTexts.lblContactData;

                        WebViewRender contactDataHtml = new WebViewRender(true, false, true);
                        contactDataHtml.HtmlBodyContent = this.itemData.KontaktDaten;
                        // The raw KontaktDaten HTML is rendered full width under a fixed "contact
                        // data" header.
                        this.addContainer(ContainerType.FullWidth, contactDataHtml, contactDataLabel);
                    }

                });

                #endregion
            }
        }
    }
}
