/*
 * Manages the list page's search bar, the back-button handling and the push reminder switches.
 * toggleSearch swaps the header for the search bar. OnBackButtonPressed closes the topmost open
 * overlay in a fixed order and returns true whenever it handled the press. getReminderPushSettings
 * saves the address keys in fields, builds a bell and switch row, and wires the switch to
 * Sw_OnSwitchStatusChanged. That handler reads the three entries selected in pushPicker (lead
 * days, hour, minute) and raises OnSwitchContent with a PushTagAdd or PushTagDel action. Every
 * switch it builds also goes into pushSwitchesList, which UpdatePushes later walks.
 */
using Gem2Go.Api.TalberexMobileApi;
using Sharpnado.Shadows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Image = Xamarin.Forms.Image;

namespace Gem2Go.views
{
    /// <seealso cref="Gem2Go.views.ViewContainer" />
    public abstract partial class MasterListView : ViewContainer
    {
        #region Methods

        /// <summary>
        /// Toggles the search.
        /// </summary>
        /// <returns></returns>
        public bool toggleSearch()
        {
            // Search can only open or close while the filter panel is hidden. If the filter is
            // visible, or the provider popup is open, the method changes nothing and returns
            // false.
            if (slSearch != null && !slFilter.IsVisible)
            {
                if (alProviderPopUp == null || !alProviderPopUp.IsVisible)
                {
                    // The entry is still focused just before the bar hides, so focus is dropped on
                    // the main thread to close the soft keyboard.
                    if (slSearch.IsVisible) //OnBackButtonPressed in android
                    {
                        Device.BeginInvokeOnMainThread(() => { entrySearch.Unfocus(); });
                    }

                    slSearch.IsVisible = !slSearch.IsVisible;
                    // The header and the area above the list are both set to the inverse of the
                    // header's current state, so they always show and hide together, opposite to
                    // the search bar.
                    gHeader.IsVisible = slBeforeList.IsVisible = !gHeader.IsVisible;
                    if (slSearch.IsVisible)
                    {
                        OnBarButtons(MainPage.BarButtons.ButtonSearchActive, true);
                    }
                    else
                    {
                        OnBarButtonsRemove(MainPage.BarButtons.ButtonSearchActive);
                    }
                    // The search title row follows the bar's new visibility. The two branches
                    // below then either focus the entry or reset the list background and clear the
                    // typed query.
                    headerTitleSearch.IsVisible = slSearch.IsVisible;

                    entrySearch.Keyboard = Keyboard.Text;
                    if (slSearch.IsVisible)
                    {
                        // Focus is queued on the main thread so it runs after the visibility
                        // change has been applied and the keyboard can open.
                        Device.BeginInvokeOnMainThread(() => { entrySearch.Focus(); });
                    }
                    else
                    {
                        slList.SetBinding(VisualElement.BackgroundColorProperty,
                            ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));

                        // Clearing the text on close means the next time search opens, it starts
                        // with an empty query.
                        entrySearch.Text = "";
                    }

                    // Height is zero before the first layout pass, so the height is only pinned
                    // once a real measured value exists.
                    if (slBeforeList.Height > 0)
                    {
                        slBeforeList.HeightRequest = slBeforeList.MinimumHeightRequest = slBeforeList.Height; //set Automatic height to fixed size to be able to animate the visibility
                    }

                    if (headerTitleSearch.Height > 0)
                    {
                        headerTitleSearch.HeightRequest = headerTitleSearch.MinimumHeightRequest = headerTitleSearch.Height; //set Automatic height to fixed size to be able to animate the visibility
                    }

                    // Returns the new visibility: true when search has just opened, false when it
                    // has just closed.
                    return slSearch.IsVisible;
                }
            }

            return false;
        }

        /// <summary>
        /// Called when Back button pressed.
        /// </summary>
        public override bool OnBackButtonPressed()
        {
            // Overlays are checked in order of precedence. The first one found open is closed and
            // the press counts as handled, so a single back press closes only one layer.
            if (alProviderPopUp != null && alProviderPopUp.IsVisible) //OnBackButtonPressed in android
            {
                // Hiding and removing the popup from the root layout are both queued to the main
                // thread. The method still returns true at once.
                Device.BeginInvokeOnMainThread(() =>
                   {
                       alProviderPopUp.IsVisible = false;
                       alRootLayout.Children.Remove(alProviderPopUp);
                   });
                return true;
            }

            // Besides closing the picker, this moves it left off-screen by the container's
            // out-of-bounds offset and removes it from the accessibility tree, so screen readers
            // skip it while it is hidden.
            if (pushPicker != null && pushPicker.picker.IsOpen)
            {
                pushPicker.picker.IsOpen = false;
                pushPicker.picker.IsVisible = false;
                pushPicker.picker.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                AutomationProperties.SetIsInAccessibleTree(pushPicker.picker, false);
                return true;
            }

            // Every open date picker is closed in one step, not just the first one found.
            if (datePickers != null && datePickers.Any(a=>a.IsOpen))
            {
                datePickers.ForEach(f =>
                {
                    f.IsOpen = false;
                });
                return true;
            }

            if (slFilter != null
                && slFilter.IsVisible)
            {
                // The filter badge is reset before the panel closes.
                SetFilterBadge(false, false);

                // Without animation, the panel is hidden and moved down at once. With animation,
                // it slides down by twice the container height over 250 ms and is hidden only when
                // the slide ends.
                if (!App.IsAnimationEnabled())
                {
                    slHeaderAndList.TranslationX = 0;
                    slFooterAction.TranslationX = 0;
                    slFilter.IsVisible = false;
                    slFilter.TranslationY = 2 * LayoutSettings.appContainerHeight;
                }
                else
                {
                    slHeaderAndList.TranslationX = 0;
                    slFooterAction.TranslationX = 0;
                    slFilter.TranslateTo(0, 2 * LayoutSettings.appContainerHeight, 250).ContinueWith(t =>
                    {
                        // ContinueWith can run off the UI thread, so the visibility change is
                        // marshalled back to the main thread.
                        Device.BeginInvokeOnMainThread(() => { slFilter.IsVisible = false; });
                    });
                }

                mapViewData mapPins = GetMapPins();
                // Map data counts as present when it has at least one pin or at least one route
                // point. A null mapViewData, or null or empty collections, count as none.
                bool anyPins = mapPins != null && ((mapPins.Pins != null && mapPins.Pins.Any()) || (mapPins.Route != null && mapPins.Route.Any()));
                // The page goes back to the map only if the map was showing and has something to
                // draw; otherwise it falls back to the list.
                toggleListAndMap(slMap.IsVisible && anyPins ? ActionType.Map : ActionType.List, true);
                return true; //very important because the mainpages with lists also check the value of OnBackButtonPressed in android
            }

            if (slSearch != null
                && slSearch.IsVisible)
            {
                // toggleSearch closes the bar here because the earlier branch already handled a
                // visible filter, so its filter guard passes.
                toggleSearch();
                return true; //very important because the mainpage itself also checks the value of OnBackButtonPressed in android
            }

            if (slMap != null
                && slMap.IsVisible
                && map != null)
            {
                // While the map is showing, the map decides whether the press is handled.
                return map.OnBackButtonPressed();
            }

            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Gets the reminder push settings.
        /// </summary>
        /// <param name="showPush">if set to <c>true</c> [show push].</param>
        /// <param name="funktionTypId">The funktion type identifier.</param>
        /// <param name="typoOnr">The typo onr.</param>
        /// <param name="hnrId">The HNR identifier.</param>
        /// <param name="strassenName">Name of the strassen.</param>
        /// <param name="hausnummer">The hausnummer.</param>
        /// <param name="pt">The pt.</param>
        /// <returns>
        /// 
        /// </returns>
        protected AbsoluteLayout getReminderPushSettings(bool showPush, int funktionTypId = int.MinValue, string typoOnr = null, string hnrId = null, string strassenName = null, string hausnummer = null, gem2go.data.sql.pushTags pt = null)
        {
            // These fields must be set before the lookup below, because its filter lambda reads
            // this.typoOnr and the related fields, not the parameters.
            this.typoOnr = typoOnr;
            this.hnrId = hnrId;
            this.strassenName = strassenName;
            this.hausnummer = hausnummer;

            // Three columns: the bell icon at auto width, the optional caption taking the
            // remaining space, and the switch at the fixed list-switch width.
            Grid grid = new Grid()
            {
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)),
                ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListSwitch)},
            },
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Auto},
                }
            };

            AbsoluteLayout abLay = new AbsoluteLayout();
            abLay.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
            abLay.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ActionRow);

            // The grid spans the full width and is centred vertically (Y = 0.5, proportional)
            // inside a row of fixed action-row height.
            AbsoluteLayout.SetLayoutBounds(grid, new Rectangle(0, .5, 1, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(grid, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);

            abLay.Children.Add(grid);

            FontAwesomeIconTextLabel imgReminder = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularActionGridIcon);
            imgReminder.Text = FontAwesome.FABell;
            imgReminder.VerticalOptions = LayoutOptions.Center;
            imgReminder.VerticalTextAlignment = TextAlignment.Center;
            imgReminder.CustomFontSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 2;
            imgReminder.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));

            StackLayout stlImgContainer = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };

            stlImgContainer.Children.Add(imgReminder);
            grid.Children.Add(stlImgContainer, 0, 0);

            ObservableCollection<object> sourceItems = new ObservableCollection<object>();

            if (showPush)
            {
                var textPush = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                textPush.Text = AppResourceTexts.lblAllePushAbonnieren;
                textPush.VerticalOptions = LayoutOptions.Center;
                textPush.VerticalTextAlignment = TextAlignment.Center;
                textPush.HorizontalOptions = LayoutOptions.Center;
                textPush.HorizontalTextAlignment = TextAlignment.Center;
                grid.Children.Add(textPush, 1, 0);
            }

            // A stored push tag matches only if all five keys are equal, including nulls: function
            // type, typo number, house-number id, street name and house number. The first match,
            // if any, decides the switch's starting state.
            var searchResult = gem2go.data.SqlDatabase.gemeindePushList(Tools.instanceConfig.Gnr).Where(x => x.FunktionTypId == funktionTypId && x.TypoOnr == this.typoOnr && x.HnrId == this.hnrId && x.StrassenName == this.strassenName && x.Hausnummer == this.hausnummer).FirstOrDefault();

            bool switchInitValue = searchResult != null;
            swPush = new PushSwitch(null) { HorizontalOptions = LayoutOptions.Center };
            // The switch starts On exactly when a matching stored tag exists.
            swPush.IsSwitchOn = switchInitValue ? gem2go.data.sql.itemBase.SwitchStatus.On : gem2go.data.sql.itemBase.SwitchStatus.Off;
            DateTime pushDate = DateTime.MinValue;

            // The stored tag's date takes priority. The pt argument is used only when no matching
            // tag exists or the stored date is unset. DateTime.MinValue means "no date".
            if (switchInitValue && searchResult.PushDate != DateTime.MinValue)
            {
                pushDate = searchResult.PushDate;
                pushDate = pushDate.ToLocalTime();
            }
            else if (pt != null && pt.PushDate != DateTime.MinValue)
            {
                pushDate = pt.PushDate;
                pushDate = pushDate.ToLocalTime();
            }

            if (pushDate != DateTime.MinValue && pushPicker != null)
            {
                sourceItems = new ObservableCollection<object>();
                // The date uses a 2000-01-01 base: whole days from the base give the lead time,
                // and the clock time gives hour and minute. Example: 2000-01-03 07:15 gives 2
                // days, hour 7, minute 15. Example: 1999-12-31 18:30 is -0.23 days, which floors
                // to -1.
                var tmp = pushDate.Subtract(new DateTime(2000, 1, 1));
                var vorlauf = pushPicker.GetVorlaufItem((int)Math.Floor(tmp.TotalDays));
                // Each picker column is added only if the picker knows that value. An unknown
                // value leaves fewer than three entries, and the switch handler then ignores
                // toggles.
                if (vorlauf != null)
                {
                    sourceItems.Add(vorlauf);
                }

                var pushHour = pushPicker.GetHourItem(pushDate.Hour);
                if (pushHour != null)
                {
                    sourceItems.Add(pushHour);
                }

                var pushMinute = pushPicker.GetMinuteItem(pushDate.Minute);
                if (pushMinute != null)
                {
                    sourceItems.Add(pushMinute);
                }

                // The three entries (lead, hour, minute) become the picker's current selection,
                // which Sw_OnSwitchStatusChanged reads back by index.
                pushPicker.SelectedItem = sourceItems;

                if (switchInitValue) //only set pushsetting in a list, if push reminder has been activated. so set all pushsettingpickers for the same items if there is a current reminder, that will be modified afterwards
                {
                    foreach (var item in CurrentListItems.Where(w => w.onrAsInt > 0)) //don't set non-objektwerte for all items, this might cause a non sensible change for a cinema program guide, that only has a single push switches per cinema
                    {
                        // Item switches are marked Disabled rather than Off, matching the state
                        // the handler sets when the overall switch is turned on.
                        item.PushSwitchStatus = gem2go.data.sql.itemBase.SwitchStatus.Disabled;
                    }
                }
            }

            // The lambda captures the parameter values at build time, so later changes to the
            // fields do not change which tag this switch writes.
            swPush.OnSwitchStatusChanged += (s, e) => Sw_OnSwitchStatusChanged(s, e, funktionTypId, typoOnr, hnrId, strassenName, hausnummer);

            TextLabel action = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailAction);
            action.LineBreakMode = LineBreakMode.NoWrap;

            action.Text = AppResourceTexts.lblAlle;
            action.HorizontalOptions = LayoutOptions.Center;

            var stlSwitchContainer = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };

            stlSwitchContainer.Children.Add(swPush);
            // Registering the switch here lets UpdatePushes find it later.
            pushSwitchesList.Add(swPush);

            // The switch container goes in the third, fixed-width column.
            grid.Children.Add(stlSwitchContainer, 2, 0);

            abLay.Padding = new Thickness
            {
                Left = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                Right = 0,
                Top = 0,
                Bottom = 0
            };

            return abLay;
        }

        /// <summary>
        /// Sw_s the on switch status changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        /// <param name="funktionTypId">The funktion type identifier.</param>
        /// <param name="typoOnr">The typo onr.</param>
        /// <param name="hnrId">The HNR identifier.</param>
        /// <param name="strassenName">Name of the strassen.</param>
        /// <param name="hausnummer">The hausnummer.</param>
        /// <returns>
        /// 
        /// </returns>
        private void Sw_OnSwitchStatusChanged(object sender, PushSwitchSwitchedEventArgs e, int funktionTypId = int.MinValue, string typoOnr = null, string hnrId = null, string strassenName = null, string hausnummer = null)
        {
            // The handler does nothing unless the picker has exactly three selected entries.
            // Otherwise no push date could be built.
            var item = pushPicker?.SelectedItem;
            if (item != null
                && item.Count == 3) //Item Vorlaufzeit, Push Stunde, Push Minute. Wir setzen immer die selben Push Zeiten. Pushzeiten fuer einzelne Veranstaltungen haben wir nicht!
            {
                var l_Pushtags = gem2go.data.SqlDatabase.gemeindePushList(Tools.instanceConfig.Gnr);

                // A switch bound to an Item is a per-object switch. A switch with no Item is the
                // overall switch from getReminderPushSettings.
                if (((PushSwitch)sender).Item != null)
                {
                    gem2go.data.sql.itemBase baseItem = (gem2go.data.sql.itemBase)((PushSwitch)sender).Item;

                    // Every list item sharing the object's onr/onrGnr pair gets the new state, so
                    // duplicate rows of the same object stay in sync.
                    foreach (gem2go.data.sql.itemBase itemBase in CurrentListItems.Where(x => x.onrAsInt.Equals(baseItem.onrAsInt) && x.onrGnrAsInt.Equals(baseItem.onrGnrAsInt)))
                    {
                        itemBase.PushSwitchStatus = e.NewState ? gem2go.data.sql.itemBase.SwitchStatus.On : gem2go.data.sql.itemBase.SwitchStatus.Off;
                    }

                    // An existing tag for the object is reused, matched on Onr and OnrGnr.
                    // Otherwise a new tag is created for the current Gnr with PushDelay 0.
                    var ginoDbEntry = l_Pushtags.Where(x => x.Onr == baseItem.onrAsInt && x.OnrGnr == baseItem.onrGnrAsInt).FirstOrDefault();

                    if (ginoDbEntry == null)
                    {
                        ginoDbEntry = new gem2go.data.sql.pushTags()
                        {
                            Gnr = Tools.instanceConfig.Gnr,
                            Onr = baseItem.onrAsInt,
                            OnrGnr = baseItem.onrGnrAsInt,
                            PushDelay = 0,
                            //PushDate handled below
                        };
                    }

                    ginoDbEntry.Bez = baseItem.Title;
                    // This reverses the encoding in getReminderPushSettings: local 2000-01-01 at
                    // the picked hour and minute, plus the lead days, converted to UTC. Example:
                    // lead -1, 18:30 gives local 1999-12-31 18:30.
                    ginoDbEntry.PushDate = new DateTime(2000, 1, 1, (int)((ListBoxHelper.ListBoxEntry)item[1]).Value, (int)((ListBoxHelper.ListBoxEntry)item[2]).Value, 0, DateTimeKind.Local).AddDays((int)((ListBoxHelper.ListBoxEntry)item[0]).Value).ToUniversalTime();

                    // The same tag object is sent for both states; only the action type tells the
                    // receiver to add or delete it.
                    OnSwitchContent(sender, new MasterDetailView.ActionLoadEventArgs { ActionValue = ginoDbEntry, TypeOfAction = e.NewState ? MasterDetailView.ActionType.PushTagAdd : MasterDetailView.ActionType.PushTagDel });
                }
                else
                {
                    foreach (gem2go.data.sql.itemBase itemBase in CurrentListItems.Where(w => w.onrAsInt > 0))
                    {
                        // When the overall switch turns on, object switches become Disabled. When
                        // it turns off, they return to Off.
                        itemBase.PushSwitchStatus = e.NewState ? gem2go.data.sql.itemBase.SwitchStatus.Disabled : gem2go.data.sql.itemBase.SwitchStatus.Off;
                    }

                    //Loeschen ist immer moeglich:
                    foreach (var group in CurrentListItems.GroupBy(x => new { x.onrAsInt, x.onrGnrAsInt, x.Title }))
                    {
                        // Any stored tag whose Onr/OnrGnr matches a distinct list object is
                        // deleted from the local database. One PushTagDel is then raised per group
                        // that had tags, carrying the last matching tag.
                        var deleteableTag = l_Pushtags.Where(x => x.Onr == group.Key.onrAsInt && x.OnrGnr == group.Key.onrGnrAsInt);

                        foreach (var tag in deleteableTag)
                        {
                            if (tag != null)
                            {
                                gem2go.data.SqlDatabase.gemeindePushTagDel(tag);
                            }
                        }

                        if (deleteableTag != null && deleteableTag.Any())
                        {
                            OnSwitchContent(sender, new MasterDetailView.ActionLoadEventArgs { ActionValue = deleteableTag.LastOrDefault(), TypeOfAction = MasterDetailView.ActionType.PushTagDel });
                        }
                    }

                    // The overall tag is keyed by the five captured values, the same keys used for
                    // the lookup in getReminderPushSettings.
                    var ginoDbEntry = l_Pushtags.Where(x => x.FunktionTypId == funktionTypId && x.TypoOnr == typoOnr && x.HnrId == hnrId && x.StrassenName == strassenName && x.Hausnummer == hausnummer).FirstOrDefault();

                    if (ginoDbEntry == null)
                    {
                        ginoDbEntry = new gem2go.data.sql.pushTags()
                        {
                            Gnr = Tools.instanceConfig.Gnr,
                            PushDelay = 0,
                            FunktionTypId = funktionTypId,
                            TypoOnr = typoOnr,
                            HnrId = hnrId,
                            StrassenName = strassenName,
                            Hausnummer = hausnummer,
                            //PushDate handled below
                        };
                    }

                    // The label is the loader caption. The street and house number are appended
                    // only when both are present, for example "Caption - Main St 5".
                    ginoDbEntry.Bez = _loaderData.Capiton;

                    if (strassenName != null && hausnummer != null)
                    {
                        ginoDbEntry.Bez += " - " + strassenName + " " + hausnummer;
                    }

                    ginoDbEntry.PushDate = new DateTime(2000, 1, 1, (int)((ListBoxHelper.ListBoxEntry)item[1]).Value, (int)((ListBoxHelper.ListBoxEntry)item[2]).Value, 0, DateTimeKind.Local).AddDays((int)((ListBoxHelper.ListBoxEntry)item[0]).Value).ToUniversalTime();

                    // For this one function type id, enabling or disabling is also logged as an
                    // analytics event tagged with the municipality name.
                    if (ginoDbEntry.FunktionTypId == 7165) //Muellpush
                    {
                        Dictionary<string, string> anlyticsProps = new Dictionary<string, string>();
                        anlyticsProps.Add("gemeinde", Tools.instanceConfig.MobileName);
                        App.LogEvent(e.NewState ? "enableMuellPush" : "disableMuellPush", anlyticsProps);
                    }

                    // This raises the add or delete for the overall tag after any per-object
                    // deletions above.
                    OnSwitchContent(sender, new MasterDetailView.ActionLoadEventArgs { ActionValue = ginoDbEntry, TypeOfAction = e.NewState ? MasterDetailView.ActionType.PushTagAdd : MasterDetailView.ActionType.PushTagDel });
                }
            }
        }

        /// <summary>
        /// Re-sends only the active switches whose push date equals a shared reference date. The
        /// first non-MinValue date found becomes the reference. Example: with dates [unset, d1,
        /// d1], the first switch matches its own unset date and is updated, the second sets the
        /// reference to d1, and the third also matches d1. Any failure is logged and swallowed.
        /// </summary>
        private void UpdatePushes()
        {
            try
            {
                var enabledSwitches = pushSwitchesList.Where(w => w.IsSwitchOn == gem2go.data.sql.itemBase.SwitchStatus.On).ToList();

                if (enabledSwitches != null)
                {
                    DateTime pushDate = DateTime.MinValue;

                    foreach (var pwItem in enabledSwitches)
                    {
                        // While the reference is still unset, each switch sets it from its own
                        // date, so leading switches without a date each match themselves.
                        if (pushDate == DateTime.MinValue)
                        {
                            pushDate = GetPushDate(pwItem);
                        }

                        if (pushDate == GetPushDate(pwItem))
                        {
                            // UpdatePush is queued on the main thread, with one call per matching
                            // switch.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                pwItem.UpdatePush();
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gem2go.data.Logger.Log("failed to update pushes: " + ex.ToString());
            }
        }

        /// <summary>
        /// Gets the push date.
        /// </summary>
        /// <param name="pwItem">The pw item.</param>
        /// <returns>
        /// 
        /// </returns>
        private DateTime GetPushDate(PushSwitch pwItem)
        {
            // The switch's Tag is expected to be a pushTags. When the Tag is null, the cast yields
            // null and the method returns MinValue.
            gem2go.data.sql.pushTags item = (gem2go.data.sql.pushTags)pwItem.Tag;

            if (item?.PushDate == null)
            {
                return DateTime.MinValue;
            }


            DateTime pushDate = item.PushDate;
            // A year after 2000 means an absolute date. It is converted to the relative form:
            // 2000-01-01 at the local hour and minute, shifted by the day difference between the
            // push day and the object's action day. Example: push on local 2024-05-09 at 18:30
            // with action on 2024-05-10 gives a difference of -1, so 1999-12-31 18:30.
            if (pushDate.Year > 2000)
            {
                pushDate = item.PushDate.ToLocalTime();
                DateTime time = new DateTime(2000, 1, 1, pushDate.Hour, pushDate.Minute, 0, DateTimeKind.Local);
                DateTime target = new DateTime(item.PushDate.ToLocalTime().Year, item.PushDate.ToLocalTime().Month, item.PushDate.ToLocalTime().Day);
                pushDate = time.AddDays(target.Subtract(new DateTime(item.ObjektAktionsDatum.ToLocalTime().Year, item.ObjektAktionsDatum.ToLocalTime().Month, item.ObjektAktionsDatum.ToLocalTime().Day)).Days);
            }
            else
            {
                // Dates in 2000 or earlier are already in the relative form and only need
                // converting to local time.
                pushDate = pushDate.ToLocalTime();
            }

            return pushDate;
        }

        /// <summary>
        /// Gets the size of the bottom spacer.
        /// </summary>
        /// <returns>
        /// 
        /// </returns>
        private double GetBottomSpacerSize()
        {
            // In kiosk landscape the bottom spacer is half a list-item height; otherwise it is one
            // top/bottom bar height.
            if (LayoutSettings.isKioskLandscape)
            {
                return LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2;
            }

            return LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar);
        }

        /// <summary>
        /// Lists the refresh.
        /// </summary>
        public void ListRefresh()
        {
            // Rebuilds the list from scratch: the old collection view is removed and a new empty
            // Items collection is created with even and odd row templates.
            slList.Children.Remove(collectionvItems);

            AlternateColorDataTemplateSelector template = new AlternateColorDataTemplateSelector();
            template.EvenTemplate = GetTemplate(true);
            template.OddTemplate = GetTemplate(false);
            Items = new ObservableCollection<gem2go.data.sql.itemBase>();

            // The change handler is attached before Items is assigned as ItemsSource, so additions
            // after this point are observed.
            Items.CollectionChanged += Items_CollectionChanged;
            ItemsSource = Items;

            InitCollectionView(template, true);

            // The new view is inserted at index 0 so it sits above any other children of slList.
            slList.Children.Insert(0, collectionvItems);

            collectionvItems.IsVisible = true;

            // Forcing layout makes the container measure the newly inserted view right away.
            slList.ForceLayout();
        }

        /// <summary>
        /// Invokes event SwitchList.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnSwitchList(object sender, ListSwitchEventArgs e)
        {
            // The event is raised only when there are subscribers, and sender and args are passed
            // through unchanged.
            if (SwitchList != null)
            {
                SwitchList(sender, e);
            }
        }

        /// <summary>
        /// Sets the badge count.
        /// </summary>
        /// <param name="badgeCount">The badge count.</param>
        private void SetBadgeCount(int badgeCount)
        {
            if (lblBadge != null)
            {
                // All badge updates run on the main thread, so callers may come from background
                // threads.
                Device.BeginInvokeOnMainThread(() =>
                    {
                        lblBadge.Value = badgeCount;
                        // Counts above 9 show as "9+" (for example 12 → "9+"). A count of zero or
                        // less hides the badge, while Value still holds the exact number.
                        lblBadge.Text = badgeCount > 9 ? "9+" : badgeCount.ToString();
                        lblBadge.IsVisible = badgeCount > 0;

                        if (Tools.IsBonusWorld && imgFontFilter != null)
                        {
                            // Only when Tools.IsBonusWorld is set, the filter icon colour switches
                            // between the active and inactive filter colours depending on whether
                            // the count is positive.
                            imgFontFilter.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(badgeCount > 0 ? "ColorHighlightFilterAction" : "ColorHighlightFilterInaktiv"));
                        }
                    });
            }
        }

        /// <summary>
        /// Initializes the collection view.
        /// </summary>
        /// <param name="template">The template.</param>
        /// <param name="setRowHeight">if set to <c>true</c> [set row height].</param>
        private void InitCollectionView(AlternateColorDataTemplateSelector template, bool setRowHeight)
        {
            // A fresh view is created on each call, replacing the reference held in
            // collectionvItems. ListRefresh removes the old one from the layout first.
            collectionvItems = new TorreviaColletionView(setRowHeight)
            {
                ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical),
                BackgroundColor = Color.Transparent,
            };

            collectionvItems.SelectionChanged += (sender, e) =>
            {
                // Clearing SelectedItem below fires SelectionChanged again with null, so this
                // check stops that second event from opening content.
                if (collectionvItems.SelectedItem != null)
                {
                    // Selection is turned into an ItemTappedEventArgs (group and item both set to
                    // the selected object, index 0) so the existing tap handling in
                    // DoSwitchContent can be reused.
                    ItemTappedEventArgs args = new ItemTappedEventArgs(collectionvItems.SelectedItem, collectionvItems.SelectedItem, 0);
                    DoSwitchContent(sender, args);
                    // Clearing the selection lets the same row be tapped again and fire another
                    // SelectionChanged.
                    collectionvItems.SelectedItem = null;
                }
            };

            collectionvItems.ItemTemplate = template;
            // The footer is a one-item collection holding a text item; GetFooterTemplate decides
            // how it renders.
            collectionvItems.Footer = new ObservableCollection<gem2go.data.sql.itemBase>() { new gem2go.data.sql.textItem() { Text = "Footer" } };
            collectionvItems.FooterTemplate = GetFooterTemplate();
        }
        #endregion
    } //class: MasterListView
} //namespace: Gem2Go.views
