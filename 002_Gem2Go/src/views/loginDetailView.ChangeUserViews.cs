/*
 * Builds two collapsible cards for the login detail view: one changes the login name and password,
 * the other edits the user's contact data. Each method puts a form grid inside a hidden
 * StackLayout below a tappable header, and wraps both in a PancakeView. Tapping the header either
 * collapses the card at once or loads data on a background task and then themes, fills and shows
 * the form on the main thread. Each button validates its inputs, shows the busy loader, sends the
 * form through httpConnection and reports the outcome with ShowMessageInfoSheet. The methods share
 * the stored login for httpConnection.Gnr, httpConnection.SessionId, the benutzerDaten cache, the
 * comboAnredeChange field and busyLoader.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public partial class loginDetailView : MasterDetailView
    {
        /// <summary>
        /// Returns a self-contained card for changing the login name and password. All controls are
        /// locals captured by the two handlers, so each call yields independent controls and state.
        /// Row 0 is a fixed 20-unit title row. Rows 1 to 3 hold the three inputs, and row 4 holds
        /// the button grid.
        /// </summary>
        private View createChangePasswordView()
        {
            var gTmp = new Grid
            {
                Padding = new Thickness(15, 0, 15, 50),

                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
            };
            // A text field is used as the card's title line. It takes the themed text colours and
            // gets a fixed 20-unit-high row.
            var fCurr = new TorreviaMaterialTextField(holderColor: ThemeColor.Instance, holderProperty: "ColorSecText", 
                textColor: ThemeColor.Instance, textProperty: "ColorDetailText");
            fCurr.Text = AppResourceTexts.UserlogViewTitle;
            gTmp.Children.Add(fCurr, 0, 0);

            var entryUserName = new TorreviaMaterialTextField(placeholder: AppResourceTexts.lblUserName, holderColor: ThemeColor.Instance, holderProperty: "ColorSecText", textColor: ThemeColor.Instance, textProperty: "ColorDetailText", keyboardType: Keyboard.Email);
			entryUserName.Margin = new Thickness(10, 0);
			// Pre-fills the name only when a stored login exists for the current Gnr and its
			// SessionId is non-empty. A missing login or an empty session gives "", and the ?.
			// plus ?? keep a null login from throwing.
			entryUserName.Text = ((SqlDatabase.userLoginGet(httpConnection.Gnr)?.SessionId ?? "") != "" ? SqlDatabase.userLoginGet(httpConnection.Gnr).UserName : "");
			gTmp.Children.Add(entryUserName, 0, 1);

			var entryPasswort = new TorreviaMaterialTextField(placeholder: AppResourceTexts.lblPassword, holderColor: ThemeColor.Instance, holderProperty: "ColorSecText", textColor: ThemeColor.Instance, textProperty: "ColorDetailText", isPassword: true);
			entryPasswort.Margin = new Thickness(10, 0);
			gTmp.Children.Add(entryPasswort, 0, 2);

			var entryPasswortBestaetigen = new TorreviaMaterialTextField(placeholder: AppResourceTexts.frmPasswordConfirm, holderColor: ThemeColor.Instance, holderProperty: "ColorSecText", textColor: ThemeColor.Instance, textProperty: "ColorDetailText", isPassword: true);
			entryPasswortBestaetigen.Margin = new Thickness(10, 0);
			gTmp.Children.Add(entryPasswortBestaetigen, 0, 3);

			var btnChangePassword = new TorreviaMaterialButton
			{
				Margin = new Thickness(10, 10),
				Padding = new Thickness(10, 2),
				Text = AppResourceTexts.lblChangePassword,
				BackgroundProperty = ThemeColor.Instance, BackgroundPropertyName = "ColorActionBar",
				TextColorProperty = ThemeColor.Instance, TextColorPropertyName = "ColorActionBarText",
			};
			// Runs the checks in order: pattern check, then minimum length, then confirmation
			// match. Each check runs only while no earlier one has failed, so the user sees one
			// message at a time. Only after all pass does it contact the server.
			btnChangePassword.Clicked += async (s, e) =>
			{
				bool isError = false;
				// The |= operator makes all three isInputInvalid calls run even after the first
				// failure, so every field is checked in one pass. The results for the password and
				// its confirmation come back through the out variables used below.
				isError |= isInputInvalid(entryUserName, @"\w+", out _);
				isError |= isInputInvalid(entryPasswort, @"\w+", out string txtPasswort);
				isError |= isInputInvalid(entryPasswortBestaetigen, @"\w+", out string txtPasswortBestaetigen);
				if (!isError)
				{
					// Requires at least four characters. For example, "abc" has length 3 and is
					// rejected with frmPasswordToShort, while "abcd" passes to the match check. A
					// null value is treated as too short.
					if (txtPasswort == null || txtPasswort.Length < 4)
					{
						SetInputBackgroundColor(entryPasswort, "ColorRed", "White");
						SetInputBackgroundColor(entryPasswortBestaetigen, "ColorRed", "White");
						ShowMessageInfoSheet(AppResourceTexts.frmPasswordToShort, true, LoadBottomInfoSheetEventArgs.Status.Red);
						isError = true;
					}
				}

				if (!isError)
				{
					// Compares the text returned by isInputInvalid for both fields with an ordinal
					// string comparison. Example: "abcd" against "abcD" differs, so both fields
					// get the red background and frmPasswordDifferent is shown.
					if (txtPasswort == null || txtPasswort != txtPasswortBestaetigen)
					{
						SetInputBackgroundColor(entryPasswort, "ColorRed", "White");
						SetInputBackgroundColor(entryPasswortBestaetigen, "ColorRed", "White");
						ShowMessageInfoSheet(AppResourceTexts.frmPasswordDifferent, true, LoadBottomInfoSheetEventArgs.Status.Red);
						isError = true;
					}
				}

				if (isError)
				{
					return;
				}
				try
				{
					// Every branch below turns the loader off before showing its message. The
					// catch also turns it off, so the overlay does not stay up after a thrown
					// exception, though that path shows no message.
					busyLoader.setLoading(true);
					userLoging tmpUser = SqlDatabase.userLoginGet(httpConnection.Gnr);
					bool userNameChanged = false;
					if (tmpUser != null)
					{
						// The flag stays false when there is no stored login. Otherwise the
						// trimmed input is compared with the stored name. For example, " anna "
						// against "anna" counts as unchanged.
						userNameChanged = ((entryUserName.Text ?? "").Trim() != tmpUser.UserName);
					}

					// Sends the trimmed name, the trimmed password and the changed flag. The
					// caller reads only the first element of the returned list, and its status
					// decides the branch below.
					List<jsonStatusResponse> result = await httpConnection.updateUserPwd((entryUserName.Text ?? "").Trim(), (entryPasswort.Text ?? "").Trim(), userNameChanged);
					// A null result means the request gave no usable reply. It is reported with
					// the same generic error text as status -3.
					if (result == null)
					{
						busyLoader.setLoading(false);
						ShowMessageInfoSheet(AppResourceTexts.lblPasswordChangeError, true, LoadBottomInfoSheetEventArgs.Status.Red);
					}
					else if (result[0].status == -1)
					{
						busyLoader.setLoading(false);
						ShowMessageInfoSheet(AppResourceTexts.errUserExists, true, LoadBottomInfoSheetEventArgs.Status.Red);
					}
					else if (result[0].status == -2)
					{
						busyLoader.setLoading(false);
						entryPasswort.Text = "";
						entryPasswortBestaetigen.Text = "";
						ShowMessageInfoSheet(AppResourceTexts.lblPasswordChangeSuccessWithHint, true, LoadBottomInfoSheetEventArgs.Status.Green);
					}
					else if (result[0].status == -3)
					{
						busyLoader.setLoading(false);
						ShowMessageInfoSheet(AppResourceTexts.lblPasswordChangeError, true, LoadBottomInfoSheetEventArgs.Status.Red);
					}
					else if (result[0].status == -4)
					{
						busyLoader.setLoading(false);
						ShowMessageInfoSheet(result[0].response, true, LoadBottomInfoSheetEventArgs.Status.Red);
					}
					else {
						// jetzt ist alles gut, login shaden updaten
						if (tmpUser != null)
						{
							// The new session id and name are written to the stored login. The row
							// is saved with userLoginAdd and then copied to
							// httpConnection.SessionId, so later requests and the stored row carry
							// the same session.
							tmpUser.SessionId = result[0].response;
							tmpUser.UserName = entryUserName.Text;
							// lblLoggedInUser may be null when the logged-in label has not been
							// created, so the header text is only refreshed when it exists.
							if (lblLoggedInUser != null)
							{
								lblLoggedInUser.Text = AppResourceTexts.frmLoggedIn + " " + ((entryUserName.Text ?? "").Trim());
							}
							tmpUser.LastLoggedIn = DateTime.Now;
							SqlDatabase.userLoginAdd(tmpUser);
							httpConnection.SessionId = tmpUser.SessionId;
							entryPasswort.Text = "";
							entryPasswortBestaetigen.Text = "";
						}
						busyLoader.setLoading(false);
						ShowMessageInfoSheet(AppResourceTexts.lblPasswordChangeSuccess, true, LoadBottomInfoSheetEventArgs.Status.Green);
						// After a full success the current Gnr is reloaded through
						// OnGemeindeSwitch in ReloadGemeinde mode. This runs even when no stored
						// login existed and nothing local was updated.
						OnGemeindeSwitch(httpConnection.Gnr, FavoritenView.GemeindeSwitchMode.ReloadGemeinde, false, null);
					}
				}
				catch
				{
					busyLoader.setLoading(false);
				}
			};

			// The button sits in its own grid, and that grid is the element toggled with
			// setIsVisible together with the content panel when the card opens or closes.
			var gUserData = new Grid
			{
				ColumnSpacing = 1,
				RowSpacing = 1,
				Padding = 1,
				Children = {
					{ btnChangePassword, 0, 0 }
				}
			};
			gTmp.Children.Add(gUserData, 0, 4);

            // The form grid goes into row 1 of an outer grid, leaving row 0 empty above it.
            var gObenUnten = new Grid
            {
                RowSpacing = 1,
                Children = {
                { gTmp, 0, 1 }
                }
            };
            // The content starts hidden. Only the header's tap handler makes it visible, so the
            // card first appears collapsed.
            var slChangeUserDataContent = new StackLayout
			{
				Padding = 15,
				IsVisible = false,
				Children = { gObenUnten }
			};

            var lblHeader = new TextLabel
			{
				Font = Font.SystemFontOfSize(Font.Default.FontSize * 0.8),
				FontAttributes = FontAttributes.Bold,
                TextColorPropertyName = "ColorDetailText",
                Text = AppResourceTexts.UserlogViewTitle
			};
			var imgFont = new FontAwesomeIconTextLabel
			{
				Font = Font.SystemFontOfSize(Font.Default.FontSize * 0.8),
				VerticalOptions = LayoutOptions.Center,
				Text = FontAwesome.FAUser,
				HorizontalOptions = LayoutOptions.Start,
				TextColorPropertyName = "ColorDetailText"
			};
			var imgFontExpander = new FontAwesomeIconTextLabel
			{ 
				Font = Font.SystemFontOfSize(Font.Default.FontSize * 1),
				VerticalOptions = LayoutOptions.Center,
				Text = FontAwesome.FAChevronDown,
                TextColorPropertyName = "ColorDetailText"
			};
			var gridHeader = new Grid
			{
				VerticalOptions = LayoutOptions.Center,
				ColumnDefinitions = {
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
				},
				Children =
				{
					{ imgFont, 0, 0 },
					{ lblHeader, 1, 0 },
					{ imgFontExpander, 2, 0 },
				}
			};
			// The initial header and border colours match the collapsed state restored in the tap
			// handler, so a card that was never opened and one that was closed look the same.
			gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
			// Sets the accessibility name to the header text plus the "click to open" hint. The
			// tap handler switches it to the lblClickToClose text on expand and back again on
			// collapse.
			AutomationProperties.SetName(gridHeader, lblHeader.Text + " " + AppResourceTexts.sprclicktoopen);

			// The style is looked up by key in the application resources. The indexer throws if
			// "PancakeViewSubCardStyle" is not registered. The StackLayout stacks the
			// always-visible header above the collapsible content.
			var frameExpander = new Xamarin.Forms.PancakeView.PancakeView
			{
				Style = (Style)Application.Current.Resources["PancakeViewSubCardStyle"],
				Border = new Xamarin.Forms.PancakeView.Border { Thickness = 1 },
				Content = new StackLayout { Children = { gridHeader, slChangeUserDataContent } }
			};
			frameExpander.Border.SetBinding(Xamarin.Forms.PancakeView.Border.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));

			var tapGHeader = new TapGestureRecognizer();
			// The handler toggles the card. When the content is visible it collapses synchronously
			// on the UI thread and returns. Otherwise it expands through a background task so the
			// database read does not block the UI.
			tapGHeader.Tapped += (s, e) =>
				{
					if (slChangeUserDataContent.IsVisible)
					{
						// Collapsing restores the chevron and the ColorDetailText and
						// ColorBackgroundOdd bindings, the exact inverse of the expand branch. A
						// new colour on one side must be mirrored on the other.
						imgFontExpander.Text = FontAwesome.FAChevronDown;
						lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
						imgFont.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
						imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
						gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
						frameExpander.Border.SetBinding(Xamarin.Forms.PancakeView.Border.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
						slChangeUserDataContent.IsVisible = false;
						setIsVisible(gUserData, false);
						AutomationProperties.SetName(gridHeader, lblHeader.Text + " " + AppResourceTexts.sprclicktoopen);
						return;
					}
					// do this on a background thread
					_ = Task.Factory.StartNew(async () =>
					{
					  // The try covers only the work up to the dispatch. Code inside the
					  // BeginInvokeOnMainThread lambda runs later on the main thread, outside this
					  // catch.
					  try
					  {
							busyLoader.setLoading(true);
							// The stored login is read off the UI thread. A null result leaves the
							// name field empty below.
							userLoging tmpU = SqlDatabase.userLoginGet(httpConnection.Gnr);
							// back to the main thread to update UI elements
							Device.BeginInvokeOnMainThread(
							() =>
							{
								// The name field is refilled from the stored login on every
								// expand, so edits made before a collapse are discarded.
								entryUserName.Text = tmpU != null ? tmpU.UserName : "";
								imgFontExpander.Text = FontAwesome.FAChevronUp;
								lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
								imgFont.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
								imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
								// Tools.IsBonusWorld picks the header and border colour:
								// ColorBonusWeltMainColor when it is set, ColorActionBar
								// otherwise. The text colours use ColorActionBarText in both
								// cases.
								if (Tools.IsBonusWorld)
								{
									gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusWeltMainColor"));
									frameExpander.Border.SetBinding(Xamarin.Forms.PancakeView.Border.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusWeltMainColor"));
								}
								else
								{
									gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
									frameExpander.Border.SetBinding(Xamarin.Forms.PancakeView.Border.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
								}
								setIsVisible(gUserData, true);
								// lblClickToClose is a format string, and the header text goes
								// into its {0} slot. The header text is also put in front of it,
								// so the accessible name starts with the card title.
								AutomationProperties.SetName(gridHeader, lblHeader.Text + " " + string.Format(AppResourceTexts.lblClickToClose, lblHeader.Text));
								slChangeUserDataContent.IsVisible = true;
								// The loader turns off only after the content is visible, so the
								// user never sees an empty expanded card without the overlay.
								busyLoader.setLoading(false);
							});
					  }
					  catch (Exception){ busyLoader.setLoading(false); }
					}
				   );};
			gridHeader.GestureRecognizers.Add(tapGHeader);

            return frameExpander;
        }

        /// <summary>
        /// Returns a collapsible card for editing the user's contact data. The salutation combo is
        /// stored in the comboAnredeChange field, so building this view again replaces the combo
        /// that field refers to. Fetched data is cached in benutzerDaten across expansions.
        /// </summary>
        private View createChangeUserDataView()
        {
            //===================
            // benutzerdaten bearbeiten
            //===================
            var gTmp = new Grid
            {
                Padding = new Thickness(15, 0, 15, 50),
                RowSpacing = 15,
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
            };
            // A title text field in the fixed 20-unit row 0. The combo and the text inputs follow
            // in rows 1 to 13, and the save button grid goes in row 14.
            var fCurr = new TorreviaMaterialTextField(holderColor: ThemeColor.Instance, holderProperty: "ColorSecText",
                textColor: ThemeColor.Instance, textProperty: "ColorDetailText");
            fCurr.Text = AppResourceTexts.UserDataViewTitle;
            gTmp.Children.Add(fCurr, 0, 0);

            // The values 523, 524 and 525 are sent to updateUser as the salutation. The first
            // entry has empty text and is also the value sent when nothing is selected. Loaded
            // data is matched against these values to preselect an entry.
            List<ListBoxHelper.ListBoxEntry> comboEntryList = new List<ListBoxHelper.ListBoxEntry>();
            comboEntryList.Add(new ListBoxHelper.ListBoxEntry { Value = 523, Text = "" });
            comboEntryList.Add(new ListBoxHelper.ListBoxEntry { Value = 524, Text = AppResourceTexts.btnAnrede_2 });
            comboEntryList.Add(new ListBoxHelper.ListBoxEntry { Value = 525, Text = AppResourceTexts.btnAnrede_3 });

            TorreviaMaterialTextField entryVName = new TorreviaMaterialTextField(placeholder: AppResourceTexts.lblVname, holderColor: ThemeColor.Instance, holderProperty: "ColorSecText", textColor: ThemeColor.Instance, textProperty: "ColorDetailText");
            entryVName.Margin = new Thickness(10, 0);

            // The combo is built through ControlBuilder with the same theme names as the text
            // fields. The font size is copied from entryVName so the combo matches the inputs.
            // Required is false, so leaving it empty is allowed.
            ControlBuilder subControlB = new ControlBuilder(ControlBuilder.ControlType.ComboBox, ControlBuilder.LayoutType.Inline);
            subControlB.HorizontalOptions = LayoutOptions.Fill;
            subControlB.FontSize = entryVName.FontSize;
            subControlB.ComboBoxEntries = comboEntryList;
            subControlB.Required = false;
            subControlB.Title = AppResourceTexts.AntragKontaktperson;
            subControlB.Placeholder = AppResourceTexts.AntragKontaktpersonPlatzhalter;
            subControlB.HolderProperty = ThemeColor.Instance;
            subControlB.HolderPropertyName = "ColorSecText";
            subControlB.TextProperty = ThemeColor.Instance;
            subControlB.TextPropertyName = "ColorDetailText";
            subControlB.BackgroundProperty = ThemeColor.Instance;
            subControlB.BackgroundPropertyName = "ColorBackgroundOdd";
            subControlB.HeadingSubColor = ThemeColor.Instance;
            subControlB.HeadingSubColorName = "ColorDetailText";
            // Build returns a general control that is cast to FilterCombo. This builder
            // configuration must therefore keep producing a FilterCombo, or the cast throws.
            comboAnredeChange = (FilterCombo)subControlB.Build();
            gTmp.Children.Add(comboAnredeChange, 0, 1);

            gTmp.Children.Add(entryVName, 0, 2);
            TorreviaMaterialTextField entryNName = new TorreviaMaterialTextField(placeholder: AppResourceTexts.lblNname, holderColor: ThemeColor.Instance, holderProperty: "ColorSecText", textColor: ThemeColor.Instance, textProperty: "ColorDetailText");
            entryNName.Margin = new Thickness(10, 0);
            gTmp.Children.Add(entryNName, 0, 3);

            TorreviaMaterialTextField entryVTitel = new TorreviaMaterialTextField(placeholder: AppResourceTexts.lblVtitel, holderColor: ThemeColor.Instance, holderProperty: "ColorSecText", textColor: ThemeColor.Instance, textProperty: "ColorDetailText");
            entryVTitel.Margin = new Thickness(10, 0);
            gTmp.Children.Add(entryVTitel, 0, 4);
            TorreviaMaterialTextField entryHTitel = new TorreviaMaterialTextField(placeholder: AppResourceTexts.lblHtitel, holderColor: ThemeColor.Instance, holderProperty: "ColorSecText", textColor: ThemeColor.Instance, textProperty: "ColorDetailText");
            entryHTitel.Margin = new Thickness(10, 0);
            gTmp.Children.Add(entryHTitel, 0, 5);

            TorreviaMaterialTextField entryPlz = new TorreviaMaterialTextField(placeholder: AppResourceTexts.lblPlz, holderColor: ThemeColor.Instance, holderProperty: "ColorSecText", textColor: ThemeColor.Instance, textProperty: "ColorDetailText");
            entryPlz.Margin = new Thickness(10, 0);
            gTmp.Children.Add(entryPlz, 0, 6);
            TorreviaMaterialTextField entryOrt = new TorreviaMaterialTextField(placeholder: AppResourceTexts.lblOrt, holderColor: ThemeColor.Instance, holderProperty: "ColorSecText", textColor: ThemeColor.Instance, textProperty: "ColorDetailText");
            entryOrt.Margin = new Thickness(10, 0);
            gTmp.Children.Add(entryOrt, 0, 7);
            TorreviaMaterialTextField entryStrasse = new TorreviaMaterialTextField(placeholder: AppResourceTexts.lblStrasse, holderColor: ThemeColor.Instance, holderProperty: "ColorSecText", textColor: ThemeColor.Instance, textProperty: "ColorDetailText");
            entryStrasse.Margin = new Thickness(10, 0);
            gTmp.Children.Add(entryStrasse, 0, 8);
            TorreviaMaterialTextField entryHnr = new TorreviaMaterialTextField(placeholder: AppResourceTexts.lblHnr, holderColor: ThemeColor.Instance, holderProperty: "ColorSecText", textColor: ThemeColor.Instance, textProperty: "ColorDetailText");
            entryHnr.Margin = new Thickness(10, 0);
            gTmp.Children.Add(entryHnr, 0, 9);

            TorreviaMaterialTextField entryTel = new TorreviaMaterialTextField(placeholder: AppResourceTexts.lblTel, holderColor: ThemeColor.Instance, holderProperty: "ColorSecText", textColor: ThemeColor.Instance, textProperty: "ColorDetailText");
            entryTel.Margin = new Thickness(10, 0);
            // The contact fields are re-checked on every keystroke. The result is discarded, so
            // only the effect inside isInputInvalid remains. The full format checks with
            // ContactData run only when saving.
            entryTel.TextChanged += (s, e) =>
            {
                isInputInvalid(entryTel, @"\w+", out _);
            };
            gTmp.Children.Add(entryTel, 0, 10);
            TorreviaMaterialTextField entryMobil = new TorreviaMaterialTextField(placeholder: AppResourceTexts.lblMobil, holderColor: ThemeColor.Instance, holderProperty: "ColorSecText", textColor: ThemeColor.Instance, textProperty: "ColorDetailText");
            entryMobil.Margin = new Thickness(10, 0);
            entryMobil.TextChanged += (s, e) =>
            {
                isInputInvalid(entryMobil, @"\w+", out _);
            };
            gTmp.Children.Add(entryMobil, 0, 11);
            TorreviaMaterialTextField entryFax = new TorreviaMaterialTextField(placeholder: AppResourceTexts.lblFax, holderColor: ThemeColor.Instance, holderProperty: "ColorSecText", textColor: ThemeColor.Instance, textProperty: "ColorDetailText");
            entryFax.Margin = new Thickness(10, 0);
            entryFax.TextChanged += (s, e) =>
            {
                isInputInvalid(entryFax, @"\w+", out _);
            };
            gTmp.Children.Add(entryFax, 0, 12);
            TorreviaMaterialTextField entryWeb = new TorreviaMaterialTextField(placeholder: AppResourceTexts.lblWeb, holderColor: ThemeColor.Instance, holderProperty: "ColorSecText", textColor: ThemeColor.Instance, textProperty: "ColorDetailText");
            entryWeb.Margin = new Thickness(10, 0);
            entryWeb.TextChanged += (s, e) =>
            {
                isInputInvalid(entryWeb, @"\w+", out _);
            };
            gTmp.Children.Add(entryWeb, 0, 13);

            var btnSave = new TorreviaMaterialButton
            {
                Margin = new Thickness(10, 10),
                Padding = new Thickness(10, 2),
                Text = AppResourceTexts.frmSave,
                BackgroundProperty = ThemeColor.Instance, BackgroundPropertyName = "ColorActionBar",
                TextColorProperty = ThemeColor.Instance, TextColorPropertyName = "ColorActionBarText",
            };
            // Every check runs even after an earlier one fails, so all problems are collected into
            // one message. Example: an empty first name and the fax "abc" give two paragraphs,
            // each ending in a blank line.
            btnSave.Clicked += async (s, e) =>
            {
                string errMsg = "";
                bool isError = false;
                // First and last name are required through the \w+ check. A failure adds
                // frmErrorRequiredField formatted with the field's placeholder.
                if (isInputInvalid(entryVName, @"\w+", out _))
                {
                    errMsg += string.Format(AppResourceTexts.frmErrorRequiredField, entryVName.Placeholder) + "\r\n\r\n";
                    isError = true;
                }
                if (isInputInvalid(entryNName, @"\w+", out _))
                {
                    errMsg += string.Format(AppResourceTexts.frmErrorRequiredField, entryNName.Placeholder) + "\r\n\r\n";
                    isError = true;
                }
                string tmpTel = (entryTel.Text ?? "").Trim();
                // An empty optional number is accepted. A non-empty one must pass
                // ContactData.isTelefonValid. On failure the field turns red with white text, and
                // on success its normal background is restored so an old red mark is cleared.
                if (!String.IsNullOrEmpty(tmpTel) && !ContactData.isTelefonValid(tmpTel))
                {
                    errMsg += string.Format(AppResourceTexts.frmErrorTelNumber, entryTel.Placeholder) + "\r\n\r\n";
                    SetInputBackgroundColor(entryTel, "ColorRed", "White");
                    isError = true;
                }
                else
                {
                    SetInputBackgroundColor(entryTel, "ColorBackgroundOdd", null);
                }
                string tmpMobil = (entryMobil.Text ?? "").Trim();
                if (!String.IsNullOrEmpty(tmpMobil) && !ContactData.isTelefonValid(tmpMobil))
                {
                    errMsg += string.Format(AppResourceTexts.frmErrorTelNumber, entryMobil.Placeholder) + "\r\n\r\n";
                    SetInputBackgroundColor(entryMobil, "ColorRed", "White");
                    isError = true;
                }
                else
                {
                    SetInputBackgroundColor(entryMobil, "ColorBackgroundOdd", null);
                }
                string tmpFax = (entryFax.Text ?? "").Trim();
                if (!String.IsNullOrEmpty(tmpFax) && !ContactData.isTelefonValid(tmpFax))
                {
                    errMsg += string.Format(AppResourceTexts.frmErrorTelNumber, entryFax.Placeholder) + "\r\n\r\n";
                    SetInputBackgroundColor(entryFax, "ColorRed", "White");
                    isError = true;
                }
                else
                {
                    SetInputBackgroundColor(entryFax, "ColorBackgroundOdd", null);
                }
                string tmpWeb = (entryWeb.Text ?? "").Trim();
                // The web address follows the same optional rule but uses ContactData.isWebValid
                // and the frmErrorWeb text.
                if (!String.IsNullOrEmpty(tmpWeb) && !ContactData.isWebValid(tmpWeb))
                {
                    errMsg += string.Format(AppResourceTexts.frmErrorWeb, entryWeb.Placeholder) + "\r\n\r\n";
                    SetInputBackgroundColor(entryWeb, "ColorRed", "White");
                    isError = true;
                }
                else
                {
                    SetInputBackgroundColor(entryWeb, "ColorBackgroundOdd", null);
                }

                if (isError)
                {
                    if (!String.IsNullOrEmpty(errMsg))
                    {
                        ShowMessageInfoSheet(errMsg, true, LoadBottomInfoSheetEventArgs.Status.Red);
                    }
                    return;
                }
                try
                {
                    busyLoader.setLoading(true);

                    // The selected combo value is unboxed with an int cast, and 523 is the
                    // fallback when no entry is selected. All text fields are sent trimmed, and
                    // null becomes "".
                    List<jsonStatusResponse> result = await httpConnection.updateUser(
                         comboAnredeChange.SelectedItem != null ? (int)comboAnredeChange.SelectedItem.Value : 523,
                         (entryVTitel.Text ?? "").Trim(),
                         (entryVName.Text ?? "").Trim(),
                         (entryNName.Text ?? "").Trim(),
                         (entryHTitel.Text ?? "").Trim(),
                         (entryPlz.Text ?? "").Trim(),
                         (entryOrt.Text ?? "").Trim(),
                         (entryStrasse.Text ?? "").Trim(),
                         (entryHnr.Text ?? "").Trim(),
                         (entryTel.Text ?? "").Trim(),
                         (entryMobil.Text ?? "").Trim(),
                         (entryFax.Text ?? "").Trim(),
                         (entryWeb.Text ?? "").Trim()
                     );
                    // A null list or a first status of 0 or below counts as failure. Only a
                    // positive status is success.
                    if (result == null || result[0].status <= 0)
                    {
                        busyLoader.setLoading(false);
                        ShowMessageInfoSheet("Benutzerdaten konnten nicht geändert werden", true, LoadBottomInfoSheetEventArgs.Status.Red);
                    }
                    else
                    {
                        // Clearing the cache forces the next expand to fetch the user data again
                        // instead of showing the values held from before the save.
                        benutzerDaten = null;
                        busyLoader.setLoading(false);
                        ShowMessageInfoSheet("Benutzerdaten wurden erfolgreich geändert", true, LoadBottomInfoSheetEventArgs.Status.Green);
                    }
                }
                catch (Exception)
                {
                    busyLoader.setLoading(false);
                }
            };

            Grid gUserData = new Grid
            {
                RowSpacing = 1,
                Padding = 20,
                Children = {
                    { btnSave, 0, 0 }
                }
            };
			gTmp.Children.Add(gUserData, 0, 14);

            var gObenUnten = new Grid
            {
                RowSpacing = 1,
                Children = {
                { gTmp, 0, 1 }
                }
            };
            var slChangeUserDataContent = new StackLayout
			{
				Padding = 15,
				IsVisible = false,
				Children = { gObenUnten }
			};

            // The header text already contains the "click to open" hint. It is used as the
            // accessible name, with the open or close hint added after it.
            var lblHeader = new TextLabel
			{
				Font = Font.SystemFontOfSize(Font.Default.FontSize * 0.8),
				FontAttributes = FontAttributes.Bold,
                TextColorPropertyName = "ColorDetailText",
                Text = AppResourceTexts.lblUserDataClickHint + " " + AppResourceTexts.sprclicktoopen
			};
			var imgFont = new FontAwesomeIconTextLabel
			{
				Font = Font.SystemFontOfSize(Font.Default.FontSize * 0.8),
				VerticalOptions = LayoutOptions.Center,
				Text = FontAwesome.FAUser,
				HorizontalOptions = LayoutOptions.Start,
				TextColorPropertyName = "ColorDetailText"
			};
			var imgFontExpander = new FontAwesomeIconTextLabel
			{ 
				Font = Font.SystemFontOfSize(Font.Default.FontSize * 1),
				VerticalOptions = LayoutOptions.Center,
				Text = FontAwesome.FAChevronDown,
                TextColorPropertyName = "ColorDetailText",
                AutomationId = "aufklappfeld_userdata"
			};
			var gridHeader = new Grid
			{
				VerticalOptions = LayoutOptions.Center,
				ColumnDefinitions = {
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
				},
				Children =
				{
					{ imgFont, 0, 0 },
					{ lblHeader, 1, 0 },
					{ imgFontExpander, 2, 0 },
				}
			};
			gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));

			var frameExpander = new Xamarin.Forms.PancakeView.PancakeView
			{
				Style = (Style)Application.Current.Resources["PancakeViewSubCardStyle"],
				Border = new Xamarin.Forms.PancakeView.Border { Thickness = 1 },
				Content = new StackLayout { Children = { gridHeader, slChangeUserDataContent } }
			};
			frameExpander.Border.SetBinding(Xamarin.Forms.PancakeView.Border.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));

			var tapGNewsHeader = new TapGestureRecognizer();
			// The handler toggles the card like the password card. Expanding first ensures user
			// data is loaded, and the card opens only when at least one record is available.
			tapGNewsHeader.Tapped += (s, e) => 
				{
					if (slChangeUserDataContent.IsVisible)
					{
                        imgFontExpander.Text = FontAwesome.FAChevronDown;
                        lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                        imgFont.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                        imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                        gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
						frameExpander.Border.SetBinding(Xamarin.Forms.PancakeView.Border.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
						slChangeUserDataContent.IsVisible = false;
						setIsVisible(gUserData, false);
                        AutomationProperties.SetName(gridHeader, lblHeader.Text + " " + AppResourceTexts.sprclicktoopen);
						return;
					}
                    // do this on a background thread
				    _ = Task.Factory.StartNew(async () =>
					{
					  try
					  {
                            busyLoader.setLoading(true);

							// The data is fetched only when nothing is cached. .Result blocks this
							// worker thread until the download finishes, which keeps the UI thread
							// free. A failed call ends in the catch and hides the loader.
							if (benutzerDaten == null)
							{
								benutzerDaten = httpConnection.getDataList<jsonBenutzer>("getbenutzer").Result;
							}
                            // back to the main thread to update UI elements
                            Device.BeginInvokeOnMainThread(
							() =>
							{
								// The input backgrounds are reset before the data is applied, so
								// red marks from an earlier failed save do not carry over into a
								// reopened card.
								SetInputBackgroundColor(entryVName, "ColorBackgroundOdd", null);
								SetInputBackgroundColor(entryNName, "ColorBackgroundOdd", null);
								SetInputBackgroundColor(entryTel, "ColorBackgroundOdd", null);
								SetInputBackgroundColor(entryMobil, "ColorBackgroundOdd", null);
								SetInputBackgroundColor(entryFax, "ColorBackgroundOdd", null);
								SetInputBackgroundColor(entryWeb, "ColorBackgroundOdd", null);
							    // With no data the card stays collapsed and only the loader is
							    // hidden. Because the header keeps its collapsed colours, the next
							    // tap retries the fetch.
							    if (benutzerDaten != null && benutzerDaten.Any())
							    {
								    imgFontExpander.Text = FontAwesome.FAChevronUp;
								    lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
								    imgFont.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
								    imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
								    if (Tools.IsBonusWorld)
                                    {
								        gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusWeltMainColor"));
								        frameExpander.Border.SetBinding(Xamarin.Forms.PancakeView.Border.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusWeltMainColor"));
                                    }
								    else
								    {
								        gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
									    frameExpander.Border.SetBinding(Xamarin.Forms.PancakeView.Border.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
								    }
								    setIsVisible(gUserData, true);
                                    AutomationProperties.SetName(gridHeader, lblHeader.Text + " " + string.Format(AppResourceTexts.lblClickToClose, lblHeader.Text));
								    // Only a positive salutation that matches a list value changes
								    // the selection. Example: 525 is found at index 2, so
								    // SelectedIndex becomes 2. A value of 0, or one not in the
								    // list, keeps the current selection.
								    var anrede = benutzerDaten[0].anrede;
								    if (anrede > 0 && comboEntryList.Any(a => (int)a.Value == anrede))
								    {
									    comboAnredeChange.SelectedIndex = comboEntryList.IndexOf(comboEntryList.FirstOrDefault(a => (int)a.Value == anrede));
                                    }
								    // Every field is filled from the first record only. Further
								    // records in benutzerDaten are ignored.
								    entryVTitel.Text = benutzerDaten[0].vtitel;
                                    entryHTitel.Text = benutzerDaten[0].htitel;
								    entryVName.Text = benutzerDaten[0].vname;
								    entryNName.Text = benutzerDaten[0].nname;

                                    entryPlz.Text = benutzerDaten[0].plz;
								    entryOrt.Text = benutzerDaten[0].ort;
								    entryStrasse.Text = benutzerDaten[0].strasse;
								    entryHnr.Text = benutzerDaten[0].hnr;
								    entryTel.Text = benutzerDaten[0].tel;
								    entryMobil.Text = benutzerDaten[0].mobil;
								    entryFax.Text = benutzerDaten[0].fax;
								    entryWeb.Text = benutzerDaten[0].web;
								    slChangeUserDataContent.IsVisible = true;
								}
                                busyLoader.setLoading(false);
							});
					  }
					  catch (Exception){ busyLoader.setLoading(false); }
					  }
				   );};
			// The recognizer is attached to the header only, so taps inside the open form do not
			// toggle the card.
			gridHeader.GestureRecognizers.Add(tapGNewsHeader);

            // The caller gets the collapsed card. Its handlers keep the captured controls and the
            // benutzerDaten cache alive for as long as the card exists.
            return frameExpander;
        }
    }
}
