/*
 * Drives the login view's registration, password-forgotten and bonus-program screens by toggling
 * which frames, grids and buttons are visible, and passes links from the embedded web view to the
 * content switcher. Registration runs in stages: PasswortSubmit checks the user name and both
 * passwords, then swaps to the contact grid gNewUser. In bonus-world mode a second submit checks
 * the contact fields and shows the join-bonus panel. RegTapped walks these stages back one at a
 * time. JhBonusOption sends the join request off the UI thread, records the started status both
 * locally and on httpConnection, then reloads the community; JhBonusOptionCancel only reloads.
 */
using Xamarin.Forms;

using System;
using System.Threading.Tasks;
using gem2go.data.json;


using System.Linq;
using gem2go.data;

namespace Gem2Go.views
{
	public partial class loginDetailView : MasterDetailView
	{
		/// <summary>
		/// Swiches the mode.
		/// </summary>
		/// <param name="s">Sender.</param>
		/// <param name="e">E.</param>
		private void SwitchMode(object s, EventArgs e)
		{
			// btnAbsenden is null-guarded here and in PasswortSubmit, which relabels the same
			// button for bonus-world mode.
			if (btnAbsenden != null)
				btnAbsenden.Text = AppResourceTexts.frmSend;			
			
			// Password-forgotten mode: the user grid and submit grid replace the password frame
			// and the normal button grid, and Absenden takes the place of Weiter.
			setIsVisible(gPwdForgottenUser, true);
			setIsVisible(slPwdForgotton, false);
			setIsVisible(framePasswort, false);
			setIsVisible(btnGrid, false);
			setIsVisible(gridBtnSubmit, true);
			setIsVisible(btnWeiter, false);
			setIsVisible(btnAbsenden, true);
			// The field accepts either identifier in this mode; the last branch of RegTapped
			// restores the plain user-name placeholder.
			entryUserName.Placeholder = AppResourceTexts.lblUserNameOrEmail;
		}

		/// <summary>
		/// Reg the tapped.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		async void RegTapped(object sender, EventArgs e)
		{
            // Goes back one stage per tap: from the bonus panel to the contact grid, from the
            // contact grid to the credential frames, and otherwise out of registration entirely.
            if (Tools.IsBonusWorld && slJoinBonusProgram != null && slJoinBonusProgram.IsVisible)
            {
                setIsVisible(slJoinBonusProgram, false);
                if (btnCancelBonusWorld != null) { setIsVisible(btnCancelBonusWorld, false); }

                setIsVisible(wvrLogin, false);
                setIsVisible(framePasswort, false);
                setIsVisible(frameUserName, false);
                setIsVisible(framePasswortBestaetigen, false);
                setIsVisible(gNewUser, true);
                setIsVisible(btnWeiter, true);
                setIsVisible(btnJoinBonusWorld, false);
                setIsVisible(btnCancelJoinBonusWorld, false);
                setIsVisible(btnAbsenden, false);
                scrollView.ScrollToAsync(0, 0, false);
            }
            else if (gNewUser.IsVisible)
			{
				// Back to the first stage: the credential frames reappear and the contact grid is
				// hidden.
				setIsVisible(wvrLogin, true);
				setIsVisible(framePasswort, true);
				setIsVisible(frameUserName, true);
				setIsVisible(framePasswortBestaetigen, true);
				setIsVisible(btnWeiter, true);
				setIsVisible(gNewUser, false);
				setIsVisible(btnAbsenden, false);
			}
			else
			{
				// Leaving registration: every input loses any red error highlight from validation
				// before the form is cleared.
				entryUserName.Placeholder = AppResourceTexts.frmUserName;
				SetInputBackgroundColor(entryUserName, "ColorBackgroundOdd", null);
				SetInputBackgroundColor(entryPasswort, "ColorBackgroundOdd", null);
				SetInputBackgroundColor(entryPasswortBestaetigen, "ColorBackgroundOdd", null);

				SetInputBackgroundColor(entryEMail, "ColorBackgroundOdd", null);
				SetInputBackgroundColor(entryVName, "ColorBackgroundOdd", null);
				SetInputBackgroundColor(entryNName, "ColorBackgroundOdd", null);
				SetInputBackgroundColor(entryTel, "ColorBackgroundOdd", null);
				SetInputBackgroundColor(entryMobil, "ColorBackgroundOdd", null);
				SetInputBackgroundColor(entryFax, "ColorBackgroundOdd", null);
				SetInputBackgroundColor(entryWeb, "ColorBackgroundOdd", null);
				SetInputBackgroundColor(entryControlPwdForgotten, "ColorBackgroundOdd", null);
				
				ClearForm();
				setIsVisible(gPwdForgottenUser, false);
				setIsVisible(gNewUser, false);
				setIsVisible(gridBtnSubmit, false);
				setIsVisible(framePasswortBestaetigen, false);
				setIsVisible(btnGrid, true);
				// The argument is true only when httpConnection holds a non-empty session id.
				ToggleForm(!string.IsNullOrEmpty(httpConnection.SessionId));
			}
		}

		//
		// Make a new user
		//
		private async void PasswortSubmit(object sender, EventArgs e)
		{
			var message = "";
			bool invalid = false;

			//
			// check if all values are correct
			//
			invalid |= isInputInvalid(entryUserName, "\\w+", out string pwd);
			invalid |= isInputInvalid(entryPasswort, "\\w+", out string password);
			invalid |= isInputInvalid(entryPasswortBestaetigen, "\\w+", out string passwordConfirm);

			if (!invalid)
			{
				// The length check runs only after the pattern checks pass. For example, "abc" (3
				// characters) is rejected, while "abcd" goes on to the match check.
				if ((password == null) || (password.Length < 4))
				{
					SetInputBackgroundColor(entryPasswort, "ColorRed", "White");
					SetInputBackgroundColor(entryPasswortBestaetigen, "ColorRed", "White");
					ShowMessageInfoSheet(AppResourceTexts.frmPasswordToShort, true, LoadBottomInfoSheetEventArgs.Status.Red);
					invalid = true;
				}
			}

			if (!invalid)
			{
				// The comparison is exact and case-sensitive, so "abcd" against "abcD" marks both
				// password fields red.
				if ((password == null) || password != passwordConfirm)
				{
					SetInputBackgroundColor(entryPasswort, "ColorRed", "White");
					SetInputBackgroundColor(entryPasswortBestaetigen, "ColorRed", "White");
					ShowMessageInfoSheet(AppResourceTexts.frmPasswordDifferent, true, LoadBottomInfoSheetEventArgs.Status.Red);
					invalid = true;
				}
			}


			if (!string.IsNullOrEmpty(message))
				ShowMessageInfoSheet(message, true, LoadBottomInfoSheetEventArgs.Status.Red);

			if (!invalid)
			{
                // The send button is relabelled to the join-bonus text in bonus-world mode.
                if (btnAbsenden != null)
                    btnAbsenden.Text = Tools.IsBonusWorld ? AppResourceTexts.lblBonusJetztMitmachen : AppResourceTexts.frmSend;					

				//New User ist sichtbar und BonusWorld aktiv
				if (gNewUser.IsVisible && Tools.IsBonusWorld)
				{
					invalid = CheckKontaktFields(out message);

					// An error appears only when CheckKontaktFields reports invalid and returns a
					// message; in every other case the flow continues to the bonus panel.
					if(invalid && !string.IsNullOrEmpty(message))
					   {

						ShowMessageInfoSheet(message, true, LoadBottomInfoSheetEventArgs.Status.Red);

					   }
					else
					   {
						setIsVisible(wvrLogin, false);
						setIsVisible(framePasswort, false);
						setIsVisible(frameUserName, false);
						setIsVisible(framePasswortBestaetigen, false);
						setIsVisible(btnWeiter, false);
						setIsVisible(gNewUser, false);
						if (btnCancelBonusWorld != null) { setIsVisible(btnCancelBonusWorld, false); };

						setIsVisible(slJoinBonusProgram, true);

						setIsVisible(btnAbsenden, true);
						scrollView.ScrollToAsync(0, 0, false);
					}
				}
				else
				{
					// First stage passed: the credentials are hidden and the contact grid appears.
					// In bonus world, Weiter leads on to the bonus panel and Absenden stays
					// hidden; otherwise Absenden submits directly.
					setIsVisible(wvrLogin, false);
					setIsVisible(framePasswort, false);
					setIsVisible(frameUserName, false);
					setIsVisible(framePasswortBestaetigen, false);
					setIsVisible(gNewUser, true);
					setIsVisible(btnWeiter, Tools.IsBonusWorld && slJoinBonusProgram != null);
                    setIsVisible(btnJoinBonusWorld, false);
                    setIsVisible(btnCancelJoinBonusWorld, false);
                    setIsVisible(btnAbsenden, !Tools.IsBonusWorld);
                    scrollView.ScrollToAsync(0, 0, false);					

				}
			}
		}

		/// <summary>
		/// Jhs the bonus option.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		private void JhBonusOption(object sender, EventArgs e)
		{
			bool bError = false;

			// The request goes ahead only while the switch reports NotSet; any other status shows
			// the terms-of-participation error and stops here.
			if (swJoinBonusProgram.IsSwitchOn != gem2go.data.sql.itemBase.SwitchStatus.NotSet)
			{
				bError = true;
				ShowMessageInfoSheet(AppResourceTexts.frmBonusTeilnahmebedingungError, true, LoadBottomInfoSheetEventArgs.Status.Red);
			}

			if (!bError)
			{
				// The loader starts before the background task, and the failure paths below turn
				// it off.
				busyLoader.setLoading();
				Task.Factory.StartNew(async() => 
					{
						try
						{
							// The terms id is sent only when exactly one terms text is loaded;
							// with none or several, 0 is sent. A negative result counts as
							// failure.
							var result = await httpConnection.setJoinBonusProgram((teilnahmebedinungtext != null && teilnahmebedinungtext.Count == 1 ? teilnahmebedinungtext[0].onrAsInt : 0),userAgent,false);

							if (result >= 0)
							{
								// Bonusstatus holen
								var userLoging = gem2go.data.SqlDatabase.userLoginGet(httpConnection.Gnr);
								// The started status is saved in the local login record for this
								// community number and copied to httpConnection, so both match
								// before promotions are redeemed.
								if (userLoging != null)
								{
									userLoging.BonusStatusTypId = Gem2GoHttpConnection.BonusWeltUserStatuses.started;
									gem2go.data.SqlDatabase.userLoginAdd(userLoging);

									httpConnection.BonusStatusTypId = userLoging.BonusStatusTypId;
 
									await TryRedeemPromotionIds(false,false,false);

									// UI work is marshalled to the main thread because this runs
									// inside a pool task. The reload navigates to the favourites
									// view and shows an auto-hiding green success sheet.
									Device.BeginInvokeOnMainThread(() => OnGemeindeSwitch.Invoke(httpConnection.Gnr, FavoritenView.GemeindeSwitchMode.ReloadGemeinde,navigateToFavoritenView: true, new LoadBottomInfoSheetEventArgs() { Meldung = AppResourceTexts.lblBonusMitmachenSuccess.ToUpper(), FAMeldungIcon = FontAwesome.FACheckCircle, AutoHide = true, EStatus = LoadBottomInfoSheetEventArgs.Status.Green }));
									
								}
								
							}
							else
							{
								ShowMessageInfoSheet(AppResourceTexts.dlgErrCouldNotLoadData, true, LoadBottomInfoSheetEventArgs.Status.Red);
								busyLoader.setLoading(false);
							}
						}
						catch (Exception)
						{
							// An exception from the request, the database or the redemption ends
							// in the same generic error as a negative result.
							ShowMessageInfoSheet(AppResourceTexts.dlgErrCouldNotLoadData, true, LoadBottomInfoSheetEventArgs.Status.Red);
							busyLoader.setLoading(false);
						}
					});


			}
		}

		/// <summary>
		/// Jhs the bonus option cancel.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		private void JhBonusOptionCancel(object sender, EventArgs e)
		{
			// No request is sent: cancelling only shows the loader and reloads the current
			// community without a message sheet.
			Task.Factory.StartNew(async() => 
				{
					try
					{
						busyLoader.setLoading();

						Device.BeginInvokeOnMainThread(() => OnGemeindeSwitch.Invoke(httpConnection.Gnr, FavoritenView.GemeindeSwitchMode.ReloadGemeinde, navigateToFavoritenView: true, null));

					}
					catch (Exception)
					{
						ShowMessageInfoSheet(AppResourceTexts.dlgErrCouldNotLoadData,true, LoadBottomInfoSheetEventArgs.Status.Red);
						busyLoader.setLoading(false);
					}
				});
		}

        /// <summary>
        /// Detecteds the web url.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <param name="u">The Uri.</param>
        private bool detectedWebUrl(object s, Uri u)
		{
			// Returns false only for about:blank. Every other URI returns true, but only http(s),
			// mailto and tel links are passed on.
			var uri = u.ToString();
			// StartsWith("http") also matches https. This prefix test is case-sensitive, unlike
			// the lower-cased image check below.
			if (uri.StartsWith("http")||uri.StartsWith("mailto:")||uri.StartsWith("tel:"))
			{
				// Image handler links, for example ".../GetImage.ashx?id=5", open in the
				// fullscreen photo view as a single-photo gallery item; all other links become a
				// web action.
				if ((uri.ToLower().Contains("getimage.ashx"))  || (uri.ToLower().Contains("getremoteimage.ashx")))
				{
					OnSwitchContent(this, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.FullscreenFotoView, SourceItemData = new gem2go.data.sql.fotogalerieItem() {Foto=uri} });
				}
				else
				{
					OnSwitchContent(this, new ActionLoadEventArgs() { TypeOfAction = ActionType.Web, ActionValue = uri });
				}
				return true;
			}

			return uri != "about:blank";
		}
	}
}
