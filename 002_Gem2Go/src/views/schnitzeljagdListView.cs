/*
 * Shows the user's list of scavenger-hunt routes with their points, and lets the user start or
 * stop the background hunt task. GetTemplate builds each row: an optional image over a shimmer
 * placeholder, a title and a points subtitle. loadListData fetches the hunt from the server once
 * and switches to the main thread. There it fills Items, sums the points into the header label,
 * marks stale local hunt records inactive, and adds the help button and header.
 * UpdateSchnitzeljadgPoints later raises a route's collected points and the header total from one
 * user points record. getOnMapClickData turns the routes' pois into map pins, used by the start
 * button.
 */
using FFImageLoading.Forms;
using gem2go.data;
using static gem2go.data.Gem2GoHttpConnection;
using gem2go.data.json;
using gem2go.data.sql;
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.XForms.Shimmer;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class schnitzeljagdListView : MasterListView
    {
        /// <summary>
        /// Sum of the points available across all routes of the loaded hunt, taken from the JSON
        /// routes in loadListData; it stays 0 until a non-empty result arrives.
        /// </summary>
        private int totalPoints = 0;
        /// <summary>
        /// Points the user has collected; loadListData counts it again from zero on each load, and
        /// UpdateSchnitzeljadgPoints adds only points not yet counted.
        /// </summary>
        private int userPointsTotal = 0;
        /// <summary>
        /// One label instance kept for the view's lifetime. setPunkteLabel writes into it, and
        /// loadListData places it in the header, so point updates show without rebuilding the
        /// header.
        /// </summary>
        private TextLabel tlPunkte = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderTitle);
        public schnitzeljagdListView() : base(true, false)
        {

        }
        /// <summary>
        /// Always true here, so GetTemplate always adds the subtitle label bound to SubTitle under
        /// the title.
        /// </summary>
        protected override Boolean ListHasSubtitle()
        {
            return true;
        }
        /// <summary>
        /// Fixed function value handed back to the base class; this override never varies it by
        /// item.
        /// </summary>
        protected override Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoFunktion.spappgetschnitzeljadg;
        }

        /// <summary>
        /// Every row is the same apart from its background. even selects the even or odd theme
        /// color for the row and for the shimmer placeholder. The template returns a bare Grid when
        /// collectionvItems is set, otherwise a ViewCell wrapping the same Grid.
        /// </summary>
        protected override DataTemplate GetTemplate(bool even)
        {
            return new DataTemplate(() =>
            {
                Grid gridCntRow = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0)
                }.bindBackground<Grid, ThemeColor>(even ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd));
                // The first column holds the image when images are enabled, otherwise it only
                // gives the left content spacing; the second column takes the text.
                gridCntRow.ColumnDefinitions = new ColumnDefinitionCollection() {
                    new ColumnDefinition{ Width = ListPicturesTyp() == eListImageTyp.None ? LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) : LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing) },
                    new ColumnDefinition()
                };
                if (collectionvItems != null)
                {
                    // With a collection view the row height is either the fixed list item height
                    // or Auto, as chosen by setRowHeight.
                    gridCntRow.RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition{ Height = collectionvItems.setRowHeight ? LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) : GridLength.Auto}
                    };
                }
                else
                {
                    gridCntRow.RowDefinitions = new RowDefinitionCollection { new RowDefinition() };
                }
                //
                // Title und Subtitle (eventuel)
                //
                TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                //
                // Image, wenn gewünscht
                //
                if (ListPicturesTyp() != eListImageTyp.None)
                {
                    // The image is shown over a shimmer placeholder of the same size, so the row
                    // keeps its layout while the image loads.
                    CachedImageFF img = new CachedImageFF()
                        .setLayoutImage(LayoutSettings.LayoutImage.ListImage);
                    // The image height request is reduced by 1 after the layout image size is
                    // applied; the shimmer below copies this reduced value.
                    img.HeightRequest = img.HeightRequest - 1;
                    var shimmer = new SfShimmer();
                    shimmer.CustomView = new Grid()
                    {
                        ColumnDefinitions = new ColumnDefinitionCollection() { new ColumnDefinition { Width = GridLength.Star } },
                        RowDefinitions = new RowDefinitionCollection() { new RowDefinition { Height = GridLength.Star } },
                        Children = {
                                    new BoxView(){HorizontalOptions = LayoutOptions.FillAndExpand,VerticalOptions = LayoutOptions.FillAndExpand}.bindBackground<BoxView,ThemeColor>(even ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd))
                                }
                    };
                    shimmer.bindWaveColor<SfShimmer, ThemeColor>(nameof(ThemeColor.ColorWhite));
                    shimmer.bindColor<SfShimmer, ThemeColor>(even ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd));
                    // Width and height are copied only after the image height was adjusted, so
                    // placeholder and image cover the same area.
                    shimmer.WidthRequest = img.WidthRequest;
                    shimmer.HeightRequest = img.HeightRequest;
                    AbsoluteLayout shimmerLayout = new AbsoluteLayout
                    {
                        Children = { shimmer, img }
                    };
                    // AfterLoading may be raised off the UI thread, so hiding the shimmer is
                    // marshalled to the main thread.
                    img.AfterLoading += (sender, ev) =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            shimmer.IsActive = false;
                            shimmer.IsVisible = false;
                        });
                    };
                    // While an item has no image, its shimmer is inactive and hidden along with
                    // the image. When it has one, the shimmer runs until AfterLoading turns it
                    // off.
                    shimmer.bind(nameof(SfShimmer.IsActive), nameof(MasterListItem.HasImage));
                    img.bind(nameof(img.IsVisible), nameof(MasterListItem.HasImage));
                    img.bind(nameof(img.CacheUrlSource), nameof(MasterListItem.Image), converter: imageSrcConverter);
                    shimmer.bind(nameof(shimmer.IsVisible), nameof(MasterListItem.HasImage));
                    // X is absolute 0 and Y is proportional 0.5, so the image block is centered
                    // vertically; -1 width and height let it size itself.
                    AbsoluteLayout.SetLayoutBounds(shimmerLayout, new Rectangle(0, 0.5, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(shimmerLayout, AbsoluteLayoutFlags.YProportional);
                    // The alternative text follows the bound title. It is rebuilt each time the
                    // label's Text changes, and on platforms other than iOS it is prefixed with
                    // the picture-for text.
                    lblTitle.PropertyChanged += (sender, ev) =>
                    {
                        if (ev.PropertyName == Label.TextProperty.PropertyName)
                        {
                            img.AltText = (Device.RuntimePlatform != Device.iOS ? AppResourceTexts.sprbildfor + " " : "") + " " + lblTitle.Text;
                        }
                    };
                    gridCntRow.Children.Add(new AbsoluteLayout
                    {
                        Children = { shimmerLayout }
                    }, 0, 0);
                }
                //
                // Title und Subtitle (eventuel)
                //
                StackLayout stackTextContainer = new StackLayout()
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The title binds to the base item property, while the subtitle binds to the hunt
                // item's SubTitle.
                lblTitle.bind(nameof(Label.Text), nameof(MasterListItem.Title));
                stackTextContainer.Children.Add(lblTitle);
                if (ListHasSubtitle())
                {
                    TextLabel lblSubTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                    lblSubTitle.bind(nameof(Label.Text), nameof(schnitzeljagdItem.SubTitle));
                    stackTextContainer.Children.Add(lblSubTitle);
                }
                gridCntRow.Children.Add(stackTextContainer, 1, 0);
                // The row arrow is added after both columns are filled.
                AddArrowToList(gridCntRow);
                if (collectionvItems != null)
                {
                    return gridCntRow;
                }
                else
                {
                    return new ViewCell { View = gridCntRow };
                }
            });
        }

        /// <summary>
        /// The request runs synchronously via Result, so the calling thread waits for the server.
        /// Only the first returned hunt is used. If the result is null or empty, nothing changes:
        /// Items, points, help button and header stay as they were.
        /// </summary>
        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            //
            // Daten noch einmal bei Query laden
            //
            var sjlist = connection.getDataList<jsonSchnitzeljagd>(data.Funktion.ToString(), new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()),
                     new KeyValuePair<string, string>("kachelid", data.KachelId.ToString())).Result;
            // All UI and list changes below need data from sjlist, so they happen only here and on
            // the main thread.
            if (sjlist != null && sjlist.Count > 0)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    //
                    // Info Knopf erzeugen geht erst wenn data da sind
                    //
                    TapGestureRecognizer tapGestureRecognizerIHelp = new TapGestureRecognizer();
                    // The help button can only be made here because its tap shows the helptext of
                    // the loaded hunt as a generic content view.
                    ActionImage aSchnitzelZweck = new ActionImage(LayoutSettings.LayoutImage.ActionHotButton, FontAwesome.FAQuestion, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightBigAction);
                    aSchnitzelZweck.AltText = AppResourceTexts.sprshowhelp;
                    tapGestureRecognizerIHelp.Tapped += (s, e) =>
                    {
                        OnSwitchContent(s, new LoadContentEventArgs
                        {
                            Target = LoadContentEventArgs.SwitchTarget.GenericView,
                            TargetFunktion = Gem2GoFunktion.spwebgetgeneric,
                            SourceItemData = new textItem
                            {
                                Text = sjlist[0].helptext
                            }
                        });
                    };
                    aSchnitzelZweck.GestureRecognizers.Add(tapGestureRecognizerIHelp);
                    // Both coordinates are proportional because of the flags below, so the button
                    // stays at the same relative spot in the root layout.
                    AbsoluteLayout.SetLayoutBounds(aSchnitzelZweck, new Rectangle(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.HotButton),
                            LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.HotButton), -1, -1));
                    AbsoluteLayout.SetLayoutFlags(aSchnitzelZweck, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
                    alRootLayout.Children.Add(aSchnitzelZweck);
                    
                    //
                    // die aktuell im connect geladenen schnitzeljadg Ordnen
                    //
                    List<int> routesOnrs = new List<int>();
                    // Items and the user total are reset before the loop, so a reload rebuilds the
                    // list and the sum instead of appending to them.
                    Items.Clear();
                    userPointsTotal = 0;
                    //
                    // alle routen hinzufügen und punkteanzahl summieren , gleichzeitig
                    // punkte map addieren und die onr der schnitzeljagt liste merken
                    //
                    foreach (jsonRouteListItem j in sjlist[0].routes)
                    {
                        schnitzeljagdItem s = new schnitzeljagdItem();
                        s.loadFromJson(connection.Gnr, true,  j);
                        // The label shows collected over possible points. For example, pois with
                        // user points 3, 0 and 2 on a 10-point route give "5/10" plus the plural
                        // word. A 1-point route uses the singular, and a route with 0 points gets
                        // an empty label.
                        s.punkteBez = s.punkte > 0
                            ? (s.pois != null ? s.pois.Sum(p => p.userpunkte) : 0).ToString() + "/" + s.punkte.ToString() + " " + (s.punkte != 1 ? AppResourceTexts.lblPunkte : AppResourceTexts.lblPunkt)
                            : "";
                        Items.Add(s);
                        // Each route adds its own pois' user points, so a poi listed in two routes
                        // is counted once per route.
                        userPointsTotal += (s.pois != null ? s.pois.Sum(p => p.userpunkte) : 0);
                        // Route numbers are kept to find local hunt records that the server no
                        // longer returns.
                        routesOnrs.Add(j.onrAsInt);
                    }
                    //
                    // alle Punkte in der Schnitzelt jagd setzen
                    //
                    totalPoints = sjlist[0].routes.Sum(s=>s.punkte);
                    setPunkteLabel(userPointsTotal, totalPoints);
                    //
                    // die gelöschten schnitzelt jagt sind nicht mehr in der angefragten liste entfernen
                    // wenn die noch im device als angefangen sind
                    //
                    List<schnitzeljagdUserPunkteItem> sjUserPoints = SqlDatabase.SchnitzelJagdList(connection.Gnr,
                           SqlDatabase.getSetting<string>(0, userSetting.SettingType.eMail, ""),
                           SqlDatabase.getSetting<string>(0, userSetting.SettingType.token, ""));
                    // Any stored record that is active, is not a quiz, and whose number is not
                    // among the returned routes is set inactive and written back. Records already
                    // inactive, or quiz records, are left untouched.
                    if (sjUserPoints != null)
                    {
                        //
                        // alle als nicht mehr aktuell + database markieren
                        //
                        foreach(schnitzeljagdUserPunkteItem schnitzeljagdUserPunkteItem in sjUserPoints.Where(w=>w.aktiv && !w.isQuiz && !routesOnrs.Any(a=>a.Equals(w.onrAsInt))))
                        {
                            schnitzeljagdUserPunkteItem.aktiv = false;
                            SqlDatabase.SchnitzelJagdUpdate(schnitzeljagdUserPunkteItem);
                        }
                    }
                    //
                    // Button für Punkte abfrage oberhalb
                    //
                    Grid gridCntTop = new Grid
                    {
                        Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                            LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                            LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                            LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot))
                    };
                    // Two equal columns: points caption and value on the left, the start/stop
                    // button on the right. Only the first of the two Auto rows gets content.
                    gridCntTop.ColumnDefinitions.Add(new ColumnDefinition());
                    gridCntTop.ColumnDefinitions.Add(new ColumnDefinition());
                    gridCntTop.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    gridCntTop.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    gridCntTop.bindBackground<Grid, ThemeColor>(nameof(ThemeColor.ColorBackgroundEven));
                    StackLayout stackLayoutLeft = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical
                    };
                    //schnitzeljagd ergebnis
                    TextLabel tlSchnitzeljagdErgebnis = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                    tlSchnitzeljagdErgebnis.Text = AppResourceTexts.lblTotalPoints;
                    tlSchnitzeljagdErgebnis.HorizontalTextAlignment = TextAlignment.Start;
                    stackLayoutLeft.Children.Add(tlSchnitzeljagdErgebnis);
                    // The points value uses the theme's action color, and its text comes from
                    // setPunkteLabel, called above before the header exists.
                    tlPunkte.bind<Label, ThemeColor>(Label.TextColorProperty, nameof(ThemeColor.ColorAction));
                    tlPunkte.HorizontalTextAlignment = TextAlignment.Start;
                    stackLayoutLeft.Children.Add(tlPunkte);
                    //
                    // Button schnitzeljagd
                    //
                    Button textstartbtn = LayoutSettings.getLayoutButton();
                    // The caption reflects whether the hunt task is already running when the
                    // header is built.
                    textstartbtn.Text = App.taskSchnitzelJagd == null
                        ? AppResourceTexts.lblSnStart
                        : AppResourceTexts.lblSnStop;
                    textstartbtn.Clicked += (sender, e) =>
                    {
                        // Location permission is checked and logged on every click, even when the
                        // click only stops the task.
                        bool permissionGranded = App.CheckPermission(new App.AppPermission[] { App.AppPermission.Location }, true);
                        Logger.Log("LocationPermission = " + permissionGranded.ToString());
                        // A running task is stopped no matter what the permission result is;
                        // starting needs permission. Without it the click changes nothing.
                        if (App.taskSchnitzelJagd != null)
                        {
                            textstartbtn.Text = AppResourceTexts.lblSnStart;
                            App.StopSchnitzelJagdTask();
                        }
                        else
                        {
                            if (permissionGranded)
                            {
                                textstartbtn.Text = AppResourceTexts.lblSnStop;
                                // The task receives the community number, int.MinValue and all
                                // routes of the loaded hunt. The view then switches to the map
                                // showing the pins from getOnMapClickData.
                                App.StartSchnitzelJagdTask(connection.Gnr, int.MinValue, sjlist[0].routes);
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    OnSwitchContent(sender, new LoadContentEventArgs
                                    {
                                        Target = LoadContentEventArgs.SwitchTarget.MapView,
                                        TargetFunktion = Gem2GoFunktion.spappgspoimap,
                                        MapData = getOnMapClickData()
                                    });
                                });
                            }
                        }
                    };
                    // The button width is 22% of the app container width, and it is right-aligned
                    // in its column.
                    textstartbtn.WidthRequest = LayoutSettings.appContainerWidth * 0.22;
                    textstartbtn.VerticalOptions = LayoutOptions.Center;
                    textstartbtn.HorizontalOptions = LayoutOptions.End;
                    gridCntTop.Children.Add(stackLayoutLeft, 0, 0);
                    gridCntTop.Children.Add(textstartbtn, 1, 0);
                    StackLayout stackLayoutTop = new StackLayout()
                    {
                        Padding = new Thickness(0, 0, 0, LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot))
                    };
                    stackLayoutTop.Children.Add(gridCntTop);
                    // The header is placed above the list. Each successful load adds a new header
                    // and help button.
                    addViewBeforeList(stackLayoutTop);
                });
            }
        }

        /// <summary>
        /// Returns null when Items is null. Otherwise it collects the pois of all routes, skipping
        /// any whose onrAsInt was already taken from an earlier route, so the first copy wins. The
        /// pins keep position, title, photo and map icon.
        /// </summary>
        public override mapViewData getOnMapClickData()
        {
            if (Items == null)
            {
                return null;
            }
            mapViewData viewData = new mapViewData();
            //
            // mapinhalte fuer anzeige
            //
            List<poiItem> Pois = new List<poiItem>();
            foreach (schnitzeljagdItem s in Items)
            {
                if (s.pois != null)
                {
                    // Routes without pois add nothing, so a hunt with no pois gives an empty pin
                    // list rather than null.
                    Pois.AddRange(s.pois.Where(p => !Pois.Any(x => x.onrAsInt == p.onrAsInt)));
                }
            }
            //
            // sortierung nach location - wenn auf
            //
            App.GpsLocation pos = App.GetGpsLocation(false);
            // With a known GPS position the pins are sorted by distance from it, nearest first.
            // Without one they keep route order.
            if (pos != null)
            {
                viewData.Pins = Pois
                            .OrderBy(poi => gpsTools.Distance2Postition(pos.lat, pos.lng, poi.Latitude, poi.Longitude))
                            .Select<poiItem, mapViewDataPin>(poi =>
                                new mapViewDataPin
                                {
                                    Latitude = poi.Latitude,
                                    Longitude = poi.Longitude,
                                    PinTitle = poi.Title,
                                    PinFoto = poi.foto,
                                    PinIcon = poi.mapIcon,
                                    PinIconDesc = poi.mapIconDesc
                                }).ToList();
            }
            else
            {
                viewData.Pins = Pois.Select<poiItem, mapViewDataPin>(poi =>
                                new mapViewDataPin
                                {
                                    Latitude = poi.Latitude,
                                    Longitude = poi.Longitude,
                                    PinTitle = poi.Title,
                                    PinFoto = poi.foto,
                                    PinIcon = poi.mapIcon,
                                    PinIconDesc = poi.mapIconDesc
                                }).ToList();
            }
            return viewData;
        }
        /// <summary>
        /// The record's poiOnr is matched against each route's pois by onrAsInt, and the first
        /// match per route is marked collected. Routes with null pois are skipped. If nothing
        /// matches, neither the items nor the total change.
        /// </summary>
        public void UpdateSchnitzeljadgPoints(schnitzeljagdUserPunkteItem item)
        {
            //
            // die richtige poi item suchen um die userpunkte auf die punkte zu setzen
            // die onr ist in der userdatabse und auch in den items -> alle item.pois haben die gleiche onr
            //
            foreach(schnitzeljagdItem schnitzeljagd in this.Items)
            {
                if (schnitzeljagd.pois == null)
                {
                    continue;
                }
                poiItem poiItem = schnitzeljagd.pois.Where(x => x.onrAsInt == item.poiOnr).FirstOrDefault();
                if(poiItem != null)
                {
                    // Only the difference is added. For example, a 5-point poi with 0 user points
                    // adds 5; a repeated call for the same poi adds 0, because userpunkte already
                    // equals punkte.
                    int addedPoints = poiItem.punkte - poiItem.userpunkte;
                    poiItem.userpunkte = poiItem.punkte;
                    // The route label is rebuilt with the same rules as in loadListData, so it
                    // shows the new collected sum.
                    schnitzeljagd.punkteBez = schnitzeljagd.punkte > 0
                            ? schnitzeljagd.pois.Sum(s => s.userpunkte).ToString() + "/" + schnitzeljagd.punkte.ToString() + " " + (schnitzeljagd.punkte != 1 ? AppResourceTexts.lblPunkte : AppResourceTexts.lblPunkt)
                            : "";
                    // Only the points not yet counted for this route are added, matching how
                    // loadListData sums the user points per route.
                    userPointsTotal += addedPoints;
                    // The header is refreshed once for each route where the poi was found.
                    setPunkteLabel(userPointsTotal, totalPoints);
                }
            }
        }

        /// <summary>
        /// Writes "collected/total" into the shared header label, for example 7 of 20 gives "7/20".
        /// </summary>
        private void setPunkteLabel(int userpoints, int totalPoints)
        {
            tlPunkte.Text = userpoints.ToString() + "/" + totalPoints.ToString();

        }
    }
}
