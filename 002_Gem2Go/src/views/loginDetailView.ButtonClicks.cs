/*
 * Handles the login view's buttons: login, forgot password, logout, the shared submit button for
 * password requests and registration, and the lazy filling of the bonus program terms. Login sends
 * the credentials and the municipality's push tags through httpConnection. On success it stores
 * the session in SqlDatabase and copies it onto httpConnection's session fields before syncing
 * favorites and reloading the municipality. On failure it deletes the stored login and resets
 * those fields to the logged-out state. The submit handler uses the visibility of
 * gPwdForgottenUser to decide whether it requests a password or registers a new user.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using gem2go.data;
using gem2go.data.sql;
using gem2go.data.json;

namespace Gem2Go.views
{
    public partial class loginDetailView : MasterDetailView
    {
        /// <summary>
        /// Counts a login as successful only when the list is non-null and non-empty and its first
        /// entry has a non-empty response, which is then used as the session id.
        /// </summary>
        async void btnLogin_Click(object sender, EventArgs ev)
        {
            string userName = entryUserName.Text;
            string pwdEingabe = entryPasswort.Text;

            // Both buttons stay disabled while the awaits run, so a second tap cannot start a
            // parallel login. The finally block turns them back on for every outcome, including
            // exceptions.
            btn.IsEnabled = false;
            btnNewUser.IsEnabled = false;
            busyLoader.setLoading(true);

            try
            {
                // The push tags of the configured municipality are read from the local database
                // and sent along with the credentials.
                List<pushTags> pushTagList = SqlDatabase.gemeindePushList(Tools.instanceConfig.Gnr);
                List<jsonStatusResponse> data = await httpConnection.setLogin(userName, pwdEingabe, pushTagList);
                if (data != null && data.Count > 0 && !string.IsNullOrEmpty(data[0].response))
                {
                    // The login record is built from the first response entry only, with the
                    // municipality number taken from the connection.
                    userLoging item = new userLoging();
                    item.Gnr = httpConnection.Gnr;
                    item.SessionId = data[0].response;
                    item.BenutzerOnr = data[0].onrAsInt;
                    item.LastLoggedIn = DateTime.Now;
                    item.UserName = userName;
                    item.BonusStatusTypId = data[0].bonusStatusTypId;
                    item.IsValidToEditBonussystem = data[0].isValidToEditBonussystem;
                    // The record is saved locally before the connection fields below are updated,
                    // so the stored login and the in-memory session match.
                    SqlDatabase.userLoginAdd(item);
                    lblLoggedInUser.Text = AppResourceTexts.frmLoggedIn + " " + item.UserName;
                    httpConnection.SessionId = item.SessionId;
                    httpConnection.UserOnr = item.BenutzerOnr;
                    httpConnection.BonusStatusTypId = item.BonusStatusTypId;
                    httpConnection.IsValidToEditBonussystem = item.IsValidToEditBonussystem;

                    if (Tools.instanceConfig != null && Tools.instanceConfig.HasBonusWelt)
                    {
                        // Runs only when the configuration has a bonus world. If the request
                        // returns null, the local favorites are left untouched.
                        List<jsonFavoritObjekt> userFavsData = await httpConnection.getDataList<jsonFavoritObjekt>("bonusweltuserfavoriten", null);
                        if (userFavsData != null)
                        {
                            //Damit beim löschen der cache nicht voll läuft, die Favoriten erstmal löschen
                            List<favoritObjektItem> deleteItems = SqlDatabase.favoritObjektGetList(httpConnection.Gnr);
                            if (deleteItems != null)
                            {
                                foreach (var deleteItem in deleteItems)
                                {
                                    SqlDatabase.favoritObjektDel(deleteItem.onr, deleteItem.onrgnr, httpConnection.Gnr);
                                }
                            }


                            // Each server favorite is converted with the current municipality
                            // number and a false flag, then all of them are written in one batch
                            // after the old entries were deleted.
                            List<favoritObjektItem> addItems = new List<favoritObjektItem>();
                            foreach (jsonFavoritObjekt item1 in userFavsData)
                            {
                                favoritObjektItem favItem = new favoritObjektItem();
                                favItem.loadFromJson(httpConnection.Gnr, false, item1);
                                addItems.Add(favItem);
                            }
                            SqlDatabase.favoritObjektAddAll(addItems);
                        }
                    }


                    //Redirect?
                    if (redirectfunkion != Gem2GoHttpConnection.Gem2GoFunktion.undefined)
                    {
                        // A pending redirect function takes precedence over every bonus-status
                        // branch below and switches straight to the generic view for that
                        // function.
                        LoadContentEventArgs contentArgs = new LoadContentEventArgs()
                        {
                            Target = LoadContentEventArgs.SwitchTarget.GenericView,
                            TargetFunktion = redirectfunkion
                        };
                        OnSwitchContent(this, contentArgs);
                    }
                    else
                    {
                        // A banned bonus-world user gets the form toggled and the loader hidden,
                        // then a reload with the third argument false and no message.
                        if (Tools.IsBonusWorld && httpConnection.BonusweltUserStatus == Gem2GoHttpConnection.BonusWeltUserStatus.isBanned)
                        {
                            ToggleForm(!string.IsNullOrEmpty(httpConnection.SessionId));
                            busyLoader.setLoading(false);
                            OnGemeindeSwitch(this.httpConnection.Gnr, FavoritenView.GemeindeSwitchMode.ReloadGemeinde, false, null);
                        }
                        else if (Tools.IsBonusWorld && httpConnection.BonusweltUserStatus == Gem2GoHttpConnection.BonusWeltUserStatus.isSuspended)
                        {
                            // A suspended user gets a reload that carries the blocked-user info
                            // sheet. This branch does not hide the loader itself.
                            LoadBottomInfoSheetEventArgs userBlockedMessage = getUserBlockedBottomInfoSheet(false);
                            OnGemeindeSwitch(this.httpConnection.Gnr, FavoritenView.GemeindeSwitchMode.ReloadGemeinde, true, userBlockedMessage);
                        }
                        else if (await TryRedeemPromotionIds(false, true, false, null))
                        {
                            //Im anschluss wird enable form ausgelößt und dann die content page neu geladen
                            ToggleForm(!string.IsNullOrEmpty(httpConnection.SessionId));
                            busyLoader.setLoading(false);
                            OnGemeindeSwitch(this.httpConnection.Gnr, FavoritenView.GemeindeSwitchMode.ReloadGemeinde, false, null);
                        }
                        else
                            OnGemeindeSwitch(this.httpConnection.Gnr, FavoritenView.GemeindeSwitchMode.ReloadGemeinde, true, null);
                    }
                }
                else
                {
                    // On a failed login, the stored login for this municipality is deleted and the
                    // connection returns to the logged-out state. Here int.MinValue marks "no
                    // user" and the status type becomes nichtAngemeldet.
                    SqlDatabase.userLoginDel(httpConnection.Gnr);
                    httpConnection.SessionId = null;
                    httpConnection.UserOnr = int.MinValue;
                    httpConnection.BonusStatusTypId = Gem2GoHttpConnection.BonusweltUserStatusTyp.nichtAngemeldet;
                    httpConnection.IsValidToEditBonussystem = false;
                    Tools.ClearBonusNeighborsGemeinde(httpConnection.Gnr);
                    ShowMessageInfoSheet(AppResourceTexts.frmLoggedInError, true, LoadBottomInfoSheetEventArgs.Status.Red);
                    ToggleForm(!string.IsNullOrEmpty(httpConnection.SessionId));
                    busyLoader.setLoading(false);
                }
            }
            catch (Exception e)
            {
                // An exception is logged and shown as the login error, and the loader is hidden.
                // ToggleForm is not called here, so the form keeps its current state.
                gem2go.data.Logger.Log(e.ToString());
                ShowMessageInfoSheet(AppResourceTexts.frmLoggedInError, true, LoadBottomInfoSheetEventArgs.Status.Red);
                busyLoader.setLoading(false);
            }
            finally
            {
                btn.IsEnabled = true;
                btnNewUser.IsEnabled = true;
            }
        }
        async void btnForgotPassword_Click(object sender, EventArgs ev)
        {
            // Only switches the layout: it hides the user and new-user grids, the link and the
            // button grid, and shows the confirmation frame, the Weiter button and the submit grid
            // with Absenden hidden. Nothing is awaited.
            setIsVisible(gPwdForgottenUser, false);
            setIsVisible(slPwdForgotton, false);
            setIsVisible(btnGrid, false);
            setIsVisible(framePasswortBestaetigen, true);
            setIsVisible(gNewUser, false);
            setIsVisible(btnWeiter, true);
            setIsVisible(btnAbsenden, false);
            setIsVisible(gridBtnSubmit, true);
        }

        async void btnLogout_Click(object sender, EventArgs ev)
        {
            // Builds the logout info sheet on the main thread and passes it with the original
            // sender to OnSwitchContent. The logout itself is not done in this handler.
            Device.BeginInvokeOnMainThread(() =>
            {
                LoadBottomInfoSheetEventArgs logoutMessage = GetLogoutBottomInfoSheet();
                OnSwitchContent(sender, logoutMessage);
            });
        }

        async Task redeemPromotionIdsDelayed()
        {
            // Waits 500 ms, then tries to redeem promotion ids with all three leading flags set to
            // true.
            await Task.Delay(500);
            await TryRedeemPromotionIds(true, true, true, null);
        }


        /// <summary>
        /// Shows the five-digit control number that must be typed back before a password request.
        /// It is regenerated after a mismatch and after every request.
        /// </summary>
        TextLabel lblControlNumber2;

        /// <summary>
        /// Passwort anfordern
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="ev">The <see cref="EventArgs"/> instance containing the event data.</param>
        async void btnForgotPasswordSend_Click(object sender, EventArgs ev)
        {
            // Filled by CheckKontaktFields with the message to show when the registration input is
            // invalid.
            string strActionComplete = "";
            string userName; string controlText;

            bool hasFormError = false;
            // A visible gPwdForgottenUser grid means this is a password request. Otherwise the
            // click submits a registration.
            if (this.gPwdForgottenUser.IsVisible)
            {
                // The pattern "\w+" only needs one word character somewhere in the input. The
                // checked text comes back through userName.
                hasFormError |= this.isInputInvalid(this.entryUserName, "\\w+", out userName);
                if (!hasFormError && this.gPwdForgottenUser.IsVisible)
                {
                    hasFormError |= this.isInputInvalid(this.entryControlPwdForgotten, "\\w+", out controlText);
                    // The control number is compared as an exact string. Random.Next excludes its
                    // upper bound, so new numbers range from 10000 to 99998. The red message is
                    // shown only when no field error came first, so the user sees a single
                    // message.
                    if (lblControlNumber2.Text != controlText)
                    {
                        SetInputBackgroundColor(entryControlPwdForgotten, "ColorRed", "White");
                        lblControlNumber2.Text = new Random().Next(10000, 99999).ToString();
                        if (!hasFormError)
                        {
                            ShowMessageInfoSheet(AppResourceTexts.frmControlNumberWrong, true, LoadBottomInfoSheetEventArgs.Status.Red);
                            hasFormError = true;
                        }
                    }
                }

                // On a validation error the method returns before the request, leaving the layout
                // and the control number as they are.
                if (hasFormError) { return; }

                try
                {
                    busyLoader.setLoading(true);

                    List<jsonStatusResponse> data = await httpConnection.userForgotPwd(userName);
                    // Null or a failed first entry shows the generic error. An empty list reaches
                    // data[0] in the else branch, throws, and the catch shows the same error.
                    if (data == null || (data != null && data.Count > 0 && !data[0].success))
                        ShowMessageInfoSheet(AppResourceTexts.errPwdForgotten, true, LoadBottomInfoSheetEventArgs.Status.Red);
                    else
                    {
                        // A negative status shows the server's own response text in red. Otherwise
                        // the form is cleared and the response is shown in green.
                        if (data[0].status < 0)
                            ShowMessageInfoSheet(data[0].response, true, LoadBottomInfoSheetEventArgs.Status.Red);
                        else
                        {
                            this.ClearForm();
                            ShowMessageInfoSheet(data[0].response, true, LoadBottomInfoSheetEventArgs.Status.Green);
                        }
                    }
                }
                catch (Exception)
                {
                    ShowMessageInfoSheet(AppResourceTexts.errPwdForgotten, true, LoadBottomInfoSheetEventArgs.Status.Red);
                }
                finally
                {
                    // Runs for every outcome, so each new attempt needs the freshly generated
                    // number and an empty control field.
                    lblControlNumber2.Text = new Random().Next(10000, 99999).ToString();
                    entryControlPwdForgotten.Text = "";
                    busyLoader.setLoading(false);
                }

                // Success or error, the view goes back to the plain login layout after the
                // request.
                entryUserName.Placeholder = AppResourceTexts.frmUserName;
                this.setIsVisible(gPwdForgottenUser, false);
                this.setIsVisible(gNewUser, false);
                this.setIsVisible(gridBtnSubmit, false);
                this.setIsVisible(framePasswortBestaetigen, false);

                this.setIsVisible(btnGrid, true);
                this.ToggleForm(!string.IsNullOrEmpty(httpConnection.SessionId));
            }
            else
            {
                // CheckKontaktFields returns true when the registration input is invalid.
                hasFormError = this.CheckKontaktFields(out strActionComplete);
                if (!hasFormError)
                {
                    try
                    {
                        busyLoader.setLoading(true);

                        // If no salutation is chosen, 523 is sent. Null optional fields become
                        // empty strings. The terms id is sent only when the bonus switch is active
                        // and exactly one terms entry is loaded; otherwise 0 is sent.
                        List<jsonStatusResponse> data = await httpConnection.registerUser(
                            this.entryUserName.Text.Trim(),
                            this.entryPasswort.Text.Trim(),
                            this.entryEMail.Text.Trim(),
                            this.comboAnrede.SelectedItem != null ? (int)this.comboAnrede.SelectedItem.Value : 523,
                            (this.entryVTitel.Text ?? "").Trim(),
                            (this.entryVName.Text ?? "").Trim(),
                            (this.entryNName.Text ?? "").Trim(),
                            (this.entryHTitel.Text ?? "").Trim(),
                            (this.entryPlz.Text ?? "").Trim(),
                            (this.entryOrt.Text ?? "").Trim(),
                            (this.entryStrasse.Text ?? "").Trim(),
                            (this.entryHnr.Text ?? "").Trim(),
                            (this.entryTel.Text ?? "").Trim(),
                            (this.entryMobil.Text ?? "").Trim(),
                            (this.entryFax.Text ?? "").Trim(),
                            (this.entryWeb.Text ?? "").Trim(),
                            this.swJoinBonusProgram != null && this.swJoinBonusProgram.IsSwitchOn == itemBase.SwitchStatus.Active && teilnahmebedinungtext != null && teilnahmebedinungtext.Count == 1 ? teilnahmebedinungtext[0].onrAsInt : 0,
                            this.userAgent);

                        // A status of -1, -2 or -3 maps to a specific error. An empty list throws
                        // at data[0] and falls into the catch, which hides the loader and shows the error.
                        if (data == null)
                        {
                            busyLoader.setLoading(false);
                            ShowMessageInfoSheet(AppResourceTexts.errRegisterError, true, LoadBottomInfoSheetEventArgs.Status.Red);
                        }
                        else if (data[0].status == -1)
                        {
                            busyLoader.setLoading(false);
                            ShowMessageInfoSheet(AppResourceTexts.errUserExists, true, LoadBottomInfoSheetEventArgs.Status.Red);
                        }
                        else if (data[0].status == -2)
                        {
                            busyLoader.setLoading(false);
                            ShowMessageInfoSheet(AppResourceTexts.errEmailExists, true, LoadBottomInfoSheetEventArgs.Status.Red);
                        }
                        else if (data[0].status == -3)
                        {
                            busyLoader.setLoading(false);
                            ShowMessageInfoSheet(AppResourceTexts.errRegisterError, true, LoadBottomInfoSheetEventArgs.Status.Red);
                        }
                        else
                        {
                            // On success, the municipality reloads with the server response in
                            // upper case as a green message that does not hide by itself. The
                            // return skips the layout reset below.
                            ClearForm();
                            OnGemeindeSwitch(this.httpConnection.Gnr, FavoritenView.GemeindeSwitchMode.ReloadGemeinde, true, new LoadBottomInfoSheetEventArgs()
                            {
                                Meldung = data[0].response.ToUpper(),
                                FAMeldungIcon = FontAwesome.FACheckCircle,
                                AutoHide = false,
                                EStatus = LoadBottomInfoSheetEventArgs.Status.Green
                            });
                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        gem2go.data.Logger.Log(e.ToString());
                        busyLoader.setLoading(false);
                        ShowMessageInfoSheet(AppResourceTexts.errRegisterError, true, LoadBottomInfoSheetEventArgs.Status.Red);
                    }

                    // Reached after any error status or caught exception, and it restores the
                    // login layout.
                    entryUserName.Placeholder = AppResourceTexts.frmUserName;
                    this.setIsVisible(gPwdForgottenUser, false);
                    this.setIsVisible(gNewUser, false);
                    this.setIsVisible(gridBtnSubmit, false);
                    this.setIsVisible(framePasswortBestaetigen, false);

                    this.setIsVisible(btnGrid, true);
                    this.ToggleForm(!string.IsNullOrEmpty(httpConnection.SessionId));
                }
                else
                {
                    // An invalid registration shows a message only when CheckKontaktFields
                    // supplied one.
                    if (!string.IsNullOrEmpty(strActionComplete))
                        ShowMessageInfoSheet(strActionComplete, true, LoadBottomInfoSheetEventArgs.Status.Red);
                }
            }
        }


        #region Neukunde anlegen
        /// <summary>
        /// The web view inside the join-bonus-program section that shows the participation terms.
        /// </summary>
        WebViewRender wvrJoinBonusProgram;

        void wvrJoinBonusProgram_PropertyChanged(object s, System.ComponentModel.PropertyChangedEventArgs ev)
        {
            // Fills the content lazily on an IsVisible change, but only while the section is
            // visible and the content is still empty, so later visibility changes do not reload
            // it.
            if (ev.PropertyName == Xamarin.Forms.VisualElement.IsVisibleProperty.PropertyName && this.slJoinBonusProgram.IsVisible && wvrJoinBonusProgram != null && string.IsNullOrEmpty(wvrJoinBonusProgram.HtmlBodyContent))
            {
                if (this.teilnahmebedinungtext != null && this.teilnahmebedinungtext.Count == 1)
                {
                    wvrJoinBonusProgram.HtmlBodyContent = this.teilnahmebedinungtext[0].text;
                }
                else
                    wvrJoinBonusProgram.HtmlBodyContent = " ";
            }
        }

        #endregion

    }
}
