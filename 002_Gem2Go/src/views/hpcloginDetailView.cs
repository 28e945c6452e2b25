/*
 * Fetches a form description from the "hpcform" endpoint and, when exactly one entry comes back,
 * builds a registration form on the main thread. The form has optional intro HTML, a grid of text
 * fields (name, birth date, customer number, e-mail, address, phone), optional confirmation
 * switches, a random five-digit control number and a submit button framed by optional HTML blocks.
 * The submit handler checks each field through isInputInvalid, which recolours fields via
 * SetInputBackgroundColor and SetInputPlaceholderColor. It collects error texts for
 * ShowMessageInfoSheet and compares the typed control number before calling registerHPC. Links in
 * any HTML block are routed by OnNavigateTo. Inputs, switches and their containers are kept in
 * fields so the click handler and ClearForm can reach them, so loadDetailData must have built the
 * form before either runs.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Plugin.NFC;
using RedCorners.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using XF.Material.Forms.UI;
using Xamarin.Forms.PancakeView;
using XF.Material.Forms.Resources;
using StackOrientation = Xamarin.Forms.StackOrientation;
using Gem2Go.Contracts.Api;

namespace Gem2Go.views
{
    public class hpcloginDetailView : MasterDetailView
    {
        /// <summary>
        /// Stored by loadDetailData; the submit handler uses it for registerHPC, and OnNavigateTo
        /// reads its Gnr for the privacy view.
        /// </summary>
        private Gem2GoHttpConnection httpConnection;
        private busyIndicatorView busyLoader;
        private Grid gNewUser;
        private TorreviaMaterialTextField entryEMail;
        private TorreviaMaterialTextField entryVName;
        private TorreviaMaterialTextField entryNName;
        private DatePicker datePickerGebDatum;
        private TorreviaMaterialTextField entryGebDatum;
        private TorreviaMaterialTextField entryKundennummer;
        private TorreviaMaterialTextField entryPlz;
        private TorreviaMaterialTextField entryOrt;
        private TorreviaMaterialTextField entryStrasse;
        private TorreviaMaterialTextField entryHnr;
        private TorreviaMaterialTextField entryTel;
        private TorreviaMaterialTextField entryControl;
        /// <summary>
        /// Set only by the date picker's DateSelected handler and cleared by ClearForm; the submit
        /// handler formats it into the birth date sent to the server.
        /// </summary>
        private DateTime? SelectedGebDate = null;
        /// <summary>
        /// The switches and their stack layouts stay null when the form description has no matching
        /// HTML, so later code tests the stack layouts before touching a switch.
        /// </summary>
        private PushSwitch swConfirmCorrect, swConfirmDelivery;
        private StackLayout slConfirmDelivery;
        private WebViewRender wvrConfirmDelivery;
        private StackLayout slConfirmCorrect;
        private WebViewRender wvrConfirmCorrect;
        private Grid gridBtnSubmit;
        private TorreviaButton btnAbsenden;

        
        /// <summary>
        /// Keeps the busy indicator, which the submit handler switches on around the registration
        /// request and off again in its finally block.
        /// </summary>
        public hpcloginDetailView(busyIndicatorView biv)
        {
            busyLoader = biv;
        }

        

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            httpConnection = connection;

            // Blocks on the request through Result until the list arrives.
            List<jsonHpcRegister> hpcFormList = connection.getDataList<jsonHpcRegister>("hpcform", null).Result;
            // Only a list with exactly one element is used; null, an empty list or several entries
            // leave hpcForm null and no form is built.
            gem2go.data.json.jsonHpcRegister hpcForm = (hpcFormList != null && hpcFormList.Count == 1) ? hpcFormList[0] : null;

            // All views are created inside a main-thread callback, since Xamarin.Forms expects
            // view changes on that thread; the callback captures hpcForm and data.
            if (hpcForm != null)
                Device.BeginInvokeOnMainThread(() =>
                {
                    // LayoutSettings
                    LoadStartElements(null, data.SourceItem is menuItem ? ((menuItem)data.SourceItem).Title : "Elektronische Zustellung", null, !hasActionBarItems(), false, false, true, null);
                    // LayoutSettings ENDE

                    // Intro HTML
                    if (!string.IsNullOrEmpty(hpcForm.introhtml))
                    {

                        // Each HTML block gets its own WebViewRender with link clicks enabled and
                        // OnNavigateTo attached, so links are handled by this view instead of
                        // navigating inside the web view.
                        WebViewRender wvr = new WebViewRender() { AllowLinkKlick = true };
                        wvr.HtmlBodyContent = hpcForm.introhtml;
                        wvr.OnNavigateTo += OnNavigateTo;
                        addContainer(ContainerType.FormInput, wvr);

                        // An invisible stack layout serves as the spacer container after the intro
                        // block.
                        addContainer(ContainerType.EmptySpacer, new StackLayout() { IsVisible = false }, true);
                    }

                    // Every later part of the form (grid, submit HTML blocks, button) is appended
                    // to this one stack layout, in the order it should appear.
                    StackLayout sl = new StackLayout();
                    addContainer(ContainerType.FormInput, sl, true);

                    // HPC Form

                    gNewUser = new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitionCollection {
                            new ColumnDefinition { Width = new GridLength(0.50, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(0.50, GridUnitType.Star) }
                        },
                        IsVisible = true,
                        ColumnSpacing = 10
                    };

                    // First line
                    entryVName = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmVorname };
                    // GetFormInput wraps the entry in a grid and rounded frame; that grid becomes
                    // the entry's Parent, which SetInputBackgroundColor later recolours.
                    PancakeView pnkVName = GetFormInput(entryVName, true);
                    // A new row is added once per visual line, and both cells of that line use
                    // Count - 1 as their row index; for the first line Count is 1, so both names
                    // land in row 0.
                    gNewUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    gNewUser.Children.Add(pnkVName, 0, gNewUser.RowDefinitions.Count - 1);

                    entryNName = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmNachname };
                    PancakeView pnkNName = GetFormInput(entryNName, true);
                    // No row is added here, so the last name shares the first name's row in column
                    // 1.
                    gNewUser.Children.Add(pnkNName, 1, gNewUser.RowDefinitions.Count - 1);

                    // Second line
                    StackLayout slGebDatum = new StackLayout() { Spacing = 0 };
                    entryGebDatum = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.lblGeburtsdatum};
                    // The visible birth date field is an ordinary required text field; only the
                    // hidden DatePicker sets its text.
                    PancakeView pnkGebDatum = GetFormInput(entryGebDatum, true);

                    // Kept invisible; it only provides the platform date dialog, and its Format
                    // also decides how the chosen date is written into the text field.
                    datePickerGebDatum = new DatePicker() { TextColor = Color.Black, Format = "dd.MM.yyyy", IsVisible = false };
                    // Focusing the text field hands focus to the hidden picker instead, so the
                    // date dialog opens rather than the keyboard; the switch is posted to the main
                    // thread after the focus event completes.
                    entryGebDatum.Focused += (s, e) =>
                    {
                        // https://github.com/xamarin/Xamarin.Forms/issues/7462
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            entryGebDatum.Unfocus();
                            datePickerGebDatum.Focus();
                        });
                    };
                    // Stores the chosen date and mirrors it into the text field, which makes the
                    // field pass the required check on submit.
                    datePickerGebDatum.DateSelected += (s, e) =>
                    {
                        // With Format "dd.MM.yyyy", choosing 3 March 1990 puts "03.03.1990" into
                        // the field.
                        SelectedGebDate = e.NewDate;

                        // Datum im Entry-Feld anzeigen
                        if (!string.IsNullOrEmpty(datePickerGebDatum.Format))
                            entryGebDatum.Text = e.NewDate.ToString(datePickerGebDatum.Format);
                        else
                            entryGebDatum.Text = e.NewDate.ToString();
                    };

                    // The picker is added before the framed field, but being invisible it takes no
                    // space.
                    slGebDatum.Children.Add(datePickerGebDatum);
                    slGebDatum.Children.Add(pnkGebDatum);
                    gNewUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    // The birth date stack takes column 0 of the second row and the customer
                    // number column 1.
                    gNewUser.Children.Add(slGebDatum, 0, gNewUser.RowDefinitions.Count - 1);

                    entryKundennummer = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.lblKundennummer };
                    PancakeView pnkKundennummer = GetFormInput(entryKundennummer, true);
                    gNewUser.Children.Add(pnkKundennummer, 1, gNewUser.RowDefinitions.Count - 1);

                    // Third line
                    entryEMail = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmEMail };
                    // Switches the keyboard to an e-mail layout; the e-mail format itself is
                    // checked only on submit with ContactData.emailValidationRegex.
                    entryEMail.InputType = MaterialTextFieldInputType.Email;
                    PancakeView pnkEmail = GetFormInput(entryEMail, true);
                    gNewUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    gNewUser.Children.Add(pnkEmail, 0, gNewUser.RowDefinitions.Count - 1);
                    // The e-mail field spans both columns of its row.
                    Grid.SetColumnSpan(pnkEmail, 2);

                    // Fourth line
                    entryPlz = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmPlz };
                    // Postal code and town share the fourth row, street and house number the
                    // fifth.
                    PancakeView pnkPlz = GetFormInput(entryPlz, true);
                    gNewUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    gNewUser.Children.Add(pnkPlz, 0, gNewUser.RowDefinitions.Count - 1);

                    entryOrt = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmOrt };
                    PancakeView pnkOrt = GetFormInput(entryOrt, true);
                    gNewUser.Children.Add(pnkOrt, 1, gNewUser.RowDefinitions.Count - 1);

                    // Fifth line
                    entryStrasse = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmStrasse };
                    PancakeView pnkStrasse = GetFormInput(entryStrasse, true);
                    gNewUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    gNewUser.Children.Add(pnkStrasse, 0, gNewUser.RowDefinitions.Count - 1);

                    entryHnr = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmHnr };
                    PancakeView pnkHnr = GetFormInput(entryHnr, true);
                    gNewUser.Children.Add(pnkHnr, 1, gNewUser.RowDefinitions.Count - 1);

                    // Sixth line
                    entryTel = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmLoginTelefon };
                    entryTel.InputType = MaterialTextFieldInputType.Telephone;
                    // Passing false makes the phone field optional: no star, no live check while
                    // typing, and the entry spans both columns of its framed grid.
                    PancakeView pnkTelefon = GetFormInput(entryTel, false);
                    gNewUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    gNewUser.Children.Add(pnkTelefon, 0, gNewUser.RowDefinitions.Count - 1);

                    // Switch Confirm Delivery
                        if (!string.IsNullOrEmpty(hpcForm.confirmdeliveryhtml))
                        {
                            // The delivery confirmation row exists only when the form description
                            // provides its HTML; the HTML is shown next to a PushSwitch built from
                            // the same text.
                            slConfirmDelivery = new StackLayout()
                            {
                                Spacing = 6,
                                Orientation = StackOrientation.Horizontal,
                                Padding = new Thickness(0, 0, 5 * LayoutSettings.reduzeFaktor, 0),
                            };
                            // Minimum width is a fixed share of the app container height.
                            swConfirmDelivery = new PushSwitch(hpcForm.confirmdeliveryhtml)
                            {
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.End,
                                MinimumWidthRequest = LayoutSettings.appContainerHeight * 0.041
                            };
                            wvrConfirmDelivery = new WebViewRender() { AllowLinkKlick = true };
                            // The web view background is bound to the theme's even background
                            // colour, so it follows theme changes.
                            wvrConfirmDelivery.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundEven)));
                            wvrConfirmDelivery.HtmlBodyContent = hpcForm.confirmdeliveryhtml;
                            wvrConfirmDelivery.OnNavigateTo += OnNavigateTo;
                            slConfirmDelivery.Children.Add(wvrConfirmDelivery);
                            slConfirmDelivery.Children.Add(swConfirmDelivery);

                            gNewUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                            gNewUser.Children.Add(slConfirmDelivery, 0, gNewUser.RowDefinitions.Count - 1);
                            // The confirmation row spans both grid columns.
                            Grid.SetColumnSpan(slConfirmDelivery, 2);

                            // Switching off marks the row red with a white icon and switching on
                            // restores a transparent row with the action colour, matching what the
                            // submit check sets.
                            swConfirmDelivery.OnSwitchStatusChanged += (s, e) =>
                            {
                                if (!e.NewState)
                                {
                                    slConfirmDelivery.BackgroundColor = ThemeColor.Instance.ColorRed;
                                    swConfirmDelivery.pushImg.TextColor = Color.White;
                                }
                                else
                                {
                                    slConfirmDelivery.BackgroundColor = Color.Transparent;
                                    swConfirmDelivery.pushImg.TextColor = ThemeColor.Instance.ColorAction;
                                }
                            };

                        }
                        // Switch Confirm Correct
                        if (!string.IsNullOrWhiteSpace(hpcForm.confirmcorrecthtml))
                    {
                        // Built the same way as the delivery confirmation, but shown only when
                        // confirmcorrecthtml is not null, empty or whitespace.
                        slConfirmCorrect = new StackLayout()
                        {
                            Spacing = 6,
                            Orientation = StackOrientation.Horizontal,
                            Padding = new Thickness(0, 0, 5 * LayoutSettings.reduzeFaktor, 0),
                        };
                        swConfirmCorrect = new PushSwitch(hpcForm.confirmcorrecthtml)
                        {
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.End,
                            MinimumWidthRequest = LayoutSettings.appContainerHeight * 0.041
                        };
                        wvrConfirmCorrect = new WebViewRender() { AllowLinkKlick = true };
                        wvrConfirmCorrect.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundEven)));
                        wvrConfirmCorrect.HtmlBodyContent = hpcForm.confirmcorrecthtml;
                        wvrConfirmCorrect.OnNavigateTo += OnNavigateTo;
                        slConfirmCorrect.Children.Add(wvrConfirmCorrect);
                        slConfirmCorrect.Children.Add(swConfirmCorrect);

                        gNewUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                        gNewUser.Children.Add(slConfirmCorrect, 0, gNewUser.RowDefinitions.Count - 1);
                        Grid.SetColumnSpan(slConfirmCorrect, 2);

                        // Same colouring rule as the delivery switch: red while off, transparent
                        // while on.
                        swConfirmCorrect.OnSwitchStatusChanged += (s, e) =>
                        {
                            if (!e.NewState)
                            {
                                slConfirmCorrect.BackgroundColor = ThemeColor.Instance.ColorRed;
                                swConfirmCorrect.pushImg.TextColor = Color.White;
                            }
                            else
                            {
                                slConfirmCorrect.BackgroundColor = Color.Transparent;
                                swConfirmCorrect.pushImg.TextColor = ThemeColor.Instance.ColorAction;
                            }
                        };
                    }
                    
                    // Control-Number
                    StackLayout slControl = new StackLayout() { Spacing = 0, VerticalOptions = LayoutOptions.End };
                    // A label row above the control number explains what to type.
                    TextLabel lblControlNumberInput = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                    lblControlNumberInput.Text = AppResourceTexts.frmControlNumberInput;
                    slControl.Children.Add(lblControlNumberInput);
                    gNewUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    gNewUser.Children.Add(slControl, 0, gNewUser.RowDefinitions.Count - 1);
                    Grid.SetColumnSpan(slControl, 2);

                    var lblControlNumber = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                    lblControlNumber.CustomFont = TextLabel.FontStyle.OpenSansBold;
                    // Random.Next excludes the upper bound, so the number lies between 10000 and
                    // 99998 and always has five digits.
                    lblControlNumber.Text = new Random().Next(10000, 99999).ToString();

                    gNewUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    gNewUser.Children.Add(lblControlNumber, 0, gNewUser.RowDefinitions.Count - 1);
                    Grid.SetColumnSpan(gNewUser, 2);

                    // The user types the shown number here; the submit handler compares it with
                    // the label text.
                    entryControl = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.lblKontrollnummer };
                    // Marked required, so typing into it also runs the live \w+ check.
                    PancakeView pnkControl = GetFormInput(entryControl, true);
                    gNewUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    gNewUser.Children.Add(pnkControl, 0, gNewUser.RowDefinitions.Count - 1);
                    Grid.SetColumnSpan(pnkControl, 2);

                    // Submit-Button (de)
                    btnAbsenden = new TorreviaButton(AppResourceTexts.frmSend);
                    btnAbsenden.Text = AppResourceTexts.frmSend;
                    // On each click the handler marks invalid fields, shows collected messages,
                    // checks the control number and, if nothing failed, sends the registration.
                    btnAbsenden.Clicked += async (sender, e) =>
                    {
                        

                        // isInvalid is never changed, so each "hasChanges |= isInvalid" below
                        // simply sets hasChanges to true.
                        bool isInvalid = true;
                        // Collects one error text per failed field, each followed by a blank line.
                        string msg = "";
                        // Becomes true as soon as any check fails; the request is sent only while
                        // it stays false.
                        bool hasChanges = false;
                        string emailVal, vnameVal, nnameVal, gbdtmVal, knrVal, plzVal, ortVal, strVal, hnrVal, telVal, ctrVal;

                        // The number shown at click time is read first, because a wrong entry
                        // replaces the label text further down.
                        string _ctrVal = lblControlNumber.Text;
                        #region Formular-Inputs kennzeichnen
                        #region Plichtfelder
                        // Each check trims the field, colours it red or neutral and returns the
                        // trimmed value through out, so every field is recoloured on every click,
                        // not just the first bad one.
                        if (isInputInvalid(entryEMail, ContactData.emailValidationRegex, out emailVal))
                        {
                            msg += string.Format(AppResourceTexts.frmErrorEmail, entryEMail.Placeholder) + "\r\n\r\n";
                            hasChanges = true;
                        }
                        // Regex.IsMatch with "\w+" only needs one word character somewhere in the
                        // text: " Anna " passes, "---" fails.
                        if (isInputInvalid(entryVName, "\\w+", out vnameVal))
                        {
                            msg += string.Format(AppResourceTexts.frmErrorRequiredField, entryVName.Placeholder) + "\r\n\r\n";
                            hasChanges = true;
                        }

                        if (isInputInvalid(entryNName, "\\w+", out nnameVal))
                        {
                            msg += string.Format(AppResourceTexts.frmErrorRequiredField, entryNName.Placeholder) + "\r\n\r\n";
                            hasChanges = true;
                        }

                        // Checks the displayed date text; the date value itself is checked
                        // separately below.
                        if (isInputInvalid(entryGebDatum, "\\w+", out gbdtmVal))
                        {
                            msg += string.Format(AppResourceTexts.frmErrorRequiredField, entryGebDatum.Placeholder) + "\r\n\r\n";
                            hasChanges = true;
                        }

                        if (isInputInvalid(entryKundennummer, "\\w+", out knrVal))
                        {
                            msg += string.Format(AppResourceTexts.frmErrorRequiredField, entryKundennummer.Placeholder) + "\r\n\r\n";
                            hasChanges = true;
                        }

                        if (isInputInvalid(entryPlz, "\\w+", out plzVal))
                        {
                            msg += string.Format(AppResourceTexts.frmErrorRequiredField, entryPlz.Placeholder) + "\r\n\r\n";
                            hasChanges = true;
                        }

                        if (isInputInvalid(entryOrt, "\\w+", out ortVal))
                        {
                            msg += string.Format(AppResourceTexts.frmErrorRequiredField, entryOrt.Placeholder) + "\r\n\r\n";
                            hasChanges = true;
                        }

                        if (isInputInvalid(entryStrasse, "\\w+", out strVal))
                        {
                            msg += string.Format(AppResourceTexts.frmErrorRequiredField, entryStrasse.Placeholder) + "\r\n\r\n";
                            hasChanges = true;
                        }

                        if (isInputInvalid(entryHnr, "\\w+", out hnrVal))
                        {
                            msg += string.Format(AppResourceTexts.frmErrorRequiredField, entryHnr.Placeholder) + "\r\n\r\n";
                            hasChanges = true;
                        }

                        // A missing date value fails the form without adding a message of its own.
                        if (SelectedGebDate == null) hasChanges |= isInvalid; // Gebutsdatum prüfen

                        // Telefonnummer prüfen
                        telVal = (entryTel.Text ?? "").Trim();
                        // An empty phone number is accepted; a non-empty one must pass
                        // ContactData.isTelefonValid.
                        if(!string.IsNullOrEmpty(telVal) && !ContactData.isTelefonValid(telVal))
                        {
                            msg += string.Format(AppResourceTexts.frmErrorTelNumber, entryTel.Placeholder) + "\r\n\r\n";
                            // A bad number turns red with white placeholder, tint and text
                            // colours; otherwise the field goes back to the neutral odd
                            // background.
                            SetInputBackgroundColor(entryTel, nameof(ThemeColor.Instance.ColorRed), nameof(Color.White));
                            hasChanges |= isInvalid;
                        }
                        else
                        {
                            SetInputBackgroundColor(entryTel, nameof(ThemeColor.Instance.ColorBackgroundOdd));
                        }

                        #region Switch-Required prüfen
                        // Each confirmation switch is checked only when its row was built; any
                        // state other than On fails the form and is marked red without a message.
                        if (slConfirmDelivery != null)
                        {
                            if (swConfirmDelivery.IsSwitchOn != itemBase.SwitchStatus.On)
                            {
                                slConfirmDelivery.BackgroundColor = ThemeColor.Instance.ColorRed;
                                swConfirmDelivery.pushImg.TextColor = Color.White;
                                hasChanges |= isInvalid;
                            }
                            else
                            {
                                slConfirmDelivery.BackgroundColor = Color.Transparent;
                                swConfirmDelivery.pushImg.TextColor = ThemeColor.Instance.ColorAction;
                            }
                        }

                        // Same rule for the correctness confirmation.
                        if (slConfirmCorrect != null)
                        {
                            if (swConfirmCorrect.IsSwitchOn != itemBase.SwitchStatus.On)
                            {
                                slConfirmCorrect.BackgroundColor = ThemeColor.Instance.ColorRed;
                                swConfirmCorrect.pushImg.TextColor = Color.White;
                                hasChanges |= isInvalid;
                            }
                            else
                            {
                                slConfirmCorrect.BackgroundColor = Color.Transparent;
                                swConfirmCorrect.pushImg.TextColor = ThemeColor.Instance.ColorAction;
                            }
                        }
                        #endregion
                        #endregion
                        #endregion

                        // Messages appear only when some check wrote text; if only a switch or the
                        // date value failed, the red highlights are the only feedback.
                        if (hasChanges && !string.IsNullOrEmpty(msg))
                        {
                            // Meldung anzeigen
                            ShowMessageInfoSheet(msg, true, LoadBottomInfoSheetEventArgs.Status.Red);
                        }

                        else if(!hasChanges)
                        { 
                            // Code prüfen
                             hasChanges |= isInputInvalid(entryControl, "\\w+", out ctrVal);

                            // An empty control field gives ctrVal null, which never equals the
                            // label; in that case isInputInvalid already set hasChanges, so the
                            // field turns red and a new number is drawn but no message is shown.
                            if (_ctrVal != ctrVal)
                            {
                                // Example: the label shows 48213 and the user types 48231, so the
                                // field turns red and a fresh number replaces the label.
                                SetInputBackgroundColor(entryControl, nameof(ThemeColor.Instance.ColorRed), nameof(Color.White));
                                lblControlNumber.Text = new Random().Next(10000, 99999).ToString();
                                // Reached only when the control field had text but the wrong
                                // number.
                                if (!hasChanges)
                                {
                                    ShowMessageInfoSheet(AppResourceTexts.frmControlNumberWrong, true, LoadBottomInfoSheetEventArgs.Status.Red);
                                    hasChanges = true; // Anfrage nicht senden aber auch keine Fehlermeldung anzeigen
                                }
                            }
                        }

                        

                        // Only a form with all checks passed and a matching control number reaches
                        // the request.
                        if (!hasChanges)
                        {
                            try
                            {
                                // The busy indicator covers the awaited request and is always
                                // switched off in finally, including after the early returns
                                // below.
                                busyLoader.setLoading(true);

                                // HPC Anfrage senden
                                string gebdatum = $"{SelectedGebDate:yyyy-MM-dd}";
                                // The birth date goes out as yyyy-MM-dd (3 March 1990 becomes
                                // "1990-03-03"); postal code, town, street and house number are
                                // sent as the raw field text, the other values as the trimmed
                                // values from the checks.
                                var res = await httpConnection.registerHPC(emailVal, vnameVal, nnameVal, entryPlz.Text, entryOrt.Text, entryStrasse.Text, entryHnr.Text, telVal, knrVal, gebdatum);

                                // A null result shows the generic registration error and keeps the
                                // form filled in.
                                if (res == null)
                                {
                                    App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.errRegisterError, App.MessageBoxButtons.Ok, null);
                                    return;
                                }

                                // Only the first result element is read; a negative status shows
                                // the server's response text as the error and keeps the inputs.
                                if(res[0].status < 0)
                                {
                                    App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, res[0].response, App.MessageBoxButtons.Ok, null);
                                    return;
                                }

                                // Inputs löschen
                                ClearForm();

                                // On success the form is cleared first, then the server's response
                                // text is shown as a hint.
                                App.GetMessageBoxDialog(AppResourceTexts.dlgTitelHinweis, res[0].response, App.MessageBoxButtons.Ok, null);
                            }
                            catch (Exception)
                            {
                                // Any exception from the request shows the same generic error as a
                                // null result.
                                App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.errRegisterError, App.MessageBoxButtons.Ok, null);
                            }
                            finally
                            {
                                // After every attempted request, successful or not, a new control
                                // number is drawn and the typed one is cleared, so each request
                                // needs a freshly typed number.
                                lblControlNumber.Text = new Random().Next(10000, 99999).ToString();
                                entryControl.Text = "";
                                busyLoader.setLoading(false);
                            }
                        }
                    };

                    // A one-column grid holds the submit button so it stretches across the form
                    // width.
                    gridBtnSubmit = new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitionCollection {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                        },
                        IsVisible = true,
                        ColumnSpacing = 10
                    };
                    // Adding the grid to the page happens later, between the optional begin and
                    // end HTML blocks.
                    gridBtnSubmit.Children.Add(btnAbsenden, 0, 0);

                    // Form
                    sl.Children.Add(gNewUser);

                    // SubmitBegin
                    if (!string.IsNullOrWhiteSpace(hpcForm.submitbeginhtml))
                    {
                        // Optional HTML shown between the field grid and the submit button, added
                        // only when submitbeginhtml has non-whitespace text.
                        StackLayout slBegin = new StackLayout() { Orientation = StackOrientation.Vertical };

                        // Uses the even theme background and the shared link handler like the
                        // other HTML blocks.
                        WebViewRender wvr = new WebViewRender() { AllowLinkKlick = true };
                        wvr.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundEven)));
                        wvr.HtmlBodyContent = hpcForm.submitbeginhtml;
                        wvr.OnNavigateTo += OnNavigateTo;

                        slBegin.Children.Add(wvr);
                        sl.Children.Add(slBegin);
                    }

                    // Submit-Button (en)
                    sl.Children.Add(gridBtnSubmit);

                    // SubmitEnd
                    if (!string.IsNullOrWhiteSpace(hpcForm.submitendhtml))
                    {
                        // Optional HTML shown below the submit button, under the same whitespace
                        // rule.
                        StackLayout slEnd = new StackLayout() { Orientation = StackOrientation.Vertical };

                        WebViewRender wvr = new WebViewRender() { AllowLinkKlick = true };
                        wvr.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundEven)));
                        wvr.HtmlBodyContent = hpcForm.submitendhtml;
                        wvr.OnNavigateTo += OnNavigateTo;

                        slEnd.Children.Add(wvr);
                        sl.Children.Add(slEnd);
                    }
                });
        }

        /// <summary>
        /// Decides per clicked URI what to do; for http(s), mailto and tel links it opens a
        /// matching view through OnSwitchContent and returns true, which the existing comment below
        /// ties to not running the navigation.
        /// </summary>
        private bool OnNavigateTo(object sender, Uri to)
        {
            // StartsWith is case-sensitive here, while the later Contains checks compare a
            // lower-cased copy.
            string tolittle = to.ToString();
            // "http" also covers "https".
            if (tolittle.StartsWith("http") || tolittle.StartsWith("mailto:") || tolittle.StartsWith("tel:"))
            {
                // The image check runs first, so a URL that names both an image handler and the
                // privacy page opens the fullscreen photo view.
                if (tolittle.ToLower().Contains("getimage.ashx") || tolittle.ToLower().Contains("getremoteimage.ashx"))
                {
                    // fullscreen Bilder anzeigen
                    OnSwitchContent(this, new LoadContentEventArgs
                    {
                        Target = LoadContentEventArgs.SwitchTarget.FullscreenFotoView,
                        SourceItemData = new fotogalerieItem()
                        {
                            Foto = tolittle
                        }
                    });
                }
                else if (tolittle.ToLower().Contains("datenschutz.aspx"))
                {
                    // DSE Dokument anzeigen
                    OnSwitchContent(sender, new LoadContentEventArgs()
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.Datenschutz,
                        SourceItemData = new datenschutzItem()
                        {
                            Bezeichnung = Tools.instanceConfig.Title.Trim(),
                            Text = AppResourceTexts.txtDatenschutzInfo,
                            Gnr = httpConnection.Gnr,
                            onrgnr = httpConnection.Gnr.ToString(),
                            HasApp = Tools.instanceConfig.HasApp
                        }

                    });
                }
                else
                {
                    // im Web anzeigen
                    OnSwitchContent(this, new ActionLoadEventArgs()
                    {
                        TypeOfAction = ActionType.Web,
                        ActionValue = tolittle
                    });
                }

                // Navigation nicht ausführen (Externe Navigation löst Fehlermeldung aus)
                return true;
            }

            // interne Navigation ausführen
            return !(tolittle == "about:blank");
        }

        /// <summary>
        /// Called only after a successful registration; it empties every input, forgets the chosen
        /// date and returns both confirmation switches to their neutral look.
        /// </summary>
        private void ClearForm()
        {
            // Clearing the date value together with the date text keeps both birth date checks in
            // step for the next submit.
            SelectedGebDate = null;
            entryKundennummer.Text = "";
            entryEMail.Text = "";
            entryVName.Text = "";
            entryNName.Text = "";
            entryPlz.Text = "";
            entryOrt.Text = "";
            entryStrasse.Text = "";
            entryHnr.Text = "";
            entryTel.Text = "";
            entryGebDatum.Text = "";

            // Switches are set to NoSwitch, not Off, and given the transparent background and
            // action colour.
            if (slConfirmDelivery != null)
            {
                swConfirmDelivery.IsSwitchOn = itemBase.SwitchStatus.NoSwitch;
                slConfirmDelivery.BackgroundColor = Color.Transparent;
                swConfirmDelivery.pushImg.TextColor = ThemeColor.Instance.ColorAction;
            }

            if (slConfirmCorrect != null)
            {
                swConfirmCorrect.IsSwitchOn = itemBase.SwitchStatus.NoSwitch;
                slConfirmCorrect.BackgroundColor = Color.Transparent;
                swConfirmCorrect.pushImg.TextColor = ThemeColor.Instance.ColorAction;
            }
        }
        
        /// <summary>
        /// Wraps an entry in a two-column grid (entry, then an auto-sized column) inside a rounded
        /// PancakeView; the grid becomes the entry's Parent, which the colour helpers rely on.
        /// </summary>
        private PancakeView GetFormInput(TorreviaMaterialTextField entry, bool isRequired = false)
        {
            Grid row = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            // Horizontal padding is half of the content spacing on each side; top and bottom
            // padding are zero on every platform.
            row.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2,
                                              (Device.RuntimePlatform == "iOS")?0:0,
                                              LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2,
                                              (Device.RuntimePlatform == "iOS")?0:0);

            // Entry and its grid start on the odd theme background; validation later rebinds both
            // together.
            entry.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundOdd)));
            row.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundOdd)));

            // The entry is always the grid's first child.
            row.Children.Add(entry, 0, 0);

            // Required fields get live validation and a star label as the grid's last child, which
            // SetInputPlaceholderColor looks for to recolour the star.
            if (isRequired)
            {
                // Every text change rechecks the field against \w+ and recolours it immediately;
                // the out value is discarded.
                entry.TextChanged += (s, e) => isInputInvalid(entry, "\\w+", out string value);

                TextLabel lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                lbl.Text = "*";
                lbl.VerticalTextAlignment = TextAlignment.Center;

                row.Children.Add(lbl, 1, 0);
            }
            else
            {
                // Without a star the entry spans both columns, leaving the grid with one child, so
                // the star recolouring is skipped.
                Grid.SetColumnSpan(entry, 2);
            }

            // No border or shadow; clipping keeps the grid background inside the rounded corners.
            PancakeView pnk = new PancakeView
            {
                Border = new Border()
                {
                    Thickness = 0,
                    Color = Color.Transparent,
                },
                CornerRadius = 10 * LayoutSettings.reduzeFaktor,
                Padding = 0,
                Content = row,
                HasShadow = false,
                IsClippedToBounds = true
            };

            return pnk;
        }

        /// <summary>
        /// Returns true when the trimmed text is empty or does not match the pattern; Value is the
        /// trimmed text, or null when the field is null or empty.
        /// </summary>
        private bool isInputInvalid(TorreviaMaterialTextField input, string validationExpression, out string Value)
        {
            // Whitespace-only text trims to "", which counts as invalid just like an empty field.
            Value = null;

            if (!string.IsNullOrEmpty(input.Text))
                Value = input.Text.Trim();

            // A valid field gets the neutral odd background and reset colours.
            if (!string.IsNullOrEmpty(Value) && Regex.IsMatch(Value, validationExpression))
            {
                SetInputBackgroundColor(input, nameof(ThemeColor.Instance.ColorBackgroundOdd));
                return false;
            }
            else
            {
                // An invalid field is painted with the theme's red and a white placeholder, tint
                // and text.
                SetInputBackgroundColor(input, nameof(ThemeColor.Instance.ColorRed), nameof(Color.White));
                return true;
            }
        }

        /// <summary>
        /// Rebinds the background of the entry and of its parent grid to the named theme colour,
        /// then sets or resets the text colours; the entry must already have a parent.
        /// </summary>
        private void SetInputBackgroundColor(TorreviaMaterialTextField input, string color, string placeHolderColor = null)
        {
            // Colours are given as names and turned into bindings through
            // ThemeColor.Instance.GetBinding, so they follow theme changes.
            input.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(color));
            input.Parent.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(color));

            // A null placeHolderColor makes SetInputPlaceholderColor reset the entry's colours
            // instead of setting new ones.
            SetInputPlaceholderColor(input, placeHolderColor);
        }
        
        /// <summary>
        /// With a colour name, binds tint, placeholder, floating placeholder and text colour to it;
        /// with none, resets them via ResetColors. In both cases it then recolours the
        /// required-field star.
        /// </summary>
        private void SetInputPlaceholderColor(TorreviaMaterialTextField input, string color = null)
        {
            // neue Binding-Bindungen setzen

            if(!string.IsNullOrEmpty(color))
            {
                // All four text-related colours share one binding source name.
                input.SetBinding(MaterialTextField.TintColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(color));
                input.SetBinding(MaterialTextField.PlaceholderColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(color));
                input.SetBinding(MaterialTextField.FloatingPlaceholderColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(color));
                input.SetBinding(MaterialTextField.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(color));
            }
            else
            {
                // ColorReset auf alle Farben anwenden
                input.ResetColors();                
            }

            // Farbe des Pflichtfeld-Sterns anpassen
            if (input.Parent != null && input.Parent.GetType() == typeof(Grid))
            {
                // Only applies when the parent is exactly a Grid, which is the case for every
                // field built by GetFormInput.
                Grid grd = (Grid)input.Parent;

                // The star is taken to be the grid's last child if it is a TextLabel and there is
                // more than one child; it gets the given colour, or ColorDetailText after a reset.
                if (grd.Children != null && grd.Children.Count > 1 && grd.Children.LastOrDefault().GetType() == typeof(TextLabel))
                    ((TextLabel) grd.Children.LastOrDefault()).SetBinding(TextLabel.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(!string.IsNullOrEmpty(color) ? color : nameof(ThemeColor.Instance.ColorDetailText)));
            }
        }

        /// <summary>
        /// Sends a bottom info sheet through OnSwitchContent with no sender.
        /// </summary>
        private void ShowMessageInfoSheet(string text, bool autoHide, LoadBottomInfoSheetEventArgs.Status status)
        {
            // The text is shown in upper case; red status uses the exclamation icon, any other
            // status the check icon.
            OnSwitchContent(null, new LoadBottomInfoSheetEventArgs() { Meldung = text.ToUpper(), 
                FAMeldungIcon = status == LoadBottomInfoSheetEventArgs.Status.Red ? FontAwesome.FAExclamationCircle : FontAwesome.FACheckCircle, AutoHide = autoHide, EStatus = status });
        }
    }
}
