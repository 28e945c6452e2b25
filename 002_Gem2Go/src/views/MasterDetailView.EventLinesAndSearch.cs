/*
 * Builds the event rows, the search bar and the back-button handling for the master/detail view.
 * Each event row can carry a PushSwitch whose tag is a pushTags record. Toggling the switch reads
 * the three-part selection of the shared pushPicker (day offset, hour, minute), writes the
 * resulting reminder time into the tag, and then raises OnSwitchContent. The first row whose tag
 * is already saved sets the picker from that tag and flips pushTimeSet, so later rows leave the
 * picker alone. OnBackButtonPressed closes the topmost open overlay (popups, picker, filter panel,
 * search) one per press. getSearchBar must assign entrySearch before toggleSearch runs, because
 * toggleSearch uses that field.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using gem2go.data.json;
using gem2go.data.sql;
using Xamarin.Forms;
using static Gem2Go.views.MainPage;
using static Gem2Go.views.MasterDetailView;

namespace Gem2Go.views
{
	public abstract partial class MasterDetailView : ViewContainer
	{
		/// <summary>
		/// Splits a reminder time into the three picker selections: the whole-day offset from the
		/// year-2000 reference date, the hour and the minute. Any part the picker cannot match is
		/// left out, so the selection can hold fewer than three entries. The switch handlers below
		/// only apply a selection that holds all three.
		/// </summary>
		protected void setPushTime(DateTime dtPush)
		{
			if (pushPicker == null) return;

			// The conversion to local time happens before splitting, so the hour and minute shown
			// match the device clock.
			dtPush = dtPush.ToLocalTime();
			var selectedItems = new ObservableCollection<object>();

			var refDate = new DateTime(2000, 1, 1);
			// Math.Floor rounds toward negative infinity, which keeps times before the reference
			// date on the correct day. For example, 18:30 on the day before the reference gives
			// -0.23 days, which floors to -1, not 0.
			double DaysFromReffDate = Math.Floor(dtPush.Subtract(refDate).TotalDays);
			ListBoxHelper.ListBoxEntry dayItem = pushPicker.GetVorlaufItem((int)DaysFromReffDate);
			if (dayItem != null)
			{
				selectedItems.Add(dayItem);
			}

			ListBoxHelper.ListBoxEntry hourItem = pushPicker.GetHourItem(dtPush.Hour);
			if (hourItem != null)
			{
				selectedItems.Add(hourItem);
			}

			ListBoxHelper.ListBoxEntry minuteItem = pushPicker.GetMinuteItem(dtPush.Minute);
			if (minuteItem != null)
			{
				selectedItems.Add(minuteItem);
			}
			// Assigning a new collection replaces the whole selection; the entries are not merged
			// into the old one.
			pushPicker.SelectedItem = selectedItems;
		}

		/// <summary>
		/// Adds a content row for one event and registers its switch in pushSwitchesList. The row
		/// is added through addContainer instead of being returned.
		/// </summary>
		protected void addPushEventLine(pushTags pushTag, string vaTitle, string vaText, string linkTitle, string ort, VeranstaltungDatum[] dates, bool disabled = false)
		{
			var grid = new Grid { ColumnSpacing = 0 };
			grid.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorWhite)));
			// When App.KioskGnr is zero the row has three columns: a bell icon (auto width), the
			// text (star) and the switch (fixed ListSwitch width). Otherwise the row has a single
			// star column, and no icon or switch is added.
			if (App.KioskGnr == 0)
			{
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListSwitch) });
			}
			else
			{
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			}
			if (App.KioskGnr == 0)
			{
				var reminderTextLabel = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularActionGridIcon);
				reminderTextLabel.Text = FontAwesome.FABell;
				reminderTextLabel.VerticalOptions = LayoutOptions.Center;
				reminderTextLabel.VerticalTextAlignment = TextAlignment.Center;
				reminderTextLabel.CustomFontSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 2;
				reminderTextLabel.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorAction)));
				reminderTextLabel.Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0);
				grid.Children.Add(reminderTextLabel, 0, 0);
			}

			PushSwitch pushSwitch = null;
			var AddCalendarTextLabel = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightListIcon);
			AddCalendarTextLabel.Text = FontAwesome.FAPlusCircle;
			AddCalendarTextLabel.AltText = AppResourceTexts.sprsavetermin;
			var textLabel = new TextLabel { Text = linkTitle };

			string remindText = "";
			var lblRemindDate = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem, null, false);
			lblRemindDate.VerticalOptions = LayoutOptions.CenterAndExpand;
			lblRemindDate.LineBreakMode = LineBreakMode.WordWrap;
			lblRemindDate.IsVisible = false;

			// remindText is also captured by the switch handler's closure, so the handler reuses
			// this variable and overwrites it on each toggle.
			if (pushTag != null && App.KioskGnr == 0)
			{
				remindText = GetRemindTime(pushTag);

				if (!string.IsNullOrEmpty(remindText))
				{
					lblRemindDate.Text = remindText;
					lblRemindDate.IsVisible = true;
				}

				// This fills in the caller's pushTags object itself, so the event title sticks to
				// the tag even after this row is gone.
				if (string.IsNullOrEmpty(pushTag.Bez))
				{
					pushTag.Bez = vaTitle;
				}

				// A disabled row starts in SwitchUnknown whatever the tag holds. Otherwise a
				// positive DataRecordId means the reminder is already stored, so the switch starts
				// On; any other value starts it Off.
				pushSwitch = new PushSwitch { HorizontalOptions = LayoutOptions.End, Tag = pushTag, IsSwitchOn = disabled
						? itemBase.SwitchStatus.SwitchUnknown
						: pushTag.DataRecordId > 0 ? itemBase.SwitchStatus.SwitchOn : itemBase.SwitchStatus.SwitchOff };
				pushSwitch.OnSwitchStatusChanged += (s, e) => {
					var item = pushPicker != null ? pushPicker.SelectedItem : null;
					// The picker value is applied only when it holds exactly the day-offset, hour
					// and minute entries that setPushTime produces. With fewer, the tag's existing
					// PushDate is sent unchanged.
					if (item != null && item.Count == 3)
					{
						var tmpDate = ((pushTags)((PushSwitch)s).Tag).ObjektAktionsDatum;
						// MinValue and MaxValue are treated as "no event date", and the year-2000
						// reference day is used instead. This also keeps ToLocalTime off those
						// extreme values.
						tmpDate = tmpDate == DateTime.MinValue || tmpDate == DateTime.MaxValue ? new DateTime(2000, 1, 1) : tmpDate.ToLocalTime();
						var tag = (pushTags)((PushSwitch)s).Tag;
						// Example: an event day D, with picker entries -1, 18 and 30, gives D at
						// 18:30 local time. Adding -1 day moves it to 18:30 on the day before, and
						// that time is stored in PushDate as UTC.
						var selectedDate = new DateTime(tmpDate.Year, tmpDate.Month, tmpDate.Day, (int)((ListBoxHelper.ListBoxEntry)item[1]).Value, (int)((ListBoxHelper.ListBoxEntry)item[2]).Value, 0, DateTimeKind.Local);
						selectedDate = selectedDate.AddDays((int)((ListBoxHelper.ListBoxEntry)item[0]).Value);
						tag.PushDate = selectedDate.ToUniversalTime();
					}

					// PushDate is updated before the action is raised, so the AddToCalendar
					// handler already sees the chosen reminder time.
					OnSwitchContent(s, new ActionLoadEventArgs { ActionValue = ((PushSwitch)s).Tag, TypeOfAction = e.NewState ? ActionType.AddToCalendar : ActionType.RemoveFromCalendar });
					if (e.NewState)
					{
						remindText = GetRemindTime((pushTags)((PushSwitch)s).Tag);
						if (!string.IsNullOrEmpty(remindText))
						{
							// Label updates are queued to the main thread, because the switch
							// event may be raised from another thread.
							Device.BeginInvokeOnMainThread(() => {
								lblRemindDate.Text = remindText;
								lblRemindDate.IsVisible = true;
							});
						}
					}
					else
					{
						Device.BeginInvokeOnMainThread(() => {
							lblRemindDate.Text = "";
							lblRemindDate.IsVisible = false;
						});
					}
				};

				// Only the first stored tag seeds the shared picker. After that, pushTimeSet stops
				// later rows from overwriting what the user sees.
				if (pushTag.DataRecordId > 0 && !pushTimeSet)
				{
					var pushTime = pushTag.PushDate;
					if (pushTime.Year > 2000)
					{
						pushTime = pushTag.PushDate.ToLocalTime();
						pushTime = new DateTime(2000, 1, 1, pushTime.Hour, pushTime.Minute, 0, DateTimeKind.Local);
						// This rebuilds the offset form that setPushTime expects. The hour and
						// minute go onto the reference day, and the number of days between the
						// push date and the event date is added. A push at 18:30 the day before
						// the event becomes reference minus one day at 18:30, which setPushTime
						// reads as offset -1, hour 18, minute 30. Push dates in or before 2000 are
						// passed through unchanged.
						pushTime = pushTime.AddDays(pushTag.PushDate.ToLocalTime().Date.Subtract(new DateTime(pushTag.ObjektAktionsDatum.ToLocalTime().Year, pushTag.ObjektAktionsDatum.ToLocalTime().Month, pushTag.ObjektAktionsDatum.ToLocalTime().Day)).Days);
					}
					setPushTime(pushTime);
					pushTimeSet = true;
				}
			}

			// Events with more than one date get an extra lblTerminserie heading, and the title is
			// shown below it in the smaller sub-item style.
			if (dates.Length > 1)
			{
				var innerStack = new StackLayout { Orientation = StackOrientation.Vertical };
				var lblDate = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
				lblDate.Text = AppResourceTexts.lblTerminserie;
				innerStack.Children.Add(lblDate);
				LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem, textLabel);
				textLabel.LineBreakMode = LineBreakMode.WordWrap;
				innerStack.Children.Add(textLabel);
				innerStack.Children.Add(lblRemindDate);
				// In kiosk layout there is only column 0, so the text moves there.
				grid.Children.Add(innerStack, App.KioskGnr > 0 ? 0 : 1, 0);
			}
			else
			{
				var innerStack = new StackLayout { Orientation = StackOrientation.Vertical };
				LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem, textLabel);
				textLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
				textLabel.LineBreakMode = LineBreakMode.WordWrap;
				innerStack.Children.Add(textLabel);
				innerStack.Children.Add(lblRemindDate);
				grid.Children.Add(innerStack, App.KioskGnr > 0 ? 0 : 1, 0);
			}

			// The switch is placed in column 2, which exists only in the non-kiosk layout;
			// pushSwitch stays null otherwise.
			if (pushSwitch != null)
			{
				grid.Children.Add(pushSwitch, 2, 0);
				pushSwitchesList.Add(pushSwitch);
			}

			addContainer(ContainerType.Content, grid, true, true);
		}

		/// <summary>
		/// A variant of addPushEventLine that returns the grid for the caller to place. It uses two
		/// columns (text and switch) and no bell icon. Its reminder label is always visible and
		/// shows lblNoReminderSet when no reminder time is known.
		/// </summary>
		protected Grid addCalendarEventLine(pushTags pushTag, string vaTitle, string vaText, string linkTitle, string ort, VeranstaltungDatum[] dates, bool disabled = false)
		{
			var grid = new Grid { ColumnSpacing = 0 };
			if (App.KioskGnr == 0)
			{
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListSwitch) });
			}
			else
			{
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			}

			PushSwitch pushSwitch = null;
			var AddCalendarTextLabel = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightListIcon);
			AddCalendarTextLabel.Text = FontAwesome.FAPlusCircle;
			AddCalendarTextLabel.AltText = AppResourceTexts.sprsavetermin;
			var textLabel = new TextLabel { Text = linkTitle };

			// Unlike addPushEventLine, this label starts with the "no reminder" text, and
			// switching Off restores that text instead of hiding the label.
			string remindText = AppResourceTexts.lblNoReminderSet;
			var lblRemindDate = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem, null, false);
			lblRemindDate.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorActionBarText)));
			lblRemindDate.Text = remindText;
			lblRemindDate.VerticalOptions = LayoutOptions.CenterAndExpand;
			lblRemindDate.LineBreakMode = LineBreakMode.WordWrap;
			lblRemindDate.IsVisible = true;

			// The tag handling matches addPushEventLine: the title is filled in, the initial
			// switch state comes from DataRecordId and disabled, and the first stored tag seeds
			// the picker. The switch here is given ColorActionBarText.
			if (pushTag != null && App.KioskGnr == 0)
			{
				remindText = GetRemindTime(pushTag);
				if (!string.IsNullOrEmpty(remindText))
				{
					lblRemindDate.Text = remindText;
				}

				if (string.IsNullOrEmpty(pushTag.Bez))
				{
					pushTag.Bez = vaTitle;
				}

				pushSwitch = new PushSwitch(ThemeColor.Instance.ColorActionBarText) { HorizontalOptions = LayoutOptions.End, Tag = pushTag, IsSwitchOn = disabled
						? itemBase.SwitchStatus.SwitchUnknown
						: pushTag.DataRecordId > 0 ? itemBase.SwitchStatus.SwitchOn : itemBase.SwitchStatus.SwitchOff };
				// This handler follows the same steps as in addPushEventLine: apply the complete
				// picker selection to PushDate, raise the calendar action, then update the label
				// on the main thread.
				pushSwitch.OnSwitchStatusChanged += (s, e) => {
					var item = pushPicker != null ? pushPicker.SelectedItem : null;
					if (item != null && item.Count == 3)
					{
						var tmpDate = ((pushTags)((PushSwitch)s).Tag).ObjektAktionsDatum;
						tmpDate = tmpDate == DateTime.MinValue || tmpDate == DateTime.MaxValue ? new DateTime(2000, 1, 1) : tmpDate.ToLocalTime();
						var tag = (pushTags)((PushSwitch)s).Tag;
						var selectedDate = new DateTime(tmpDate.Year, tmpDate.Month, tmpDate.Day, (int)((ListBoxHelper.ListBoxEntry)item[1]).Value, (int)((ListBoxHelper.ListBoxEntry)item[2]).Value, 0, DateTimeKind.Local);
						selectedDate = selectedDate.AddDays((int)((ListBoxHelper.ListBoxEntry)item[0]).Value);
						tag.PushDate = selectedDate.ToUniversalTime();
					}

					OnSwitchContent(s, new ActionLoadEventArgs { ActionValue = ((PushSwitch)s).Tag, TypeOfAction = e.NewState ? ActionType.AddToCalendar : ActionType.RemoveFromCalendar });
					if (e.NewState)
					{
						remindText = GetRemindTime((pushTags)((PushSwitch)s).Tag);
						if (!string.IsNullOrEmpty(remindText))
						{
							Device.BeginInvokeOnMainThread(() => {
								lblRemindDate.Text = remindText;
							});
						}
					}
					else
					{
						Device.BeginInvokeOnMainThread(() => {
							lblRemindDate.Text = AppResourceTexts.lblNoReminderSet;
						});
					}
				};

				if (pushTag.DataRecordId > 0 && !pushTimeSet)
				{
					var pushTime = pushTag.PushDate;
					if (pushTime.Year > 2000)
					{
						pushTime = pushTag.PushDate.ToLocalTime();
						pushTime = new DateTime(2000, 1, 1, pushTime.Hour, pushTime.Minute, 0, DateTimeKind.Local);
						pushTime = pushTime.AddDays(pushTag.PushDate.ToLocalTime().Date.Subtract(new DateTime(pushTag.ObjektAktionsDatum.ToLocalTime().Year, pushTag.ObjektAktionsDatum.ToLocalTime().Month, pushTag.ObjektAktionsDatum.ToLocalTime().Day)).Days);
					}
					setPushTime(pushTime);
					pushTimeSet = true;
				}
			}

			// Only the reminder label is placed in the stack; it sits in column 0 beside the
			// switch column.
			var innerStack = new StackLayout { Orientation = StackOrientation.Vertical };
			LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem, textLabel);
			textLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
			textLabel.LineBreakMode = LineBreakMode.WordWrap;
			innerStack.Children.Add(lblRemindDate);
			grid.Children.Add(innerStack, 0, 0);

			if (pushSwitch != null)
			{
				grid.Children.Add(pushSwitch, 1, 0);
				pushSwitchesList.Add(pushSwitch);
			}

			// The caller adds the returned grid to the layout; pushSwitchesList already holds its
			// switch.
			return grid;
		}

		/// <summary>
		/// Maps 1 through 7 to the lblSonntag through lblSamstag texts. Any other number returns an
		/// empty string.
		/// </summary>
		protected string TextDayLong(int DayNr)
		{

			switch (DayNr)
			{
				case 1:
					return AppResourceTexts.lblSonntag;
				case 2:
					return AppResourceTexts.lblMontag;
				case 3:
					return AppResourceTexts.lblDienstag;
				case 4:
					return AppResourceTexts.lblMittwoch;
				case 5:
					return AppResourceTexts.lblDonnerstag;
				case 6:
					return AppResourceTexts.lblFreitag;
				case 7:
					return AppResourceTexts.lblSamstag;
				default:
					return "";
			}

		}

		/// <summary>
		/// Closes one overlay per press and returns true to consume the press. The order is:
		/// provider popup, overlay popup, open picker, filter panel, search view. If none of these
		/// is open, the base behaviour runs.
		/// </summary>
		public override bool OnBackButtonPressed()
		{
			if (alProviderPopUp != null && alProviderPopUp.IsVisible)
			{
				Device.BeginInvokeOnMainThread(() => {
					alProviderPopUp.IsVisible = false;
					alRootLayout.Children.Remove(alProviderPopUp);
				});
				return true;
			}
			// The removal is queued to the main thread from a task, and true is returned right
			// away, before the overlay is actually gone.
			if (overlayPopUp != null && overlayPopUp.IsVisible)
			{
				Task.Run(() => {
					Device.BeginInvokeOnMainThread(() => {
						overlayPopUp.IsVisible = false;
						alRootLayout.Children.Remove(overlayPopUp);
					});
				});
				return true;
			}
			if (pushPicker != null && pushPicker.picker.IsOpen)
			{
				pushPicker.picker.IsOpen = false;
				return true;
			}
			// Closing the filter panel first recounts the active filters for the badge and closes
			// every dropdown.
			if (slFilter != null && slFilter.IsVisible)
			{
				if (slFilterContent != null && slFilterContent.Children != null && slFilterContent.Children.Any())
				{
					int badgeCount = 0;
					foreach (View v in slFilterContent.Children)
					{
						// The search goes two Grid levels deep to reach each FilterCombo.
						// GetType() compares exact types, so subclasses of Grid or FilterCombo are
						// skipped.
						if (v.GetType() == typeof(Grid))
						{
							if (((Grid)v).Children != null)
							{
								foreach (View iv in ((Grid)v).Children)
								{
									if (iv.GetType() == typeof(Grid))
									{
										if (((Grid)iv).Children != null)
										{
											foreach (View fc in ((Grid)iv).Children)
											{
												if (fc.GetType() == typeof(FilterCombo))
												{
													// A multiselect combo adds one per selected item. A
													// single-select combo adds one only if its value
													// parses as an integer greater than zero, so a zero
													// or non-numeric value counts as "no filter".
													if (((FilterCombo)fc).IsMultiselect)
													{
														var tmp = ((FilterCombo)fc).SelectedItems;
														if(tmp != null)
															badgeCount += tmp.Count;
													}
													else
													{
														int tmpVal;
														if (((FilterCombo)fc).SelectedItem != null && int.TryParse(((FilterCombo)fc).SelectedItem.Value.ToString(), out tmpVal))
														{
															if (tmpVal > 0)
																badgeCount++;
														}
													}
													((FilterCombo)fc).IsDropDownOpen = false;
												}
											}
										}
									}
								}
							}
						}
						else if (v.GetType() == typeof(FilterCombo))
						{
							((FilterCombo)v).IsDropDownOpen = false;
						}
					}
					if(lblBadge != null)
					{
						Device.BeginInvokeOnMainThread(() => {
							lblBadge.Value = badgeCount;
							// Example: a multiselect with 3 items plus a single-select set to 5
							// gives 4. Ten or more show as "9+", and a count of zero hides the
							// badge.
							lblBadge.Text = (badgeCount > 9 ? "9+" : badgeCount.ToString());
							lblBadge.IsVisible = badgeCount > 0;
						});
					}
				}

				// Either branch moves the panel down by twice the container height and restores
				// accessibility on slMain. With animation enabled, the panel slides over 250 ms
				// and is hidden only after the slide ends.
				if (!App.IsAnimationEnabled.Invoke())
				{
					slMain.RemoveAccessibility = false;
					slFilter.IsVisible = false;
					slFilter.TranslationY = 2 * LayoutSettings.appContainerHeight;
				}
				else
				{
					slMain.RemoveAccessibility = false;
					slFilter.TranslateTo(0, 2 * LayoutSettings.appContainerHeight, 250).ContinueWith(t => {
						Device.BeginInvokeOnMainThread(() => {
							slFilter.IsVisible = false;
						});
					});
				}
				return true;
			}

			// toggleSearch hides the search view here, because it is already visible.
			if (slSearchView != null && slSearchView.IsVisible)
			{
				toggleSearch();
				return true;
			}

			return base.OnBackButtonPressed();
		}

		#region Search

		/// <summary>
		/// Builds the search row, with the entry in a star column and a clear icon in a fixed-width
		/// column. It also assigns the entrySearch field and hooks its TextChanged to
		/// EntrySearch_TextChanged.
		/// </summary>
		protected View getSearchBar()
		{
			Grid grid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };

			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListWidthIcons) });
			grid.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0);

			entrySearch = new EntryRender();
			entrySearch.SetBinding(Entry.TextColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorBlack)));
			entrySearch.Placeholder = AppResourceTexts.suchenNach;
			entrySearch.TextChanged += EntrySearch_TextChanged;

			AbsoluteLayout innerLayoutSearch = new AbsoluteLayout { Padding = 0, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
			// The width is 0.99 of the absolute layout (proportional), while the height is sized
			// automatically.
			AbsoluteLayout.SetLayoutBounds(entrySearch, new Rectangle(0, 0, 0.99, AbsoluteLayout.AutoSize));
			AbsoluteLayout.SetLayoutFlags(entrySearch, AbsoluteLayoutFlags.WidthProportional);
			innerLayoutSearch.Children.Add(entrySearch);

			grid.Children.Add(innerLayoutSearch, 0, 0);

			AbsoluteLayout innerLayoutIcon = new AbsoluteLayout();
			AbsoluteLayout.SetLayoutBounds(innerLayoutIcon, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(innerLayoutIcon, AbsoluteLayoutFlags.All);

			var clearTextLabel = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightListIconLarge);
			clearTextLabel.Text = FontAwesome.FATimesCircle;
			clearTextLabel.AltText = AppResourceTexts.sprcleartextfield;
			AbsoluteLayout.SetLayoutBounds(clearTextLabel, new Rectangle(1, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			AbsoluteLayout.SetLayoutFlags(clearTextLabel, AbsoluteLayoutFlags.PositionProportional);

			// Below full scale, the entry gets an explicit width: the scaled container width minus
			// 20 times the factor, minus twice the icon's font size. For example, a factor of 0.8
			// subtracts 16 plus twice that size.
			if (LayoutSettings.reduzeFaktor < 1)
			{
				entrySearch.WidthRequest = LayoutSettings.appContainerWidthCurrentWithFaktor - 4 * (5 * LayoutSettings.reduzeFaktor) - 2 * clearTextLabel.CustomFontSize;
			}

			innerLayoutIcon.Children.Add(clearTextLabel);

			TapGestureRecognizer clearButtonRecognizer = new TapGestureRecognizer();
			// Clearing the text raises TextChanged as usual. Focus is then requested again on the
			// main thread so the user can keep typing.
			clearButtonRecognizer.Tapped += (s, e) => {
				entrySearch.Text = "";
				Device.BeginInvokeOnMainThread(() => {
					entrySearch.Focus();
				});
			};
			innerLayoutIcon.GestureRecognizers.Add(clearButtonRecognizer);
			grid.Children.Add(innerLayoutIcon, 1, 0);

			StackLayout myStackLayout = new StackLayout { Spacing = 0 };
			myStackLayout.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorWhite)));
			myStackLayout.Children.Add(grid);
			myStackLayout.Children.Add(LayoutSettings.getLayoutLine());
			myStackLayout.MinimumHeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.SearchStack);
			return myStackLayout;
		}

		/// <summary>
		/// Flips the search view and returns its new visibility, or false when the view has no
		/// search view. It relies on entrySearch having been created by getSearchBar.
		/// </summary>
		public virtual bool toggleSearch()
		{
			if (slSearchView != null)
			{
				// Focus is released before the view is hidden, so the keyboard is dismissed.
				if (slSearchView.IsVisible)
				{
					Device.BeginInvokeOnMainThread(() => {
						entrySearch.Unfocus();
					});
				}
				// slSearchView and alSlSearch are always set to the same visibility.
				slSearchView.IsVisible = alSlSearch.IsVisible = !slSearchView.IsVisible;
				if (slSearchView.IsVisible)
				{
					Device.BeginInvokeOnMainThread(() => {
						entrySearch.Focus();
					});
					// The text is cleared both when opening and when closing, so each search
					// session starts empty. The active search button is added or removed to match.
					entrySearch.Text = "";
					OnBarButtons(BarButtons.ButtonSearchActive, true);
				}
				else
				{
					entrySearch.Text = "";
					OnBarButtonsRemove(BarButtons.ButtonSearchActive);
				}
				return slSearchView.IsVisible;
			}
			return false;
		}

		/// <summary>
		/// Empty here; being virtual, a derived view can override it to react to each text change
		/// in entrySearch.
		/// </summary>
		protected virtual void EntrySearch_TextChanged(object sender, TextChangedEventArgs e)
		{
		}

		#endregion
	}
}
