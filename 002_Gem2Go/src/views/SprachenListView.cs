/*
 * Shows the languages offered by the current app variant and, when the user picks one that differs
 * from the active language, switches the app language and refreshes the stored municipality data
 * in the background. LoadListData fills the observable collection that the list is bound to and
 * preselects the active entry. A selection runs LvLanguage_ItemSelected, which calls
 * App.ChangeLanguage, marks the municipality list for update, resets the stored configuration
 * timestamps and then raises UpdateFavs on the main thread. The busy indicator passed in is
 * shared: it is cleared after construction, set when a change starts, and cleared here again only
 * on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Xamarin.Forms;
using System.Collections.ObjectModel;

using System.Threading.Tasks;

namespace Gem2Go.views
{
    // List (View) Class intheriting from the Container base class

    class SprachenListView : ViewContainer
    {

        /// <summary>
        /// Shared indicator owned by the caller; this view only switches it on and off.
        /// </summary>
        busyIndicatorView busyLoader;

        /// <summary>
        /// Bound as ItemsSource below, so Clear and Add in LoadListData update the visible list
        /// directly.
        /// </summary>
        ObservableCollection<languageItem> LangugesList;

        /// <summary>
        /// The sender argument carries different things per mode: null for kiosk mode, the boxed
        /// IndependentGnr for TVBRalsaZa, otherwise the favorites collection; e is always null, so
        /// handlers must test the sender's type.
        /// </summary>
        public delegate void UpdateFavoritenDelegate(object sender, EventArgs e);
        public event UpdateFavoritenDelegate UpdateFavs;

        AbsoluteLayout alLanguagesView;

        TorreviaListView lvLanguages;

        public override string getPageTitle()
        {
            return AppResourceTexts.lblSprachenVerw;
        }

        public SprachenListView(busyIndicatorView biv) : base()
        {
            LangugesList = new ObservableCollection<languageItem>();
       


            busyLoader = biv;

            alLanguagesView = new AbsoluteLayout();
            base.Content = alLanguagesView;

            lvLanguages = new TorreviaListView();
            lvLanguages.ItemSelected += LvLanguage_ItemSelected;
            lvLanguages.RowHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem);
            lvLanguages.ItemsSource = LangugesList;
            lvLanguages.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));

            // Each cell is a grid with an image column, a stretching text column and a fixed icon
            // column, plus a one-unit second row that holds the separator line.
            lvLanguages.ItemTemplate = new DataTemplate(() =>
            {
                Grid cellLayout = new Grid()
                {
                    ColumnDefinitions = {
                          new ColumnDefinition { Width = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing) },
                          new ColumnDefinition { Width =  GridLength.Star },
                          new ColumnDefinition { Width =  (int) LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListWidthIcons) },
                     }  ,
                     RowDefinitions = {
                       new RowDefinition (){ Height = GridLength.Star},
                        new RowDefinition() { Height = 1 }
                     }
                };

                TaggedImage img = new TaggedImage();
                LayoutSettings.setLayoutImage(img, LayoutSettings.LayoutImage.ListImage);

                img.SetBinding(Image.SourceProperty, "Image");

                // X is absolute 0 and Y is proportional 0.5, so the flag is vertically centred at
                // its natural size.
                AbsoluteLayout.SetLayoutBounds(img, new Rectangle(0, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                AbsoluteLayout.SetLayoutFlags(img, AbsoluteLayoutFlags.YProportional);

                cellLayout.Children.Add(new AbsoluteLayout() { Children = { img } }, 0, 0);

                StackLayout rslayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);

                // The title text arrives through the binding after the cell is built, so the image
                // alt text is rebuilt on each Text change. On iOS the prefix is left out, giving "
                // Deutsch"; elsewhere it is sprbildfor followed by two spaces and the name.
                lblTitle.PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs ev) =>
                 {

                     if (ev.PropertyName == Label.TextProperty.PropertyName)
                     {
                         img.AltText = ((Device.RuntimePlatform == "iOS") ? "" :AppResourceTexts.sprbildfor + " ") + " " + lblTitle.Text;
                     }
                       
                 };

                lblTitle.SetBinding(Label.TextProperty, "Language");

                rslayout.Children.Add(lblTitle);

                // end first Column

                cellLayout.Children.Add(rslayout, 1, 0);
                // This adds a fourth, auto-width column; the arrow below goes into the last column
                // (index 3) through ColumnDefinitions.Count - 1.
                cellLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                // end right column

                FontAwesomeIconTextLabel arrowRight = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularListIconLarge);
                arrowRight.Text = FontAwesome.FAChevronRight;
                // The chevron is decorative, so it is kept out of the screen-reader tree.
                AutomationProperties.SetIsInAccessibleTree(arrowRight, false);
                arrowRight.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorListArrow"));
                arrowRight.VerticalOptions = LayoutOptions.Center;
                arrowRight.HorizontalOptions = LayoutOptions.Center;
                arrowRight.Padding = new Thickness(5, 0, 0, 0);
                cellLayout.Children.Add(arrowRight, cellLayout.ColumnDefinitions.Count - 1, 0);

                BoxView LineBox = new BoxView() { HeightRequest = 1, VerticalOptions = LayoutOptions.Center };
                LineBox.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
                cellLayout.Children.Add(LineBox, 0, 1);
                // The separator sits in row 1 and spans columns 0 to 2.
                Grid.SetColumnSpan(LineBox, 3);

                return new ListBoxHelper.ViewCellLang { View = cellLayout };
            });


            StackLayout listContainer = new StackLayout() { VerticalOptions = LayoutOptions.FillAndExpand };
            listContainer.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
            listContainer.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0);
            listContainer.Children.Add(lvLanguages);
            // Proportional bounds of (0, 0, 1, 1) make the container fill the whole absolute
            // layout.
            AbsoluteLayout.SetLayoutBounds(listContainer, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(listContainer, AbsoluteLayoutFlags.All);
            alLanguagesView.Children.Add(listContainer);
            // Construction is complete, so the indicator is cleared.
            busyLoader.setLoading(false);

        }

        private void LvLanguage_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Ignores deselection (SelectedItem null) and any sender that is not the language
            // list.
            if (sender != null && sender is TorreviaListView && ((TorreviaListView)sender).SelectedItem != null)
            {
                bool ChangeLanguage = false;

                // Each branch also requires the chosen language to differ from the current one.
                // Re-selecting the active language, including the preselection from LoadListData,
                // or a LangId that matches no branch leaves ChangeLanguage false, so nothing else
                // happens.
                if ((((languageItem) ((TorreviaListView)sender).SelectedItem).LangId == LanguageCode.ItalianIT) && (App.CurrentLanguage != App.Language.Italian))
                {
                    App.ChangeLanguage(App.Language.Italian);
                    ChangeLanguage = true;
                }
                else if ((((languageItem)((TorreviaListView)sender).SelectedItem).LangId== LanguageCode.EnglishUS) && (App.CurrentLanguage != App.Language.English))
                {
                    App.ChangeLanguage(App.Language.English);
                    ChangeLanguage = true;
                }
                else if ((((languageItem)((TorreviaListView)sender).SelectedItem).LangId == LanguageCode.GermanDE) && (App.CurrentLanguage != App.Language.German))
                {
                    App.ChangeLanguage(App.Language.German);
                    ChangeLanguage = true;
                }

                if (ChangeLanguage)
                {
                    GemeindeData Data = new GemeindeData();

                    busyLoader.setLoading(true);
                    // StartNew with an async lambda returns a Task<Task> that is not awaited, so
                    // the handler returns at once. Failures after the await are caught by the try
                    // inside the lambda.
                    Task.Factory.StartNew(async () =>
                    {
                        try
                        {
                        // Stores true for MobileUpdateGemeindeList under id 0 before any reload
                        // starts.
                        gem2go.data.SqlDatabase.setSetting<bool>(0, userSetting.SettingType.MobileUpdateGemeindeList, true);

                        // Three modes: a positive kiosk number resets only that municipality,
                        // TVBRalsaZa resets only IndependentGnr, and every other variant reloads
                        // the list and resets every favorite.
                        if (App.KioskGnr > 0)
                        {
                            UpdateGmdKonfig(App.KioskGnr);
                            
                           // UpdateFavs is raised on the main thread so that its subscribers can
                           // touch UI elements.
                           Device.BeginInvokeOnMainThread(() =>
                            {
                                UpdateFavs(null, null);
                            });
                        }
                        else if (App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa)
                        {
                            UpdateGmdKonfig(App.IndependentGnr);
                            
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                UpdateFavs(App.IndependentGnr, null);
                            });
                        }
                        else
                        {

                        // Awaits a fresh municipality list, which is then written to the database
                        // and shared through the static FavoritenView.gemeinden.
                        System.Collections.Generic.List<gemeindeListItem> gemeinden = await Data.UpdateGemeindeList();



                        gem2go.data.SqlDatabase.gemeindeListItemBulkUpdate(gemeinden);

                        FavoritenView.gemeinden = gemeinden;

                        // This is an inner join on Gnr, so a stored favorite whose Gnr is missing
                        // from the downloaded list is dropped. Results are sorted newest LastUsed
                        // first; for example, favorites used at 10:00 and 12:00 come out as the
                        // 12:00 one first.
                        ObservableCollection<gemeindeFavorite> Favorites = new ObservableCollection<gemeindeFavorite>(

                          gemeinden.Join(gem2go.data.SqlDatabase.gemeindeFavoriteGetList(), gmd => gmd.Gnr, fav => fav.Gnr, (gmd, fav) => getFavoriteFromGemeindeItem(gmd, fav.LastUsed)).OrderByDescending(x => x.LastUsed));

                        // Each favorite's configuration timestamp is reset so that it will be
                        // treated as outdated.
                        foreach (gemeindeFavorite fav in Favorites)
                        {
                              UpdateGmdKonfig(fav.Gnr);
                        }
                        
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            UpdateFavs(Favorites, null);
                        });
                        }
                        }
                        catch (Exception)
                        {
                            // On any exception only the indicator is cleared; UpdateFavs is not
                            // raised.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                busyLoader.setLoading(false);
                            });
                        }

                      
                    });

                }
            }
        }

        /// <summary>
        /// Setting LastModifyDate to DateTime.MinValue makes the stored configuration older than
        /// any real timestamp. A Gnr with no stored configuration is skipped.
        /// </summary>
        private static void UpdateGmdKonfig(int Gnr)
        {

            gemeindeKonfig gmdKonfig = SqlDatabase.gemeindeKonfigGet(Gnr);
            if (gmdKonfig != null)
            {
                gmdKonfig.LastModifyDate = DateTime.MinValue;
                gem2go.data.SqlDatabase.gemeindeKonfigUpdate(gmdKonfig);
            }

        }

        internal void LoadListData()
        {
            // The list is cleared first, so repeated calls do not duplicate entries.
            LangugesList.Clear();

            // Only SOLNOREN variants offer German and Italian, and only TVBRalsaZa offers German
            // and English. Other variants get an empty list.
            if(App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell) {

                languageItem lngDE = new languageItem
                {
                    Language = "Deutsch",
                    Image = DeviceExtensions.OnPlatform<string>("flagDE.png", "flagDE.png", "Assets/flagDE.png"),
                    LangId = LanguageCode.GermanDE,
                    IsActive = false
                };
                LangugesList.Add(lngDE);

                languageItem lngIT = new languageItem
                {
                    Language = "Italiano",
                    Image = DeviceExtensions.OnPlatform<string>("flagIT.png", "flagIT.png", "Assets/flagIT.png"),
                    LangId = LanguageCode.ItalianIT,
                    IsActive = false
                };
                LangugesList.Add(lngIT);

                if (App.CurrentLanguage == App.Language.German)
                    lngDE.IsActive = true;
                else if (App.CurrentLanguage == App.Language.Italian)
                    lngIT.IsActive = true;

            }
            else if (App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa)
            {
                languageItem lngDE = new languageItem
                {
                    Language = "Deutsch",
                    Image = DeviceExtensions.OnPlatform<string>("flagDE.png", "flagDE.png", "Assets/flagDE.png"),
                    LangId = LanguageCode.GermanDE,
                    IsActive = false
                };
                LangugesList.Add(lngDE);

                languageItem lngEN = new languageItem
                {
                    Language = "English",
                    Image = DeviceExtensions.OnPlatform<string>("flagUK.png", "flagUK.png", "Assets/flagUK.png"),
                    LangId = LanguageCode.EnglishUS,
                    IsActive = false
                };
                LangugesList.Add(lngEN);

                if (App.CurrentLanguage == App.Language.German)
                    lngDE.IsActive = true;
                else if (App.CurrentLanguage == App.Language.English)
                    lngEN.IsActive = true;

            }

            // The else-if chains mark at most one entry active, and FirstOrDefault yields null
            // when none is. Setting SelectedItem fires ItemSelected, but the handler ignores it
            // because that language is already current.
            lvLanguages.SelectedItem = LangugesList.Where(x => x.IsActive == true).FirstOrDefault();
            
        }

        /// <summary>
        /// The three flags are made mutually exclusive in priority order App, Amtswege, Mapfinder.
        /// For example, HasApp and HasAmtswege both true give HasApp true and both others false.
        /// Width takes the current container width.
        /// </summary>
        gemeindeFavorite getFavoriteFromGemeindeItem(gemeindeListItem gmd, DateTime lastUsed)
        {
            return new gemeindeFavorite()
            {
                Gnr = gmd.Gnr,
                Name = gmd.Name,
                HasApp = gmd.HasApp,
                HasAmtswege = (gmd.HasAmtswege && !gmd.HasApp),
                HasMapfinder = (gmd.HasMapfinder && !gmd.HasAmtswege && !gmd.HasApp),
                LastUsed = lastUsed,
                FavImage = gmd.FavImage,
                nachbarn = gmd.nachbarn,
                Width = LayoutSettings.appContainerWidthCurrent
            };
        }


    }
}
