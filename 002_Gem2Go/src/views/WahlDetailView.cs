/*
 * Shows the detail page of one election. It fetches the election record through the connection and
 * turns the first entry into a wahlItem. Then, in an action posted to the main thread, it builds
 * the page section by section in a fixed order: optional HTML text, a turnout table, an optional
 * per-party result table, and an optional tappable list of districts. Both tables are split into a
 * fixed left grid and a horizontally scrolling right grid, and the two halves share row indexes.
 * Tapping a district goes through DoSwitchContent, which passes a navigation request to the base
 * view using the election-detail function.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Xamarin.Essentials;
using Xamarin.Forms;
using static gem2go.data.Gem2GoHttpConnection;

namespace Gem2Go.views
{
    /// <summary>
    /// Detail page for one election. The base MasterDetailView calls loadDetailData to fill it, and
    /// this class supplies the layout and the navigation from district rows.
    /// </summary>
    public class wahlDetailView : MasterDetailView
    {
        /// <summary>
        /// Parsed election record. It stays null until loadDetailData gets a non-empty response and
        /// its main-thread action runs. Each such load replaces it.
        /// </summary>
        wahlItem itemData { get; set; } = null;

        public wahlDetailView() : base()
        {
        }

        /// <summary>
        /// Returns true unconditionally, so the share button does not depend on whether itemData
        /// has been loaded yet.
        /// </summary>
        public override bool CanShare()
        {
            // return true to display this button in content view
            return true;
        }

        /// <summary>
        /// Turns a tap into a navigation request for the generic view, running fnkt with the tapped
        /// item as its source.
        /// </summary>
        protected virtual void DoSwitchContent(object sender, EventArgs e, Gem2GoFunktion fnkt)
        {
            // Any other kind of event args is ignored silently, with no navigation.
            if (e is ItemTappedEventArgs)
            {
                LoadContentEventArgs args = new LoadContentEventArgs();
                args.Target = LoadContentEventArgs.SwitchTarget.GenericView;
                args.TargetFunktion = fnkt;
                // Hard cast: a tapped item that is not an itemBase throws InvalidCastException
                // here, before OnSwitchContent is reached.
                args.SourceItemData = (itemBase)((ItemTappedEventArgs)e).Item;
                OnSwitchContent(sender, args);
            }
        }

        /// <summary>
        /// Overriding this method is used to load the detail view data
        /// </summary>
        /// <param name="connection">gem2go-connection</param>
        /// <param name="data">loading-data-item</param>
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // Fetches the records for this function, filtered by the detailonr and onrgnr key
            // pairs taken from the loading data. .Result blocks the current thread until the
            // request finishes. If the task faults, .Result rethrows the failure wrapped in an
            // AggregateException.
            List<jsonWahlListItem> wahllist = connection.getDataList<jsonWahlListItem>(
                                        data.Funktion.ToString()
                                       , new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString())
                                       , new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString()) 
                                       ).Result;

            // A null or empty response leaves the page untouched, with no title and no sections.
            // Only the first record is used, and any further records are ignored.
            if (wahllist != null && wahllist.Count > 0)
            {
                // Every control below is created and added inside this posted action. So
                // loadDetailData returns before the page is built, and itemData is set only once
                // the action runs.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Tracks whether a separated block has already been placed. Only the HTML text
                    // block and the district block read or set it, so the district list gets a
                    // separating line only when text was shown.
                    bool FirstContent = false;

                    itemData = new wahlItem();
                    // Every section below reads only from itemData after this call. Counts held at
                    // int.MinValue show as a dash, and dates at DateTime.MinValue or MaxValue show
                    // as an empty cell.
                    itemData.loadFromJson(connection.Gnr, false, wahllist[0]);

                    //Anfangselemente einer Detail - View aufbauen
                    //Title soll im Container gezeichnet werden
                    LoadStartElements(null, itemData.Title, null, !hasActionBarItems());

                    //Aktionsbuttons hinzufügen
                    addActionsGrid(false);

                    // Null or empty text skips the web view, and FirstContent then stays false.
                    if (!string.IsNullOrEmpty(itemData.Text))
                    {
                        if (FirstContent)
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

                        FirstContent = true;
                        // The text is rendered as HTML body content in a web view, not as plain
                        // label text.
                        WebViewRender wr = new WebViewRender();
                        wr.HtmlBodyContent = itemData.Text;
                        addContainer(ContainerType.FullWidth, wr);
                    }

                    // The turnout header and table are always added once a record exists, even
                    // when every figure in it is missing.
                    TextLabel title = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                    title.Text = "Wahlbeteiligung";
                    //Container anlegen, Breite aktuell noch Standard = volle Breite
                    addContainer(ContainerType.Content, title);

                    //War Beteiligung
                    ScrollView sBeteiligungView = new ScrollView
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand
                        ,
                        Orientation = ScrollOrientation.Horizontal
                    };

                    // Outer two-column grid. Column 0 (Auto) holds the fixed date column and
                    // column 1 (Star) holds the scroll view with the figures, so the dates stay in
                    // place while the figures scroll sideways.
                    Grid slOuter = new Grid()
                    {
                        ColumnDefinitions = new ColumnDefinitionCollection()
                        {
                            new ColumnDefinition() { Width = GridLength.Auto}
                            , new ColumnDefinition() { Width = GridLength.Star }
                        }
                        ,
                        ColumnSpacing = 0
                    };

                    // Goes into column 0 of slOuter and wraps stackLayout, which in turn holds the
                    // date grid.
                    StackLayout slInner = new StackLayout
                    {
                        Padding = new Thickness(0, 0, 0, 0)
                        , HorizontalOptions = LayoutOptions.FillAndExpand
                    };

                    // Holds the figures grid. It becomes the scroll view's content only through
                    // the deferred assignment after the table is assembled.
                    StackLayout slDataBeteiligung = new StackLayout
                    {
                        Padding = new Thickness(0, 0, 0, 0)
                        , HorizontalOptions = LayoutOptions.FillAndExpand
                        , Orientation = StackOrientation.Vertical
                    };

                    StackLayout stackLayout = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        Padding = new Thickness(0, 0, 0, 0)
                    };
                    // Colours come from ThemeColor bindings by key rather than fixed values. White
                    // here sits behind the black-backed date grid.
                    stackLayout.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));

                    // Date grid: one column, with row 0 for the header and row 1 for this
                    // election, plus row 2 when a previous election exists. It uses the same row
                    // indexes as gdDataBeteiligung so the two halves correspond.
                    Grid gdDataInnerBeteiligung = new Grid()
                    {
                        ColumnDefinitions = new ColumnDefinitionCollection()
                        {
                            new ColumnDefinition() { Width = GridLength.Auto}
                        }
                        ,
                        Padding = new Thickness(1)
                        ,
                        HorizontalOptions = LayoutOptions.CenterAndExpand
                        ,
                        RowDefinitions = new RowDefinitionCollection
                        {
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto }
                        }
                        ,
                        ColumnSpacing = 1
                        ,
                        RowSpacing = 1
                    };
                    gdDataInnerBeteiligung.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));

                    // Figures grid with six fixed columns: 0 Berechtigt, 1 Abgegeben, 2 Gültig, 3
                    // Ungültig, 4 Fremd Wahlkarten, 5 Wahlkarten. Column 4 is defined even when
                    // ShowFremdWahlkarten is false, and then simply receives no cells.
                    Grid gdDataBeteiligung = new Grid()
                    {
                        ColumnDefinitions = new ColumnDefinitionCollection()
                        {
                            new ColumnDefinition() { Width = GridLength.Auto}
                            ,new ColumnDefinition() { Width = GridLength.Auto}
                            ,new ColumnDefinition() { Width = GridLength.Auto}
                            ,new ColumnDefinition() { Width = GridLength.Auto}
                            ,new ColumnDefinition() { Width = GridLength.Auto}
                            ,new ColumnDefinition() { Width = GridLength.Auto}
                        }
                        ,
                        Padding = new Thickness(1)
                        ,
                        RowDefinitions = new RowDefinitionCollection
                        {
                            new RowDefinition { Height = GridLength.Auto }
                            , new RowDefinition { Height = GridLength.Auto }
                        }
                        ,
                        ColumnSpacing = 1
                        ,
                        RowSpacing = 1
                    };
                    gdDataBeteiligung.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));

                    // A previous election adds row 2 to both grids. Only Refwahl[0] is shown
                    // later, so further entries never get a row.
                    if (itemData.Refwahl != null && itemData.Refwahl.Count > 0)
                    {
                        gdDataBeteiligung.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                        gdDataInnerBeteiligung.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    }

                    TextLabel lblBeteiligungTitle0 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold);
                    lblBeteiligungTitle0.Text = " Datum ";
                    // Header cell of the date column in row 0; the figures grid's column headers
                    // share the same row 0.
                    gdDataInnerBeteiligung.Children.Add(lblBeteiligungTitle0, 0, 0);


                    TextLabel lblBeteiligungTitle1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold);
                    lblBeteiligungTitle1.Text = " Berechtigt ";
                    gdDataBeteiligung.Children.Add(lblBeteiligungTitle1, 0, 0);

                    TextLabel lblBeteiligungTitle2 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold);
                    lblBeteiligungTitle2.Text = " Abgegeben ";
                    gdDataBeteiligung.Children.Add(lblBeteiligungTitle2, 1, 0);

                    TextLabel lblBeteiligungTitle3 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold);
                    lblBeteiligungTitle3.Text = " Gültig ";
                    gdDataBeteiligung.Children.Add(lblBeteiligungTitle3, 2, 0);

                    TextLabel lblBeteiligungTitle4 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold);
                    lblBeteiligungTitle4.Text = " Ungültig ";
                    gdDataBeteiligung.Children.Add(lblBeteiligungTitle4, 3, 0);

                    // The header for column 4 and its values in rows 1 and 2 all depend on this
                    // same flag, so header and data cells appear together or not at all.
                    if (itemData.ShowFremdWahlkarten)
                    {
                        TextLabel lblBeteiligungTitle5 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold);
                        lblBeteiligungTitle5.Text = " Fremd Wahlkarten ";
                        gdDataBeteiligung.Children.Add(lblBeteiligungTitle5, 4, 0);
                    }

                    TextLabel lblBeteiligungTitle6 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold);
                    lblBeteiligungTitle6.Text = " Wahlkarten ";
                    gdDataBeteiligung.Children.Add(lblBeteiligungTitle6, 5, 0);


                    // Its text is reused later as the header above the current vote column in the
                    // result table. So a missing date leaves that header empty too.
                    TextLabel lblDatum = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable);
                    // MinValue and MaxValue mark a missing date and give an empty cell. Any other
                    // date is converted to local time before being formatted as day.month.year.
                    if (itemData.Datum != DateTime.MinValue && itemData.Datum != DateTime.MaxValue)
                        lblDatum.Text = " " + itemData.Datum.ToLocalTime().ToString("dd.MM.yyyy") + " ";
                    else
                        lblDatum.Text = "";
                    gdDataInnerBeteiligung.Children.Add(lblDatum, 0, 1);

                    TextLabel lblBerechtigt = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable);
                    // int.MinValue marks a missing count. Unlike the other figure cells, this one
                    // gets no padding spaces.
                    lblBerechtigt.Text = (itemData.Berechtigt != int.MinValue ? itemData.Berechtigt.ToString() : "-");
                    gdDataBeteiligung.Children.Add(lblBerechtigt, 0, 1);

                    TextLabel lblListenstimmen = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable);
                    string sBetailung = "-";
                    // Turnout needs both counts. Berechtigt > 0 prevents division by zero and also
                    // excludes the int.MinValue sentinel, which is negative.
                    if (itemData.Abgegeben != int.MinValue && itemData.Berechtigt > 0)
                    {
                        try
                        {
                            // Converting to double avoids integer division, which would give 0 for
                            // any turnout below 100 percent. Example: Abgegeben 750 and Berechtigt
                            // 1000 give 750 / 1000 * 100 = 75, formatted fixed-point with the
                            // current culture's default decimals and followed by a percent sign.
                            sBetailung = string.Format("{0:f}", Convert.ToDouble(itemData.Abgegeben) / Convert.ToDouble(itemData.Berechtigt) * 100) + "%";
                        }
                        catch
                        {
                            // Any failure while converting or formatting falls back to a dash
                            // instead of aborting the page build.
                            sBetailung = "-";
                        }
                    }
                    // The cell shows the count followed by the turnout in brackets. A missing
                    // Abgegeben shows ' - (-) ', whatever the percentage calculation produced.
                    lblListenstimmen.Text = (itemData.Abgegeben != int.MinValue ? " " + itemData.Abgegeben.ToString() + " (" + sBetailung + ") " :
                         " - (-) ");
                    gdDataBeteiligung.Children.Add(lblListenstimmen, 1, 1);

                    TextLabel lblGueltig = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable);
                    lblGueltig.Text = (itemData.Gueltig != int.MinValue ? " " + itemData.Gueltig.ToString() + " " :
                        " - ");
                    gdDataBeteiligung.Children.Add(lblGueltig, 2, 1);

                    TextLabel lblUngueltig = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable);
                    lblUngueltig.Text = (itemData.Ungueltig != int.MinValue ? " " + itemData.Ungueltig.ToString() + " " :
                        " - ");
                    gdDataBeteiligung.Children.Add(lblUngueltig, 3, 1);

                    if (itemData.ShowFremdWahlkarten)
                    {
                        TextLabel lblFremdWahlkarten = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable);
                        lblFremdWahlkarten.Text = (itemData.FremdWahlkarten != int.MinValue ? " " + itemData.FremdWahlkarten.ToString() + " " :
                            " - ");
                        gdDataBeteiligung.Children.Add(lblFremdWahlkarten, 4, 1);
                    }
                    TextLabel lblWahlkarten = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable);
                    lblWahlkarten.Text = (itemData.Wahlkarten != int.MinValue ? " " + itemData.Wahlkarten.ToString() + " " :
                        " - ");
                    gdDataBeteiligung.Children.Add(lblWahlkarten, 5, 1);


                    // Declared outside the if so its text can serve as the previous-election
                    // header in the result table. That header is only added when a previous
                    // election exists, so the unset text is never shown.
                    TextLabel lblVorwahlDatum = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable);
                    if (itemData.Refwahl != null && itemData.Refwahl.Count > 0)
                    {
                        // Only the first referenced election is compared. Its cells follow the
                        // same sentinel rules as the current row.
                        wahlItem vorWahlItem = itemData.Refwahl[0];
                        if (vorWahlItem.Datum != DateTime.MinValue && vorWahlItem.Datum != DateTime.MaxValue)
                            lblVorwahlDatum.Text = " " + vorWahlItem.Datum.ToLocalTime().ToString("dd.MM.yyyy") + " ";
                        else
                            lblVorwahlDatum.Text = "";
                        gdDataInnerBeteiligung.Children.Add(lblVorwahlDatum, 0, 2);

                        TextLabel lblVorwahlBerechtigt = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable);
                        lblVorwahlBerechtigt.Text = (vorWahlItem.Berechtigt != int.MinValue ? " " + vorWahlItem.Berechtigt.ToString() + " " :
                            " - ");
                        gdDataBeteiligung.Children.Add(lblVorwahlBerechtigt, 0, 2);

                        TextLabel lblVorwahlListenstimmen = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable);
                        string sVorwahlBetailung = "-";
                        // Same turnout calculation as for the current election, using the previous
                        // election's own counts.
                        if (vorWahlItem.Abgegeben != int.MinValue && vorWahlItem.Berechtigt > 0)
                        {
                            try
                            {
                                sVorwahlBetailung = string.Format("{0:f}", Convert.ToDouble(vorWahlItem.Abgegeben) / Convert.ToDouble(vorWahlItem.Berechtigt) * 100) + "%";
                            }
                            catch
                            {
                                sVorwahlBetailung = "-";
                            }
                        }
                        lblVorwahlListenstimmen.Text = (vorWahlItem.Abgegeben != int.MinValue ? " " + vorWahlItem.Abgegeben.ToString() + " (" + sVorwahlBetailung + ") " :
                             " - (-) ");
                        gdDataBeteiligung.Children.Add(lblVorwahlListenstimmen, 1, 2);

                        TextLabel lblVorwahlGueltig = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable);
                        lblVorwahlGueltig.Text = (vorWahlItem.Gueltig != int.MinValue ? " " + vorWahlItem.Gueltig.ToString() + " " :
                            " - ");
                        gdDataBeteiligung.Children.Add(lblVorwahlGueltig, 2, 2);

                        TextLabel lblVorwahlUngueltig = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable);
                        lblVorwahlUngueltig.Text = (vorWahlItem.Ungueltig != int.MinValue ? " " + vorWahlItem.Ungueltig.ToString() + " " :
                            " - ");
                        gdDataBeteiligung.Children.Add(lblVorwahlUngueltig, 3, 2);

                        // Uses the current election's flag, so the previous row fills column 4
                        // exactly when the header row does.
                        if (itemData.ShowFremdWahlkarten)
                        {
                            TextLabel lblVorwahlFremdWahlkarten = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable);
                            lblVorwahlFremdWahlkarten.Text = (vorWahlItem.FremdWahlkarten != int.MinValue ? " " + vorWahlItem.FremdWahlkarten.ToString() + " " :
                                " - ");
                            gdDataBeteiligung.Children.Add(lblVorwahlFremdWahlkarten, 4, 2);
                        }

                        TextLabel lblVorwahlWahlkarten = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable);
                        lblVorwahlWahlkarten.Text = (vorWahlItem.Wahlkarten != int.MinValue ? " " + vorWahlItem.Wahlkarten.ToString() + " " :
                            " - ");
                        gdDataBeteiligung.Children.Add(lblVorwahlWahlkarten, 5, 2);
                    }


                    // Assembly: the date grid goes into the fixed left column and the scroll view
                    // into the right column. The whole table then becomes one content container.
                    stackLayout.Children.Add(gdDataInnerBeteiligung);
                    slInner.Children.Add(stackLayout);
                    slDataBeteiligung.Children.Add(gdDataBeteiligung);
                    slOuter.Children.Add(slInner, 0, 0);
                    slOuter.Children.Add(sBeteiligungView, 1, 0);
                    addContainer(ContainerType.Content, slOuter);
                    // The scroll view's content is assigned by a thread-pool task that posts back
                    // to the main thread. Because this code is itself running inside a posted
                    // main-thread action, the assignment runs only after this whole action has
                    // finished building the page.
                    Task.Run(() =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            sBeteiligungView.Content = slDataBeteiligung;
                        });
                    });




                    // The result section exists only when there is at least one party result.
                    // Without one, the page goes straight from turnout to the district list.
                    if (itemData.Ergebniss != null && itemData.Ergebniss.Count > 0)
                    {
                        TextLabel title2 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        title2.Text = "Ergebnis";
                        //Container anlegen, Breite aktuell noch Standard = volle Breite
                        addContainer(ContainerType.Content, title2);

                        //Wahlergebnis
                        ScrollView sWahlErgView = new ScrollView
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,

                            Orientation = ScrollOrientation.Horizontal
                        };

                        // Same split as the turnout table: party names sit in the fixed left grid,
                        // and vote figures sit in the scrolling right grid, joined by shared row
                        // indexes.
                        Grid slOuterWahlErg = new Grid()
                        {
                            ColumnDefinitions = new ColumnDefinitionCollection()
                                {
                                    new ColumnDefinition() { Width = GridLength.Auto}
                                    , new ColumnDefinition() { Width = GridLength.Star }
                                }
                            ,
                            ColumnSpacing = 0
                        };

                        StackLayout slInnerWahlErg = new StackLayout
                        {
                            Padding = new Thickness(0, 0, 0, 0)
                            , HorizontalOptions = LayoutOptions.EndAndExpand
                        };

                        StackLayout slWahlErg = new StackLayout
                        {
                            Padding = new Thickness(0, 0, 0, 0)
                            , HorizontalOptions = LayoutOptions.StartAndExpand
                            , Orientation = StackOrientation.Vertical
                        };

                        // Party-name grid: one column with header rows 0 and 1. One row per result
                        // is appended further down.
                        Grid gdDataInnerWahErg = new Grid()
                        {
                            Padding = new Thickness(1),
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            RowDefinitions = new RowDefinitionCollection
                                {
                                    new RowDefinition { Height = GridLength.Auto }
                                    , new RowDefinition { Height = GridLength.Auto }
                                },
                            ColumnDefinitions = new ColumnDefinitionCollection
                                {
                                    new ColumnDefinition { Width = GridLength.Auto },
                                },
                            ColumnSpacing = 1,
                            RowSpacing = 1
                        };
                        gdDataInnerWahErg.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));

                        // Starts with no columns. They are set below depending on whether a
                        // previous election exists and which mandate columns are needed.
                        Grid gdDataWahlErgebnis = new Grid()
                        {
                            ColumnDefinitions = new ColumnDefinitionCollection(),
                            Padding = new Thickness(1),
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            RowDefinitions = new RowDefinitionCollection
                                {
                                    new RowDefinition { Height = GridLength.Auto },
                                    new RowDefinition { Height = GridLength.Auto },
                                },
                            ColumnSpacing = 1,
                            RowSpacing = 1
                        };
                        gdDataWahlErgebnis.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));

                        // Set to true only when a previous election exists. It gates the
                        // previous-vote, previous-mandate and difference columns, both in the
                        // headers and in the data rows.
                        bool isVorWahlListenstimmen = false;
                        // A mandate column appears only if at least one party has a Mandate of 1
                        // or more. Both 0 and int.MinValue count as no mandate. Example: mandates
                        // 0, 0 and 2 give true, while all 0 give false.
                        bool isWahlMandate = !itemData.Ergebniss.All(a => a.Mandate < 1);
                        // Same test applied to RefMandate. It is always evaluated, but only used
                        // when a previous election exists.
                        bool isVorWahlMandate = !itemData.Ergebniss.All(a => a.RefMandate < 1);

                        // With a previous election, the base is three columns (current votes,
                        // previous votes, difference) plus one per mandate flag. With both flags
                        // true that makes five columns: 0 votes, 1 mandates, 2 previous votes, 3
                        // previous mandates, 4 difference.
                        if (itemData.Refwahl != null && itemData.Refwahl.Count > 0)
                        {
                            gdDataWahlErgebnis.ColumnDefinitions = new ColumnDefinitionCollection
                            {
                                    new ColumnDefinition { Width = GridLength.Auto },
                                    new ColumnDefinition { Width = GridLength.Auto },
                                    new ColumnDefinition { Width = GridLength.Auto }
                            };
                            if (isWahlMandate)
                                gdDataWahlErgebnis.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                            if (isVorWahlMandate)
                                gdDataWahlErgebnis.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                            isVorWahlListenstimmen = true;
                        }
                        else
                        {
                            // Without a previous election there is only the current vote column,
                            // plus the mandate column when isWahlMandate is true.
                            gdDataWahlErgebnis.ColumnDefinitions = new ColumnDefinitionCollection
                                {
                                    new ColumnDefinition { Width = GridLength.Auto }
                                };
                            if (isWahlMandate)
                                gdDataWahlErgebnis.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                        }


                        // Appends one row per result to both grids, after the two header rows. So
                        // result x lands in row x + 2 in each grid.
                        foreach (wahlErgebnissItem ergebnis in itemData.Ergebniss)
                        {
                            gdDataInnerWahErg.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                            gdDataWahlErgebnis.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                        }

                        // Row 0 of the name column is blank, facing the date header in row 0 of
                        // the figures grid. Row 1 carries the column title.
                        TextLabel lblListenstimmenTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold);
                        lblListenstimmenTitle.Text = " ";
                        gdDataInnerWahErg.Children.Add(lblListenstimmenTitle, 0, 0);

                        TextLabel lblParteiTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold);
                        lblParteiTitle.Text = " Partei ";
                        gdDataInnerWahErg.Children.Add(lblParteiTitle, 0, 1);


                        TextLabel lblListenstimmenWahlTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold);
                        // Row 0 above the current vote column shows the election date text from
                        // the turnout table, so the result columns are labelled by date.
                        lblListenstimmenWahlTitle.Text = lblDatum.Text;
                        gdDataWahlErgebnis.Children.Add(lblListenstimmenWahlTitle, 0, 0);

                        // i is the running column index, and each optional column advances it only
                        // when its flag is set. The data loop below repeats exactly the same
                        // steps, so headers and values land in the same columns.
                        int i = 0;
                        TextLabel lblStimmenWahlTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold);
                        lblStimmenWahlTitle.Text = " Stimmen ";
                        gdDataWahlErgebnis.Children.Add(lblStimmenWahlTitle, i, 1);

                        if (isWahlMandate)
                        {
                            i++;
                            TextLabel lblMandateWahlTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold);
                            lblMandateWahlTitle.Text = " ";
                            gdDataWahlErgebnis.Children.Add(lblMandateWahlTitle, i, 0);

                            TextLabel lblMandateWahlStimmenTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold);
                            lblMandateWahlStimmenTitle.Text = " Mandate ";
                            gdDataWahlErgebnis.Children.Add(lblMandateWahlStimmenTitle, i, 1);
                        }

                        // Moves past the current-election columns. When no previous election
                        // exists, this index is not used for any header.
                        i++;
                        if (isVorWahlListenstimmen)
                        {
                            TextLabel lblListenstimmenVorWahlTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold);
                            lblListenstimmenVorWahlTitle.Text = lblVorwahlDatum.Text;
                            gdDataWahlErgebnis.Children.Add(lblListenstimmenVorWahlTitle, i, 0);

                            TextLabel lblStimmenVorWahlTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold);
                            lblStimmenVorWahlTitle.Text = " Stimmen ";
                            gdDataWahlErgebnis.Children.Add(lblStimmenVorWahlTitle, i, 1);


                            if (isVorWahlMandate)
                            {
                                i++;
                                TextLabel lblMandateVorWahlTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold);
                                lblMandateVorWahlTitle.Text = " ";
                                gdDataWahlErgebnis.Children.Add(lblMandateVorWahlTitle, i, 0);

                                TextLabel lblMandateVorWahlStimmenTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold);
                                lblMandateVorWahlStimmenTitle.Text = " Mandate ";
                                gdDataWahlErgebnis.Children.Add(lblMandateVorWahlStimmenTitle, i, 1);
                            }

                            // The difference column always comes last.
                            i++;
                            TextLabel lblDiffTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold);
                            lblDiffTitle.Text = " ";
                            gdDataWahlErgebnis.Children.Add(lblDiffTitle, i, 0);

                            TextLabel lblDiffStimmenTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold);
                            lblDiffStimmenTitle.Text = " +/- ";
                            gdDataWahlErgebnis.Children.Add(lblDiffStimmenTitle, i, 1);

                        }

                        // Each result x fills row x + 2. i is reset and walks the columns in the
                        // same order as the headers.
                        for (int x = 0; x < itemData.Ergebniss.Count; x++)
                        {
                            i = 0;
                            TextLabel lblErgStimmen = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable);
                            // sProzent is shown as given, next to the vote count. A missing count
                            // shows ' - (-) ' regardless of sProzent.
                            lblErgStimmen.Text = (itemData.Ergebniss[x].Stimmen != int.MinValue ? " " + itemData.Ergebniss[x].Stimmen.ToString() + " (" + itemData.Ergebniss[x].sProzent + ") " :
                                " - (-) ");
                            lblErgStimmen.VerticalTextAlignment = TextAlignment.Center;
                            gdDataWahlErgebnis.Children.Add(lblErgStimmen, i, x + 2);


                            TextLabel lblErgPartei = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable);
                            lblErgPartei.Text = " " + itemData.Ergebniss[x].Bezeichnung + " ";
                            lblErgPartei.VerticalTextAlignment = TextAlignment.Center;
                            // Party names wider than 1/2.5 of the container width are capped, so
                            // they wrap instead of widening the fixed column. Example: in a
                            // 400-unit container the label is limited to 160 whenever its measured
                            // text is wider.
                            if (App.CalculateTextWidth(lblErgPartei.Text, lblErgPartei.CustomFontSize, null) > (LayoutSettings.appContainerWidth / 2.5))
                                lblErgPartei.WidthRequest = LayoutSettings.appContainerWidth / 2.5;
                            // Name and figures sit in different grids, so a wrapped name would not
                            // make the figures row taller. Copying the name's height onto the
                            // votes label raises that Auto row, which takes the height of its
                            // tallest cell.
                            lblErgPartei.PropertyChanged += (s, e) =>
                            {
                                if (e.PropertyName == Label.HeightProperty.PropertyName)
                                {
                                    lblErgStimmen.HeightRequest = lblErgPartei.Height;
                                }
                            };
                            gdDataInnerWahErg.Children.Add(lblErgPartei, 0, x + 2);

                            if (isWahlMandate)
                            {
                                i++;
                                TextLabel lblErgMandate = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable);
                                lblErgMandate.VerticalTextAlignment = TextAlignment.Center;
                                lblErgMandate.Text = (itemData.Ergebniss[x].Mandate != int.MinValue ? " " + itemData.Ergebniss[x].Mandate.ToString() + " " :
                                    " - ");
                                gdDataWahlErgebnis.Children.Add(lblErgMandate, i, x + 2);
                            }

                            i++;
                            if (isVorWahlListenstimmen)
                            {
                                TextLabel lblVorErgStimmen = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable);
                                lblVorErgStimmen.VerticalTextAlignment = TextAlignment.Center;
                                // sRefProzent is shown as given. A missing RefStimmen shows ' -
                                // (-) ' instead.
                                lblVorErgStimmen.Text = (itemData.Ergebniss[x].RefStimmen != int.MinValue ? " " + itemData.Ergebniss[x].RefStimmen.ToString() + " (" + itemData.Ergebniss[x].sRefProzent + ") " :
                                    " - (-) ");
                                gdDataWahlErgebnis.Children.Add(lblVorErgStimmen, i, x + 2);

                                if (isVorWahlMandate)
                                {
                                    i++;
                                    TextLabel lblVorErgMandate = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable);
                                    lblVorErgMandate.VerticalTextAlignment = TextAlignment.Center;
                                    lblVorErgMandate.Text = (itemData.Ergebniss[x].RefMandate != int.MinValue ? " " + itemData.Ergebniss[x].RefMandate.ToString() + " " :
                                        " - ");
                                    gdDataWahlErgebnis.Children.Add(lblVorErgMandate, i, x + 2);
                                }

                                i++;
                                TextLabel lblDiffStimmen = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable);
                                lblDiffStimmen.VerticalTextAlignment = TextAlignment.Center;
                                // sDiffProzent is shown as given. Unlike the other cells, it has
                                // no dash fallback.
                                lblDiffStimmen.Text = " " + itemData.Ergebniss[x].sDiffProzent + " ";
                                gdDataWahlErgebnis.Children.Add(lblDiffStimmen, i, x + 2);
                            }
                        }

                        slInnerWahlErg.Children.Add(gdDataInnerWahErg);
                        slWahlErg.Children.Add(gdDataWahlErgebnis);
                        slOuterWahlErg.Children.Add(slInnerWahlErg, 0, 0);
                        slOuterWahlErg.Children.Add(sWahlErgView, 1, 0);

                        addContainer(ContainerType.Content, slOuterWahlErg);

                        // Deferred in the same way as the turnout table's scroll content, so it
                        // runs after the page build has finished.
                        Task.Run(() =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                sWahlErgView.Content = slWahlErg;
                            });
                        });
                    }


                    //Spengeldaten
                    if (itemData.Sprengeln != null && itemData.Sprengeln.Count > 0)
                    {
                        // Separator only when the HTML text block was shown, since the two tables
                        // never set FirstContent.
                        if (FirstContent)
                            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

                        FirstContent = true;
                        TextLabel sprgTextTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        sprgTextTitle.Text = "Wahlsprengel im Detail";
                        addContainer(ContainerType.Content, sprgTextTitle);

                        StackLayout innerDetailGrid = new StackLayout() { VerticalOptions = LayoutOptions.FillAndExpand };
                        TorreviaColletionView itemList = new TorreviaColletionView();
                        // Selection is used as a tap: the selected district is wrapped in
                        // ItemTappedEventArgs so that DoSwitchContent accepts it. Navigation then
                        // uses getWahlDetail.
                        itemList.SelectionChanged += (sender, e) =>
                        {
                            // Clearing SelectedItem below raises SelectionChanged again. This null
                            // check makes that second call do nothing.
                            if (itemList.SelectedItem != null)
                            {
                                //event auslösen, weiterreichen
                                ItemTappedEventArgs eRefresh = new ItemTappedEventArgs(itemList.SelectedItem, itemList.SelectedItem, 0);
                                DoSwitchContent(sender, eRefresh, Gem2GoFunktion.getWahlDetail);
                                // reset selection so the same district can be tapped again
                                itemList.SelectedItem = null;
                            }
                        };

                        // Even and odd rows get templates that differ only in their background
                        // theme key.
                        AlternateColorDataTemplateSelector alternate = new AlternateColorDataTemplateSelector();
                        alternate.EvenTemplate = getListItemTemplate(true);
                        alternate.OddTemplate = getListItemTemplate(false);
                        itemList.ItemTemplate = alternate;
                        itemList.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
                        itemList.HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
                        // Scroll bars are hidden and the list is sized to show every district at
                        // once: a fixed offset plus one list-item height per district. Example:
                        // reduzeFaktor 1, item height 50 and 4 districts give 10 + 200 = 210.
                        itemList.HeightRequest = 10 * LayoutSettings.reduzeFaktor + LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) * itemData.Sprengeln.Count;
                        // A new ObservableCollection holds the districts typed as itemBase, which
                        // matches the cast in DoSwitchContent.
                        itemList.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<itemBase>(itemData.Sprengeln);
                        innerDetailGrid.Children.Add(itemList);
                        addContainer(ContainerType.ListOnDetail, innerDetailGrid);
                    }

                });
            }
        }

        /// <summary>
        /// Builds the row template for the district list. The factory creates a fresh grid each
        /// time the list needs a row. Column 0 takes the district name, column 1 is Auto-sized, and
        /// the grid is handed to AddArrowToList after the label is placed.
        /// </summary>
        protected DataTemplate getListItemTemplate(bool even)
        {
            return new DataTemplate(() =>
            {
                var mainGrid = new Grid
                {
                    //Height row "ListItem"
                    RowDefinitions = new RowDefinitionCollection
                        {
                            new RowDefinition { Height = (GridLength)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) }
                        },
                    ColumnDefinitions = new ColumnDefinitionCollection
                        {
                            new ColumnDefinition(),
                            new ColumnDefinition { Width = GridLength.Auto }
                        },
                    Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0)
                };
                // even selects which background theme key is bound, so neighbouring rows differ.
                mainGrid.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));

                //set binding and display list-label
                TextLabel lblContent = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem); //Title
                lblContent.VerticalOptions = LayoutOptions.CenterAndExpand;
                // Bound by property name to Bezeichnung, so each listed item needs that property.
                // Longer names are cut after two lines with a trailing ellipsis.
                lblContent.SetBinding(Label.TextProperty, "Bezeichnung");
                lblContent.LineBreakMode = LineBreakMode.TailTruncation;
                lblContent.Lines = 2;
                mainGrid.Children.Add(lblContent, 0, 0);

                //add arrow
                AddArrowToList(mainGrid);

                return mainGrid;
            });
        }

    }
}
