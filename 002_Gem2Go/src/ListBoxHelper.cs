/*
 * Builds drop-down pickers from a tappable label and a hidden filter list. getListBox returns a
 * grid with the current entry's text and a chevron icon, and a myListView bound to the
 * ListBoxEntry items, which the caller must place in its own layout. Tapping the label or the icon
 * shows the list. Picking an entry writes its Text into the label kept in the list's Tag and hides
 * the list again. getDefaultReminderList supplies one such item list, and the ViewCell classes
 * carry a bindable Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Gem2Go
{
    public class ListBoxHelper
    {
        /// <summary>
        /// Text is what the label and the list rows show; Value is what the caller reads back from
        /// the selected entry.
        /// </summary>
        public class ListBoxEntry
        {
            public object Value { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// Values are offsets in minutes, stored as negative numbers: "1h" is -60, a day is -1440
        /// (24 × 60) and a week is -10080 (7 × 1440). int.MinValue marks the no-reminder choice, so
        /// it cannot collide with any real offset.
        /// </summary>
        public static List<ListBoxEntry> getDefaultReminderList()
        {
            // The seventh entry comes from DeviceExtensions.OnPlatform, which picks one of three
            // candidates by platform: two give "12h" (-720) and the third gives "18h" (-1080).
            List<ListBoxEntry> reminderItems = new List<ListBoxEntry>
            {
                new ListBoxEntry { Text = "0min", Value = 0 },
                new ListBoxEntry { Text = "5min", Value = -5 },
                new ListBoxEntry { Text = "10 min", Value = -10 },
                new ListBoxEntry { Text = "15min", Value = -15 },
                new ListBoxEntry { Text = "30min", Value = -30 },
                new ListBoxEntry { Text = "1h", Value = -60 },
                DeviceExtensions.OnPlatform(new ListBoxEntry { Text = "12h", Value = -720 }, new ListBoxEntry { Text = "12h", Value = -720 }, new ListBoxEntry { Text = "18h", Value = -1080 }),
                new ListBoxEntry { Text = AppResourceTexts.lblReminderDay, Value = -1440 },
                new ListBoxEntry { Text = AppResourceTexts.lblReminderWeek, Value = -10080 },
                new ListBoxEntry { Text = AppResourceTexts.lblReminderNone, Value = int.MinValue },
            };
            return reminderItems;
        }

        /// <summary>
        /// Marks itself as a filter so hiding it also strips accessibility from sibling stack
        /// layouts and shifts it off screen, as TorreviaColletionView.IsVisible does. Tag holds the
        /// label that shows the current selection.
        /// </summary>
        public class myListView : TorreviaColletionView
        {
            public myListView()
            {
                // This is set in the constructor, before any object initializer runs, so an
                // IsVisible assignment in an initializer already takes the filter path of
                // TorreviaColletionView.
                this.usedForFilter = true;
            }

            public object Tag { get; set; }
        }

        public class ViewCellListItem : Xamarin.Forms.ViewCell
        {
            public static readonly BindableProperty TagProperty = BindableProperty.Create(nameof(Tag), typeof(object), typeof(ViewCellListItem), default(object));
            public object Tag
            {
                get { return GetValue(TagProperty); }
                set { SetValue(TagProperty, value); }
            }
        }

        public class ViewCellHeaderItem : Xamarin.Forms.ViewCell
        {
            public static readonly BindableProperty TagProperty = BindableProperty.Create(nameof(Tag), typeof(object), typeof(ViewCellListItem), default(object));
            public object Tag
            {
                get { return GetValue(TagProperty); }
                set { SetValue(TagProperty, value); }
            }
        }

        public class ViewCellLang : ViewCellListItem
        {

        }

        /// <summary>
        /// If selectedIndex is outside 0..Count-1, the label falls back to the first item's text;
        /// for example, index 5 with three items shows items[0]. Null or empty items leave the
        /// label text unset. Neither out value contains the other, so the caller has to add both to
        /// its layout.
        /// </summary>
        public static void getListBox(int selectedIndex, List<ListBoxEntry> items, out View lblDetailViewContainer, out TorreviaColletionView lvListView, bool allowLineBreak = false, string ddAltText = null, bool closeOnTapped = false, LayoutSettings.LabelLayout lblLayout = LayoutSettings.LabelLayout.LabelFilterActionLarger)
        {
            TextLabel labelSelectedItem = LayoutSettings.getLayoutLabel(lblLayout);
            labelSelectedItem.VerticalTextAlignment = TextAlignment.Center;
            labelSelectedItem.VerticalOptions = LayoutOptions.Center;
            labelSelectedItem.LineBreakMode = allowLineBreak ? LineBreakMode.TailTruncation : LineBreakMode.NoWrap;
            if (items != null)
            {
                if (selectedIndex >= 0 && selectedIndex < items.Count)
                {
                    labelSelectedItem.Text = labelSelectedItem.AltText = items[selectedIndex].Text;
                }
                else if (items.Count > 0)
                {
                    labelSelectedItem.Text = labelSelectedItem.AltText = items.FirstOrDefault().Text;
                }
            }
            // IsVisible is set through the myListView type, so the hiding setter runs. The list
            // has no parent yet, so the accessibility walk finds nothing and only the off-screen
            // shift takes effect.
            myListView lvList = new myListView
            {
                IsVisible = false,
                Tag = labelSelectedItem,

            };

            lvList.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));


            // Outside iOS, the list is sized at once to fill its AbsoluteLayout parent: bounds
            // (0,0,1,1) with AbsoluteLayoutFlags.All are proportional, meaning full width and
            // height. On iOS this happens only in the tap handler.
            if (Device.RuntimePlatform != Device.iOS)
            {
                AbsoluteLayout.SetLayoutBounds(lvList, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(lvList, AbsoluteLayoutFlags.All);
            }

            // Each row is a FilterGrid with a fixed 10-unit first column as an indent. The entry's
            // Text is bound into column 1 and centred vertically by the proportional Y of 0.5
            // inside an AbsoluteLayout.
            lvList.ItemTemplate = new DataTemplate(() =>
            {
                FilterGrid filterGrid = new FilterGrid();

                filterGrid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = 10
                });
                filterGrid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = GridLength.Auto
                });

                TextLabel name = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDropDownItem);
                name.SetBinding(Label.TextProperty, "Text");
                AbsoluteLayout.SetLayoutBounds(name, new Rectangle(0, .5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                AbsoluteLayout.SetLayoutFlags(name, AbsoluteLayoutFlags.YProportional);

                filterGrid.Children.Add(new AbsoluteLayout
                {
                    Children = {
                        name
                    }
                }, 1, 0);
                return filterGrid;
            });

            lvList.ItemsSource = items;

            // Nothing is preselected when the index is out of range, even though the label then
            // shows the first item's text.
            lvList.SelectedItem = items != null && selectedIndex >= 0 && selectedIndex < items.Count ? items[selectedIndex] : null;
            // The label update and the hide are posted to the main thread from a background task,
            // so they run after the event returns. IsVisible is reached through the myListView
            // cast, so the filter hide with its off-screen shift runs too.
            lvList.SelectionChanged += (sender, e) =>
            {
                Task.Run(() =>
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        (((myListView)sender).Tag as Label).Text = (((sender as myListView).SelectedItem) as ListBoxEntry).Text;
                        ((myListView)sender).IsVisible = false;
                    });
                });
            };

            if (closeOnTapped)
            {
                lvList.SelectionChanged += (sender, e) =>
                {
                    Task.Run(() =>
                    {
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                        {
                            (((myListView)sender).Tag as Label).Text = (((sender as myListView).SelectedItem) as ListBoxEntry).Text;
                            ((myListView)sender).IsVisible = false;
                        });

                    });
                };
            }

            // One recognizer instance is added to both the label and the whole grid.
            // CommandParameter carries the list, so the handler finds it through
            // TappedEventArgs.Parameter.
            TapGestureRecognizer tap = new TapGestureRecognizer
            {
                CommandParameter = lvList
            };

            tap.Tapped += (sender, e) =>
            {
                ((((TappedEventArgs)e).Parameter as myListView)).IsVisible = true;
                // On iOS, the full-size bounds are applied when the list is shown, and only if it
                // has an ItemsSource.
                if (Device.RuntimePlatform == Device.iOS && (((TappedEventArgs)e).Parameter as myListView).ItemsSource != null)
                {
                    AbsoluteLayout.SetLayoutBounds(lvList, new Rectangle(0, 0, 1, 1));
                    AbsoluteLayout.SetLayoutFlags(lvList, AbsoluteLayoutFlags.All);
                }
            };

            labelSelectedItem.GestureRecognizers.Add(tap);

            Grid sgl = new Grid { ColumnSpacing = 4, VerticalOptions = LayoutOptions.Center };
            sgl.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Auto
            });
            sgl.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Auto
            });

            sgl.Children.Add(labelSelectedItem, 0, 0);

            // The icon's accessible text is spriconfor, then the caller's name, then the tap hint.
            // Without a name, the generic spricon text is used instead.
            if (!string.IsNullOrEmpty(ddAltText))
            {
                ddAltText = AppResourceTexts.spriconfor + " " + ddAltText + ". " + AppResourceTexts.sprclickforselect;
            }
            else
            {
                ddAltText = AppResourceTexts.spricon + ". " + AppResourceTexts.sprclickforselect;
            }

            FontAwesomeIconTextLabel cellIcon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightListIcon);

            // IxraLio uses the solid chevron at 1.35 times the label's font size (a size of 16
            // gives 21.6) with a 5-unit bottom margin. Other builds use the circled chevron at the
            // label's own size. Width equals height in both cases.
            if (App.ApplicationRunAs == App.AppRunAs.IxraLio)
            {
                cellIcon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidListIcon);
                cellIcon.Text = FontAwesome.FAChevronDown;
                cellIcon.HeightRequest = cellIcon.CustomFontSize = labelSelectedItem.CustomFontSize * 1.35;
                cellIcon.WidthRequest = cellIcon.CustomFontSize;
                cellIcon.VerticalOptions = LayoutOptions.Center;
                cellIcon.Margin = new Thickness(0, 0, 0, 5);
            }
            else
            {
                cellIcon.Text = FontAwesome.FAChevronCircleDown;
                cellIcon.HeightRequest = cellIcon.CustomFontSize = labelSelectedItem.CustomFontSize;
                cellIcon.WidthRequest = cellIcon.CustomFontSize;
            }
            cellIcon.AltText = ddAltText;

            sgl.Children.Add(new AbsoluteLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Children = {
                    cellIcon
                }
            }, 1, 0);

            // Adding the tap to the grid as well makes the icon column open the list, not just the
            // label.
            sgl.GestureRecognizers.Add(tap);

            lblDetailViewContainer = sgl;

            // Hiding the list again on the main thread runs the filter setter a second time. By
            // then the caller may have placed the list, so SetAccessibility can find an
            // AbsoluteLayout ancestor and mark its stack layouts.
            Task.Factory.StartNew(() =>
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    lvList.IsVisible = false;
                });
            });

            lvListView = lvList;
        }

    }
}
