/*
 * Builds and drives the detail page for a stamp pass. loadContent rebuilds `itemData` from the
 * `bonusStempelpass` JSON. If the pass is not active yet, it puts a tappable action bar in
 * `slThirdLevelBar`; otherwise it shows the redeemed state. It then adds the photo header, stamp
 * area, description, disclaimer and, from the first linked company entry, a company tile, map,
 * contact block and opening hours. A tap on the bar either opens the redemption view or, once
 * camera permission is granted, starts collecting stamps. CashStempelpass sends the redemption
 * request off the UI thread and then applies the result on the main thread, sharing `itemData`,
 * `biv` and the stamp layout with loadContent.
 */
using FFImageLoading.Forms;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Syncfusion.XForms.Shimmer;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms.Xaml;
using ZXing;

namespace Gem2Go.views
{
    public partial class bonusweltStempelpassDetailView : MasterDetailView
    {
        /// <summary>
        /// Switches the loading indicator on, starts the server request on a thread-pool task and
        /// returns without waiting for it. The result is handled later in the main-thread block,
        /// which also switches the indicator off, so the indicator is the visible sign that the
        /// call has finished.
        /// </summary>
        private async Task CashStempelpass(Gem2GoHttpConnection connection)
        {
            // Turned off again at the end of the main-thread block, which both success and failure
            // reach.
            this.biv.setLoading(true);
            // The started task is not observed; a request that throws ends in the error message
            // below, as a failed one does.
            Task.Factory.StartNew(async () =>
            {
                // Null here means failure, whether the request threw or returned nothing, and
                // leads to the generic error sheet.
                jsonStatusResponse statusResponse = null;
                try
                {
                    statusResponse =
                        await connection.setCashStempelpass(
                            itemData.onrAsInt,
                            itemData.onrGnrAsInt,
                            userAgent
                        );
                }
                catch (Exception)
                {
                    // An exception is mapped to null so that it follows the same error path as an
                    // empty response.
                    statusResponse = null;
                }

                // The request finishes on a background thread, but the sheet, menu, stamp layout
                // and status bar below are UI elements and must be changed on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The red, auto-hiding error sheet is the default. Success sets it to null and
                    // a rejected request only replaces its text, so each outcome other than
                    // success shows a message.
                    LoadBottomInfoSheetEventArgs loadbtm = new LoadBottomInfoSheetEventArgs
                    {
                        Meldung = AppResourceTexts.dlgErrCouldNotLoadData.ToUpper(),
                        FAMeldungIcon = FontAwesome.FAExclamationCircle,
                        AutoHide = true,
                        EStatus = LoadBottomInfoSheetEventArgs.Status.Red
                    };

                    if (statusResponse != null) {
                        // A response object alone is not enough; only `success` counts as
                        // redeemed. Otherwise the server's own text is shown.
                        if (statusResponse.success)
                        {
                            // Clearing the sheet suppresses the message at the end, because
                            // success is shown through the redeemed view instead.
                            loadbtm = null;
                            this.HideThirdLevelMenu();

                            // After cashing, the pass starts again from zero collected stamps, and
                            // FillStempel is called again so the stamp area reflects the reset
                            // count.
                            itemData.AnzahlGesammelt = 0;
                            FillStempel();

                            // Keeps a local record of the redemption with TimeLeft 300 and the
                            // current local time in ticks (100-nanosecond units), tagged with the
                            // confirmed-redemption function.
                            global::gem2go.data.SqlDatabase.ticketEingeloestAdd(new bonusTicketEingeloestItem()
                            {
                                onr = itemData.onr,
                                Gnr = itemData.Gnr,
                                onrgnr = itemData.onrgnr,
                                Bezeichnung = itemData.Bezeichnung,
                                TimeLeft = 300,
                                RedeemTicks = DateTime.Now.Ticks,
                                KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.bonusStempelpasEinloesungBestaetigt
                            });

                            // Shows the same redeemed state that loadContent shows for an already
                            // active pass, then asks the host to refresh the status bar.
                            ShowStempelEingeloest();
                            OnSwitchContent(this, new LoadContentEventArgs
                            {
                                Target = LoadContentEventArgs.SwitchTarget.ReloadStatusBar
                            });
                        }
                        else
                        {
                            // The server's explanation is shown in upper case when present; an
                            // empty response text falls back to the generic error.
                            loadbtm.Meldung = !string.IsNullOrEmpty(statusResponse.response) ? statusResponse.response.ToUpper() : AppResourceTexts.dlgErrCouldNotLoadData.ToUpper();
                        }
                    }

                    if (loadbtm != null)
                    {
                        // Only the failure paths reach this, since success cleared the sheet.
                        OnSwitchContent(this, loadbtm);
                    }

                    biv.setLoading(false);
                });

            });
        }

        /// <summary>
        /// Builds the whole page in a fixed order: item data first, then the third-level bar or
        /// redeemed state, then action bar items before the start elements (which read
        /// `hasActionBarItems`), then the stamp area, text blocks and company sections. Each call
        /// replaces `itemData` but adds to existing containers.
        /// </summary>
        private void loadContent(Boolean useCache, Gem2GoHttpConnection connection)
        {
            // Captured by the tap handler below, so after one successful permission check later
            // taps on this page skip the check.
            bool hasCameraPermission = false;
            // Set once the map is added. A separator line goes before the map only when an earlier
            // tile has already set it.
            bool showVariableKachel = false;

            this.itemData = new bonusStempelpassItem();
            // A new item is filled from the stored pass JSON for the current `connection.Gnr` on
            // every load, so no earlier values carry over.
            this.itemData.loadFromJson(connection.Gnr, false, this.bonusStempelpass);

            // A pass that is not active gets the action bar. An active pass goes straight to the
            // redeemed view.
            if (!this.itemData.IsStempelAktiv)
            {

                // The text takes the star column and the stamp icon the auto column at its right.
                // The grid is lifted by -(0.5 * 15) = -7.5 units, and the side padding is 20
                // scaled by `reduzeFaktor`.
                Grid gridStempelAnfordern = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Star}
                    },
                    ColumnDefinitions = new ColumnDefinitionCollection{
                        new ColumnDefinition{ Width = GridLength.Star },
                        new ColumnDefinition{ Width = GridLength.Auto },
                    },
                    TranslationY = -(0.5 * 15),
                    Padding = new Thickness(20 * LayoutSettings.reduzeFaktor, 0, 20 * LayoutSettings.reduzeFaktor, 0),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                TextLabel lblGemeindeStart = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
                lblGemeindeStart.LineBreakMode = Xamarin.Forms.LineBreakMode.TailTruncation;
                lblGemeindeStart.VerticalTextAlignment = TextAlignment.Center;
                lblGemeindeStart.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
                gridStempelAnfordern.Children.Add(lblGemeindeStart, 0, 0);

                FontAwesomeIconTextLabel fa2 = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightAction);
                fa2.VerticalTextAlignment = TextAlignment.Center;
                // The icon is half the bar height for the current orientation, for example a
                // 60-unit bar gives a 30-unit icon.
                fa2.CustomFontSize = (double)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation) / 2.0;
                fa2.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));

                // The label and icon are hidden from accessibility so that the grid is read as one
                // element. Its name is set from the label text further down.
                AutomationProperties.SetIsInAccessibleTree(lblGemeindeStart, false);
                AutomationProperties.SetIsInAccessibleTree(fa2, false);
                AutomationProperties.SetIsInAccessibleTree(gridStempelAnfordern, true);

                gridStempelAnfordern.Children.Add(fa2, 1, 0);

                // Decides further down whether any tap handler is attached to the bar; without it
                // the bar is display only.
                bool isActionAvailable = false;

                if (this.itemData.CanBenutzerCashStempelpass || this.itemData.CanBenutzerInsertStempelpass)
                {
                    // An action needs a logged-in user (`UserOnr` above zero) whose bonus status
                    // equals the accepted-pass value. Anyone else gets the not-redeemable label.
                    if (connection.UserOnr > 0 && connection.BonusweltUserStatus == (int)Gem2GoHttpConnection.Gem2GoFunktion.bonusStempelpassAngenommen)
                    {
                        // `DateTime.MinValue` stands for no end date. Otherwise the end date is
                        // converted to local time before it is compared with `DateTime.Now`, so a
                        // pass is usable up to and including that moment.
                        if ((bonusStempelpass.gueltigBis == DateTime.MinValue || bonusStempelpass.gueltigBis.ToLocalTime() >= DateTime.Now))
                        {
                            isActionAvailable = true;

                            // When the user may both cash and insert, cashing wins, both for the
                            // label here and for the handler attached below.
                            if (this.itemData.CanBenutzerCashStempelpass)
                            {
                                lblGemeindeStart.Text = AppResourceTexts.lblBonusStempelpassEinloesen;
                            }
                            else
                            {
                                lblGemeindeStart.Text = AppResourceTexts.lblBonusStempelpassSammeln;
                            }
                        }
                        else
                        {
                            lblGemeindeStart.Text = AppResourceTexts.lblBonusStempelpassNichtEinloesbar;
                            // Expired pass: the bar gets the redeemed coupon colour and no
                            // handler.
                            slThirdLevelBar.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBonusWeltCouponEingeloest)));
                        }
                    }
                    else
                    {
                        lblGemeindeStart.Text = AppResourceTexts.lblBonusStempelpassNichtEinloesbar;
                        // User not logged in or not accepted: same label and colour as an expired
                        // pass.
                        slThirdLevelBar.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBonusWeltCouponEingeloest)));
                    }
                }
                else
                {
                    // Neither cashing nor inserting is allowed for this user.
                    lblGemeindeStart.Text = AppResourceTexts.lblBonusStempelpassNichtEinloesbar;
                    slThirdLevelBar.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBonusWeltCouponEingeloest)));
                }

                fa2.Text = FontAwesome.FAStamp;

                // Set only after one of the branches above has chosen the text, so the accessible
                // name matches what is displayed.
                AutomationProperties.SetName(gridStempelAnfordern, lblGemeindeStart.Text);

                TapGestureRecognizer tgrStempelEinloesen = new TapGestureRecognizer();
                tgrStempelEinloesen.Tapped += this.TgrStempelEinloesen_Tapped;

                // Both recognizers are built, but at most one is attached, chosen from
                // `isActionAvailable` and `CanBenutzerCashStempelpass`.
                TapGestureRecognizer TgrStempelSammeln = new TapGestureRecognizer();
                TgrStempelSammeln.Tapped += (s, e) =>
                {
                    // If permission is already known, the check is skipped. If CheckPermission
                    // returns true, collecting starts at once. Otherwise the callback starts it
                    // when the user allows camera access, and a refusal does nothing.
                    if (hasCameraPermission || App.CheckPermission(new App.AppPermission[] { App.AppPermission.Camera }, true, (allowed) => {
                        if(allowed)
                        {
                            hasCameraPermission = true;
                            LoadStempelSammeln(connection);
                        }
                    }))
                    {
                        hasCameraPermission = true;
                        LoadStempelSammeln(connection);
                    }
                };

                // Cashing opens the redemption view. Collecting needs the camera path above.
                if (isActionAvailable)
                {
                    if (this.itemData.CanBenutzerCashStempelpass)
                    {
                        this.slThirdLevelBar.GestureRecognizers.Add(tgrStempelEinloesen);
                    }
                    else
                    {
                        this.slThirdLevelBar.GestureRecognizers.Add(TgrStempelSammeln);
                    }
                }
                this.slThirdLevelBar.Children.Add(gridStempelAnfordern);
                // The bar is filled before it is shown, so it appears with its final label and
                // colour.
                this.ShowThirdLevelMenu();
            }
            else
            {
                // An already active pass shows the redeemed state and refreshes the status bar,
                // matching the end of a successful CashStempelpass.
                if (this.itemData.IsStempelAktiv)
                {
                    this.ShowStempelEingeloest();

                    this.OnSwitchContent(this, new LoadContentEventArgs()
                    {
                        Target = LoadContentEventArgs.SwitchTarget.ReloadStatusBar
                    });
                }
            }



            // The favourites item carries the item and its current favourite flag. The info item
            // has no data of its own.
            this.addActionBarItem(ActionType.BonusFavoriten, this.itemData, this.itemData.Bezeichnung, null, null, this.isFavorit);
            this.addActionBarItem(ActionType.BonusWeltInfo, null, null, null, null, false);

            // Must follow the action bar items, because one argument is whether none were added.
            this.LoadStartElements(this.itemData.Foto, this.itemData.Title, null, !this.hasActionBarItems(), false, true ,false, this.itemData.Fotos);
            this.addActionsGrid(false);

            // Created before FillStempel fills it. CashStempelpass calls FillStempel again later
            // on this same layout.
            this.slAnzahlUndDatum = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            this.FillStempel();
            this.addBonusContainer(ContainerType.Content, this.slAnzahlUndDatum);            

            // The description only appears when the item has text. It is shown as a collapsible
            // web view in a rounded, clipped frame.
            if (!String.IsNullOrEmpty(this.itemData.Text))
            {
                StackLayout slBeschreibung = new StackLayout
                {
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                slBeschreibung.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBackgroundOdd)));
                Expander expBeschreibung = this.GetWebViewExpander(AppResourceTexts.lblBonusBeschreibung, this.itemData.Text, true, true);
                Grid gridexpBeschreibung = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = {
                        expBeschreibung
                    }
                };
                // The corner radius is 10 scaled by `reduzeFaktor`. `IsClippedToBounds` keeps the
                // expander's content inside the rounded corners.
                Xamarin.Forms.PancakeView.PancakeView pvexpBeschreibung = new Xamarin.Forms.PancakeView.PancakeView
                {
                    Border = new Xamarin.Forms.PancakeView.Border { Thickness = 0, Color = Xamarin.Forms.Color.Transparent },
                    CornerRadius = Convert.ToDouble(10 * LayoutSettings.reduzeFaktor),
                    Padding = 0,
                    Content = gridexpBeschreibung,
                    HasShadow = false,
                    IsClippedToBounds = true
                };

                StackLayout slContentexpBeschreibung = new StackLayout
                {
                    Spacing = 0,
                    Children = { pvexpBeschreibung }
                };

                this.addContainer(ContainerType.Content, slContentexpBeschreibung, true, true);
            }

            if (!String.IsNullOrEmpty(this.itemData.Disclaimer))
            {
                StackLayout slDisclaimer = new StackLayout
                {
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                slDisclaimer.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBackgroundOdd)));
                // Built like the description block; only the third argument to GetWebViewExpander
                // differs (false instead of true).
                Expander expDisclaimer = this.GetWebViewExpander(AppResourceTexts.lblBonusDisclaimer, this.itemData.Disclaimer, false, true);
                Grid gridexpDisclaimer = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = {
                        expDisclaimer
                    }
                };
                Xamarin.Forms.PancakeView.PancakeView pvexpDisclaimer = new Xamarin.Forms.PancakeView.PancakeView
                {
                    Border = new Xamarin.Forms.PancakeView.Border { Thickness = 0, Color = Xamarin.Forms.Color.Transparent },
                    CornerRadius = Convert.ToDouble(10 * LayoutSettings.reduzeFaktor),
                    Padding = 0,
                    Content = gridexpDisclaimer,
                    HasShadow = false,
                    IsClippedToBounds = true
                };

                StackLayout slContentexpDisclaimer = new StackLayout
                {
                    Spacing = 0,
                    Children = { pvexpDisclaimer }
                };

                this.addContainer(ContainerType.Content, slContentexpDisclaimer, true, true);
            }

            // Only the first linked company is used. With a null or empty list the field keeps
            // whatever value it already held.
            if (this.itemData.GelbeSeiteList != null && this.itemData.GelbeSeiteList.Any())
            {

                this.gsItemData = this.itemData.GelbeSeiteList.FirstOrDefault();

            }

            if (this.gsItemData != null)
            {
                StackLayout slUntGestureRec = new StackLayout();

                Grid tableView = GetUnternehmen(this.gsItemData);

                TapGestureRecognizer tgUnternehmen = new TapGestureRecognizer();
                // Tapping the company tile opens the generic Gelbe Seiten view for that company.
                tgUnternehmen.Tapped += (s, e) =>
                {
                    OnSwitchContent(s, new LoadContentEventArgs
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.gelbeSeiten,
                        SourceItemData = this.gsItemData
                    });
                };

                tableView.GestureRecognizers.Add(tgUnternehmen);

                tableView.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBackgroundOdd)));
                slUntGestureRec.Children.Add(tableView);
                this.addContainer(ContainerType.FullWidth, slUntGestureRec, true, true);

            }

            if (this.gsItemData != null)
            {
                // A map is added when at least one coordinate is a number. For example, Latitude
                // NaN with Longitude 15.0 still adds it.
                if (!Double.IsNaN(this.gsItemData.Latitude) || !Double.IsNaN(this.gsItemData.Longitude))
                {
                    if (showVariableKachel)
                    {
                        this.addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                    }

                    showVariableKachel = true;

                    // The pin shows the pass's own title, photo and icon, placed at the company's
                    // coordinates.
                    mapViewDataPin mapData = new mapViewDataPin();
                    mapData.Latitude = this.gsItemData.Latitude;
                    mapData.Longitude = this.gsItemData.Longitude;
                    mapData.PinTitle = this.itemData.Title;
                    mapData.PinFoto = this.itemData.Foto;
                    mapData.PinIcon = this.itemData.MapIcon;
                    mapData.PinIconDesc = this.itemData.MapIconDesc;

                    this.addContainer(ContainerType.FullWidth, ViewContainer.GetMap(mapData, connection, this, null), true, true);
                    // Enables the map button in the bar, since a map now exists on the page.
                    this.OnBarButtons(MainPage.BarButtons.ButtonMap, true);
                }
            }
            if (this.gsItemData != null)
            {
                StackLayout adressDetails = this.addContactBlockBonus(null, new MasterDetailView.ContactBlockData{
                    Plz = this.gsItemData.AdrPlz,
                    Ort = this.gsItemData.AdrOrt,
                    Hausnummer = this.gsItemData.AdrHNr,
                    Strasse = this.gsItemData.AdrStrasse,
                    EMail = this.gsItemData.AdrEmail,
                    Web = this.gsItemData.AdrLink,
                    WebBez = this.gsItemData.AdrLinkBez,
                    Telefon1 = this.gsItemData.AdrTel1,
                    Telefon2 = this.gsItemData.AdrTel2
                }, MasterDetailView.ContactBlockVerwendung.Kontakt);

                // The "Kontakt" heading appears only when the contact block has at least one
                // entry. The block itself is added whenever it is not null, even if it is empty.
                if (adressDetails != null && adressDetails.Children.Count > 0)
                {
                    TextLabel lblKontakt = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderSubTitleBonus);
                    lblKontakt.LineBreakMode = Xamarin.Forms.LineBreakMode.TailTruncation;
                    lblKontakt.VerticalTextAlignment = TextAlignment.Center;
                    lblKontakt.HorizontalTextAlignment = TextAlignment.Center;
                    lblKontakt.Text = AppResourceTexts.lblKontakt.ToUpper();

                    this.addContainer(
                        ContainerType.Content, lblKontakt
                    );
                }

                if (adressDetails != null)
                {
                    this.addContainer(
                        ContainerType.Content, adressDetails, true, true
                    );
                }

                // Taken when there is opening-hours text or a status other than `bisher`. Without
                // opening-hours text, though, nothing from this branch reaches the page, because
                // the container is only added inside the check further down.
                if (!String.IsNullOrEmpty(this.gsItemData.Oeffnungszeiten) || this.gsItemData.Oeffnungsstatus != Oeffnungsstatus.bisher)
                {
                    StackLayout slOeffnungszeiten = new StackLayout();
                    TextLabel lblOeffnungszeiten = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                    lblOeffnungszeiten.Text = this.gsItemData.Oeffnungszeitenue;

                    // Only `offen` and `geschlossen` add the summary label and a green or red
                    // status line. Other values add neither.
                    switch (this.gsItemData.Oeffnungsstatus)
                    {
                        case Oeffnungsstatus.offen:
                            TextLabel lblStatus1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                            lblStatus1.Text = AppResourceTexts.lblNowOpen;
                            lblStatus1.TextColor = Xamarin.Forms.Color.Green;
                            slOeffnungszeiten.Children.Add(lblOeffnungszeiten);
                            slOeffnungszeiten.Children.Add(lblStatus1);
                            break;
                        case Oeffnungsstatus.geschlossen:
                            TextLabel lblStatus2 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                            lblStatus2.Text = AppResourceTexts.lblNowClosed;
                            lblStatus2.TextColor = Xamarin.Forms.Color.Red;
                            slOeffnungszeiten.Children.Add(lblOeffnungszeiten);
                            slOeffnungszeiten.Children.Add(lblStatus2);
                            break;
                    }
                    if (!String.IsNullOrEmpty(this.gsItemData.Oeffnungszeiten))
                    {
                        // The HTML opening hours are placed under the status lines in the same
                        // layout, which is then added as one container.
                        WebViewRender wedVieOz = new WebViewRender(true, false, false);
                        wedVieOz.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBackgroundOdd)));
                        wedVieOz.HtmlBodyContent = this.gsItemData.Oeffnungszeiten;

                        slOeffnungszeiten.Children.Add(wedVieOz);
                        this.addBonusContainer(ContainerType.Content, slOeffnungszeiten);
                    }

                }
                else if (!String.IsNullOrEmpty(this.gsItemData.Zeiten))
                {
                    WebViewRender wedVieOz = new WebViewRender(true, false, false);
                    wedVieOz.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBackgroundOdd)));
                    wedVieOz.HtmlBodyContent = this.gsItemData.Zeiten;

                    this.addBonusContainer(ContainerType.Content, wedVieOz, AppResourceTexts.lblNotdienstZeiten);
                }
                // Contact persons are added only when there is a linked company.
                this.AddAnsprechpersonen();
            }
        }

        /// <summary>
        /// Opens the redemption view with the current `itemData` instead of calling CashStempelpass
        /// directly; any confirmation happens in that view.
        /// </summary>
        private void TgrStempelEinloesen_Tapped(object sender, EventArgs e)
        {
            OnSwitchContent(sender, new LoadContentEventArgs
            {
                Target = LoadContentEventArgs.SwitchTarget.GenericView,
                TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.bonusStempelpassEinloesung,
                SourceItemData = this.itemData
            });
        }
    }
}
