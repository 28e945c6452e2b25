/*
 * Shows a page listing beacon items loaded from the server, topped by an intro header and a
 * control panel that starts or stops the app's beacon scanner background task. loadListData
 * fetches the beacons and saves the connection in a field. On the main thread it then refills
 * BeaconItems and adds two views above the list: the header image with its caption, and a grid
 * holding the intro text, the start/stop button and a hint. GetTemplate builds each list row from
 * the item's Title and Image bindings. SetBeaconFoundAsync reuses the connection saved by
 * loadListData, so it may only be called after a load has run.
 */
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;

using FFImageLoading.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace Gem2Go.views
{
    public class beaconListView : MasterListView
    {


        /// <summary>
        /// Assigned at the start of loadListData and only read by SetBeaconFoundAsync; until a load
        /// has run it is null. The start button's tap handler uses the method parameter of the same
        /// name, not this field.
        /// </summary>
        public Gem2GoHttpConnection connection;


        /// <summary>
        /// Refilled on the main thread by each successful load. It is cleared first, so repeated
        /// loads replace the entries rather than append to them.
        /// </summary>
        public ObservableCollection<gem2go.data.sql.beaconItem> BeaconItems { get; set; }


        //---------------------------------------------------------------------------
        public beaconListView() :
            base(true, true)
        {
            ShowEmptyLabel = false;

            BeaconItems = new ObservableCollection<gem2go.data.sql.beaconItem>();
        }


        //---------------------------------------------------------------------------
        protected override bool ListHasSubtitle()
        {
            // GetTemplate checks this, so beacon rows get only the title label and never bind a
            // SubTitle.
            return false;
        }


        //---------------------------------------------------------------------------
        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.NotUsed;
        }


        //---------------------------------------------------------------------------
        protected override void DoSwitchContent(object sender, EventArgs e)
        {

        }


        //---------------------------------------------------------------------------
        protected override DataTemplate GetTemplate(bool even)
        {
            // The factory runs once per created row, so every row gets its own grid, label and
            // image. The even flag only chooses which theme background colour the row is bound to.
            return new DataTemplate
            (() =>
            {

                Grid grid1 = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    Padding = new Thickness(0, 0, 0, 0),
                };
                // Binding to the theme instead of copying a colour lets existing rows follow later
                // theme changes.
                grid1.SetBinding(Grid.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));

                // Column 0 holds the image, or only the left content spacing when there are no
                // pictures. Column 1 has no width set, so it takes the remaining space for the
                // text.
                grid1.ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = ListPicturesTyp() == eListImageTyp.None ? LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft): LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing) },
                    new ColumnDefinition()
                };

                if (collectionvItems != null)
                {
                    grid1.RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition {
                            // When the collection view asks for it, the row uses the fixed
                            // list-item height; otherwise it sizes to its content.
                            Height = collectionvItems.setRowHeight ? LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) : GridLength.Auto },
                    };
                }
                else
                {
                    grid1.RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition(),
                    };
                }

                //und die zweite mit den Daten
                TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);

                // img stays null when pictures are off. The handler that reads it is attached only
                // inside the branch below, so it never runs against null.
                CachedImageFF img = null;
                if (ListPicturesTyp() != eListImageTyp.None)
                {
                    img = new CachedImageFF();
                    LayoutSettings.setLayoutImage(img, LayoutSettings.LayoutImage.ListImage);

                    // The item's Image value goes through imageSrcConverter one way, so changes on
                    // the item update the picture but never the reverse.
                    img.SetBinding(CachedImageFF.CacheUrlSource, "Image", BindingMode.OneWay, converter: imageSrcConverter);

                    // With only Y proportional, y 0.5 centres the image vertically, x 0 is an
                    // absolute left edge, and the -1 size values mean AutoSize.
                    AbsoluteLayout.SetLayoutBounds(img, new Rectangle(0, 0.5, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(img, AbsoluteLayoutFlags.YProportional); //this benoetigt um die Lageparameter in der Spalte nicht zu überschreiben. 
                    lblTitle.PropertyChanged += (sender, ev) =>
                    {
                        if (ev.PropertyName == Label.TextProperty.PropertyName)
                        {
                            // The alt text follows the title text. Off iOS it reads prefix, space,
                            // space, title; on iOS it reads one leading space, then the title.
                            img.AltText = (Device.RuntimePlatform != Device.iOS ? AppResourceTexts.sprbildfor + " " : "") + " " + lblTitle.Text;
                        }
                    };
                    // The image sits inside its own AbsoluteLayout in column 0, which lets the
                    // layout bounds set above take effect.
                    grid1.Children.Add(new AbsoluteLayout { Children = { img } }, 0, 0);
                }

                StackLayout sl = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                };
                lblTitle.SetBinding(Label.TextProperty, "Title");// bindingcontext ist das item selbst. 
                sl.Children.Add(lblTitle);


                if (ListHasSubtitle())
                {
                    TextLabel lblDescription = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                    lblDescription.SetBinding(Label.TextProperty, "SubTitle");// bindingcontext ist das item selbst. 

                    sl.Children.Add(lblDescription);
                }

                // The text stack goes into column 1 of the single row, beside the image column.
                grid1.Children.Add(sl, 1, 0);

                AddArrowToList(grid1);

                // A collection view needs a plain view per item, while the ListView path needs a
                // Cell, so the grid is wrapped in a ViewCell there.
                if (collectionvItems != null)
                {
                    return grid1;
                }
                else
                {
                    return new ViewCell { View = grid1 };
                }



            });
        }



        //---------------------------------------------------------------------------
        protected override async void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // Saved so SetBeaconFoundAsync can reach the same server connection later.
            this.connection = connection;
            // The function name comes from data.Funktion, and the tile's GUID and id are sent as
            // two key/value pairs.
            var beaconlist = await connection.getDataList<jsonBeacon>(data.Funktion.ToString(), new System.Collections.Generic.KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString())
                                                                                                              ,new System.Collections.Generic.KeyValuePair<string, string>("kachelid", data.KachelId.ToString()));


            // On a null or empty result nothing changes: the old items stay, and no header or
            // control panel is added.
            if (beaconlist != null && beaconlist.Count > 0)
            {
                // The await may resume off the UI thread, so the collection and all view changes
                // are marshalled to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    BeaconItems.Clear();

                    foreach (var item in beaconlist)
                    {
                        gem2go.data.sql.beaconItem bi = new beaconItem();
                        // Each JSON beacon is converted into a beaconItem tied to the connection's
                        // Gnr before it is added.
                        bi.loadFromJson(connection.Gnr, true, item);
                        BeaconItems.Add(bi);
                    }

                    //-- als headeritem den Detailview des Items hier anzeigen.
                    string title = data.Capiton;

                    string imgurl = "https://media.example/system/web/GetImage.ashx?fileid=495895&mode=O";
                    StackLayout sl = new StackLayout
                    {
                        Spacing = 0,
                    };
                    if (!String.IsNullOrEmpty(imgurl))
                    {
                        // The header shows a local intro image whose file path is chosen per
                        // platform, filled across the container width at the detail-image height.
                        var img = new TaggedImage
                        {
                            Source = ImageSource.FromFile(DeviceExtensions.OnPlatform("intro.png", "intro.png", "Assets/intro.png")),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            WidthRequest = LayoutSettings.appContainerWidth,
                            HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailImage),
                            Aspect = Aspect.AspectFill
                        };
                        if (!String.IsNullOrEmpty(title))
                        {
                            // Built like a row's alt text, but the title is followed by a full
                            // stop and the click-to-open text.
                            img.AltText = (Device.RuntimePlatform != Device.iOS ? AppResourceTexts.sprbildfor + " " : "") + " " + title + ". " + AppResourceTexts.sprclicktoopen;
                        }
                        AbsoluteLayout al = new AbsoluteLayout();
                        var slimgs = new StackLayout
                        {
                            Spacing = 0,
                            Children = { img,}
                        };
                        // All-proportional bounds of (0,0,1,1) make the image stack fill the whole
                        // AbsoluteLayout.
                        AbsoluteLayout.SetLayoutFlags(slimgs, AbsoluteLayoutFlags.All);
                        AbsoluteLayout.SetLayoutBounds(slimgs, new Rectangle(0, 0, 1, 1));

                        al.Children.Add(slimgs);

                        // The overlay label starts hidden and has a black background, so it shows
                        // nothing until something makes it visible.
                        var l = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFotoOverlay);
                        l.VerticalOptions = LayoutOptions.FillAndExpand;
                        l.HorizontalOptions = LayoutOptions.EndAndExpand;
                        l.IsVisible = false;
                        l.BackgroundColor = Color.Black;

                        // Opacity 0.5 on the wrapper makes the black overlay strip half
                        // transparent over the image.
                        StackLayout sl2 = new StackLayout
                        {
                            Children = { l },
                            VerticalOptions = LayoutOptions.End,
                            Opacity = 0.5,
                        };

                        // Proportional bounds with y = 1 pin the overlay to the bottom edge at
                        // full width; the End option keeps its stack at the bottom.
                        AbsoluteLayout.SetLayoutBounds(sl2, new Rectangle(0, 1, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(sl2, AbsoluteLayoutFlags.All);
                        al.Children.Add(sl2);

                        // The base header search title is hidden only in this branch, that is,
                        // when the image header is built.
                        headerTitleSearch.IsVisible = false;

                        sl.Children.Add(al);
                    }

                    // The caption bar is added only when a title exists; otherwise the header
                    // holds just the image.
                    if (!String.IsNullOrEmpty(title))
                    {
                        TextLabel t = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderTitle);
                        t.TextColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.TextColor2);
                        t.Text = title;
                        // The top and bottom spacing values are cast to int here, while the
                        // control grid below uses the same values uncast.
                        StackLayout slt = new StackLayout { Spacing = 0, Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)), VerticalOptions = LayoutOptions.Center, BackgroundColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.BackgroundTitle2) };
                        slt.Children.Add(t);
                        sl.Children.Add(slt);
                    }

                    //--Intro
                    addViewBeforeList(sl);
                    //---------------------------
                    //--Ein Grid mit 1 Spalte und 3 Zeilen
                    //-- 1. Zeile: Text
                    //-- 2. Zeile: Start::Stop - Button 
                    //-- 3. Zeile: Hinweis auf den Beaconcode

                    Grid grid = new Grid() {Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)) };
                    grid.ColumnDefinitions.Add(new ColumnDefinition{});
                    
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto});
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto});
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto});

                    grid.SetBinding(Grid.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBackgroundEven)));
                    // Puts 20 units of space between the intro text, the button and the hint.
                    grid.RowSpacing = 20;

                    StackLayout stacktoprow = new StackLayout() {Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Center};
                    TextLabel toptext = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                    toptext.Text = AppResourceTexts.lblBeaconIntro;
                    stacktoprow.Children.Add(toptext);

                    // A Frame with a tap gesture stands in for a button, sized to 95% of the app
                    // container width.
                    Frame btnstartstop = new Frame{ BackgroundColor=Color.LightGray, WidthRequest = LayoutSettings.appContainerWidth * 0.95};
                    StackLayout stackbtnstartstop = new StackLayout { Orientation = StackOrientation.Horizontal};
                    var txtLbl1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelRatingSolidStar);
                    // The icon and label show the scanner state when the panel is built: a null
                    // task means it is stopped, so the Wi-Fi icon and the start text appear.
                    txtLbl1.Text = App.taskBeaconScanner == null ? FontAwesome.FAWifi : FontAwesome.FAWifiSlash;
                    stackbtnstartstop.Children.Add(txtLbl1);
                    var txtLbl2 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                    // Gives the text label the icon label's font size so the two line up.
                    txtLbl2.CustomFontSize = txtLbl1.CustomFontSize;
                    txtLbl2.Text = App.taskBeaconScanner == null ? AppResourceTexts.lblSnStart : AppResourceTexts.lblSnStop;
                    stackbtnstartstop.Children.Add(txtLbl2);
                    stackbtnstartstop.HorizontalOptions = LayoutOptions.Center;
                    btnstartstop.Content =  stackbtnstartstop;

                    TapGestureRecognizer tgrbtnstartstop = new TapGestureRecognizer();
                    // Location permission is checked and logged on every tap. Stopping ignores the
                    // result, but starting happens only when permission is granted.
                    tgrbtnstartstop.Tapped += (s, e) =>
                    {
                        //-- Aktiviert oder Deaktiviert den BacgroundTask
                        var ph = App.CheckPermission(new App.AppPermission[] { App.AppPermission.Location }, true);
                        gem2go.data.Logger.Log.Invoke("LocationPermission = " + ph.ToString());
                        if(App.taskBeaconScanner != null)
                        {
                            //task ist gestartet und soll gestoppt werden
                            txtLbl1.Text = FontAwesome.FAWifi;
                            // The labels are switched before the task is stopped, and the off
                            // state is then saved as a bool user setting.
                            txtLbl2.Text = AppResourceTexts.lblSnStart;

                            App.StopBeaconScannerTask();
                            gem2go.data.SqlDatabase.setSetting<bool>(eDomain: gem2go.data.sql.userSetting.SettingType.BackgroungTask_Beacon, value: false);


                        }
                        else
                        {
                            //task ist inaktiv und soll gestartet werden
                            if (ph)
                            {
                                // The labels change only inside the permission check, so a denied
                                // request leaves the button showing start.
                                txtLbl1.Text = FontAwesome.FAWifiSlash;
                                txtLbl2.Text = AppResourceTexts.lblSnStop;

                                // The scanner is started with the Gnr of the connection passed
                                // into this load, and the on state is saved.
                                App.StartBeaconScannerTask(connection.Gnr);
                                gem2go.data.SqlDatabase.setSetting<bool>(eDomain: gem2go.data.sql.userSetting.SettingType.BackgroungTask_Beacon, value: true);


                            }


                        }
                    };
                    btnstartstop.GestureRecognizers.Add(tgrbtnstartstop);



                    StackLayout stackbotrow = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Center };
                    TextLabel textbotrow = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                    textbotrow.Text = AppResourceTexts.lblBeaconHint;
                    stackbotrow.Children.Add(textbotrow);

                    // One column and three rows: intro text at row 0, the button at row 1, the
                    // hint at row 2.
                    grid.Children.Add(stacktoprow, 0, 0);
                    grid.Children.Add(btnstartstop, 0, 1);
                    grid.Children.Add(stackbotrow, 0, 2);

                    // The outer stack adds bottom spacing below the control grid before the grid
                    // is placed above the list.
                    StackLayout slgrid = new StackLayout() { Padding = new Thickness(0, 0, 0, LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)) };
                    slgrid.Children.Add(grid);
                    addViewBeforeList(slgrid);
                });


            }



        }



        //---------------------------------------------------------------------------
        public async Task SetBeaconFoundAsync(string instanceId, float Voltage, bool gesehen)
        {
            // Forwards the beacon id, voltage and seen flag to the server through the connection
            // saved by loadListData, so a load must have run first.
            await connection.setBeaconDiscovered(instanceId, Voltage, gesehen);
        }




    }
}
