/*
 * Builds and returns the collapsible "change user data" panel for this partial view: a tappable
 * header row above a form grid with a salutation combo, name, address, phone and web fields, and a
 * save button. Each control is created here and stored in class fields such as gUserData,
 * comboAnredeChange, the entry fields, gridHeader and frameExpander, so other members of the
 * partial class can read and change them. Tapping the header shows or hides the form grid, and the
 * save button calls changeUserData. Colours come from ThemeColor bindings, so they follow theme
 * changes without rebuilding the panel.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using PancakeView = Xamarin.Forms.PancakeView;

namespace Gem2Go.views
{
    public partial class loginDetailView : MasterDetailView
    {
        private StackLayout GetChangeUserDataView()
        {
            StackLayout changeContent = new StackLayout
            {
                Spacing = 0,
            };

            // The returned outer container starts hidden, and nothing in this method makes it
            // visible again, so the caller or another member has to show it.
            changeContent.setIsVisible(false);

            // Two equal star columns, each 0.5 of the width. Paired fields such as first and last
            // name each take one column, and single fields span both.
            gUserData = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) }
                },

                ColumnSpacing = 10
            };

            TextLabel labelAnredeChange = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
            labelAnredeChange.CustomFont = TextLabel.FontStyle.Default;
            labelAnredeChange.Text = AppResourceTexts.frmAnrede;
            // entryUserName must already exist when this runs, because its TextFontSize is read
            // here so that this label matches the other form text size.
            labelAnredeChange.CustomFontSize = entryUserName.TextFontSize;

            // The Anrede label is handed to the combo and is also placed in the grouping grid
            // below.
            comboAnredeChange = new FilterCombo(AppResourceTexts.frmAnrede, positionReadOnly: false, showLine: false, label: labelAnredeChange, filterCombo: false);


            //Anredecombo
            List<ListBoxHelper.ListBoxEntry> comboEntryList = new List<ListBoxHelper.ListBoxEntry>();

            // The list order sets the display order, so the numeric values do not run in sequence:
            // 523 is first, then 520, 521, 522, 524, 525, 526 and 527.
            comboEntryList.Add(new ListBoxHelper.ListBoxEntry
            {
                Text = AppResourceTexts.frmAnredeKeineAuswahl,
                Value = 523
            });
            comboEntryList.Add(new ListBoxHelper.ListBoxEntry
            {
                Text = AppResourceTexts.frmAnredeHerr,
                Value = 520
            });

            comboEntryList.Add(new ListBoxHelper.ListBoxEntry
            {
                Text = AppResourceTexts.frmAnredeFrau,
                Value = 521
            });

            comboEntryList.Add(new ListBoxHelper.ListBoxEntry
            {
                Text = AppResourceTexts.frmAnredeDamenHerren,
                Value = 522
            });

            comboEntryList.Add(new ListBoxHelper.ListBoxEntry
            {
                Text = AppResourceTexts.frmAnredeFamilie,
                Value = 524
            });

            comboEntryList.Add(new ListBoxHelper.ListBoxEntry
            {
                Text = AppResourceTexts.frmAnredeVerein,
                Value = 525
            });

            comboEntryList.Add(new ListBoxHelper.ListBoxEntry
            {
                Text = AppResourceTexts.frmAnredeOrg,
                Value = 526
            });

            comboEntryList.Add(new ListBoxHelper.ListBoxEntry
            {
                Text = AppResourceTexts.frmAnredeFirma,
                Value = 527
            });

            // Assign the source only after every entry has been added, so the combo receives the
            // full list of eight.
            comboAnredeChange.ComboBoxSource = comboEntryList;
            comboAnredeChange.comboBox.ShowBorder = false;
            // Index 0 selects the first entry, the frmAnredeKeineAuswahl text with value 523, as
            // the default before any user data is loaded.
            comboAnredeChange.SelectedIndex = 0;

            //Gruppierung mit Border
            Grid AnredeLB = new Grid()
            {
                ColumnDefinitions =
                            {
                                new ColumnDefinition {Width = GridLength.Auto },
                                new ColumnDefinition {Width = GridLength.Star }

                            },
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / ((Device.RuntimePlatform == "iOS") ? 2 : 1.5), (Device.RuntimePlatform == "iOS") ? (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop) : 0, 0, (Device.RuntimePlatform == "iOS") ? (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot) : 0)
            };
            AnredeLB.SetBinding(Grid.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));

            labelAnredeChange.VerticalTextAlignment = TextAlignment.Center;
            AnredeLB.Children.Add(labelAnredeChange, 0, 0);
            AnredeLB.Children.Add(comboAnredeChange, 1, 0);
            // Wraps the salutation row in rounded corners scaled by reduzeFaktor. Clipping is on
            // so the odd-row background does not spill past the corners.
            PancakeView.PancakeView gformInputAnredeBorder = new PancakeView.PancakeView()
            {
                Border = new PancakeView.Border { Thickness = 0, Color = Color.Transparent },
                CornerRadius = (float)(10 * LayoutSettings.reduzeFaktor),
                Padding = 0,
                Content = AnredeLB,
                HasShadow = false,
                IsClippedToBounds = true
            };
            // Each new form row follows the same pattern: add a RowDefinition, then place the
            // control at RowDefinitions.Count - 1. A field added to column 1 without adding a new
            // row shares the row of the field before it. The resulting rows are salutation 0,
            // prefix title 1, first/last name 2, suffix title 3, postcode/city 4, street/house
            // number 5, phone/mobile 6, fax/web 7 and save button 8.
            gUserData.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gUserData.Children.Add(gformInputAnredeBorder, 0, gUserData.RowDefinitions.Count - 1);
            Grid.SetColumnSpan(gformInputAnredeBorder, 2);

            entryVTitel = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmVTitel };

            var gformInputVTitel = GetFormInput(entryVTitel, false, true);
            gUserData.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gUserData.Children.Add(gformInputVTitel, 0, gUserData.RowDefinitions.Count - 1);
            Grid.SetColumnSpan(gformInputVTitel, 2);


            entryVName = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmVorname };
            // Only the first-name and last-name inputs pass true as the first GetFormInput flag.
            // Every other field passes false.
            var gformInputVName = GetFormInput(entryVName, true, true);
            gUserData.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gUserData.Children.Add(gformInputVName, 0, gUserData.RowDefinitions.Count - 1);

            entryNName = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmNachname };
            var gformInputNName = GetFormInput(entryNName, true, true);
            // No RowDefinition is added here, so the last-name field goes next to the first-name
            // field in row 2, column 1.
            gUserData.Children.Add(gformInputNName, 1, gUserData.RowDefinitions.Count - 1);

            entryHTitel = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmHTitel };
            var gformInputHTitel = GetFormInput(entryHTitel, false, true);
            gUserData.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gUserData.Children.Add(gformInputHTitel, 0, gUserData.RowDefinitions.Count - 1);
            Grid.SetColumnSpan(gformInputHTitel, 2);

            entryPlz = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmPlz };
            var gformInputPlz = GetFormInput(entryPlz, false, true);
            gUserData.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gUserData.Children.Add(gformInputPlz, 0, gUserData.RowDefinitions.Count - 1);

            entryOrt = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmOrt };
            var gformInputOrt = GetFormInput(entryOrt, false, true);
            gUserData.Children.Add(gformInputOrt, 1, gUserData.RowDefinitions.Count - 1);

            entryStrasse = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmStrasse };
            var gformInputStrasse = GetFormInput(entryStrasse, false, true);
            gUserData.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gUserData.Children.Add(gformInputStrasse, 0, gUserData.RowDefinitions.Count - 1);

            entryHnr = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmHnr };
            var gformInputHnr = GetFormInput(entryHnr, false, true);
            gUserData.Children.Add(gformInputHnr, 1, gUserData.RowDefinitions.Count - 1);


            // The Telephone input type is set on the phone, mobile and fax fields, and Url on the
            // web field.
            entryTel = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmLoginTelefon, InputType = XF.Material.Forms.UI.MaterialTextFieldInputType.Telephone };

            var gformInputTel = GetFormInput(entryTel, false, true);
            gUserData.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gUserData.Children.Add(gformInputTel, 0, gUserData.RowDefinitions.Count - 1);

            entryMobil = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmMobil, InputType = XF.Material.Forms.UI.MaterialTextFieldInputType.Telephone };
            var gformInputMobil = GetFormInput(entryMobil, false, true);
            gUserData.Children.Add(gformInputMobil, 1, gUserData.RowDefinitions.Count - 1);

            entryFax = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmFax, InputType = XF.Material.Forms.UI.MaterialTextFieldInputType.Telephone };
            var gformInputFax = GetFormInput(entryFax, false, true);
            gUserData.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gUserData.Children.Add(gformInputFax, 0, gUserData.RowDefinitions.Count - 1);

            entryWeb = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmWeb, InputType = XF.Material.Forms.UI.MaterialTextFieldInputType.Url };
            var gformInputWeb = GetFormInput(entryWeb, false, true);
            gUserData.Children.Add(gformInputWeb, 1, gUserData.RowDefinitions.Count - 1);

            TorreviaButton btnSpeichern = new TorreviaButton(AppResourceTexts.lblSpeichern);
            // The lambda ignores sender and event args and calls changeUserData on every click.
            btnSpeichern.Clicked += (s, e) => changeUserData();
            gUserData.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gUserData.Children.Add(btnSpeichern, 0, gUserData.RowDefinitions.Count - 1);
            Grid.SetColumnSpan(btnSpeichern, 2);


            // The form grid starts collapsed, which matches the initial FAChevronDown on the
            // header.
            gUserData.setIsVisible(false);

            StackLayout stackLayoutOverall = new StackLayout();


            // This is the container that wraps the form grid.
            slChangeUserDataContent = new StackLayout
            {
                Spacing = 0,
                IsVisible = false
            };

            // The header has three columns: the title label fills the star column, and the user
            // icon and the chevron take auto widths at its right edge.
            gridHeader = new Grid
            {
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 10, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                ColumnSpacing = 0
            };

            lblHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
            lblHeader.Text = AppResourceTexts.lblBenutzerdatenAendern;
            lblHeader.HorizontalTextAlignment = TextAlignment.Start;
            lblHeader.VerticalTextAlignment = TextAlignment.Center;
            gridHeader.Children.Add(lblHeader, 0, 0);
            // The label, icon and chevron are removed from the accessibility tree, so a screen
            // reader reads the header as a single element with the combined name set below.
            AutomationProperties.SetIsInAccessibleTree(lblHeader, false);

            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction, null);
            imgFont.Text = FontAwesome.FAUser;
            imgFont.VerticalTextAlignment = TextAlignment.Center;
            // Both icons copy the title's font size so the header row stays visually aligned.
            imgFont.CustomFontSize = lblHeader.CustomFontSize;
            imgFont.Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0);
            gridHeader.Children.Add(imgFont, 1, 0);
            AutomationProperties.SetIsInAccessibleTree(imgFont, false);

            imgFontExpander = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction, null);
            imgFontExpander.Text = FontAwesome.FAChevronDown;
            imgFontExpander.VerticalTextAlignment = TextAlignment.Center;
            imgFontExpander.CustomFontSize = lblHeader.CustomFontSize;
            gridHeader.Children.Add(imgFontExpander, 2, 0);
            AutomationProperties.SetIsInAccessibleTree(imgFontExpander, false);

            // The accessible name is the header text followed by the sprclicktoopen text,
            // separated by a space.
            AutomationProperties.SetName(gridHeader, lblHeader.Text + " " + AppResourceTexts.sprclicktoopen);
            AutomationProperties.SetIsInAccessibleTree(gridHeader, true);

            imgFontExpander.Text = FontAwesome.FAChevronDown;

            lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            imgFont.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            gridHeader.SetBinding(Grid.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));

            // The recognizer is attached to gridHeader, so a tap anywhere in the header row
            // toggles the form.
            var tapGestureRecognizer = new TapGestureRecognizer();
            // The tap handler checks gUserData.IsVisible, then sets the chevron, the
            // gUserData visibility and AppExpander.Instance.IsExpanded. When the form is shown,
            // the handler sets IsExpanded to false, and when the form is hidden, it sets
            // IsExpanded to true.
            tapGestureRecognizer.Tapped += (s, e) =>
            {

                // gUserData.IsVisible is the only state the toggle reads, so the chevron and
                // AppExpander follow whatever visibility the grid has at tap time.
                if (gUserData.IsVisible)
                {
                    AppExpander.Instance.IsExpanded = true;
                    imgFontExpander.Text = FontAwesome.FAChevronDown;
                    gUserData.setIsVisible(false);
                }
                else
                {
                    AppExpander.Instance.IsExpanded = false;
                    imgFontExpander.Text = FontAwesome.FAChevronUp;
                    gUserData.setIsVisible(true);
                }
            };

            // gUserData sits inside slChangeUserDataContent, which is created with IsVisible =
            // false. The tap handler toggles only gUserData, so the form appears only once
            // slChangeUserDataContent has also been made visible.
            slChangeUserDataContent.Children.Add(gUserData);
            gridHeader.GestureRecognizers.Add(tapGestureRecognizer);

            AutomationProperties.SetIsInAccessibleTree(stackLayoutOverall, false);

            // Header first, then the form container, so the form opens below the header.
            stackLayoutOverall.Children.Add(gridHeader);
            stackLayoutOverall.Children.Add(slChangeUserDataContent);


            var changeContentGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { stackLayoutOverall }
            };

            AutomationProperties.SetIsInAccessibleTree(changeContentGrid, false);

            // The outer rounded frame has a 4-unit border. Unlike the salutation group, it does
            // not clip to bounds.
            frameExpander = new PancakeView.PancakeView
            {
                Border = new PancakeView.Border { Thickness = 4 },
                CornerRadius = (float)(10 * LayoutSettings.reduzeFaktor),
                Padding = 0,
                Content = changeContentGrid,
                HasShadow = false,
                IsClippedToBounds = false
            };

            // The border colour is bound to the same ColorBackgroundOdd resource as the header
            // background, so the border and the header share one colour.
            frameExpander.Border.SetBinding(PancakeView.Border.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));

            AutomationProperties.SetIsInAccessibleTree(frameExpander, false);

            // The form container gets 8 units of padding inside the frame. The outer container
            // gets 2 units, which keeps a small margin around the frame.
            slChangeUserDataContent.Padding = 8;
            changeContent.Padding = 2;
            changeContent.Children.Add(frameExpander);

            return changeContent;
        }
    }
}
