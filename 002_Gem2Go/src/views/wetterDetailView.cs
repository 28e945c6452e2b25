/*
 * Fetches weather entries for a detail page over the app's HTTP connection, turns each JSON record
 * into a wetterItem and builds one three-column row per entry. loadDetailData blocks on the
 * request, fills the items field, then queues the layout work for the main thread; ShowItems
 * builds the same layout from items as already stored. A header with day name and date goes in
 * front of every fourth entry, starting with the first. Each row shows daytime and high/low
 * temperature on the left, a weather icon glyph in the middle, and wind speed with a rotated
 * direction arrow plus precipitation on the right. loadDetailData draws nothing when the request
 * yields no entries.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using gem2go.data.sql;
using static Gem2Go.TextLabel;
using gem2go.data.json;
using Xamarin.Essentials;

namespace Gem2Go.views
{
    /// <summary>
    /// Weather detail page: the base class's LoadStartElements is called once for the page frame,
    /// then addContainer once per header or row, passed in display sequence.
    /// </summary>
    public class wetterDetailView : MasterDetailView
    {
        /// <summary>
        /// Weather entries from the latest loadDetailData call; replaced by a new list on every
        /// call and read by ShowItems, so ShowItems needs loadDetailData to have run first.
        /// </summary>
        List<wetterItem> items;
        /// <summary>
        /// Nothing to set up here; all data arrives through loadDetailData.
        /// </summary>
        public wetterDetailView()
        {
            
        }
        /// <summary>
        /// Loads and renders the weather list for the entry described by data. Waiting on Result
        /// means this method does not return until the response is parsed, while the UI building is
        /// only queued for the main thread, so the page can still be unchanged when the method
        /// returns.
        /// </summary>
        protected override void loadDetailData(gem2go.data.Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // Funktion is turned into the request name by string concatenation; DetailOnr and
            // DetailOnrGnr are sent as text parameters detailonr and onrgnr via ToString.
            var list = connection.getDataList<jsonWetterInfo>("" + data.Funktion, new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
                new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())
            }).Result;

            // A fresh list on each load, so entries from an earlier call never mix with new ones,
            // and items is non-null afterwards even when the request result is null.
            items = new List<wetterItem>();

            // A null result leaves items empty, which later skips all UI work.
            if(list != null)
            {
                if (list.Count > 0)
                {
                    foreach (var info in list)
                    {
                        var wetter = new wetterItem();
                        // Each record is converted using the connection's Gnr; items keep the
                        // server's order, which decides both row order and where day headers fall.
                        wetter.loadFromJson(connection.Gnr, false, info);
                        items.Add(wetter);
                    }
                }
            }
            

            // With no entries neither LoadStartElements nor any addContainer call happens, so the
            // page keeps whatever it showed before.
            if(items.Count > 0)
            {                
                // Views are created and added on the main thread, as Xamarin.Forms requires for UI
                // changes; the lambda reads the items field when it runs, not when it is queued.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    // Page frame with the weather title comes first; headers and rows are added
                    // after it.
                    LoadStartElements(null, AppResourceTexts.lblWetter, null, true, false, false, true, null);

                    // i counts the rows already rendered and drives the day grouping.
                    int i = 0;
                    foreach (var wetter in items)
                    {
                        // A header goes before entries 0, 4, 8 and so on, taking that entry's
                        // Dayname and Datum; for ten entries that means three headers, before the
                        // first, fifth and ninth row. The rows in between show under the preceding
                        // header and carry no date of their own.
                        if (i % 4 == 0)
                        {
                            var stackTitle = new StackLayout();
                            stackTitle.BackgroundColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorDetailBackgroundTitle);

                            var titleLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderTitle);
                            titleLabel.Text = wetter.Dayname;
                            titleLabel.HorizontalTextAlignment = TextAlignment.Start;
                            stackTitle.Children.Add(titleLabel);

                            var subTitleLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderSubTitle);
                            subTitleLabel.Text = wetter.Datum;
                            subTitleLabel.HorizontalTextAlignment = TextAlignment.Start;
                            stackTitle.Children.Add(subTitleLabel);

                            // Header is added as its own content block before the row of the same
                            // entry.
                            addContainer(ContainerType.Content, stackTitle);
                        }

                        // Row grid with star widths 40, 20 and 40: the columns share the width in
                        // that ratio, e.g. 400 units give 160, 80 and 160, with the icon in the
                        // narrow middle column.
                        Grid stackWetter = new Grid
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            ColumnDefinitions =
                            {
                                new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) },
                                new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) },
                                new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) }
                            }                            
                        };

                        // Left column: a vertical stack of the daytime line over the temperature
                        // line, kept to the start edge.
                        StackLayout stackLeft = new StackLayout
                        {
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.Start
                        };

                        // Horizontal line with zero spacing, so icon and text are separated only
                        // by their own margins.
                        StackLayout stackTop = new StackLayout
                        {
                            Spacing = 0,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            Orientation = StackOrientation.Horizontal
                        };

                        // The current entry gets a caret marker in front of its daytime text.
                        if (wetter.IsNow)
                        {
                            var titleLabelNow = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                            titleLabelNow.CustomFont = FontStyle.FontAwesomeSolid;
                            titleLabelNow.HorizontalTextAlignment = TextAlignment.Start;
                            titleLabelNow.VerticalTextAlignment = TextAlignment.Center;
                            titleLabelNow.Text = FontAwesome.FACaretRight;
                            // Negative margin shifts the caret left by half of ContentSpacingLeft,
                            // out into the content's left spacing; with a spacing of 20 it moves
                            // 10 units.
                            titleLabelNow.Margin = new Thickness(-LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2, 0, 0, 0);
                            stackTop.Children.Add(titleLabelNow);
                        }

                        var titleLabel3 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                        titleLabel3.HorizontalTextAlignment = TextAlignment.Start;
                        titleLabel3.VerticalTextAlignment = TextAlignment.Center;
                        titleLabel3.Text = wetter.Daytimetext;
                        if (wetter.IsNow)
                        {
                            // Small gap between caret and text, set only when the caret exists; a
                            // spacing of 20 gives 20 / 4.9, about 4.1 units.
                            titleLabel3.Margin = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 4.9, 0, 0, 0);
                        }                            
                        stackTop.Children.Add(titleLabel3);

                        stackLeft.Children.Add(stackTop);

                        StackLayout stackBottom = new StackLayout
                        {
                            Spacing = 0,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            Orientation = StackOrientation.Horizontal
                        };

                        var titleLabelTempMax = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                        titleLabelTempMax.HorizontalTextAlignment = TextAlignment.Start;
                        titleLabelTempMax.VerticalTextAlignment = TextAlignment.Center;
                        // Temperatures are plain ToString output with a degree sign appended, e.g.
                        // 23 becomes 23°; no unit letter is added.
                        titleLabelTempMax.Text = wetter.Tempmaxc.ToString() + "°";
                        stackBottom.Children.Add(titleLabelTempMax);

                        // Up caret after the high value marks it as the maximum; AltText gives the
                        // icon glyph a readable text from the app resources.
                        var titleLabelTempMaxUp = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                        titleLabelTempMaxUp.CustomFont = FontStyle.FontAwesomeSolid;
                        titleLabelTempMaxUp.HorizontalTextAlignment = TextAlignment.End;
                        titleLabelTempMaxUp.VerticalTextAlignment = TextAlignment.Center;
                        titleLabelTempMaxUp.Text = FontAwesome.FACaretUp;
                        titleLabelTempMaxUp.AltText = AppResourceTexts.lblMaxTemp;
                        // The caret sits one eighth of ContentSpacingLeft after its value, while
                        // the low value below starts half of it after the caret, so the gap
                        // between the two pairs is four times the gap inside a pair.
                        titleLabelTempMaxUp.Margin = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 8, 0, 0, 0);
                        stackBottom.Children.Add(titleLabelTempMaxUp);

                        // The low value uses the regular, non-bold label style, unlike the bold
                        // high value.
                        var titleLabelTempMin = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                        titleLabelTempMin.HorizontalTextAlignment = TextAlignment.Start;
                        titleLabelTempMin.VerticalTextAlignment = TextAlignment.Center;
                        titleLabelTempMin.Text = wetter.Tempminc.ToString() + "°";
                        titleLabelTempMin.Margin = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2, 0, 0, 0);
                        stackBottom.Children.Add(titleLabelTempMin);

                        var titleLabelTempMinDown = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                        titleLabelTempMinDown.CustomFont = FontStyle.FontAwesomeSolid;
                        titleLabelTempMinDown.HorizontalTextAlignment = TextAlignment.End;
                        titleLabelTempMinDown.VerticalTextAlignment = TextAlignment.Center;
                        titleLabelTempMinDown.Text = FontAwesome.FACaretDown;
                        titleLabelTempMinDown.AltText = AppResourceTexts.lblMinTemp;
                        titleLabelTempMinDown.Margin = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 8, 0, 0, 0);
                        stackBottom.Children.Add(titleLabelTempMinDown);

                        stackLeft.Children.Add(stackBottom);

                        // Left stack goes into column 0, row 0.
                        stackWetter.Children.Add(stackLeft, 0,0);

                        // Weather icon as a FontAwesome regular glyph taken from the entry's
                        // FontChar, styled with the LabelGemeindeStart layout; Wettername becomes
                        // its AltText.
                        var imageIcon = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStart);
                        imageIcon.CustomFont = FontStyle.FontAwesomeRegular;
                        imageIcon.Text = wetter.FontChar;
                        imageIcon.AltText = wetter.Wettername;
                        // Text colour is bound, not set, so it follows the ColorDetailText
                        // property of the shared ThemeColor instance.
                        imageIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                        imageIcon.HorizontalOptions = LayoutOptions.CenterAndExpand;
                        imageIcon.VerticalOptions = LayoutOptions.CenterAndExpand;

                        stackWetter.Children.Add(imageIcon, 1, 0);

                        // Right column: wind on top, precipitation below, both aligned to the end
                        // edge.
                        StackLayout stackRight = new StackLayout
                        {
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.End
                        };

                        StackLayout stackRightTop = new StackLayout
                        {
                            Spacing = 0,
                            HorizontalOptions = LayoutOptions.End,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            Orientation = StackOrientation.Horizontal
                        };

                        var titleLabelWind = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                        titleLabelWind.HorizontalTextAlignment = TextAlignment.End;
                        titleLabelWind.VerticalTextAlignment = TextAlignment.Center;
                        // Speed is shown with km/h appended; AltText is the same text with the
                        // word Wind in front.
                        titleLabelWind.Text = wetter.Wind.ToString() + " km/h";
                        titleLabelWind.AltText = "Wind " + wetter.Wind.ToString() + " km/h";
                        stackRightTop.Children.Add(titleLabelWind);
                        
                        var titleLabelWindDirection = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                        titleLabelWindDirection.CustomFont = FontStyle.FontAwesomeSolid;
                        titleLabelWindDirection.HorizontalTextAlignment = TextAlignment.End;
                        titleLabelWindDirection.VerticalTextAlignment = TextAlignment.Center;
                        // The location arrow glyph is turned by Rotation to show the wind
                        // direction.
                        titleLabelWindDirection.Text = FontAwesome.FALocationArrow;
                        titleLabelWindDirection.AltText = wetter.Winddirectionname;
                        // Width is fixed to the font size, giving the rotating glyph a set width
                        // in the row.
                        titleLabelWindDirection.WidthRequest = titleLabelWindDirection.CustomFontSize;
                        // Rotation is in degrees and is Winddirection plus 135, with no wrap into
                        // 0–360: 0 gives 135, 90 gives 225, 180 gives 315, 270 gives 405.
                        titleLabelWindDirection.Rotation = wetter.Winddirection + 135;
                        if (titleLabelWindDirection.Rotation > 113 && titleLabelWindDirection.Rotation < 157)
                        {
                            // Rotation strictly between 113 and 157, i.e. Winddirection above -22
                            // and below 22, moves the pivot up to 0.4; Winddirection 0 gives 135
                            // and so AnchorY 0.4.
                            titleLabelWindDirection.AnchorY = 0.4;
                        } 
                        else if (titleLabelWindDirection.Rotation > 293 && titleLabelWindDirection.Rotation < 337)
                        {
                            // Rotation strictly between 293 and 337, i.e. Winddirection above 158
                            // and below 202, moves the pivot down to 0.6; 180 gives 315 and so
                            // 0.6. Any other value, including rotations above 360, keeps the
                            // default anchor.
                            titleLabelWindDirection.AnchorY = 0.6;
                        }                            
                        // Half of ContentSpacingLeft separates the arrow from the speed text, the
                        // same gap used before the precipitation icon below.
                        titleLabelWindDirection.Margin = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2, 0, 0, 0);
                        stackRightTop.Children.Add(titleLabelWindDirection);

                        StackLayout stackRightBottom = new StackLayout
                        {
                            Spacing = 0,
                            HorizontalOptions = LayoutOptions.End,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            Orientation = StackOrientation.Horizontal
                        };

                        var titleLabelPrecipitation = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                        titleLabelPrecipitation.HorizontalTextAlignment = TextAlignment.End;
                        titleLabelPrecipitation.VerticalTextAlignment = TextAlignment.Center;
                        // Precipitation value with mm appended, e.g. 2 becomes 2 mm.
                        titleLabelPrecipitation.Text = wetter.Precipitation.ToString() + " mm";
                        stackRightBottom.Children.Add(titleLabelPrecipitation);

                        var titleLabelPrecipitationDirection = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                        titleLabelPrecipitationDirection.CustomFont = FontStyle.FontAwesomeSolid;
                        titleLabelPrecipitationDirection.HorizontalTextAlignment = TextAlignment.End;
                        titleLabelPrecipitationDirection.VerticalTextAlignment = TextAlignment.Center;
                        titleLabelPrecipitationDirection.Text = FontAwesome.FATint;
                        // The drop glyph's AltText is the entry's Precipitationtext, not the
                        // numeric value.
                        titleLabelPrecipitationDirection.AltText = wetter.Precipitationtext;
                        // Width comes from the wind arrow's CustomFontSize, so both right-hand
                        // icons get the same width and their values line up.
                        titleLabelPrecipitationDirection.WidthRequest = titleLabelWindDirection.CustomFontSize;
                        titleLabelPrecipitationDirection.Margin = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2, 0, 0, 0);
                        // Right padding is a quarter of that font size, e.g. 16 gives 4, which
                        // moves the drop away from the row's end edge.
                        titleLabelPrecipitationDirection.Padding = new Thickness(0, 0, titleLabelWindDirection.CustomFontSize * 0.25, 0);
                        stackRightBottom.Children.Add(titleLabelPrecipitationDirection);

                        stackRight.Children.Add(stackRightTop);
                        stackRight.Children.Add(stackRightBottom);

                        // Right stack goes into column 2, row 0.
                        stackWetter.Children.Add(stackRight, 2, 0);

                        // Row is added after any header for this entry; it passes further
                        // arguments that the header call leaves at their defaults.
                        addContainer(ContainerType.Content, stackWetter,true,true,null,null,true);

                        // Advanced after each row so the next i % 4 check sees how many rows are
                        // already placed.
                        i++;
                    }
                });
            }
        }

        /// <summary>
        /// Builds the same page as the queued block in loadDetailData from the stored items, but on
        /// the caller's thread and without the non-empty check: the caller must be on the main
        /// thread and items must be set, and with an empty list only the page frame is loaded.
        /// </summary>
        private void ShowItems()
        {
            // Frame with the weather title is loaded even when items is empty.
            LoadStartElements(null, AppResourceTexts.lblWetter, null, true, false, false, true, null);

            // Row counter for the grouping, starting at the first entry.
            int i = 0;
            foreach (var wetter in items)
            {
                // Same grouping as in loadDetailData: with five items, headers come before the
                // first and fifth row.
                if (i % 4 == 0)
                {
                    var stackTitle = new StackLayout();
                    stackTitle.BackgroundColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorDetailBackgroundTitle);

                    var titleLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderTitle);
                    titleLabel.Text = wetter.Dayname;
                    titleLabel.HorizontalTextAlignment = TextAlignment.Start;
                    stackTitle.Children.Add(titleLabel);

                    var subTitleLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderSubTitle);
                    subTitleLabel.Text = wetter.Datum;
                    subTitleLabel.HorizontalTextAlignment = TextAlignment.Start;
                    stackTitle.Children.Add(subTitleLabel);

                    addContainer(ContainerType.Content, stackTitle);
                }

                // Columns in a 2:1:2 ratio; a row 300 wide splits into 120, 60 and 120.
                Grid stackWetter = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) }
                    }
                };

                StackLayout stackLeft = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.Start
                };

                StackLayout stackTop = new StackLayout
                {
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                // Caret marker only for the entry flagged IsNow; other rows start directly with
                // the daytime text.
                if (wetter.IsNow)
                {
                    var titleLabelNow = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                    titleLabelNow.CustomFont = FontStyle.FontAwesomeSolid;
                    titleLabelNow.HorizontalTextAlignment = TextAlignment.Start;
                    titleLabelNow.VerticalTextAlignment = TextAlignment.Center;
                    titleLabelNow.Text = FontAwesome.FACaretRight;
                    titleLabelNow.Margin = new Thickness(-LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2, 0, 0, 0);
                    stackTop.Children.Add(titleLabelNow);
                }

                var titleLabel3 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                titleLabel3.HorizontalTextAlignment = TextAlignment.Start;
                titleLabel3.VerticalTextAlignment = TextAlignment.Center;
                titleLabel3.Text = wetter.Daytimetext;
                if (wetter.IsNow)
                {
                    // Gap set only when the caret precedes the text; otherwise the text sits at
                    // the stack's start with no margin.
                    titleLabel3.Margin = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 4.9, 0, 0, 0);
                }
                stackTop.Children.Add(titleLabel3);

                stackLeft.Children.Add(stackTop);

                StackLayout stackBottom = new StackLayout
                {
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                var titleLabelTempMax = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                titleLabelTempMax.HorizontalTextAlignment = TextAlignment.Start;
                titleLabelTempMax.VerticalTextAlignment = TextAlignment.Center;
                // High temperature with degree sign, in the bold style.
                titleLabelTempMax.Text = wetter.Tempmaxc.ToString() + "°";
                stackBottom.Children.Add(titleLabelTempMax);

                var titleLabelTempMaxUp = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                titleLabelTempMaxUp.CustomFont = FontStyle.FontAwesomeSolid;
                titleLabelTempMaxUp.HorizontalTextAlignment = TextAlignment.End;
                titleLabelTempMaxUp.VerticalTextAlignment = TextAlignment.Center;
                titleLabelTempMaxUp.Text = FontAwesome.FACaretUp;
                titleLabelTempMaxUp.AltText = AppResourceTexts.lblMaxTemp;
                titleLabelTempMaxUp.Margin = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 8, 0, 0, 0);
                stackBottom.Children.Add(titleLabelTempMaxUp);

                var titleLabelTempMin = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                titleLabelTempMin.HorizontalTextAlignment = TextAlignment.Start;
                titleLabelTempMin.VerticalTextAlignment = TextAlignment.Center;
                // Half-spacing margin separates the low value from the up caret before it.
                titleLabelTempMin.Text = wetter.Tempminc.ToString() + "°";
                titleLabelTempMin.Margin = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2, 0, 0, 0);
                stackBottom.Children.Add(titleLabelTempMin);

                var titleLabelTempMinDown = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                titleLabelTempMinDown.CustomFont = FontStyle.FontAwesomeSolid;
                titleLabelTempMinDown.HorizontalTextAlignment = TextAlignment.End;
                titleLabelTempMinDown.VerticalTextAlignment = TextAlignment.Center;
                titleLabelTempMinDown.Text = FontAwesome.FACaretDown;
                titleLabelTempMinDown.AltText = AppResourceTexts.lblMinTemp;
                titleLabelTempMinDown.Margin = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 8, 0, 0, 0);
                stackBottom.Children.Add(titleLabelTempMinDown);

                stackLeft.Children.Add(stackBottom);

                stackWetter.Children.Add(stackLeft, 0, 0);

                // Middle column: icon glyph centred both ways in its 20-star column.
                var imageIcon = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStart);
                imageIcon.CustomFont = FontStyle.FontAwesomeRegular;
                imageIcon.Text = wetter.FontChar;
                imageIcon.AltText = wetter.Wettername;
                imageIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                imageIcon.HorizontalOptions = LayoutOptions.CenterAndExpand;
                imageIcon.VerticalOptions = LayoutOptions.CenterAndExpand;

                stackWetter.Children.Add(imageIcon, 1, 0);

                StackLayout stackRight = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.End
                };

                StackLayout stackRightTop = new StackLayout
                {
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                var titleLabelWind = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                titleLabelWind.HorizontalTextAlignment = TextAlignment.End;
                titleLabelWind.VerticalTextAlignment = TextAlignment.Center;
                // Display text and AltText both derive from the same Wind value.
                titleLabelWind.Text = wetter.Wind.ToString() + " km/h";
                titleLabelWind.AltText = "Wind " + wetter.Wind.ToString() + " km/h";
                stackRightTop.Children.Add(titleLabelWind);

                var titleLabelWindDirection = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                titleLabelWindDirection.CustomFont = FontStyle.FontAwesomeSolid;
                titleLabelWindDirection.HorizontalTextAlignment = TextAlignment.End;
                titleLabelWindDirection.VerticalTextAlignment = TextAlignment.Center;
                titleLabelWindDirection.Text = FontAwesome.FALocationArrow;
                titleLabelWindDirection.AltText = wetter.Winddirectionname;
                titleLabelWindDirection.WidthRequest = titleLabelWindDirection.CustomFontSize;
                // Same rotation rule: Winddirection 45 gives 180, outside both anchor bands, so
                // AnchorY keeps its default.
                titleLabelWindDirection.Rotation = wetter.Winddirection + 135;
                // The two bands cover only directions near 0 and near 180.
                if (titleLabelWindDirection.Rotation > 113 && titleLabelWindDirection.Rotation < 157)
                {
                    titleLabelWindDirection.AnchorY = 0.4;
                }
                else if (titleLabelWindDirection.Rotation > 293 && titleLabelWindDirection.Rotation < 337)
                {
                    titleLabelWindDirection.AnchorY = 0.6;
                }
                titleLabelWindDirection.Margin = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2, 0, 0, 0);
                stackRightTop.Children.Add(titleLabelWindDirection);

                StackLayout stackRightBottom = new StackLayout
                {
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                // Precipitation text in the regular style, at the end edge of the bottom line.
                var titleLabelPrecipitation = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                titleLabelPrecipitation.HorizontalTextAlignment = TextAlignment.End;
                titleLabelPrecipitation.VerticalTextAlignment = TextAlignment.Center;
                titleLabelPrecipitation.Text = wetter.Precipitation.ToString() + " mm";
                stackRightBottom.Children.Add(titleLabelPrecipitation);

                var titleLabelPrecipitationDirection = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                titleLabelPrecipitationDirection.CustomFont = FontStyle.FontAwesomeSolid;
                titleLabelPrecipitationDirection.HorizontalTextAlignment = TextAlignment.End;
                titleLabelPrecipitationDirection.VerticalTextAlignment = TextAlignment.Center;
                titleLabelPrecipitationDirection.Text = FontAwesome.FATint;
                titleLabelPrecipitationDirection.AltText = wetter.Precipitationtext;
                // Reads the font size from the wind arrow label built above, so that label has to
                // be created first.
                titleLabelPrecipitationDirection.WidthRequest = titleLabelWindDirection.CustomFontSize;
                titleLabelPrecipitationDirection.Margin = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2, 0, 0, 0);
                titleLabelPrecipitationDirection.Padding = new Thickness(0, 0, titleLabelWindDirection.CustomFontSize * 0.25, 0);
                stackRightBottom.Children.Add(titleLabelPrecipitationDirection);

                stackRight.Children.Add(stackRightTop);
                stackRight.Children.Add(stackRightBottom);

                // Right stack goes into column 2; together with columns 0 and 1 the grid is
                // complete.
                stackWetter.Children.Add(stackRight, 2, 0);

                // Row is added after its header, as in loadDetailData, so order in the page
                // matches order in items.
                addContainer(ContainerType.Content, stackWetter, true, true, null, null, true);

                // Counts this row for the next grouping check.
                i++;
            }
        }
    }
}
