/*
 * Builds a prize-draw entry screen with a header, an embedded HTML teaser and a form holding an
 * e-mail field and a send button. Links tapped in the teaser go back out through the view's
 * content-switching events. The send handler checks the e-mail with isInputInvalid, then submits
 * it over the connection passed to loadDetailData while the injected busy indicator is shown. On
 * success it records completion in the local settings store and returns to the previous view. A
 * local flag shared with the handler means a tap is ignored while an earlier tap is still being
 * handled.
 */
using System;
using System.Text.RegularExpressions;
using Syncfusion.XForms.ImageEditor;
using Syncfusion.XForms.Rotator;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using static Gem2Go.LoadContentEventArgs;

namespace Gem2Go.views
{
    public class unicornGewinnspielDetailView : MasterDetailView
    {
      

        private EntryRender entryName;
        private EntryRender entryEMail;

        /// <summary>
        /// Busy indicator supplied by the caller; it is switched on around the submit request and
        /// switched off again in the handler's finally block, whatever the outcome.
        /// </summary>
        busyIndicatorView busyLoader;

        public unicornGewinnspielDetailView(busyIndicatorView biv)
        {
            busyLoader = biv;          
        }

        public override string getTrackingTitle()
        {
            return "Gewinnspiel";
        }
        protected override void loadDetailData(gem2go.data.Gem2GoHttpConnection connection, MasterDetailView.DetailLoadingData data)
        {
            // All controls are created and added inside this main-thread callback, which
            // Xamarin.Forms requires for UI work.
            Device.BeginInvokeOnMainThread(() =>
            {

                CachedImageFF teaserThumb = new CachedImageFF(false, true);

                LoadStartElements("https://info.zentero.example/system/web/GetImage.ashx?fileid=826340&mode=O", "Gratulation!", null, 
                    false, false, true, false, null);


                WebViewRender agbWeView = new WebViewRender(true, false, true)
                {
                    AllowLinkKlick = true,
                    NoWebViewResize = true,
                    NoBounces = true,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                // Prefixes are tested in order, so "http" also catches https links. Web, mail and
                // phone links are passed to OnSwitchContent as a Web action. about:blank is the
                // only URL for which the handler returns false; every other path ends by returning
                // true.
                agbWeView.OnNavigateTo += (object s, Uri u) =>
                {
                    string url = u.ToString();
                    if (url.StartsWith("http") || url.StartsWith("mailto") || url.StartsWith("tel"))
                    {
                         OnSwitchContent(this, new ActionLoadEventArgs
                        {
                            TypeOfAction = ActionType.Web,
                            ActionValue = url
                        });
                        return true;
                    } else if(url.StartsWith("zentero"))
                    {
                        
                        // zentero://teilnahmebedingung                       
                        if (url.IndexOf("teilnahmebedingung") >= 0)
                        {
                            // IndexOf is a substring test, so any URL with the custom scheme that
                            // contains this word opens the terms page. The terms HTML is handed
                            // over as the source item of a generic page rather than loaded from a
                            // URL.
                            OnSwitchContent(this, new LoadContentEventArgs
                            {

                                Target = SwitchTarget.GenericView,
                                TargetFunktion = gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.bereichPage,
                                SourceItemData = new gem2go.data.sql.textItem() { Text = @"<h2><strong>Teilnahmebedingungen:</strong></h2>
                                <br>■ Die Teilnahme ist jeder natürlichen Person ab einem Mindestalter von 18 Jahren erlaubt und kostenlos. Teilnehmer unter 18 Jahren benötigen das Einverständnis der Erziehungsberechtigten. Automatisierte Gewinnspiel-Dienste sowie Gewinnspielvereine sind von der Teilnahme ausgeschlossen.
                                <br>■ Die Gewinner werden nach dem Zufallsprinzip ermittelt und nach Ende des Gewinnspiels in einem eigenen Beitrag auf unserer Facebook-Seite (<a href='http://www.facebook.com/zentero'>www.facebook.com/zentero</a>) bekannt gegeben.
                                <br>■ Der Gewinner wird nach Ende dieses Gewinnspiels von uns per E-Mail benachrichtigt. Antwortet der Gewinner nicht innerhalb der nächsten 24 Stunden auf unsere E-Mail wird ein neuer Gewinner ausgelost.
                                <br>■ Teilnahmestart ist am 27.10.2018 und Teilnahmeschluss ist am 18.11.2018 um 23:59 Uhr.
                                <br>■ Es gibt keine Barablöse und der Rechtsweg ist ausgeschlossen
                                <br>■ Veranstalter des Gewinnspiels ist die Beispiel Medien GmbH (Musterstraße 1, 1234 Musterstadt)
                                <br>■ Die Teilnehmer verpflichten sich, keine rechtswidrigen Kommentare zu hinterlassen.
                                <br>■ Wir behalten uns das Recht vor, das Gewinnspiel anzupassen, zu ändern oder abzubrechen, falls die Notwendigkeit besteht.
                                " }
                            });
                        }
                    } else if(url.StartsWith("about:blank"))
                    {
                        return false;
                    }
                    // Any other scheme, including the app's own zentero links, is swallowed so the
                    // embedded view never navigates away from the teaser text.
                    return true;
                };
                // The terms link uses the custom scheme so that tapping it reaches the matching
                // branch of the navigation handler above instead of the web branch.
                agbWeView.HtmlBodyContent = "<p>Du hast unsere Lumi auf ihrem Einhorn gefunden, jetzt fehlt nur noch deine E-Mail-Adresse und schon bist du bei der Verlosung des\u00A0<strong>ALL INCLUSIVE Wellness-Aufenthalts für 2 Personen im Wert von 700 €</strong>\u00A0dabei.</p><p><a href=\"zentero://teilnahmebedingung\">Teilnahmebedingungen</a></p>";
                this.addContainer(ContainerType.FullWidth, agbWeView, null, null, null);


                StackLayout addLayout = new StackLayout();
                this.addContainer(ContainerType.FormInput, addLayout, true, true);

                // Both entries start with values read from the stored user settings, so a
                // returning user sees earlier input already filled in.
                entryName = new EntryRender() { Placeholder = "Max Mustermann", TextColor = Color.Black, Text = gem2go.data.SqlDatabase.getSetting<string>(0, gem2go.data.sql.userSetting.SettingType.name) };
                entryEMail = new EntryRender() { Placeholder = "max@mustermann.example", TextColor = Color.Black, Text = gem2go.data.SqlDatabase.getSetting<string>(0, gem2go.data.sql.userSetting.SettingType.email) };

                TextLabel addLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);

                addLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                addLabel.Text = AppResourceTexts.frmEMail + "*:";
                addLayout.Children.Add(addLabel);
                addLayout.Children.Add(entryEMail);

                //Button
                Button sendButton = LayoutSettings.getLayoutButton();
                sendButton.Text = AppResourceTexts.frmSend;

                // Captured by the click handler. It stays true from the first tap until the
                // invalid branch or the finally block clears it, so further taps in that window do
                // nothing.
                bool clicked = false;
                sendButton.Clicked += async (object sender, EventArgs e) =>
                {
                    bool invalidCheck = false;
                    string mailValue;
                    // A tap that arrives while clicked is still true skips the whole body.
                    if (!clicked)
                    {
                        clicked = true;
                        // Validate inputs
                        invalidCheck = invalidCheck | this.isInputInvalid(this.entryEMail, ContactData.emailValidationRegex, out mailValue);
                        // Besides returning the verdict, isInputInvalid fills mailValue with the
                        // trimmed text and colours the field. That trimmed value is what gets
                        // submitted.
                        if (!invalidCheck)
                        {
                            this.busyLoader.setLoading(true);
                            try
                            {
                                // A false result and a thrown exception both end in the same error
                                // dialog, but only the exception is logged.
                                if (await connection.setUniCornGewinnspiel(mailValue))
                                {
                                    // The completion flag is written only after the connection
                                    // reports success.
                                    gem2go.data.SqlDatabase.setSetting<bool>(0, gem2go.data.sql.userSetting.SettingType.unicornGewinnspielComplete, true);
                                    OnGoBack(e);
                                    // OnPlatform receives the same value for every platform, so
                                    // the dialog offers OK plus the extra link button everywhere.
                                    App.GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, "Danke für deine Teilnahme. Wir wünschen dir viel Glück!\r\nMehr Infos zum Gewinnspiel findest du auf unserer Facebook Seite!", DeviceExtensions.OnPlatform(App.MessageBoxButtons.Ok | App.MessageBoxButtons.Facebook, App.MessageBoxButtons.Ok | App.MessageBoxButtons.Facebook, App.MessageBoxButtons.Ok | App.MessageBoxButtons.Facebook), 
                                        (se,  em) =>
                                   {
                                       // Only the link button opens the page. The send button, not
                                       // this view, is passed as the event source.
                                       if (em.ButtonClicked == DeviceExtensions.OnPlatform(App.MessageBoxButtons.Facebook, App.MessageBoxButtons.Facebook, App.MessageBoxButtons.Facebook))
                                       {
                                           OnSwitchContent(sender, new ActionLoadEventArgs
                                           {
                                               TypeOfAction = ActionType.Web,
                                               ActionValue = "https://www.facebook.com/zentero"
                                           });
                                       }
                                   });

                                }
                                else
                                {
                                    App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.dlgErrCouldNotSaveAnfrage, App.MessageBoxButtons.Ok, null);
                                }
                            }
                            catch (Exception ex)
                            {
                                gem2go.data.Logger.Log(ex.ToString());
                                App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.dlgErrCouldNotSaveAnfrage, App.MessageBoxButtons.Ok, null);
                            }
                            finally
                            {
                                // Clearing clicked here re-enables the button after both success
                                // and failure.
                                this.busyLoader.setLoading(false);
                                clicked = false;
                            }



                        } else
                        {
                            // clicked is cleared before the scroll is awaited, so the user can fix
                            // the field and tap again straight away.
                            clicked = false;
                            await this.scrollView.ScrollToAsync(0, 0, true);
                        }
                    }
                    
                };
                addLayout.Children.Add(sendButton);
            });

        }
        private bool isInputInvalid(InputView input, string validationExpression, out string Value)
        {

            Value = null;
            if (input is EditorRender && !(string.IsNullOrEmpty(((EditorRender)input).Text)))
            {
                Value = ((EditorRender)input).Text.Trim();
            }
            if (input is EntryRender && !(string.IsNullOrEmpty(((EntryRender)input).Text)))
            {
                Value = ((EntryRender)input).Text.Trim();
            }

            // Regex.IsMatch accepts a match anywhere in the value unless the expression itself is
            // anchored.
            if ((string.IsNullOrEmpty(Value) || !Regex.IsMatch(Value, validationExpression)))
            {
                input.BackgroundColor = Color.Red;
                return true;
            }
            // Resetting the background on success removes the red left by an earlier failed
            // attempt.
            input.BackgroundColor = Color.Transparent;
            return false;
        }

    }
}
