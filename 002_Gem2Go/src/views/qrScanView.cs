using System;
using System.Collections.Generic;
using System.Text;
using gem2go.data;
using gem2go.data.json;
using MvvmHelpers.Commands;
using ZXing.Mobile;
using ZXing.Client.Result;
using Gem2Go.Contracts;
using System.Threading.Tasks;
using RedCorners.Forms;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Gem2Go.views
{
    /// <summary>
    /// View container whose whole content is the scanner renderer built in the constructor.
    /// </summary>
    public class qrScanView : ViewContainer
    {
        /// <summary>
        /// Scanner renderer created once in the constructor; it is both the displayed Content and
        /// the source of scan results.
        /// </summary>
        QrScanRender qsr;
        string[] tmpQrCodeSplit;

        public qrScanView()
        {
            qsr = new QrScanRender();

            qsr.OnScanResult += Qsr_OnScanResult;
            Content = qsr;
        }

        /// <summary>
        /// Returns false only when the result is not a QR code or has empty text. Every other path
        /// returns true, including a null result, a vCard that fails to parse and an event without
        /// an end time.
        /// </summary>
        bool Qsr_OnScanResult(object sender, ZXing.Result res)
        {
            // OnGoBack runs before any check, so it is called for every result, null included.
            OnGoBack(new EventArgs());
            if (res == null)
                return true;


            if (res.BarcodeFormat == ZXing.BarcodeFormat.QR_CODE
                && !string.IsNullOrEmpty(res.Text))
            {
                var result = res.Text;
                if (Tools.instanceConfig != null && (Tools.instanceConfig.Gnr == 1967 || Tools.instanceConfig.Gnr == 3070))
                {
                    if (result.Length == 24)
                    {
                        result = "gem2go://detailview?category=pcard&gnr=" + Tools.instanceConfig.Gnr + "&pcardid=" + res.Text;
                    }
                }


                // Prefix checks are case-sensitive and tried in order: web link, internal gem2go
                // link, vCard, calendar event, then plain text.
                if (result.StartsWith("http://") ||
                    result.StartsWith("https://"))
                {
                    App.GetUriLauncher(result);
                    return true;
                }
                else if (result.StartsWith("gem2go://"))
                {
                    // The internal link is switched to on a background task after 250 ms, with the
                    // switch sent back to the main thread. The handler logs and returns true
                    // without waiting for it.
                    Task.Factory.StartNew(async () =>
                    {
                        await Task.Delay(250);
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            OnSwitchContent(this, new LoadContentByUrlEventArgs()
                            {
                                Url = result
                            });
                        });
                    });
                    Logger.Log("intern Link: " + result);
                    return true;
                }
                else if (result.StartsWith("BEGIN:VCARD"))
                {
                    // ResultParser parses the whole result again; if it is not an address book
                    // result, nothing is shown but true is still returned.
                    var parsedResult = ResultParser.parseResult(res) as AddressBookParsedResult;
                    if (parsedResult != null)
                    {
                        // Nachname starts as the parser's first name entry and is replaced below
                        // if an N line has enough fields. Only the first email and the first URL
                        // are kept, and each is null when absent or empty.
                        var cd = new ContactData()
                        {
                            Nachname = parsedResult.Names[0],
                            EMail = parsedResult.Emails != null ? (parsedResult.Emails.Length > 0 ? parsedResult.Emails[0] : null) : null,
                            Web = parsedResult.URLs != null ? (parsedResult.URLs.Length > 0 ? parsedResult.URLs[0] : null) : null
                        };

                        // Numbers are paired by index with their types. The first CELL number
                        // fills Mobile, and the next number not taken as Mobile fills Telefon1.
                        // For types CELL, WORK, CELL this gives Mobile = number 0 and Telefon1 =
                        // number 1, and number 2 is dropped.
                        if (parsedResult.PhoneNumbers != null)
                        {
                            for (var i = 0; i < parsedResult.PhoneTypes.Length; i++)
                            {
                                if (cd.Mobile == null && parsedResult.PhoneTypes[i] == "CELL")
                                    cd.Mobile = parsedResult.PhoneNumbers[i];
                                else if (cd.Telefon1 == null)
                                    cd.Telefon1 = parsedResult.PhoneNumbers[i];
                            }
                        }

                        // The raw text is also read line by line for N and ADR properties so their
                        // fields can be quoted-printable decoded; each property is taken only from
                        // its first matching line.
                        var lines = result.Split(new string[] { "\n" }, StringSplitOptions.None);
                          string[] tmpQrCodeSplit = null;
                        string[] tmpQrCodeSplitName = null;
                        foreach (var line in lines)
                        {
                            // Only the text between the first colon and any second colon is used
                            // as the value.
                            var linesplit = line.Split(new char[] { ':' });
                            if (linesplit.Length > 1)
                            {
                                if (linesplit[0].StartsWith("N") && tmpQrCodeSplitName == null)
                                {
                                    tmpQrCodeSplitName = linesplit[1].Split(new char[] { ';' });
                                    // An N value needs at least five ';' fields: 0 is the family
                                    // name, 1 the given name, 3 the leading title and 4 the
                                    // trailing title, and field 2 is skipped. For "A;B;C;D;E" this
                                    // gives Nachname = A, Vorname = B, TitelVorangestellt = D and
                                    // TitelNachgestellt = E. Fewer fields leave the parser's
                                    // values.
                                    if (tmpQrCodeSplitName.Length > 4)
                                    {
                                        cd.Nachname = DecodeQuotedPrintable(tmpQrCodeSplitName[0], "UTF-8");
                                        cd.Vorname = DecodeQuotedPrintable(tmpQrCodeSplitName[1], "UTF-8");
                                        cd.TitelVorangestellt = DecodeQuotedPrintable(tmpQrCodeSplitName[3], "UTF-8");
                                        cd.TitelNachgestellt = DecodeQuotedPrintable(tmpQrCodeSplitName[4], "UTF-8");
                                    }
                                }
                                else if (linesplit[0].StartsWith("ADR") && tmpQrCodeSplit == null)
                                {
                                    tmpQrCodeSplit = linesplit[1].Split(new char[] { ';' });
                                    // An ADR value needs at least seven ';' fields: index 2 is
                                    // taken as street, 3 as town and 5 as postal code. For
                                    // ";;S;T;R;P;C" this gives Strasse = S, Ort = T and Plz = P.
                                    if (tmpQrCodeSplit.Length > 6)
                                    {
                                        cd.Strasse = DecodeQuotedPrintable(tmpQrCodeSplit[2], "UTF-8");
                                        cd.Ort = DecodeQuotedPrintable(tmpQrCodeSplit[3], "UTF-8");
                                        cd.Plz = DecodeQuotedPrintable(tmpQrCodeSplit[5], "UTF-8");
                                    }
                                }
                            }
                        }

                        // The dialog opens on the main thread, and the contact action is switched
                        // to only when the confirm button is clicked.
                        Device.BeginInvokeOnMainThread(() =>
                        {

                            // The first two platform values give Yes|No buttons and the third
                            // gives Ok|Cancel. The check below picks the matching confirm button
                            // the same way, so both must change together.
                            App.GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, string.Format(AppResourceTexts.lblSaveKontakt, parsedResult.Names[0]),
                                DeviceExtensions.OnPlatform<App.MessageBoxButtons>(
                              App.MessageBoxButtons.Yes | App.MessageBoxButtons.No,
                              App.MessageBoxButtons.Yes | App.MessageBoxButtons.No,
                              App.MessageBoxButtons.Ok | App.MessageBoxButtons.Cancel),
                            (s, e) =>
                            {
                                if (e.ButtonClicked == DeviceExtensions.OnPlatform<App.MessageBoxButtons>(App.MessageBoxButtons.Yes, App.MessageBoxButtons.Yes, App.MessageBoxButtons.Ok))
                                {
                                    // sender is the scan handler's sender captured by the closure,
                                    // not the dialog.
                                    OnSwitchContent(sender, new MasterDetailView.ActionLoadEventArgs()
                                    {
                                        TypeOfAction = MasterDetailView.ActionType.Contact,
                                        ActionValue = cd
                                    });
                                }
                            });
                        });

                    }

                    return true;
                }
                else if (result.StartsWith("BEGIN:VEVENT"))
                {
                    var parsedResult = ResultParser.parseResult(res) as CalendarParsedResult;
                    // Events without an end time are ignored but still count as handled.
                    if (parsedResult != null && parsedResult.End != null)
                    {
                        var cd = new CalendarData()
                        {
                            Titel = parsedResult.Summary,
                            Ort = parsedResult.Location,
                            Daten = new VeranstaltungDatum[]
                            {
                                            new VeranstaltungDatum()
                                            {
                                                datumvon = parsedResult.Start,
                                                datumbis = parsedResult.End.Value
                                            }
                            }
                        };
                        // The reminder is set to 360 minutes before for an all-day first date,
                        // otherwise 15 minutes before.
                        cd.RemindTimeMinutes = cd.Daten[0].isGanztaegig ? -360 : -15;

                        Device.BeginInvokeOnMainThread(() =>
                        {

                            App.GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, AppResourceTexts.lblSaveTermin,
                                DeviceExtensions.OnPlatform<App.MessageBoxButtons>(
                              App.MessageBoxButtons.Yes | App.MessageBoxButtons.No,
                              App.MessageBoxButtons.Yes | App.MessageBoxButtons.No,
                              App.MessageBoxButtons.Ok | App.MessageBoxButtons.Cancel),
                            (s, e) =>
                            {
                                // As for contacts, the calendar action is switched to only when
                                // the platform's confirm button is clicked.
                                if (e.ButtonClicked == DeviceExtensions.OnPlatform<App.MessageBoxButtons>(App.MessageBoxButtons.Yes, App.MessageBoxButtons.Yes, App.MessageBoxButtons.Ok))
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
                    return true;
                }

                // Any other QR text is shown in a green bottom sheet that stays open. Its label
                // shows the raw scanned text, and tapping the layout shares it through
                // App.ShareUrl.
                var Navarg = new LoadBottomInfoSheetEventArgs()
                {
                    Meldung = AppResourceTexts.lblBonusCodeScanSuccess.ToUpper(),
                    FAMeldungIcon = FontAwesome.FACheckCircle,
                    AutoHide = false,
                    EStatus = LoadBottomInfoSheetEventArgs.Status.Green
                };
                StackLayout sl = new StackLayout() { Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                TextLabel MeldungsLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelActionInfoSheetMeldung);
                MeldungsLabel.Text = res.Text;
                MeldungsLabel.VerticalTextAlignment = TextAlignment.Center;
                sl.Children.Add(MeldungsLabel);

                var tgr = new TapGestureRecognizer();
                tgr.Tapped += (s, e) => {
                    App.ShareUrl("", res.Text);
                };
                sl.GestureRecognizers.Add(tgr);

                Navarg.Content = sl;
                OnSwitchContent(sender, Navarg);
                return true;
            }
            else
            {
                // Non-QR formats and empty texts get a red sheet that hides by itself, and the
                // handler returns false.
                OnSwitchContent(sender, new LoadBottomInfoSheetEventArgs()
                {
                    Meldung = AppResourceTexts.lblBonusQrScanFailed.ToUpper(),
                    FAMeldungIcon = FontAwesome.FAExclamationCircle,
                    AutoHide = true,
                    EStatus = LoadBottomInfoSheetEventArgs.Status.Red
                });

                return false;
            }
        }

        /// <summary>
        /// Decodes quoted-printable text: "=XX" becomes one byte, "=\r\n" is removed, and every
        /// other char is kept as its bytes in charSet. For example, "M=C3=BCller" gives the bytes 4D C3 BC
        /// 6C 6C 65 72, which decode as UTF-8 to "Müller".
        /// </summary>
        public static string DecodeQuotedPrintable(string input, string charSet)
        {

            int i = 0;
            var output = new List<byte>();

            // i advances by 3 for each '=' sequence and by 1 for each plain char, so the loop ends
            // once i reaches or passes the end.
            while (i < input.Length)
            {

                // A '=' within the last two characters is treated as a trailing soft line
                // break.
                if ((input[i] == '=') && ((i + 2 >= input.Length) || ((input[i + 1] == '\r') && (input[i + 2] == '\n'))))
                {
                    // Soft line break; ignore
                    i += 3;
                }
                else if (input[i] == '=')
                {
                    // Hex-encoded byte
                    var byte1 = Convert.ToInt32(input.Substring(i + 1, 2), 16);
                    // Two hex digits give a value from 0 to 255, so it fits a byte; "=3D" adds the
                    // byte 61.
                    var byte2 = Convert.ToByte(byte1);
                    output.Add(byte2);
                    i += 3;
                }
                else
                {
                    // Plain char, added as its bytes in the target charset
                    output.AddRange((String.IsNullOrEmpty(charSet) ? Encoding.UTF8 : Encoding.GetEncoding(charSet)).GetBytes(input[i].ToString()));
                    i += 1;
                }
            }

            // The collected bytes are decoded in the same charset used for plain chars. Plain
            // chars therefore come back unchanged, and the hex bytes are read in that charset.
            if (String.IsNullOrEmpty(charSet))
            {
                // Return with encoding UTF-8

                return Encoding.UTF8.GetString(output.ToArray(), 0, output.ToArray().Length);

            }
            else
            {
                // Return with specified encoding
                return Encoding.GetEncoding(charSet).GetString(output.ToArray(), 0, output.ToArray().Length);
            }
        }


    }
}
