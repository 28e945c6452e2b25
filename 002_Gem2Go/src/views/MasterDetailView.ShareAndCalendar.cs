/*
 * Handles part of the master/detail page: showing the filter panel, reloading multiselect filter
 * combos on iOS, building a share URL for the current detail, and the flow for saving an
 * appointment to a calendar. getShareLink may block on a server lookup to choose the domain when
 * the detail's Gnr differs from the connection's. SaveCalendar branches by platform: WPF and UWP
 * pass the action straight to OnSwitchContent, and other platforms show a calendar picker overlay.
 * That overlay is built once and kept in overlayPopUp; later calls only re-show it. The calls
 * share the current action through btnSaveCalenderOK.CommandParameter, and the OK handler reads it
 * from there.
 */
using Gem2Go.Contracts;
using gem2go.data;
using gem2go.data.json;
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public abstract partial class MasterDetailView : ViewContainer
    {
        /// <summary>
        /// Makes the filter panel visible and sets RemoveAccessibility on slMain; only the way
        /// slFilter reaches TranslationY 0 depends on whether animations are enabled.
        /// </summary>
        private void ShowFilter()
        {
            if(!App.IsAnimationEnabled())
            {
                // No animation runs, so the final position is set directly.
                slFilter.TranslationY = 0;
                slFilter.IsVisible = true;
                slMain.RemoveAccessibility = true;
            }
            else
            {
                // Visibility is set before the translation starts so the slide itself can be seen.
                slFilter.IsVisible = true;
                slMain.RemoveAccessibility = true;
                // ContinueWith with an empty body means nothing waits for the animation to finish;
                // the method returns right away.
                slFilter.TranslateTo(0, 0).ContinueWith(t => { });
                
            }
        }
        /// <summary>
        /// Only on iOS, walks exactly three levels: children of slFilterContent, then Grid, then
        /// Grid, then FilterCombo. Only multiselect FilterCombos at that depth get ReloadValues.
        /// </summary>
        private void ReloadMultiselectDD()
        {
            if(Device.RuntimePlatform == Device.iOS 
                && slFilterContent != null && slFilterContent.Children != null && slFilterContent.Children.Any())
            {
                foreach (var child in slFilterContent.Children)
                {
                    // GetType compared with typeof is an exact match, so subclasses of Grid are
                    // not descended into.
                    if (child.GetType() == typeof(Grid) && ((Grid)child).Children != null)
                    {
                        foreach(var innerChild in ((Grid)child).Children)
                        {
                            if (innerChild.GetType() == typeof(Grid) && ((Grid)innerChild).Children != null)
                            {
                                foreach (var innerInnerChild in ((Grid)innerChild).Children)
                                {
                                    // Combos nested at any other depth, or subclasses of
                                    // FilterCombo, are not reached.
                                    if (innerInnerChild.GetType() == typeof(FilterCombo) && ((FilterCombo)innerInnerChild).IsMultiselect)
                                    {
                                        ((FilterCombo)innerInnerChild).ReloadValues();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds domain + "app/{Funktion}/{DetailOnr}/{gnr}/{SprachId}", where gnr is DetailOnrGnr
        /// when positive, else connection.Gnr.
        /// </summary>
        public virtual string getShareLink()
        {            
            // The domain is looked up on the server only when the connection is not a shell,
            // DetailOnrGnr is positive and it differs from connection.Gnr.
            if(!App.IsShell(connection.Gnr) && _loaderData.DetailOnrGnr > 0 && _loaderData.DetailOnrGnr != connection.Gnr)
            {
                // The lookup runs in a task, but reading Result below blocks the caller until it
                // completes, so the method stays synchronous.
                var domainTask = Task<string>.Factory.StartNew(() => {
                    var kTask = (connection.getDataList<jsonGmdKonfig>("getdomain", new KeyValuePair<string, string>("onrgnr", _loaderData.DetailOnrGnr.ToString())));
                    var _kData = kTask.Result;
                    // A domain is used only when exactly one record comes back with a non-empty
                    // domain; null, zero or several records, or an empty domain, fall back to
                    // Tools.instanceRootDomain.
                    if(_kData != null && _kData.Count == 1 && !String.IsNullOrEmpty(_kData[0].domain))
                    {
                        return _kData[0].domain;
                    }
                    else
                    {
                        return Tools.instanceRootDomain;
                    }
                });
                // This branch requires DetailOnrGnr > 0, so the ternary always picks DetailOnrGnr
                // here. Example: Funktion 3, DetailOnr 42, DetailOnrGnr 7, SprachId 1 gives domain
                // + "app/3/42/7/1".
                return domainTask?.Result + "app/" + _loaderData.Funktion.ToString() + "/" + _loaderData.DetailOnr.ToString() + "/" + (_loaderData.DetailOnrGnr > 0 ? _loaderData.DetailOnrGnr : connection.Gnr).ToString() + "/" + connection.SprachId.ToString();
            } else
            {
                // Here DetailOnrGnr may be zero or less, which falls back to connection.Gnr, or
                // equal to connection.Gnr, which gives the same number either way.
                return Tools.instanceRootDomain + "app/" + _loaderData.Funktion.ToString() + "/" + _loaderData.DetailOnr.ToString() + "/" + (_loaderData.DetailOnrGnr > 0 ? _loaderData.DetailOnrGnr : connection.Gnr).ToString() + "/" + connection.SprachId.ToString();
            }
        }

        /// <summary>
        /// The -15 minute reminder is set on every call before any branch, so each path starts from
        /// that default.
        /// </summary>
        public void SaveCalendar(object sender, ActionLoadEventArgs action)
        {
            ((CalendarData)action.ActionValue).RemindTimeMinutes = -15;
            // The action is stored on the button because the Clicked handler is attached only when
            // the popup is first built; reading CommandParameter there gives the latest action,
            // not the one from the first call.
            btnSaveCalenderOK.CommandParameter = action;
            // On WPF, more than one date shows a note and stops. A null or single-date Daten falls
            // through to the next branch.
            if (Device.RuntimePlatform == Device.WPF && (((CalendarData)action.ActionValue).Daten != null && (((CalendarData)action.ActionValue).Daten).Length > 1))
            {
                App.GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, AppResourceTexts.dlgNotSupportedMultipleAppointments, App.MessageBoxButtons.Ok, null);
            } 
            else if (Device.RuntimePlatform == Device.UWP || Device.RuntimePlatform == Device.WPF)
            {
                // Desktop platforms skip the calendar picker and hand the action on directly.
                OnSwitchContent(sender, action);
            }
            else
            {
                // Other platforms need calendar read permission; if it is not granted, nothing
                // happens.
                if (App.CheckPermission(new App.AppPermission[] { App.AppPermission.CalenderRead }))
                {
                    Dictionary<string, string> calendarList = App.GetUserCalender();
                    // A null or empty calendar list also ends the call without showing anything.
                    if (calendarList != null && calendarList.Any())
                    {
                        FilterCombo combo = new FilterCombo(AppResourceTexts.lblKategorie, false, false);
                        System.Collections.Generic.List<ListBoxHelper.ListBoxEntry> values = new System.Collections.Generic.List<ListBoxHelper.ListBoxEntry>();
                        foreach (var item in calendarList)
                        {
                            // The dictionary key becomes the entry's Value, which is what gets
                            // saved as the last used calendar; the dictionary value is the shown
                            // text.
                            values.Add(new ListBoxHelper.ListBoxEntry { Value = item.Key, Text = item.Value });
                        }
                        combo.ComboBoxSource = values;


                        // The popup already exists, so it is only made visible and added back to
                        // alRootLayout on the main thread; its content from the first build stays
                        // as it was.
                        if (overlayPopUp != null)
                        {
                            Device.BeginInvokeOnMainThread(() => {
                                overlayPopUp.IsVisible = true;
                                alRootLayout.Children.Add(overlayPopUp);
                            });
                        }
                        else
                        {
                            // First build: the overlay spans the whole root, because the
                            // proportional bounds (0, 0, 1, 1) use the All flags.
                            overlayPopUp = new AbsoluteLayout
                            {
                            };
                            AbsoluteLayout.SetLayoutBounds(overlayPopUp, new Rectangle(0, 0, 1, 1));
                            AbsoluteLayout.SetLayoutFlags(overlayPopUp, AbsoluteLayoutFlags.All);

                            var closeTapGestureRecognizer = new TapGestureRecognizer();
                            FontAwesomeIconTextLabel close = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightActionClose);
                            close.Text = FontAwesome.FATimes;
                            close.CustomFontSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailHeader) / 1.3;
                            close.AltText = AppResourceTexts.sprclosewindow;
                            // Closing hides the overlay and removes it from alRootLayout; Task.Run
                            // followed by BeginInvokeOnMainThread puts the UI change on the main
                            // thread.
                            closeTapGestureRecognizer.Tapped += (s, ev) =>
                            {
                                Task.Run(() => {
                                    Device.BeginInvokeOnMainThread(() => {
                                        overlayPopUp.IsVisible = false;
                                        alRootLayout.Children.Remove(overlayPopUp);
                                    });
                                });
                            };

                            var bg = new AbsoluteLayout
                            {
                                BackgroundColor = Color.Black
                            };
                            AbsoluteLayout.SetLayoutBounds(bg, new Rectangle(0, 0, 1, 1));
                            AbsoluteLayout.SetLayoutFlags(bg, AbsoluteLayoutFlags.All);                            
                            // A 0.5 opacity black layer dims the page behind the popup.
                            bg.Opacity = 0.5;


                            var slPopUp = new StackLayout
                            {
                                VerticalOptions = LayoutOptions.Center
                            };
                            slPopUp.SetBinding(StackLayout.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorWhite)));
                            // The popup is centred at proportional position 0.5, 0.5. Its width is
                            // an absolute 80% of appContainerWidth, and a height of -1 lets it
                            // size to its content.
                            AbsoluteLayout.SetLayoutBounds(slPopUp, new Rectangle(0.5, 0.5, (LayoutSettings.appContainerWidth) * 0.8, -1));
                            AbsoluteLayout.SetLayoutFlags(slPopUp, AbsoluteLayoutFlags.PositionProportional);

                            var header = new Grid
                            {
                                HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailHeader),
                                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot))
                            };
                            // The Auto column holds the title and the Star column holds the close
                            // icon, which is end-aligned in it.
                            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                            header.SetBinding(Grid.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBar)));
                            var title = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderTitle);
                            title.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
                            title.VerticalOptions = LayoutOptions.Center;
                            title.HorizontalOptions = LayoutOptions.Start;
                            title.Text = AppResourceTexts.lblSaveTermin;
                            header.Children.Add(title, 0, 0);

                            

                            close.GestureRecognizers.Add(closeTapGestureRecognizer);
                            close.AltText = AppResourceTexts.sprclosewindow;
                            AbsoluteLayout.SetLayoutBounds(close, new Rectangle(1, 0, -1, -1));
                            AbsoluteLayout.SetLayoutFlags(close, AbsoluteLayoutFlags.PositionProportional);
                            close.VerticalOptions = LayoutOptions.Center;
                            close.HorizontalOptions = LayoutOptions.End;
                            header.Children.Add(close, 1, 0);

                            var content = new StackLayout
                            {
                                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)),
                                Orientation = StackOrientation.Vertical,
                                WidthRequest = (LayoutSettings.appContainerWidth) * 0.8,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.Center
                            };

                            TextLabel textMsg;
                            textMsg = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                            textMsg.Text = AppResourceTexts.lblKalenderChoose;
                            textMsg.HorizontalOptions = LayoutOptions.Center;
                            content.Children.Add(textMsg);
                            overlayPopUp.Children.Add(bg);

                            slPopUp.Children.Add(header);
                            var scrollContent = new ScrollView { Content = content };
                            slPopUp.Children.Add(scrollContent);




                            overlayPopUp.Children.Add(slPopUp);
                            alRootLayout.Children.Add(overlayPopUp);

                            StackLayout slCombo;

                            // values was created above and is never null here, so this block
                            // always runs on the first build.
                            if (values != null)
                            {
                                slCombo = new StackLayout
                                {
                                    Padding = new Thickness(0, 0, 0, LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot))
                                };
                                slCombo.Children.Add(combo);
                                content.Children.Add(slCombo);
                                // Each selection change saves the chosen calendar's key as the
                                // LastUsedCalendar setting under id 0.
                                combo.SelectionChanged += (object s, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs ev) =>
                                {
                                    var calSel = (string)combo.SelectedItem.Value;
                                    SqlDatabase.setSetting<string>(0, gem2go.data.sql.userSetting.SettingType.LastUsedCalendar, calSel);
                                };
                                ListBoxHelper.ListBoxEntry calEntry = null;
                                // Preselection: the saved calendar if it is still in the list,
                                // otherwise the first entry. Example: saved "b" with keys "a","b"
                                // gives index 1; saved "z" gives index 0.
                                var lastUsedCal = SqlDatabase.getSetting<string>(0, gem2go.data.sql.userSetting.SettingType.LastUsedCalendar, "");
                                if (lastUsedCal != "" && values.Any(a => (string)a.Value == lastUsedCal))
                                {
                                    calEntry = values.FirstOrDefault(x => (string)x.Value == lastUsedCal);
                                } 
                                if(calEntry == null)
                                {
                                    calEntry = values.FirstOrDefault();
                                }
                                combo.SelectedIndex = combo.ComboBoxSource.IndexOf(calEntry);
                            }

                            btnSaveCalenderOK.Text = AppResourceTexts.btnOk;
                            // This handler is attached once, during the first build. It reads the
                            // action from CommandParameter so each save uses the current
                            // appointment.
                            btnSaveCalenderOK.Clicked += (s, eb) => {
                                ActionLoadEventArgs a = (ActionLoadEventArgs)btnSaveCalenderOK.CommandParameter;
                                CalendarData cdata = (CalendarData)a.ActionValue;

                                // Only Daten[0] is checked. If it starts exactly at 00:00, the
                                // reminder becomes -360 minutes instead of -15. Example: 00:00
                                // gives -360; 00:30 keeps -15.
                                if (cdata.Daten != null && cdata.Daten.Any())
                                {
                                    var date = cdata.Daten[0];
                                    if(date.dtVon.Hour == 0)
                                    {
                                        if(date.dtVon.Minute == 0)
                                        {
                                            cdata.RemindTimeMinutes = -360;
                                        }
                                    }                                    
                                }                                

                                // Hides and removes the overlay the same way the close icon does,
                                // before the action is passed on.
                                Task.Run(() => {
                                    Device.BeginInvokeOnMainThread(() => {
                                        overlayPopUp.IsVisible = false;
                                        alRootLayout.Children.Remove(overlayPopUp);
                                    });
                                });

                                // sender is the one captured when the popup was built, while the
                                // action comes from CommandParameter.
                                OnSwitchContent(sender, a);
                            };
                            // The OK button sits in its own zero-padding stack at the bottom of
                            // the popup content.
                            var divBtn = new StackLayout
                            {
                                Padding = new Thickness(0, 0, 0, 0)
                            };
                            divBtn.Children.Add(btnSaveCalenderOK);
                            content.Children.Add(divBtn);
                        }
                    }
                }                
            }

        }
    }
}
