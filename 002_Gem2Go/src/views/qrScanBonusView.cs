/*
 * Shows a camera QR scanner and routes each decoded code by its content. Bonus codes are shown
 * locally or uploaded, web links are opened, internal gem2go links are loaded, vCards become
 * contacts and vEvents become calendar entries; any other QR text is displayed as it stands.
 * loadDetailData builds the scanner on the main thread, hooks Qsr_OnScanResult to it and stores
 * the connection that the bonus upload uses later. Results come back as
 * LoadBottomInfoSheetEventArgs, LoadContentEventArgs or ActionLoadEventArgs through
 * OnSwitchContent. The canScan field ignores new results while an upload is in flight.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using gem2go.data;
using gem2go.data.sql;
using Xamarin.Forms;
using ZXing;
using ZXing.Client.Result;
namespace Gem2Go.views
{
    /// <summary>
    /// Detail view whose content is a single scanner control that replaces the usual scroll view,
    /// plus flashlight and info action bar items.
    /// </summary>
    public class qrScanBonusView : MasterDetailView
    {
        /// <summary>
        /// Created in loadDetailData; the bonus upload calls OnStartScan on it to resume scanning
        /// once the server has answered.
        /// </summary>
        QrScanRender qsr;
        /// <summary>
        /// Set in loadDetailData and used only by the bonus upload branch of the scan handler.
        /// </summary>
        private Gem2GoHttpConnection connection;
        /// <summary>
        /// Busy overlay that stays on for the whole bonus upload and is turned off on the main
        /// thread when the upload finishes.
        /// </summary>
        private busyIndicatorView biv;
        /// <summary>
        /// Passed unchanged to setSendRechnung with each uploaded bonus code.
        /// </summary>
        private string userAgent;
        /// <summary>
        /// When true, the handler only checks the bonus code format and shows its fields, then
        /// returns without uploading or opening anything.
        /// </summary>
        private bool usedForKassaScan;
        /// <summary>
        /// Cleared before a bonus upload starts and set again after the server replies; while
        /// false, every incoming result is ignored and reported as handled.
        /// </summary>
        bool canScan = true;
        /// <summary>
        /// Only stores its arguments; the scanner and its event hookup are created later in
        /// loadDetailData.
        /// </summary>
        public qrScanBonusView(busyIndicatorView biv, string userAgent, bool usedForKassaScan=false)
        {
            this.biv = biv;
            this.userAgent = userAgent;
            this.usedForKassaScan = usedForKassaScan;
        }

        /// <summary>
        /// Receives each scanner result and returns true when it has handled the result, including
        /// null and ignored results. It returns false only when the result is not a QR code or has
        /// empty text, after showing a red failure sheet.
        /// </summary>
        private bool Qsr_OnScanResult(object sender, ZXing.Result res)
        {
            // Tap handler for the "show coupons" panel after a successful upload: it opens the
            // generic view for the BonusKasse function and then sends an empty bottom sheet event.
            EventHandler SwitchView = (s, e) =>
            {
                OnSwitchContent(s, new LoadContentEventArgs(){Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.BonusKasse});
                OnSwitchContent(s, new LoadBottomInfoSheetEventArgs());
            };
            // Drops results while a bonus upload is still running, so one code is not sent twice.
            if (!canScan)
            {
                return true;
            }
            // Stays false unless the bonus world or kassa mode is active and the text passes the
            // format check below; the later branches depend on it.
            bool Onlinescan = false;
            if (Tools.eWorlds == Tools.Worlds.Bonus || usedForKassaScan)
            {
                // The code must start with "_R1-AT" and, after removing spaces, split into exactly
                // 14 parts on '_', which means 13 underscores. Because the text begins with '_',
                // part 0 is empty.
                if (res != null && !String.IsNullOrEmpty(res.Text) && res.Text.StartsWith("_R1-AT") && res.Text.Replace(" ", String.Empty).Split('_').Length == 14)
                {
                    Onlinescan = true;
                }

                // Kassa mode always leaves the scanner and shows a result sheet. A valid code
                // gives a green sheet that stays open; anything else gives a red sheet that hides
                // itself.
                if (usedForKassaScan)
                {
                    OnGoBack(new EventArgs());
                    var lbis = new LoadBottomInfoSheetEventArgs()
                    {
                        Meldung = Onlinescan ? AppResourceTexts.lblBonusCodeScanSuccess.ToUpper() : AppResourceTexts.lblBonusQrScanFailed.ToUpper(),
                        FAMeldungIcon = Onlinescan ? FontAwesome.FACheckCircle : FontAwesome.FAExclamationCircle,
                        AutoHide = !Onlinescan,
                        EStatus = Onlinescan ? LoadBottomInfoSheetEventArgs.Status.Green : LoadBottomInfoSheetEventArgs.Status.Red,
                    };
                    if (Onlinescan)
                    {
                        
                        var scStack = new StackLayout()
                        {
                            Spacing = 0,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                        };  
                        // With the leading empty part at index 0, spl[2] is the third
                        // underscore-separated field and spl[11] the twelfth. These are shown as
                        // the register number and the key.
                        var spl = res.Text.Replace(" ", String.Empty).Split('_');    
                        string registerKassennummer = spl[2];
                        string schluessel = spl[11];
                        var lblRegistrierKassennummer = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelActionInfoSheetMeldung);
                        lblRegistrierKassennummer.Text = AppResourceTexts.lblBonusweltRegistrierkassennummer.ToUpper() + ": " + registerKassennummer;
                        lblRegistrierKassennummer.VerticalTextAlignment = TextAlignment.Center;
                        var lblZertifikatSeriennummer = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelActionInfoSheetMeldung);
                        lblZertifikatSeriennummer.Text = AppResourceTexts.lblBonusweltSchluessel.ToUpper() +": " + schluessel;
                        lblZertifikatSeriennummer.VerticalTextAlignment = TextAlignment.Center;
                        scStack.Children.Add(lblRegistrierKassennummer);
                        scStack.Children.Add(lblZertifikatSeriennummer);
                        // Tapping the sheet shares both label texts, joined by a newline, as plain
                        // text with an empty URL.
                        var tap = new TapGestureRecognizer();
                        tap.Tapped += (s, e) =>
                        {
                            App.ShareUrl.Invoke("", lblRegistrierKassennummer.Text + "\n" + lblZertifikatSeriennummer.Text);
                        };
                        scStack.GestureRecognizers.Add(tap);
                        lbis.Content = scStack;
                    }
                    // Returns right after showing the sheet, so kassa scans never reach the link,
                    // contact, calendar or upload branches.
                    OnSwitchContent(sender, lbis);
                    return true;
                }
            }
            // Leaves the scanner for every result except a valid bonus code in the bonus world,
            // which goes on to the upload with the scanner still open.
            if (!Onlinescan)
            {
                OnGoBack(new EventArgs());
            }

            // A null result is reported as handled without any message. This comes after OnGoBack,
            // so the scanner has already been left.
            if (res == null)
            {
                return true;
            }

            // Only QR codes with text are routed. Any other barcode format, or an empty text,
            // falls through to the red failure sheet and returns false.
            if (res.BarcodeFormat == BarcodeFormat.QR_CODE &&  !String.IsNullOrEmpty(res.Text))
            {
                var result = res.Text;
                // Guards the instance configuration so the number check below does not run on a
                // null config.
                if (Tools.instanceConfig != null)
                {
                    // For these two instance numbers, a 24-character code is turned into an
                    // internal pcard detail link. The raw scanned text becomes the pcardid
                    // parameter.
                    if (Tools.instanceConfig.Gnr == 1967 || Tools.instanceConfig.Gnr == 3070)
                    {
                        if (result.Length == 24)
                        {
                            result = "gem2go://detailview?category=pcard&gnr=" + Tools.instanceConfig.Gnr + "&pcardid=" + res.Text;
                        }
                    }
                }
                // Web links go to the platform URI launcher; nothing else in the app is changed.
                if (result.StartsWith("http://") || result.StartsWith("https://"))  
                {
                    App.GetUriLauncher.Invoke(result);
                    return true;
                }
                else if (result.StartsWith("gem2go://"))
                {
                    // Internal links are loaded 250 ms later on the main thread. The returned task
                    // is not awaited, so the handler returns at once.
                    var t = Task.Factory.StartNew(async () =>
                    {
                        await Task.Delay(250);
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            OnSwitchContent(this, new LoadContentByUrlEventArgs(){Url = result});
                        });
                    });
                    Logger.Log("intern Link: " +result);
                    return true;
                }
                else if (result.StartsWith("BEGIN:VCARD"))
                {
                    if (res.BarcodeFormat == BarcodeFormat.QR_CODE)
                    {
                        // The cast yields null when ZXing does not parse the text as an address
                        // book result; nothing is shown in that case.
                        AddressBookParsedResult parsedResult = ResultParser.parseResult(res) as ZXing.Client.Result.AddressBookParsedResult;
                        if (parsedResult != null)
                        {
                            // Starts from ZXing's first name entry as the surname; the raw N line
                            // parsed below overwrites it when that line has at least five fields.
                            var cd = new ContactData()
                            {
                                Nachname = parsedResult.Names[0],
                                EMail = parsedResult.Emails != null && parsedResult.Emails.Length > 0 ? parsedResult.Emails[0] : null,
                                Web = parsedResult.URLs != null && parsedResult.URLs.Length > 0 ? parsedResult.URLs[0] : null,
                            };
                            // Assigns the first number typed CELL to Mobile and the first non-CELL
                            // number to Telefon1. A second CELL number also goes to Telefon1 if it
                            // is still empty. Example: types WORK, CELL, HOME give Telefon1 =
                            // number 0 and Mobile = number 1; number 2 is dropped.
                            if (parsedResult.PhoneNumbers != null)
                            {
                                for (int i = 0; i < parsedResult.PhoneTypes.Length; i++)
                                {
                                    if (cd.Mobile == null && parsedResult.PhoneTypes[i] == "CELL")
                                    {
                                        cd.Mobile = parsedResult.PhoneNumbers[i];
                                    }
                                    else if (cd.Telefon1 == null)
                                    {
                                        cd.Telefon1 = parsedResult.PhoneNumbers[i];
                                    }
                                }
                            }
                            // Re-reads the raw vCard lines so the name and address parts can be
                            // decoded from quoted-printable, which the ZXing fields above are not
                            // run through.
                            var sp = result.Split(new string[] { "\n" }, StringSplitOptions.None);
                            string[] ADRarray = null;
                            string[] Nameropner = null;
                            foreach (string zline in sp)
                            {
                                // Only the text between the first and second ':' is used as the
                                // value; lines without a ':' are skipped.
                                var sp2 = zline.Split(':');
                                if (sp2.Length > 1)
                                {
                                    // Uses only the first line whose key starts with "N". Example:
                                    // "N:Doe;Jane;;Dr.;MSc" splits into 5 parts, so Nachname =
                                    // Doe, Vorname = Jane, TitelVorangestellt = Dr. and
                                    // TitelNachgestellt = MSc; the empty part 2 is not used.
                                    if (sp2[0].StartsWith("N") && Nameropner == null)
                                    {
                                        Nameropner = sp2[1].Split(';');
                                        if (Nameropner.Length > 4)
                                        {
                                            cd.Nachname = DecodeQuotedPrintable(Nameropner[0],"UTF-8");
                                            cd.Vorname = DecodeQuotedPrintable(Nameropner[1],"UTF-8");
                                            cd.TitelVorangestellt = DecodeQuotedPrintable(Nameropner[3],"UTF-8");
                                            cd.TitelNachgestellt = DecodeQuotedPrintable(Nameropner[4],"UTF-8");
                                        }
                                    }
                                    else if (sp2[0].StartsWith("ADR") && ADRarray == null)
                                    {
                                        ADRarray = sp2[1].Split(';');
                                        if (ADRarray.Length > 6)
                                        {
                                            cd.Strasse = DecodeQuotedPrintable(ADRarray[2],"UTF-8");
                                            cd.Ort = DecodeQuotedPrintable(ADRarray[3],"UTF-8");
                                            cd.Plz = DecodeQuotedPrintable(ADRarray[5],"UTF-8");
                                        }
                                    }
                                }
                            }

                            // The confirmation dialog runs on the main thread and names the
                            // contact by ZXing's first name entry. Only the confirm button sends
                            // the ContactData on as a Contact action.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // Offers Yes/No on the first two platform variants and Cancel/Ok
                                // on the third; the check below matches the confirming button of
                                // each set.
                                App.GetMessageBoxDialog.Invoke(AppResourceTexts.dlgTitleNote, String.Format(AppResourceTexts.lblSaveKontakt, parsedResult.Names[0]),DeviceExtensions.OnPlatform(App.MessageBoxButtons.Yes | App.MessageBoxButtons.No,App.MessageBoxButtons.Yes | App.MessageBoxButtons.No,App.MessageBoxButtons.Cancel | App.MessageBoxButtons.Ok), (s, e) =>
                                {
                                    if (e.ButtonClicked == DeviceExtensions.OnPlatform(App.MessageBoxButtons.Yes, App.MessageBoxButtons.Yes, App.MessageBoxButtons.Ok))
                                    {
                                        OnSwitchContent(sender, new MasterDetailView.ActionLoadEventArgs()
                                        {
                                            TypeOfAction = MasterDetailView.ActionType.Contact,
                                            ActionValue = cd
                                        });
                                    }
                                });
                            });
                        }
                    }
                    return true;
                }
                else if (result.StartsWith("BEGIN:VEVENT"))
                {
                    if (res.BarcodeFormat == BarcodeFormat.QR_CODE)
                    {
                        ZXing.Client.Result.CalendarParsedResult parsedResult = ResultParser.parseResult(res) as ZXing.Client.Result.CalendarParsedResult;
                        if (parsedResult != null)
                        {
                            // Events without an end time are ignored silently, since the date
                            // range needs both start and end.
                            if (parsedResult.End != null)
                            {
                                var vd = new gem2go.data.json.VeranstaltungDatum()
                                {
                                    datumvon = parsedResult.Start,
                                    datumbis = parsedResult.End.Value,
                                };
                                // The event becomes one calendar entry with a single date range,
                                // using the event summary as title and its location as place.
                                var cd = new CalendarData()
                                {
                                    Titel = parsedResult.Summary,
                                    Ort = parsedResult.Location,
                                    Daten = new gem2go.data.json.VeranstaltungDatum[] {vd},
                                };
                                // Reminds 360 minutes ahead for all-day events and 15 minutes
                                // ahead otherwise; the negative sign marks the offset as before
                                // the start.
                                cd.RemindTimeMinutes = vd.isGanztaegig ? -360 : -15;
                                // Like the contact branch, this asks on the main thread and sends
                                // the data as a Calender action only on confirmation.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    App.GetMessageBoxDialog.Invoke(AppResourceTexts.dlgTitleNote, AppResourceTexts.lblSaveTermin,DeviceExtensions.OnPlatform(App.MessageBoxButtons.Yes | App.MessageBoxButtons.No,App.MessageBoxButtons.Yes | App.MessageBoxButtons.No,App.MessageBoxButtons.Cancel | App.MessageBoxButtons.Ok), (s, e) =>
                                    {
                                        if (e.ButtonClicked == DeviceExtensions.OnPlatform(App.MessageBoxButtons.Yes, App.MessageBoxButtons.Yes, App.MessageBoxButtons.Ok))
                                        {
                                            OnSwitchContent(sender, new MasterDetailView.ActionLoadEventArgs()
                                            {
                                                TypeOfAction = MasterDetailView.ActionType.Calender,
                                                ActionValue = cd
                                            });
                                        }
                                    });
                                });
                            }
                        }
                    }
                    return true;
                }
                else if(Tools.eWorlds == Tools.Worlds.Bonus && Onlinescan)
                {
                    // Blocks further results and shows the busy overlay before the upload starts
                    // on a background task.
                    canScan = false;
                    biv.setLoading(true);
                    Task.Factory.StartNew(async () =>
                    {
                        // Sends the whole scanned text unchanged, spaces included, together with
                        // the stored user agent.
                        var sendRechnung = await connection.setSendRechnung(res.Text, userAgent);
                        LoadBottomInfoSheetEventArgs aItem = null;
                        // Any reply with a non-empty response text gets a sheet showing that text.
                        // A null reply or empty text shows the red failure sheet instead and
                        // leaves aItem null.
                        if (sendRechnung != null && !string.IsNullOrEmpty(sendRechnung.response))
                        {

                            // On success the text is the success label, a newline, then the server
                            // response, all upper-cased. On failure it is the server response
                            // alone on a red sheet that hides itself.
                            aItem = new LoadBottomInfoSheetEventArgs() { Meldung = (sendRechnung.success ? AppResourceTexts.lblBonusCodeScanSuccess.ToUpper()+ "\n" : "") + sendRechnung.response.ToUpper(), FAMeldungIcon = sendRechnung.success ? FontAwesome.FACheckCircle : FontAwesome.FAExclamationCircle, AutoHide = !sendRechnung.success, EStatus = sendRechnung.success ? LoadBottomInfoSheetEventArgs.Status.Green : LoadBottomInfoSheetEventArgs.Status.Red };
                            if (sendRechnung.success)
                            {
                                var tap = new TapGestureRecognizer();
                                // The coupon panel built below is tappable and runs SwitchView to
                                // open the BonusKasse view.
                                tap.Tapped += SwitchView;
                                var scStack = new StackLayout()
                                {
                                    Spacing = 0,
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                };
                                scStack.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));
                                var gridLink = new Grid()
                                {
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                };
                                // The star column takes the label text and the auto column holds
                                // the chevron icon, both in one auto-height row.
                                gridLink.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
                                gridLink.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                                gridLink.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                                gridLink.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot));
                                var ltext = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
                                ltext.Text = AppResourceTexts.lblBonusAktuelleCouponsZeigen.ToUpper();
                                ltext.VerticalTextAlignment = TextAlignment.Center;
                                ltext.SetBinding(Xamarin.Forms.Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBonusActionGreen)));
                                // Both labels are hidden from accessibility; the enclosing frame
                                // is exposed below as one element named with the same label text.
                                AutomationProperties.SetIsInAccessibleTree(ltext, false);
                                gridLink.Children.Add(ltext, 0, 0);
                                var llink = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
                                llink.CustomFont = TextLabel.FontStyle.FontAwesomeSolid;
                                llink.Text = FontAwesome.FAChevronRight;
                                llink.VerticalTextAlignment = TextAlignment.Center;
                                llink.SetBinding(Xamarin.Forms.Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBonusActionGreen)));
                                AutomationProperties.SetIsInAccessibleTree(llink, false);
                                gridLink.Children.Add(llink, 1, 0);
                                scStack.Children.Add(gridLink);
                                // The rounded frame scales its corner radius by the layout
                                // reduction factor and clips the panel to that shape.
                                var baseframe = new Xamarin.Forms.PancakeView.PancakeView()
                                {
                                    VerticalOptions = LayoutOptions.Center,
                                    Border = new Xamarin.Forms.PancakeView.Border() { Thickness = 0, Color = Color.Transparent },
                                    CornerRadius = 10 * LayoutSettings.reduzeFaktor,
                                    Padding = 0,
                                    Content = scStack,
                                    HasShadow = false,
                                    IsClippedToBounds = true,
                                };
                                baseframe.GestureRecognizers.Add(tap);
                                AutomationProperties.SetName(baseframe, AppResourceTexts.lblBonusAktuelleCouponsZeigen);
                                AutomationProperties.SetIsInAccessibleTree(baseframe, true);
                                aItem.Content = baseframe;
                            }
                        }else
                        {
                            OnSwitchContent(sender, new LoadBottomInfoSheetEventArgs(){Meldung = AppResourceTexts.lblBonusQrScanFailed.ToUpper(), FAMeldungIcon = FontAwesome.FAExclamationCircle, AutoHide = true, EStatus = LoadBottomInfoSheetEventArgs.Status.Red});   
                        }
                        // Scanning is allowed again before the sheet is shown on the main thread.
                        canScan = true;
                        // Shows the sheet and then reloads the status bar only when a server reply
                        // produced one; the busy overlay is turned off in every case.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (aItem != null)
                            {
                                OnSwitchContent(sender, aItem);
                                OnSwitchContent(sender, new LoadContentEventArgs(){Target = LoadContentEventArgs.SwitchTarget.ReloadStatusBar});
                            }
                            biv.setLoading(false);
                        });
                        // Restarts the scanner so the next code can be read without leaving the
                        // view.
                        qsr.OnStartScan();
                        // This is the task's return value; the handler itself has already moved on
                        // and returns true further down.
                        return true;
                    });
                }
                else
                {
                    // Any other QR text is shown as it stands on a green sheet that does not hide
                    // itself; tapping it shares the raw text.
                    LoadBottomInfoSheetEventArgs aItem = new LoadBottomInfoSheetEventArgs()
                    {
                        Meldung = AppResourceTexts.lblBonusCodeScanSuccess.ToUpper(),
                        FAMeldungIcon = FontAwesome.FACheckCircle,
                        AutoHide = false,
                        EStatus = LoadBottomInfoSheetEventArgs.Status.Green
                    };
                    var scStack = new StackLayout()
                    {
                        Spacing = 0,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                    };
                    var ltext = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelActionInfoSheetMeldung);
                    ltext.Text = res.Text;
                    ltext.VerticalTextAlignment = TextAlignment.Center;
                    scStack.Children.Add(ltext);
                    var tap = new TapGestureRecognizer();
                    tap.Tapped += (s, e) =>
                    {
                        App.ShareUrl.Invoke("", res.Text);
                    };
                    scStack.GestureRecognizers.Add(tap);
                    aItem.Content = scStack;
                    OnSwitchContent(sender, aItem);
                }

                // Every routed QR code is reported as handled, including the bonus upload, which
                // is still running at this point.
                return true;
            }
            else
            {
                // Non-QR formats or empty text show a red failure sheet that hides itself.
                OnSwitchContent(sender, new LoadBottomInfoSheetEventArgs() { Meldung = AppResourceTexts.lblBonusQrScanFailed.ToUpper(), FAMeldungIcon = FontAwesome.FAExclamationCircle, AutoHide = true, EStatus = LoadBottomInfoSheetEventArgs.Status.Red});
            }
            return false;
        }

        /// <summary>
        /// Decodes quoted-printable text: "=XX" becomes a byte, "=\r\n" is a soft line break and is
        /// dropped, and every other character is kept as its bytes in charSet. Example: "M=C3=BCller" gives
        /// the bytes 4D C3 BC 6C 6C 65 72, which decode as "Müller" in UTF-8.
        /// </summary>
        public static string DecodeQuotedPrintable(string input, string charSet)
        {
            // Walks the input one character or one three-character escape at a time, collecting
            // raw bytes so multi-byte sequences such as "=C3=BC" decode together.
            int i = 0;
            List<byte> bytes = new List<byte>();
            while (i < input.Length)
            {
                // An '=' at the end of the string, alone or followed by "\r", is treated as a soft
                // line break.
                if (input[i] == '=' && (i + 1 >= input.Length || input[i + 1] == '\r' && (i + 2 >= input.Length || input[i + 2] == '\n')))
                    i += 3;
                else if (input[i] == '=')
                {
                    // Reads the two hex digits after '=' as one byte; "=C3" gives 0xC3, which is
                    // 195. Fewer than two following characters, or non-hex digits, make these
                    // conversions throw.
                    byte b = Convert.ToByte(Convert.ToInt32(input.Substring(i + 1, 2), 16));
                    bytes.Add(b);
                    // Skips the '=' and both hex digits.
                    i += 3;
                }
                else
                {
                    // Unencoded characters are added as their bytes in the target charset.
                    bytes.AddRange((String.IsNullOrEmpty(charSet) ? System.Text.Encoding.UTF8 : System.Text.Encoding.GetEncoding(charSet)).GetBytes(input[i].ToString()));
                    // Moves past the single unencoded character.
                    i += 1;
                }
            }
            // Decodes the collected bytes as UTF-8 when charSet is null or empty, and otherwise
            // with the named encoding.
            return String.IsNullOrEmpty(charSet) ? System.Text.Encoding.UTF8.GetString(bytes.ToArray(), 0, bytes.ToArray().Length) : System.Text.Encoding.GetEncoding(charSet).GetString(bytes.ToArray(), 0, bytes.ToArray().Length);
        }
        
        

        /// <summary>
        /// Stores the connection at once; all UI work runs on the main thread.
        /// </summary>
        protected override void
            loadDetailData(Gem2GoHttpConnection connection, MasterDetailView.DetailLoadingData data)
        {
            this.connection = connection;
            Device.BeginInvokeOnMainThread(() =>
            {
                // Adds the flashlight and info action bar items before the actions grid is built.
                addActionBarItem(MasterDetailView.ActionType.BonusFlashLight, null, null, null, null);
                addActionBarItem(MasterDetailView.ActionType.BonusWeltInfo, null, null, null, null);
                addActionsGrid();
                qsr = new QrScanRender();
                // Each flashlight action toggles the scanner's light.
                SwitchBonusFlash += (s, e) =>
                {
                    qsr.FlashLightOn = !qsr.FlashLightOn;
                };
                qsr.VerticalOptions = LayoutOptions.FillAndExpand;
                qsr.HorizontalOptions = LayoutOptions.FillAndExpand;
                // Hooks the scan handler here, so no result is handled until this method has run.
                qsr.OnScanResult += Qsr_OnScanResult;
                qsr.WidthRequest = LayoutSettings.appContainerWidth;
                // The height is the container height minus 3.72 bar heights. Example: container
                // 800 and bar 50 give 800 - 150 - 36 = 614.
                qsr.HeightRequest = LayoutSettings.appContainerHeight - (3 * LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation)) - (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation)*0.72);
                // Hides the normal scroll content so the scanner added to slMain is the only
                // visible content.
                scrollView.IsVisible = false;

                slMain.Children.Add(qsr);
            });
        }
    }
}
