/*
 * Builds a login and profile form where the user picks a guest type, an age group and a gender,
 * plus a town when the server lists more than one. loadDetailData asks the connection for the user
 * type data and retries on failure, then builds the form on the main thread. Earlier choices are
 * read back from settings stored as "id;text" and used to preselect buttons. The login button
 * stores the current choices under the same keys. It then raises Submit on first start, goes back
 * in the TVBRalsaZa edition, or raises OnGemeindeSwitch in other editions. The errors field is
 * shared by all retries of one view instance.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using gem2go.data.sql;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.NFC;
using System.Net.Http;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.Border;
using gem2go.data;
using gem2go.data.json;
using static gem2go.data.sql.userSetting;

namespace Gem2Go.views
{
    /// <summary>
    /// Detail page of the master/detail framework. It fills its content only through the
    /// loadDetailData override and reports its result through the two events below.
    /// </summary>
    public class userAuthentificationDetailView : MasterDetailView

    {
        /// <summary>
        /// Signature of Submit. The sender is this view and the event args are null when raised
        /// from the login button.
        /// </summary>
        public delegate void AuthSubmitDelegate(object sender, EventArgs e);
        /// <summary>
        /// Raised through OnAuthSubmit only when the view was created with FirstStart true, after
        /// all settings have been written.
        /// </summary>
        public event AuthSubmitDelegate Submit;
        /// <summary>
        /// Signature of the town switch request. Callers may add an action to run after
        /// preparation, start parameters and a reload flag.
        /// </summary>
        public delegate void SwitchGemeinde(int gnr, FavoritenView.GemeindeSwitchMode switchMode, Action afterPrepare = null,  App.AppStartParameter Params = null, bool reload = false);
        /// <summary>
        /// Raised after saving, when the view is not in first-start mode and the edition is not
        /// TVBRalsaZa. It passes connection.Gnr with ReloadGemeinde and reload set to whether the
        /// town choice changed.
        /// </summary>
        public event SwitchGemeinde OnGemeindeSwitch;

        private busyIndicatorView busyLoader;

        /// <summary>
        /// Decides what the login button does after saving: raise Submit when true, otherwise go
        /// back or switch towns.
        /// </summary>
        private bool FirstStart;
        /// <summary>
        /// Counts failed loads for this instance and is never reset here, so later loadDetailData
        /// calls on the same view start with the count already reached.
        /// </summary>
        private int errors;

        public userAuthentificationDetailView(busyIndicatorView busyLoader, bool FirstStart = false)
        {
            errors = 0;
            this.busyLoader = busyLoader;
            this.FirstStart = FirstStart;
        }

        /// <summary>
        /// Guards against no subscribers so a first start without a Submit handler does not throw.
        /// </summary>
        protected void OnAuthSubmit (object sender, EventArgs e)
        {
            if (Submit != null)
            {
                Submit(sender, e);
            }
        }

        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }


        #region [LoadData]
        /// <summary>
        /// Fetches the user type, age and town lists with a blocking wait on the HTTP call. On a
        /// usable response it hands all UI work to the main thread, and on failure it schedules
        /// itself again.
        /// </summary>
        protected override void loadDetailData(

            gem2go.data.Gem2GoHttpConnection connection, MasterDetailView.DetailLoadingData data)
        {
            List<gem2go.data.json.jsonUserAuthentification> auth = null;
            try
            {
                // No extra parameters are sent, so the request is identified only by the function
                // name in data.Funktion.
                List<KeyValuePair<string, string>> parameter = new List<KeyValuePair<string, string>>();
                auth = connection.getDataList<gem2go.data.json.jsonUserAuthentification>(data.Funktion.ToString(), parameter.ToArray()).Result;

                // A response counts as usable only when the first entry has usertyps. Every later
                // step reads only auth[0].
                if (auth == null || auth.Count <= 0 || auth[0].usertyps == null)
                {
                    // Failures while the app is sleeping are not counted, so retries keep going
                    // until the app is awake again.
                    if (!App.appIsSleeping)
                    {
                        errors++;
                    }
                    // Worked example while awake: the first failure makes errors 1 and retries,
                    // the second makes it 2 and retries, the third makes it 3 and stops. That
                    // gives three attempts in all.
                    if (errors < 3)
                    {
                        // The retry runs on a task continuation one second later, which is why the
                        // UI work below is posted to the main thread. The return skips building
                        // the form for this failed attempt.
                        Task.Delay(1000).ContinueWith(t => { this.loadDetailData(connection, data); });
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                // Thrown errors are counted the same way as empty responses.
                if (!App.appIsSleeping)
                {
                    errors++;
                }
                if (errors < 3)
                {
                    Task.Delay(1000).ContinueWith(t => { this.loadDetailData(connection, data); });
                }
                // Returns whether or not a retry was scheduled, so an exception never reaches the
                // "no data" log below.
                return;
            }
            // Reached with unusable data only after the retry limit, and then it falls through to
            // the log in the else branch.
            if (auth != null && auth.Count > 0 && auth[0].usertyps != null)
            {
                List<ListBoxHelper.ListBoxEntry> gmdFilter = null;
                int lastUsedGnr = 0;
                if (auth[0].gemeinden != null && auth[0].gemeinden.Count > 0)
                {
                    // Grouping on both gnr and bez merges duplicate town rows. A town listed twice
                    // with the same name counts once, but the same gnr with two names gives two
                    // groups.
                    var gmd = auth[0].gemeinden.GroupBy(x => new { x.gnr, x.bez });
                    // A town picker is built only for more than one group, so with a single town
                    // gmdFilter stays null and no town row appears.
                    if(gmd != null && gmd.Count()>1)
                    {
                        // The default -1 stands for no saved town. It never matches an entry, so
                        // the selection falls back to the first entry.
                        lastUsedGnr = SqlDatabase.getSetting(App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa ? 0 : connection.Gnr, SettingType.MyGemeinden_LaskUsedGnr,-1);
                        gmdFilter = new List<ListBoxHelper.ListBoxEntry>();
                        // The "no choice" entry with value 0 is added first, so it is index 0 and
                        // the fallback choice in the combo.
                        gmdFilter.Add(new ListBoxHelper.ListBoxEntry { Value = 0, Text = AppResourceTexts.lblKeineAuswahl });
                        foreach (var g in gmd)
                        {
                            // IndependentGnr is dropped from the list but still counted in the
                            // check above. For example, groups {IndependentGnr, 5} give a count of
                            // 2 and a list of "no choice" and town 5.
                            if (g.Key.gnr != App.IndependentGnr)
                            {
                                gmdFilter.Add(new ListBoxHelper.ListBoxEntry { Value = g.Key.gnr, Text = g.Key.bez });
                            }
                        }
                    }
                }


                // All controls are created here because this method can run on a thread-pool
                // continuation after a retry.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Titel
                    this.LoadStartElements(null, AppResourceTexts.frmLogin);

                    // The TVBRalsaZa edition keeps its auth settings under town 0, shared across
                    // towns. Other editions keep them per connection.Gnr. Every read and write
                    // below must use the same key.
                    string authConfig = SqlDatabase.getSetting(App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa ? 0 : connection.Gnr, SettingType.authSettingsGastTyp, "");
                    // Stays -1 when nothing is stored, which means nothing is preselected.
                    int sustyp = -1;
                    // Only a value with at least one ';' is parsed. "3;Gast" yields 3, while a
                    // value with no separator is ignored.
                    if (authConfig != null && authConfig.Split(new char[] { ';' }).Length > 1)
                    {
                        // int.TryParse sets the out value to 0 when the first part is not a
                        // number, so "x;Gast" selects value 0 instead of nothing.
                        int.TryParse(authConfig.Split(new char[] { ';' })[0], out sustyp);
                    }

                    // Login Text
                    TextLabel info = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                    info.LineBreakMode = LineBreakMode.WordWrap;
                    // Removes the literal two-character sequence backslash-n from the resource
                    // text instead of turning it into a line break.
                    info.Text = AppResourceTexts.userLoginIntro.Replace("\\n", "");

                    this.addContainer(MasterDetailView.ContainerType.Content, info);


                    // Main form grid. The left column (55%) holds guest type and gender, the right
                    // column (45%) holds age, and the town block spans both columns.
                    var test = new Grid { Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0) };
                    // define all columns in grid
                    // so if you have N columns, you need to define N columns here
                    test.ColumnDefinitions = new ColumnDefinitionCollection();
                    test.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.55, GridUnitType.Star) });
                    test.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.45, GridUnitType.Star) });
                    // define all rows (it's optional, if you don't do that, Grid will calculate rows count
                    // by itself based on children)
                    // so if you have N rows, you need to define N rows here.
                    test.RowDefinitions = new RowDefinitionCollection();


                    // Five auto-sized rows. Row 0 holds the headers, rows 1–2 hold guest type and
                    // age, row 2 also holds the gender header, row 3 holds the gender panel (or
                    // the town block in Valvolio), and row 4 holds the town block.
                    test.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    test.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    test.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    test.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    test.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    List<TerminFilter.FilterButton> filterButtonsAlterTyp = new List<TerminFilter.FilterButton>();

                  
                    // Alter
                    string authConfigAlter = SqlDatabase.getSetting(App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa ? 0 : connection.Gnr, SettingType.authSettingsAge, "");
                    int alterTyp = -1;
                    if (authConfigAlter != null && authConfigAlter.Split(new char[] { ';' }).Length > 1)
                    {
                        int.TryParse(authConfigAlter.Split(new char[] { ';' })[0], out alterTyp);
                    }

                    // The age buttons are built only when userages is delivered.
                    if (auth[0].userages != null)
                    foreach (var a in auth[0].userages)
                    {
                        filterButtonsAlterTyp.Add(new TerminFilter.FilterButton(a.bez, a.typid));
                    }

                    // Only TVBRalsaZa adds a "no choice" entry with value 0. It is last, so it
                    // becomes the fallback when nothing is selected.
                    if(App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa)
                    {
                        filterButtonsAlterTyp.Add(new TerminFilter.FilterButton(AppResourceTexts.lblKeineAuswahl, 0));
                    }


                    TextLabel headerAlterTyp = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                    headerAlterTyp.Text = AppResourceTexts.lblAlter;
                    headerAlterTyp.HorizontalTextAlignment = TextAlignment.Start;
                    // Grid.Children.Add takes column then row, so the age header sits in column 1,
                    // row 0.
                    test.Children.Add(headerAlterTyp, 1, 0);
                    TerminFilter filterAlterTyp = new TerminFilter();
                    // Builds the button panel from the list and returns it through the out
                    // parameter, which is then wrapped in grids below.
                    filterAlterTyp.GetTerminFilter(
                    filterButtonsAlterTyp, out var filterButtonspanelAlterTyp, null);

                    // A value is preselected only when one was parsed from settings. A saved value
                    // not among the buttons is still assigned here.
                    if (alterTyp > -1)
                    {
                        filterAlterTyp.SelectedValue = alterTyp;
                    }

                    Grid gridMainAlterTyp = new Grid()
                    {
                        ColumnDefinitions = new ColumnDefinitionCollection
                        {
                            new ColumnDefinition  {  Width = GridLength.Star }
                        },
                        ColumnSpacing = 0,
                        Padding = new Thickness(
                          0,
                         0,
                          0,
                          0)
                    };

                    StackLayout stackSelectedAgeTyp = new StackLayout()
                    {
                        Spacing = 0,
                        Padding = new Thickness(
                        0,
                        0,
                        0,
                        0),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Vertical
                    };
                    stackSelectedAgeTyp.Children.Add(filterButtonspanelAlterTyp);

                    gridMainAlterTyp.Children.Add(stackSelectedAgeTyp, 0, 0);

                    // The age panel goes in column 1, row 1.
                    test.Children.Add(gridMainAlterTyp, 1, 1);
                    // Age spans rows 1 and 2, next to guest type and, in TVBRalsaZa, the gender
                    // header.
                    Grid.SetRowSpan(gridMainAlterTyp, 2);





                    List<TerminFilter.FilterButton> filterButtons = new List<TerminFilter.FilterButton>();

                    // usertyps is known to be non-null here because of the check before the UI was
                    // posted.
                    foreach (var u in auth[0].usertyps)
                    {
                        filterButtons.Add(new TerminFilter.FilterButton(u.bez, u.typid));
                    }

                    if (App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa)
                    {
                        filterButtons.Add(new TerminFilter.FilterButton(AppResourceTexts.lblKeineAuswahl, 0));
                    }



                    TextLabel header = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                    header.Text = AppResourceTexts.lblGastTyp;
                    header.HorizontalTextAlignment = TextAlignment.Start;
                    // The guest type header goes in column 0, row 0, to the left of the age
                    // header.
                    test.Children.Add(header, 0, 0);
                    TerminFilter filterGastTyp = new TerminFilter();
                    filterGastTyp.GetTerminFilter(
                    filterButtons, out var filterButtonspanel, null);

                    if (sustyp > -1)
                    {
                        filterGastTyp.SelectedValue = sustyp;
                    }

                    Grid gridMainGastTyp = new Grid()
                    {
                        ColumnDefinitions = new ColumnDefinitionCollection
                        {
                            new ColumnDefinition  {  Width = GridLength.Star }
                        },
                        ColumnSpacing = 0,
                    };

                    // This is the only panel with bottom padding, which spaces guest type from the
                    // gender header in row 2.
                    StackLayout stackSelectedDestination = new StackLayout()
                    {
                        Spacing = 0,
                        Padding = new Thickness(
                        0,
                        0,
                        0,
                        LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop)),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Vertical
                    };
                    stackSelectedDestination.Children.Add(filterButtonspanel);

                    gridMainGastTyp.Children.Add(stackSelectedDestination, 0, 0);

                    // The guest type panel goes in column 0, row 1.
                    test.Children.Add(gridMainGastTyp, 0, 1);

                    // Geschlecht
                    string gesAuthConfig = SqlDatabase.getSetting(App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa ? 0 : connection.Gnr, SettingType.authSettingsGender, "");
                    // Parsed like the guest type setting: -1 when missing, 0 when the first part
                    // is not a number.
                    int gesTyp = -1;
                    if (gesAuthConfig != null && gesAuthConfig.Split(new char[] { ';' }).Length > 1)
                    {
                        int.TryParse(gesAuthConfig.Split(new char[] { ';' })[0], out gesTyp);
                    }
                    List<TerminFilter.FilterButton> filterButtonsGeschlecht = new List<TerminFilter.FilterButton>();

                    // Gender values are fixed as 1, 2 and 0. "No choice" is last, so it is the
                    // fallback at submit and the list is never empty.
                    filterButtonsGeschlecht.Add(new TerminFilter.FilterButton(AppResourceTexts.lblMaennlich, 1));
                    filterButtonsGeschlecht.Add(new TerminFilter.FilterButton(AppResourceTexts.lblWeiblich, 2));
                    filterButtonsGeschlecht.Add(new TerminFilter.FilterButton(AppResourceTexts.lblKeineAuswahl, 0));


                    TextLabel headerGeschlecht = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                    headerGeschlecht.Text = AppResourceTexts.lblGeschlecht;
                    headerGeschlecht.HorizontalTextAlignment = TextAlignment.Start;
                    // The gender controls are always built but are only placed in the grid for
                    // TVBRalsaZa. In other editions the default gender is still stored on submit.
                    if (App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa)
                    {
                        test.Children.Add(headerGeschlecht, 0, 2);
                    }
                    TerminFilter filterGeschlecht = new TerminFilter();
                    filterGeschlecht.GetTerminFilter(
                    filterButtonsGeschlecht, out var filterButtonspanelGeschlecht, null);

                    // Restores the saved gender even when the panel is not placed, so a hidden
                    // saved value is written back unchanged on submit.
                    if (gesTyp > -1)
                    {
                        filterGeschlecht.SelectedValue = gesTyp;
                    }

                    Grid gridMainGeschlecht = new Grid()
                    {
                        ColumnDefinitions = new ColumnDefinitionCollection
                        {
                            new ColumnDefinition  {  Width = GridLength.Star }
                        },
                        ColumnSpacing = 0,
                    };

                    StackLayout stackSelectedGeschlecht = new StackLayout()
                    {
                        Spacing = 0,
                        Padding = new Thickness(
                        0,
                        0,
                        0,
                        0),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Vertical
                    };
                    stackSelectedGeschlecht.Children.Add(filterButtonspanelGeschlecht);

                    gridMainGeschlecht.Children.Add(stackSelectedGeschlecht, 0, 0);
                    if (App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa)
                    {
                        // The gender panel goes under its header in column 0, row 3.
                        test.Children.Add(gridMainGeschlecht, 0, 3);
                    }




                    // The combo is always created, but it is placed and read only when gmdFilter
                    // is not null.
                    FilterCombo comboGemeindeFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false);
                    // The horizontal stack holds the town header, with the Valvolio prefix and
                    // icon in front of it.
                    StackLayout gemFilter = new StackLayout() { Spacing = 0, Orientation = StackOrientation.Horizontal };
                    TextLabel gemFilterText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                    gemFilterText.Text = AppResourceTexts.lblGemeinde;
                    gemFilterText.VerticalOptions = LayoutOptions.Center;
                    gemFilterText.HorizontalTextAlignment = TextAlignment.Start;

                    if (App.ApplicationRunAs == App.AppRunAs.Valvolio)
                    {
                        TextLabel gemFilterRoemText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        // Literal prefix shown only in the Valvolio edition, followed by a heart
                        // icon.
                        gemFilterRoemText.Text = "Meine ";
                        gemFilterRoemText.VerticalOptions = LayoutOptions.Center;
                        gemFilterRoemText.HorizontalTextAlignment = TextAlignment.Start;
                        gemFilter.Children.Add(gemFilterRoemText);
                        TextLabel roemGemFilterSimpleLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        roemGemFilterSimpleLabel.CustomFont = TextLabel.FontStyle.FontAwesomeSolid;
                        roemGemFilterSimpleLabel.Text = FontAwesome.FAHeart;
                        roemGemFilterSimpleLabel.VerticalOptions = LayoutOptions.Center;
                        gemFilter.Children.Add(roemGemFilterSimpleLabel);
                        // The leading space separates the heart icon from the town label text.
                        gemFilterText.Text = " " + gemFilterText.Text;
                    }
                    gemFilter.Children.Add(gemFilterText);


                    if (gmdFilter != null)
                    {
                        // The combo shows the list built before the UI was posted, with "no
                        // choice" first.
                        comboGemeindeFilter.ComboBoxSource = gmdFilter;


                        

                        // Inner grid for the town block: header row, optional hint row, then the
                        // combo.
                        var gem = new Grid { ColumnSpacing = 5, RowSpacing = 0, Padding = new Thickness(0, 0, 20, 0) };

                        gem.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                        gem.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                        gem.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });


                        gem.Children.Add(gemFilter, 0, 0);
                       
                        if (App.ApplicationRunAs == App.AppRunAs.Valvolio)
                        {
                            // Valvolio adds a hint row, which pushes the combo to row 2.
                            gem.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                            TextLabel gemFilterText2 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailTextErklärung);
                            gemFilterText2.Text = AppResourceTexts.lblLoginGemeindeValvolioHinweis;
                            gemFilterText2.VerticalOptions = LayoutOptions.Center;
                            gemFilterText2.HorizontalTextAlignment = TextAlignment.Start;

                            gem.Children.Add(gemFilterText2, 0, 1);
                            gem.Children.Add(comboGemeindeFilter, 0, 2);
                        }
                        else {
                            // Without the hint row the combo sits directly under the header, in
                            // row 1.
                            gem.Children.Add(comboGemeindeFilter, 0, 1);
                        }

                       

                        // Row 3 for Valvolio, since the gender row is unused there; otherwise row
                        // 4, below gender.
                        test.Children.Add(gem,0, App.ApplicationRunAs == App.AppRunAs.Valvolio ? 3 : 4);
                        // Spanning both columns lets the town block use the full form width.
                        Grid.SetColumnSpan(gem,2);

                        // Chooses the combo's start entry. For example, a saved 7 that is in the
                        // list selects town 7. A saved 7 that is not in the list, or a saved -1,
                        // selects index 0, which is "no choice".
                        ListBoxHelper.ListBoxEntry lItem = null;
                        if (lastUsedGnr > 0)
                        {
                            // Entry values are cast to int, so every entry must hold an int, which
                            // holds for the list built above.
                            if (gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
                            {
                                lItem = gmdFilter.Where(x => (int)x.Value == lastUsedGnr).FirstOrDefault();
                            }
                        }
                        if (lItem == null)
                        {
                            lItem = gmdFilter.FirstOrDefault();
                        }
                        // The index is looked up in the combo's own source, which is the same list
                        // object assigned above.
                        comboGemeindeFilter.SelectedIndex = comboGemeindeFilter.ComboBoxSource.IndexOf(lItem);
                    }

                    // Adds the whole form grid as content, above the form input area that holds
                    // the button.
                    this.addContainer(MasterDetailView.ContainerType.Content, test, true,false,null,null,true);


                    StackLayout navButtons = new StackLayout() { Spacing = 0 };
                    this.addContainer(MasterDetailView.ContainerType.FormInput, navButtons, false, false, null, null, true);

                    // Navigation

                    Button navLogin = LayoutSettings.getLayoutButton();
                    navLogin.Text = AppResourceTexts.frmLogin;

                    // Buttons matching the preselected values at build time. The click handler and
                    // the init task capture these variables and share them.
                    TerminFilter.FilterButton btnAlterTyp = filterAlterTyp.ItemsSource.FirstOrDefault(w => filterAlterTyp.SelectedValue != null && (int)w.Value == (int)filterAlterTyp.SelectedValue);
                    TerminFilter.FilterButton btnGastTyp = filterGastTyp.ItemsSource.FirstOrDefault(w => filterGastTyp.SelectedValue != null && (int)w.Value == (int)filterGastTyp.SelectedValue);
                    TerminFilter.FilterButton btnGeschlechtTyp = filterGeschlecht.ItemsSource.FirstOrDefault(w => filterGeschlecht.SelectedValue != null && (int)w.Value == (int)filterGeschlecht.SelectedValue);

                    // Reads the current choices, writes them as settings, then routes by
                    // FirstStart and edition.
                    navLogin.Clicked += async (sender, e) => {
                        // Resets the section backgrounds to white before each submit.
                        gridMainGastTyp.BackgroundColor = Color.White;
                        gridMainGeschlecht.BackgroundColor = Color.White;
                        gridMainAlterTyp.BackgroundColor = Color.White;

                        

                        int selectedAlterTyp = -1;
                        string alterTypString = "";

                        // Looked up again because the user may have changed the selection since
                        // the form was built.
                        btnGastTyp = filterGastTyp.ItemsSource.FirstOrDefault(
                        w => 
                        filterGastTyp.SelectedValue != null 
                        && (int)w.Value == (int) filterGastTyp.SelectedValue);

                        btnGeschlechtTyp = filterGeschlecht.ItemsSource.FirstOrDefault(
                        w => filterGeschlecht.SelectedValue != null && (int)w.Value == (int)filterGeschlecht.SelectedValue);

                        btnAlterTyp = filterAlterTyp.ItemsSource.FirstOrDefault(
                        w => filterAlterTyp.SelectedValue != null && (int)w.Value == (int)filterAlterTyp.SelectedValue);

                        // Missing choices fall back to the last button. In TVBRalsaZa that is "no
                        // choice" (0); in other editions it is the last delivered type or age. An
                        // empty list leaves the button null, and -1 with an empty text is stored.
                        if (btnGastTyp == null)
                        {
                            btnGastTyp = filterGastTyp.ItemsSource.LastOrDefault();
                        }

                        // Example: a selected button with value 3 and text "Gast" stores "3;Gast".
                        // No button at all stores "-1;".
                        int selectedSustyp = btnGastTyp != null ? (int)btnGastTyp.Value : -1;
                        string sustypString = btnGastTyp != null ? btnGastTyp.Text : "";
    

                        if (btnGeschlechtTyp == null)
                        {
                            btnGeschlechtTyp = filterGeschlecht.ItemsSource.LastOrDefault();
                        }

                        // No null check is needed here: the gender list always has three buttons,
                        // so the fallback above always finds one.
                        int selectedGesTyp = (int)btnGeschlechtTyp.Value;
                        string gesTypString = btnGeschlechtTyp.Text;

                        if (btnAlterTyp == null)
                        {
                            btnAlterTyp = filterAlterTyp.ItemsSource.LastOrDefault();
                        }

                        // With no delivered ages outside TVBRalsaZa the age list is empty, so
                        // "-1;" is stored for age.
                        selectedAlterTyp = btnAlterTyp != null ? (int)btnAlterTyp.Value : -1;
                        alterTypString = btnAlterTyp != null ? btnAlterTyp.Text : "";

                        Boolean gemeindeChange = false;
                        // The town is saved only when the picker exists, so with a single town the
                        // saved last town stays as it was.
                        if (gmdFilter != null)
                        {
                            // The combo value is the town gnr, or 0 for "no choice".
                            int manucalySelectGnr = (int)comboGemeindeFilter.SelectedItem.Value;
                            // This compares against the value read when the form was built. For
                            // example, nothing saved (-1) and the user keeping "no choice" (0)
                            // still counts as a change.
                            if(lastUsedGnr != manucalySelectGnr)
                            {
                                gemeindeChange = true;
                            }
                            // Written under the same TVBRalsaZa/Gnr key as the read above.
                            SqlDatabase.setSetting(App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa ? 0 : connection.Gnr, SettingType.MyGemeinden_LaskUsedGnr, manucalySelectGnr);
                        }

                        // Writes the same "id;text" format the form parses on load, so the next
                        // visit preselects these values.
                        SqlDatabase.setSetting(App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa ? 0 : connection.Gnr, SettingType.authSettingsGastTyp, selectedSustyp.ToString() + ";" + sustypString);
                        SqlDatabase.setSetting(App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa ? 0 : connection.Gnr, SettingType.authSettingsGender, selectedGesTyp.ToString() + ";" + gesTypString);
                        SqlDatabase.setSetting(App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa ? 0 : connection.Gnr, SettingType.authSettingsAge, selectedAlterTyp.ToString() + ";" + alterTypString);
                        // The validated flag is always written under key 0, whatever the edition.
                        SqlDatabase.setSetting(0, SettingType.authSettingsValidated,  true);
                        // A new tracker replaces the shared one. Its flag is true for TVBRalsaZa
                        // and Valvolio, and it uses the current connection's town.
                        Tools.piwikTracker = new PiwikTracking(App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa || App.ApplicationRunAs == App.AppRunAs.Valvolio, connection.Gnr);
                        // First start hands control to the Submit subscriber. Otherwise the user
                        // returns to the previous page or the app reloads the town.
                        if (this.FirstStart)
                        {
                            this.OnAuthSubmit(this, null);
                        }
                        else
                        {
                            if (App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa) {
                                OnGoBack(e);
                            } else { 
                                // reload is true only when the selected town differs from the one
                                // loaded at build time, so an unchanged town reloads without the
                                // reload flag.
                                this.OnGemeindeSwitch(connection.Gnr, FavoritenView.GemeindeSwitchMode.ReloadGemeinde,reload: gemeindeChange);
                            }
                        }
                    };


                    navButtons.Children.Add(navLogin);

                    // The task runs 250 ms after it starts. Each post to the main thread depends
                    // on a button having been found at build time.
                    var init = new Task(async () =>
                    {
                        await Task.Delay(250);

                        if (btnGastTyp != null)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                            });
                        }


                        if (btnGeschlechtTyp != null)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                            });
                        }

                        if (btnAlterTyp != null)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                            });
                        }
                    });
                    // Starts the task explicitly, because it was created with the Task constructor
                    // and not Task.Run.
                    init.Start();


                });
            }
            else
            {
                // Reached only when the data is still unusable after the retry limit. No form is
                // built in that case.
                Logger.Log("NO Authentification DATA");
            }
        }
        #endregion
    }
}
