/*
 * Builds the detail page for one bonus stamp card and fills it from server data. loadDetailData
 * runs first: on a QR code start it collects a stamp, then it fetches the card, picks the branch
 * nearest the GPS position or else the first branch, reloads the branch list and sets the
 * favourite and active-stamp flags. It then hands the card to showLoadedPage on the main thread,
 * which stores it in fields before calling loadContent. Helpers build the stamp grid, the contact
 * blocks and a company row with a photo placeholder, reading the itemData and gsItemData
 * properties. getOnMapClickData puts a single pin on the map from the same data.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;

namespace Gem2Go.views
{
    public partial class bonusweltStempelpassDetailView : MasterDetailView
    {
        /// <summary>
        /// ItemData
        /// </summary>
        new gem2go.data.sql.bonusStempelpassItem itemData { get; set; }
        /// <summary>
        /// Branch record that gives the map pin its coordinates and gives AddAnsprechpersonen its
        /// contact fields; it must not be null when AddAnsprechpersonen runs.
        /// </summary>
        gem2go.data.sql.gelbeseiteItem gsItemData { get ; set; }
        busyIndicatorView biv = null;
        /// <summary>
        /// Stays null unless loadDetailData runs outside kiosk mode with location permission; the
        /// nearest-branch search only runs when it is set.
        /// </summary>
        App.GpsLocation gpsLocation = null;
        /// <summary>
        /// Favourites stored for the current connection's Gnr, loaded in loadDetailData and used to
        /// set both favourite flags on the card.
        /// </summary>
        List<favoritObjektItem> favObj = null;
        string userAgent = null;
        /// <summary>
        /// Card handed over by showLoadedPage; the same object has already been enriched with the
        /// branch, distance and flags in loadDetailData.
        /// </summary>
        jsonBonusStempelpasslist bonusStempelpass = null;
        /// <summary>
        /// Set from showLoadedPage: true when a stored favourite record exists for the detail onr
        /// and onrgnr.
        /// </summary>
        bool isFavorit = false;

        public bonusweltStempelpassDetailView(busyIndicatorView biv,string userAgent) : base()
        {
            // Only stores the busy indicator and user agent; all data is loaded later through
            // loadDetailData.
            this.biv = biv;
            this.userAgent = userAgent;
        }

        public override bool CanShare()
        {
            return true;
        }

        /// <summary>
        /// Gets OnMapClickData
        /// </summary>
        /// <returns>mapViewData</returns>
        public override mapViewData getOnMapClickData()
        {
            // Without an item there is no map data at all, which differs from returning an empty
            // pin list below.
            if (itemData == null)
                return null;

            // The pin list is always created, so a missing or NaN position yields data with zero
            // pins rather than null.
            var d = new mapViewData();
            d.Pins = new List<mapViewDataPin>();
            if (gsItemData != null && !double.IsNaN(gsItemData.Latitude) && !double.IsNaN(gsItemData.Longitude)) {
                // Position comes from the branch record, while the pin title and photo come from
                // the stamp card item.
                d.Pins.Add(new mapViewDataPin() { Latitude = gsItemData.Latitude, Longitude = gsItemData.Longitude, PinTitle = itemData.Title, PinFoto = itemData.Foto });
            }
            return d;
        }

        /// <summary>
        /// loadDetailData
        /// </summary>
        /// <param name="connection">Gem2GoHttpConnection connection</param>
        /// <param name="data">MasterDetailView.DetailLoadingData data</param>
        protected override void loadDetailData(Gem2GoHttpConnection connection, MasterDetailView.DetailLoadingData data)
        {
            var hasCameraPermission = false;
            Task.Factory.StartNew(async () =>
            {
                hasCameraPermission = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>() == Xamarin.Essentials.PermissionStatus.Granted;
            });

            // The exact type check means a subclass of AppStartParameter does not trigger stamp
            // collection.
            if (data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.qrcode &&  data.SourceItem != null && data.SourceItem.GetType() == typeof(App.AppStartParameter))
            {
                var senderOnr = ((App.AppStartParameter)data.SourceItem).SenderOnr;
                // A sender onr of zero or less skips collection, and the card still loads.
                if (senderOnr>0)
                {
                    // Blocking on Result makes collection finish before the card request below is
                    // sent; the returned value is discarded.
                    _ = CollectStempelPass(connection, senderOnr, data.DetailOnrGnr).Result;
                }
            }

            // Funktion is overwritten here, so the request below and the data later handed to
            // showLoadedPage both carry bonuswelt, even after a QR code start; a redemption is
            // remembered first and cashed once the card is shown.
            var einloesen = data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.bonusStempelpassEinloesung;
            data.Funktion = Gem2GoHttpConnection.Gem2GoFunktion.bonuswelt;
            // The request is keyed by the detail onr and its onrgnr, both taken from the loading
            // data.
            var bonusStempelpassTask = connection.getDataList<jsonBonusStempelpasslist>(data.Funktion.ToString(),
                        new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
                        new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString()));

            // Blocks until the response arrives; UI changes from this method are posted to the
            // main thread at the end.
            var bonusstempelpass = bonusStempelpassTask.Result;
            // A null or empty response leaves the page unloaded; neither showLoadedPage nor the
            // redemption runs.
            if (bonusstempelpass != null && bonusstempelpass.Count > 0)
            {
                favObj = SqlDatabase.favoritObjektGetList(connection.Gnr);

                // Location is read only when KioskGnr is 0 and the location permission check
                // passes.
                if (App.KioskGnr == 0 && App.CheckPermission(new App.AppPermission[] { App.AppPermission.Location }, false))
                    gpsLocation = App.GetGpsLocation(false);

                // Only the first returned card is shown; any further entries are ignored.
                var bonusStempelpass = bonusstempelpass[0];

                //Filiale x
                if (bonusStempelpass.gslist != null && bonusStempelpass.gslist.Any())
                {
                    String nearestName = null;
                    // int.MinValue marks "no branch chosen yet" so the fallbacks below can tell
                    // whether the GPS search found one.
                    int nearestOnr = int.MinValue;
                    int nearestOnrGnr = int.MinValue;

                    if (gpsLocation != null)
                    {
                        // double.MinValue marks "no distance yet", because real distances are
                        // never below zero.
                        var nearestDistance = double.MinValue;
                        foreach (jsonGelbeSeiteListItem gsItem in bonusStempelpass.gslist)
                        {
                            var distance = gpsTools.Distance2Postition(gpsLocation.lat, gpsLocation.lng, gsItem.latitude, gsItem.longitude);
                            // A distance of double.MaxValue is skipped, so such branches can never
                            // be chosen as nearest.
                            if (distance != double.MaxValue) {
                                // Strictly smaller replaces the current best, so on equal
                                // distances the earlier branch in the list wins.
                                if (nearestDistance == double.MinValue || nearestDistance > distance) {
                                    nearestDistance = distance;
                                    nearestName = gsItem.bez;
                                    nearestOnr = gsItem.onrAsInt;
                                    nearestOnrGnr = gsItem.onrGnrAsInt;
                                }
                            }
                        }

                        if (nearestDistance != double.MinValue) {
                            bonusStempelpass.GelbeseiteName = nearestName;
                            bonusStempelpass.GelbeseiteOnr = nearestOnr;
                            bonusStempelpass.GelbeseiteOnrGnr = nearestOnrGnr;
                            // One decimal place in the current culture, e.g. 2.36 km becomes "
                            // ~2.4km" after the distance label text.
                            bonusStempelpass.Distance = String.Format(AppResourceTexts.lblDistance + " ~{0:F1}km", nearestDistance);
                        }
                    }

                    // Without GPS, or when every distance was skipped, the first branch supplies
                    // the name, onr and onrGnr; the list is known to be non-empty here.
                    if(nearestName == null) {
                        bonusStempelpass.GelbeseiteName = bonusStempelpass.gslist.FirstOrDefault().bez;
                    }
                    if (nearestOnr == int.MinValue) {
                        bonusStempelpass.GelbeseiteOnr = bonusStempelpass.gslist.FirstOrDefault().onrAsInt;
                    }
                    if(nearestOnrGnr == int.MinValue) {
                        bonusStempelpass.GelbeseiteOnrGnr = bonusStempelpass.gslist.FirstOrDefault().onrGnrAsInt;
                    }
                    
                    // Filtering happens after the nearest branch was picked, so the chosen branch
                    // can be one with no contact data.
                    bonusStempelpass.gslist = bonusStempelpass.gslist.Where(gs => gs.Kontaktdaten).ToList();

                    // The follow-up request uses the first branch that has contact data and sends
                    // isBonus=true.
                    if (bonusStempelpass.gslist.Any())
                    {
                        var filialeParamter = new List<KeyValuePair<string, string>>();
                        filialeParamter.Add(new KeyValuePair<string, string>("detailonr", bonusStempelpass.gslist.FirstOrDefault().onrAsInt.ToString()));
                        filialeParamter.Add(new KeyValuePair<string, string>("onrgnr", bonusStempelpass.gslist.FirstOrDefault().onrGnrAsInt.ToString()));
                        filialeParamter.Add(new KeyValuePair<string, string>("isBonus", "true"));
                        var filialeTask = connection.getDataList<jsonGelbeSeiteListItem>(Gem2GoHttpConnection.Gem2GoFunktion.gettabeleitfilialen.ToString(), filialeParamter.ToArray());

                        var filialen = filialeTask.Result;

                        // An empty or null branch response keeps the filtered list instead of
                        // clearing it.
                        if (filialen != null && filialen.Any())
                        {
                            bonusStempelpass.gslist = filialen;
                        }
                    }
                }

                // The card counts as a favourite when any stored favourite's OnrAskInt equals the
                // card's onr.
                bonusStempelpass.IsFavorit = favObj != null && favObj.Any(fav => fav.OnrAskInt == bonusStempelpass.onrAsInt);

                var ticketEingeloest = SqlDatabase.ticketEingeloestGet(connection.Gnr);
                // The stamp is active only when the stored redeemed ticket matches both the card's
                // onr and its onrGnr.
                bonusStempelpass.IsStempelAktiv = ticketEingeloest != null && ticketEingeloest.onrAsInt == bonusStempelpass.onrAsInt && ticketEingeloest.onrGnrAsInt == bonusStempelpass.onrGnrAsInt;

                // Uses the branch onr chosen above, so the flag follows the nearest branch or the
                // first one.
                bonusStempelpass.IsGelbeseiteFavorit = favObj != null && favObj.Any(fav => fav.OnrAskInt == bonusStempelpass.GelbeseiteOnr);

                // This local shadows the field; it holds the stored record, and only whether it is
                // null reaches showLoadedPage.
                var isFavorit = SqlDatabase.favoritObjektGet(data.DetailOnr.ToString(), data.DetailOnrGnr.ToString(), connection.Gnr);

                // The page is shown before the redemption starts, so the card content exists when
                // CashStempelpass runs; its task is not awaited.
                Device.BeginInvokeOnMainThread(() =>
                {
                    showLoadedPage(data, connection, isFavorit != null, bonusStempelpass);
                    if (einloesen)
                        _ = CashStempelpass(connection);
                });
            }
        }

        private void showLoadedPage(MasterDetailView.DetailLoadingData data, Gem2GoHttpConnection connection, bool isFavorit, jsonBonusStempelpasslist bonusStempelpass)
        {
            // Both fields are assigned before loadContent is called.
            this.isFavorit = isFavorit;
            this.bonusStempelpass = bonusStempelpass;
            loadContent(false, connection);
        }

        public TextLabel lblStempelpassTime;
        /// <summary>
        /// Container for the validity label and stamp grid; it must exist before FillStempel runs.
        /// </summary>
        private StackLayout slAnzahlUndDatum;
        private void FillStempel()
        {
            // Clearing first lets FillStempel be called again without duplicating the label or the
            // grid.
            slAnzahlUndDatum.Children.Clear();
            TextLabel lblChild = null;
            Grid stempelGrid;

            // DateTime.MinValue means the card has no expiry date, so no validity label is added.
            if (itemData.GueltigBis != DateTime.MinValue)
            {
                lblChild = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                // The expiry is converted to local time and shown as date and time, e.g.
                // 31.12.2024 18:00 followed by the clock text.
                lblChild.Text = AppResourceTexts.lblBonusGueltigBis + " " + itemData.GueltigBis.ToLocalTime().ToString("dd.MM.yyyy") + " " + itemData.GueltigBis.ToLocalTime().ToString("HH:mm") + AppResourceTexts.lblClock;
                lblChild.HorizontalTextAlignment = TextAlignment.Start;
                slAnzahlUndDatum.Children.Add(lblChild);
            }

            stempelGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                        {
                            new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }
                        }
            };

            // Rounds up to whole rows of five: 12 stamps give 12/5 = 2 plus 1 for the remainder,
            // so 3 rows.
            var rows = itemData.AnzahlStempel / 5;
            if (itemData.AnzahlStempel % 5 != 0)
                rows += 1;

            // Never reset per row, so it numbers stamps across the whole grid, 1 to AnzahlStempel,
            // like stampCounter.
            int columnCounter = 1;
            int stampCounter = 1;
            for (int row = 0; row < rows; row++)
            {
                stempelGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                for (int column = 0; column < 5; column++)
                {
                    // Ends the last, partly filled row; with 12 stamps the third row holds only 2
                    // icons.
                    if (stampCounter > itemData.AnzahlStempel)
                        break;

                    var iconText = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                    iconText.VerticalTextAlignment = TextAlignment.Center;
                    iconText.HorizontalTextAlignment = TextAlignment.Center;
                    // The icon size is half the top or bottom bar height for the current
                    // orientation.
                    iconText.CustomFontSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation)/2;

                    // Stamps numbered up to AnzahlGesammelt get the highlight colour; e.g. 7
                    // collected colours stamps 1 to 7 and greys the rest.
                    if (itemData.AnzahlGesammelt > 0 && itemData.AnzahlGesammelt >= columnCounter)
                    {
                        iconText.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>
                            (nameof(ThemeColor.ColorBonusWeltMainDetailTextColor)));

                    }else
                    {
                        iconText.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>
                            (nameof(ThemeColor.ColorDeactivated)));
                    }
                    
                    iconText.Text = FontAwesome.FAStamp;
                    var contentFrame = new Frame()
                    {
                        Content = iconText,
                        OutlineColor = Color.Transparent,
                        BorderColor = Color.Transparent,
                        HasShadow = false,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        Padding = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2
                    };
                    var border = new ExtendedFrame()
                    {
                        Content = contentFrame,
                        BorderWidth = 1,
                        BorderRadius = 5,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        Padding = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2,
                    };

                    // The frame outline follows the detail text colour through a theme binding, so
                    // it changes with the theme.
                    border.SetBinding(ExtendedFrame.OutlineColorProperty,
                        ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorDetailText)));

                    // The stamp icons are hidden from screen readers, leaving the text labels as
                    // the accessible content.
                    AutomationProperties.SetIsInAccessibleTree(iconText, false);
                    AutomationProperties.SetIsInAccessibleTree(border, false);

                    stempelGrid.Children.Add(border, column, row);

                    columnCounter++;
                    stampCounter++;
                }

            }
            // With no stamps, rows is 0 and the empty grid is not added.
            if (rows > 0)
            {
                // The space below the date label is added only when a grid follows it.
                if (lblChild != null)
                    lblChild.Padding = new Thickness(0, 0, 0, (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)) / 2);
                slAnzahlUndDatum.Children.Add(stempelGrid);
            }

        }
        private void AddAnsprechpersonen()
        {
            // A TypId of "2" skips all contact blocks; otherwise up to three are added.
            if (gsItemData.TypId != "2")
            {
                // The board block is built only when a first or last name exists; without a
                // function the generic contact text is the heading.
                StackLayout contactBlock2 = ((string.IsNullOrEmpty(gsItemData.VorVorname) && string.IsNullOrEmpty(gsItemData.VorNachname)) ? null
                    : addContactBlockBonus(!string.IsNullOrEmpty(gsItemData.VorFunktion) ? gsItemData.VorFunktion : AppResourceTexts.contactContact,
                    new MasterDetailView.ContactBlockData()
                    {
                        Vorname = gsItemData.VorVorname,
                        Nachname = gsItemData.VorNachname,
                        TitelVorangestellt = gsItemData.VorTitel,
                        TitelNachgestellt = gsItemData.VorHTitel,
                        Plz = gsItemData.VorPlz,
                        Ort = gsItemData.VorOrt,
                        Hausnummer = gsItemData.VorHNr,
                        Strasse = gsItemData.VorStrasse,
                        EMail = gsItemData.VorEmail,
                        Telefon1 = gsItemData.VorTel1
                    }, MasterDetailView.ContactBlockVerwendung.Vorstand));
                if (contactBlock2 != null)
                    addContainer(MasterDetailView.ContainerType.Content, contactBlock2, true, true);

                // The first contact person follows the same rule with the Kon fields.
                StackLayout contactBlock3 = ((string.IsNullOrEmpty(gsItemData.KonVorname) && string.IsNullOrEmpty(gsItemData.KonNachname)) ? null
                    : addContactBlockBonus(!string.IsNullOrEmpty(gsItemData.KonFunktion) ? gsItemData.KonFunktion : AppResourceTexts.contactContact,
                    new MasterDetailView.ContactBlockData()
                    {
                        Vorname = gsItemData.KonVorname,
                        Nachname = gsItemData.KonNachname,
                        TitelVorangestellt = gsItemData.KonTitel,
                        TitelNachgestellt = gsItemData.KonHTitel,
                        Plz = gsItemData.KonPlz,
                        Ort = gsItemData.KonOrt,
                        Hausnummer = gsItemData.KonHNr,
                        Strasse = gsItemData.KonStrasse,
                        EMail = gsItemData.KonEmail,
                        Telefon1 = gsItemData.KonTel1
                    }, MasterDetailView.ContactBlockVerwendung.Ansprechperson));
                if (contactBlock3 != null)
                    addContainer(MasterDetailView.ContainerType.Content, contactBlock3, true, true);

                // The second contact person uses the Kon...2 fields; its phone comes from KonTel2.
                StackLayout contactBlock4 = ((string.IsNullOrEmpty(gsItemData.KonVorname2) && string.IsNullOrEmpty(gsItemData.KonNachname2)) ? null
                    :addContactBlockBonus(!string.IsNullOrEmpty(gsItemData.KonFunktion2) ? gsItemData.KonFunktion2 : AppResourceTexts.contactContact,
                    new MasterDetailView.ContactBlockData()
                    {
                        Vorname = gsItemData.KonVorname2,
                        Nachname = gsItemData.KonNachname2,
                        TitelVorangestellt = gsItemData.KonTitel2,
                        TitelNachgestellt = gsItemData.KonHTitel2,
                        Plz = gsItemData.KonPlz2,
                        Ort = gsItemData.KonOrt2,
                        Hausnummer = gsItemData.KonHNr2,
                        Strasse = gsItemData.KonStrasse2,
                        EMail = gsItemData.KonEmail2,
                        Telefon1 = gsItemData.KonTel2
                    }, MasterDetailView.ContactBlockVerwendung.Ansprechperson));
                if (contactBlock4 != null)
                    addContainer(MasterDetailView.ContainerType.Content, contactBlock4, true, true);
            }
        }

        /// <summary>
        /// This parameter shadows the gsItemData property, so the row shows whichever record the
        /// caller passes.
        /// </summary>
        private Grid GetUnternehmen(gelbeseiteItem gsItemData)
        {

            // Without a photo the image column is given width 0, so the title fills the row.
            var hasImage = !String.IsNullOrEmpty(gsItemData.Foto);

            Grid content = new Grid()
            {
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0),

                ColumnDefinitions =
                            {
                                new ColumnDefinition { Width = hasImage ? LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing) : 0 },
                                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                            },
                RowDefinitions =
                            {
                                new RowDefinition { Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) }
                            }
            };
            // Row background is bound to the odd-row theme colour, the same colour as the shimmer
            // base.
            content.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBackgroundOdd)));

            TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItemWorlds);
            View imageGrid = null;

            if (hasImage)
            {
                var img = new CachedImageFF();
                img.Aspect = Aspect.AspectFill;
                LayoutSettings.setLayoutImage(img, LayoutSettings.LayoutImage.ListImageWithCorners);
                img.HeightRequest -= 1;


                // A shimmer sits under the image in an AbsoluteLayout as a loading placeholder of
                // the same size.
                var shimmer = new Syncfusion.XForms.Shimmer.SfShimmer();

                var shimmerGrid = new Grid
                {
                    ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                    }
                };
                var shimmerBox = new BoxView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                shimmerBox.SetBinding(VisualElement.BackgroundColorProperty,
                    ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBackgroundOdd)));

                shimmerGrid.Children.Add(shimmerBox, 0, 0);

                shimmer.CustomView = shimmerGrid;
                shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorWhite)));
                shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBackgroundOdd)));
                shimmer.WidthRequest = img.WidthRequest;
                shimmer.HeightRequest = img.HeightRequest;

                var stackImage = new AbsoluteLayout();
                stackImage.Children.Add(shimmer);
                stackImage.Children.Add(img);

                // The handler is attached before the title text is set, so setting the text below
                // fills in the image alt text.
                lblTitle.PropertyChanged += delegate (object sender, PropertyChangedEventArgs ev)
                {
                    if (ev.PropertyName == Label.TextProperty.PropertyName)
                    {
                        // On iOS the "image for" prefix is left out, and only the title is used.
                        img.AltText = (Device.RuntimePlatform == Device.iOS ? "" : (AppResourceTexts.sprbildfor + " ")) + " " + lblTitle.Text;
                      
                    }
                };

                // When the image has loaded, the shimmer is stopped and hidden on the main thread.
                img.AfterLoading += delegate
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        shimmer.IsActive = shimmer.IsVisible = false;
                    });
                };

                // Always true in this branch, so the shimmer starts running until AfterLoading
                // fires.
                shimmer.IsActive = shimmer.IsVisible = hasImage;
                // The photo URL is requested resized to the preferred width and height.
                img.UrlSource = ezf.getResizedImageUrl(gsItemData.Foto, ezf.PreferedWidth, ezf.PreferedHeight, true, true);
                img.IsVisible = gsItemData.Foto != null;

                var roundedCornerView = new Xamarin.Forms.PancakeView.PancakeView
                {
                    Border = new Xamarin.Forms.PancakeView.Border
                    {
                        Thickness = 0,
                        Color = Color.Transparent
                    },
                    CornerRadius = 5 * LayoutSettings.reduzeFaktor,
                    Padding = 0,
                    Content = stackImage,
                    HasShadow = false,
                    IsClippedToBounds = true,
                };
                imageGrid = roundedCornerView;

            }
            // Build row 1
            if (imageGrid != null)
            {
                // Width and height of -1 let the image keep its own size; the proportional Y of
                // 0.5 centres it vertically in its cell.
                AbsoluteLayout.SetLayoutBounds(imageGrid, new Rectangle(0, 0.5, -1, -1));
                AbsoluteLayout.SetLayoutFlags(imageGrid, AbsoluteLayoutFlags.YProportional);
                content.Children.Add(
                    new AbsoluteLayout
                    {
                        Children = { imageGrid },
                    },
                    0, 0);
            }

            StackLayout titleParent = new StackLayout();
            titleParent.VerticalOptions = LayoutOptions.CenterAndExpand;

            lblTitle.Text = gsItemData.Title;
            titleParent.Children.Add(lblTitle);
            content.Children.Add(titleParent, 1, 0);

            // The arrow is added after the title, so the row is complete when it is returned.
            AddArrowToList(content);
            return content;
        }
    }
}
