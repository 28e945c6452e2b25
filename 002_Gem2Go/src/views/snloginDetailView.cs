/*
 * Shows a login form for a nickname and email or, when a nickname is already stored, a logged-in
 * line with a logout button. Both buttons write the values to the settings under id 0, which the
 * ranking view reads back. They also restart or stop a running schnitzeljagd task and switch to
 * the login-success view. ToggleForm flips visibility between the two states, and isInputInvalid
 * trims, checks and colors each field. All controls are created inside loadDetailData, so
 * ToggleForm and both handlers rely on it having run first.
 */
using System;
using Xamarin.Forms;

using gem2go.data;
using System.Text.RegularExpressions;
using gem2go.data.sql;
using gem2go.data.json;

namespace Gem2Go.views
{
    public class snloginDetailView : MasterDetailView
    {
        Gem2GoHttpConnection httpConnection;
        /// <summary>
        /// Passed in by the creator and switched on only while a login is being saved.
        /// </summary>
        busyIndicatorView busyLoader;
        EntryRender entryNickName;
        EntryRender entryEmail;
        Xamarin.Forms.Button btn;
        Xamarin.Forms.Button btnLogout;
        TextLabel lbl;
        TextLabel lblNickName;
        TextLabel lblLoggedInUser;
        public snloginDetailView(busyIndicatorView biv) : base()
        {
            busyLoader = biv;
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // The login handler reads scrollView and data later, when the button is clicked.
            httpConnection = connection;

            Device.BeginInvokeOnMainThread(() =>
            {
                StackLayout stackLayout = new StackLayout();
                addContainer(ContainerType.FormInput, stackLayout, true, true);
                entryNickName = new EntryRender() { Placeholder = "" };
                entryNickName.TextColor = Color.Black;
                entryEmail = new EntryRender() { Placeholder = "user@mail.example" };
                entryEmail.TextColor = Color.Black;

                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                lbl.Text = "Nickname*:";
                stackLayout.Children.Add(lbl);
                stackLayout.Children.Add(entryNickName);

                lblNickName = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                lblNickName.Text = "Email*:";
                stackLayout.Children.Add(lblNickName);
                stackLayout.Children.Add(entryEmail);

                btnLogout = LayoutSettings.getLayoutButton();
                btnLogout.Text = AppResourceTexts.frmLogout;
                btnLogout.IsVisible = false;

                btn = LayoutSettings.getLayoutButton();
                btn.Text = AppResourceTexts.frmLogin;
                btn.Clicked += async (sender, e) =>
                {
                    bool isInvalid = false;
                    string _nickname = entryNickName.Text;
                    // The |= operator runs both checks even when the first fails, so both fields
                    // get highlighted. The out values replace the raw entry text with the trimmed
                    // input. The nickname pattern is unanchored, so any text with one word
                    // character passes.
                    isInvalid |= isInputInvalid(entryNickName, @"\w+", out _nickname);

                    string _email = entryEmail.Text;
                    isInvalid |= isInputInvalid(entryEmail, ContactData.emailValidationRegex, out _email);

                    if (!isInvalid)
                    {
                        busyLoader.setLoading(true);

                        try
                        {
                            SqlDatabase.setSetting<string>(0, userSetting.SettingType.AppUserNickName, _nickname);
                            SqlDatabase.setSetting<string>(0, userSetting.SettingType.AppUserEmail, _email);

                            lblLoggedInUser.Text = AppResourceTexts.frmLoggedIn + " " + _nickname;
                            ToggleForm(true);

                            // After the new name and email are stored, a running schnitzeljagd
                            // task is stopped and started again with the same scanner values.
                            if (App.taskSchnitzelJagd != null)
                            {
                                App.StopSchnitzelJagdTask();
                                App.StartSchnitzelJagdTask(App.ScannerGnr, App.SchnitzeljagdOnr);
                            }

                            OnSwitchContent(sender, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.APP_SN_LOGIN_SUCCESS, SourceItemData = data.SourceItem });
                        }
                        catch (Exception ex)
                        {
                            // Any failure while saving, restarting or switching is logged and
                            // shown in an error dialog. The finally block clears the busy
                            // indicator in every case.
                            Logger.Log(ex.ToString());
                            App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.frmLoggedInError, App.MessageBoxButtons.Ok, null);
                        }
                        finally
                        {
                            busyLoader.setLoading(false);
                        }
                    }
                    else
                    {
                        // On invalid input the view scrolls back to the top, where the red fields
                        // sit.
                        await scrollView.ScrollToAsync(0, 0, true);
                    }
                };

                stackLayout.Children.Add(btn);

                btnLogout.Clicked += async (sender, e) =>
                {
                    // Empty strings mark the logged-out state. The anonymous ranking fallback and
                    // the nickname check below both treat an empty nickname as no login.
                    SqlDatabase.setSetting<string>(0, userSetting.SettingType.AppUserNickName, "");
                    SqlDatabase.setSetting<string>(0, userSetting.SettingType.AppUserEmail, "");
                    
                    // Logout only stops the task and does not start it again.
                    if (App.taskSchnitzelJagd != null)
                    {
                        App.StopSchnitzelJagdTask();
                    }

                    OnSwitchContent(sender, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.APP_SN_LOGIN_SUCCESS, SourceItemData = data.SourceItem });
                };

                // Created after the login handler is attached but before any click can run it, so
                // the handler finds it set.
                lblLoggedInUser = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                lblLoggedInUser.IsVisible = false;
                stackLayout.Children.Add(lblLoggedInUser);
                stackLayout.Children.Add(btnLogout);

                var nickname = SqlDatabase.getSetting<string>(0, userSetting.SettingType.AppUserNickName, "");

                if (!string.IsNullOrEmpty(nickname))
                {
                    lblLoggedInUser.Text = AppResourceTexts.frmLoggedIn + " " + nickname;
                }

                // Runs last because it needs every control above to exist.
                ToggleForm(!string.IsNullOrEmpty(nickname));
            });
        }

        private void ToggleForm(bool loggedIn)
        {
            // The change is queued on the main thread, so even when called there the visibility
            // changes only after the current work finishes.
            Device.BeginInvokeOnMainThread(() =>
            {
                // The logged-in label and logout button are shown exactly when the form labels,
                // entries and login button are hidden.
                btnLogout.IsVisible = lblLoggedInUser.IsVisible = loggedIn;
                btn.IsVisible = lbl.IsVisible = lblNickName.IsVisible = entryNickName.IsVisible = entryEmail.IsVisible = !loggedIn;
            });
        }

        private bool isInputInvalid(InputView input, string validationExpression, out string Value)
        {
            // Value stays null when the control is neither an EditorRender nor an EntryRender, or
            // when its text is empty.
            Value = null;

            if (input is EditorRender && !string.IsNullOrEmpty(((EditorRender)input).Text))
            {
                Value = ((EditorRender)input).Text.Trim();
            }

            if (input is EntryRender && !string.IsNullOrEmpty(((EntryRender)input).Text))
            {
                Value = ((EntryRender)input).Text.Trim();
            }

            // Text that trims to nothing counts as empty. An input of '  Max ' becomes Max and
            // passes the word pattern, while '   ' fails and the field turns red.
            if (string.IsNullOrEmpty(Value) || !System.Text.RegularExpressions.Regex.IsMatch(Value, validationExpression))
            {
                input.BackgroundColor = ThemeColor.Instance.ColorRed;

                return true;
            }

            // A valid field loses any red background left from a previous attempt.
            input.BackgroundColor = Color.Transparent;

            return false;
        }
    }
}
