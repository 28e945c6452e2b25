/*
 * Shows a card balance page where the user types or scans a card number and control number,
 * queries the balance from a remote giftcard service, and shows the result over an image, with a
 * transaction table in a web view below it. loadDetailData builds the form on the main thread and
 * pre-fills both fields from settings saved less than a day ago. CheckCredit_Clicked checks that
 * both fields hold only digits, then gets a JSESSIONID cookie from GetCookie. CheckCard then posts
 * the two numbers as j_username and j_password with that cookie and scrapes the balance and a
 * table out of the returned HTML. A valid balance saves the numbers and a timestamp for reuse.
 * Scanning lays a barcode scanner over alRootLayout, and either the back button or a scan result
 * removes it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using gem2go.data;
using gem2go.data;
using Xamarin.Forms;
using ZXing;

namespace Gem2Go.views
{
    /// <summary>
    /// The handlers below dereference the control fields, so they rely on loadDetailData having
    /// created them first.
    /// </summary>
    public class shoppingcardView : MasterDetailView
    {
        /// <summary>
        /// Card number field: checked by CheckCredit_Clicked, posted as the login name, filled by a
        /// scan and saved after a valid balance.
        /// </summary>
        EntryRender entryCardNr;
        /// <summary>
        /// Control number field: posted as the login password, filled from the last six characters
        /// of a scanned code.
        /// </summary>
        EntryRender entryCardControlNr;

        /// <summary>
        /// Shows the styled transaction table, and is emptied before each query and each scan.
        /// </summary>
        WebViewRender wvr;

        /// <summary>
        /// Overlay that holds the scanner; while it is inside alRootLayout, the back button closes
        /// it instead of leaving the page.
        /// </summary>
        AbsoluteLayout alScanner;
        /// <summary>
        /// Receives the balance image and label, and is cleared before each query.
        /// </summary>
        StackLayout slSc;

        /// <summary>
        /// Balance query button, disabled while a query is running.
        /// </summary>
        Button btn;

        /// <summary>
        /// Copied from the connection so CheckCard can save settings without needing the
        /// connection.
        /// </summary>
        int gnr;

        public shoppingcardView()
        {

        }

        /// <summary>
        /// Builds the whole form in one main-thread dispatch, adding the labelled entries, scan
        /// button, query button, empty result stack and web view in that order.
        /// </summary>
        protected override void loadDetailData(gem2go.data.Gem2GoHttpConnection connection, MasterDetailView.DetailLoadingData data)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                base.LoadStartElements(null, data.SourceItem != null ? ((gem2go.data.sql.menuItem)data.SourceItem).Title : null);

                gnr = connection.Gnr;

                string strCardNr = "";
                string strCkr = "";

                // TimeSpan.Days counts whole days, so numbers saved 23 hours ago give 0 and are
                // filled in, while 25 hours gives 1 and the fields stay empty; with the
                // DateTime.MinValue default the fields also start empty.
                if ((DateTime.Now - SqlDatabase.getSetting<DateTime>(connection.Gnr, gem2go.data.sql.userSetting.SettingType.Date1, DateTime.MinValue)).Days < 1)
                {
                    strCardNr = SqlDatabase.getSetting<string>(connection.Gnr, gem2go.data.sql.userSetting.SettingType.Text1, "");
                    strCkr = SqlDatabase.getSetting<string>(connection.Gnr, gem2go.data.sql.userSetting.SettingType.Text2, "");
                }

                StackLayout sl = new StackLayout();

                entryCardNr = new EntryRender() { Placeholder = "", TextColor = Color.Black };
                entryCardNr.Text = strCardNr;
                TextLabel lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                lbl.Text = AppResourceTexts.lblCardNr;
                sl.Children.Add(lbl);
                sl.Children.Add(entryCardNr);
                entryCardControlNr = new EntryRender() { Placeholder = "", TextColor = Color.Black };
                entryCardControlNr.Text = strCkr;
                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                lbl.Text = AppResourceTexts.lblCardKontrollNr;
                sl.Children.Add(lbl);
                sl.Children.Add(entryCardControlNr);
                this.addContainer(ContainerType.FormInput, sl, true, true, null, null, true);

                var btnQr = LayoutSettings.getLayoutButton();
                btnQr.Text = AppResourceTexts.lblBarcodeScannen;
                btnQr.Clicked += Qrscan_Clicked;
                this.addContainer(ContainerType.FormInput, btnQr);

                btn = LayoutSettings.getLayoutButton();
                btn.Text = AppResourceTexts.lblGuthabenabfragen;
                btn.Clicked += CheckCredit_Clicked;
                this.addContainer(ContainerType.FormInput, btn);

                // Starts empty; CheckCard adds the balance graphic here.
                slSc = new StackLayout();
                slSc.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                        LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot));
                this.addContainer(ContainerType.Content, slSc, true, true, null, null, true);

                wvr = new WebViewRender(true, false, true);
                wvr.NoBounces = true;

                // On iOS the web view is set to fill the available space and not to resize itself
                // to its content.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    wvr.NoWebViewResize = true;
                    wvr.VerticalOptions = LayoutOptions.FillAndExpand;
                    wvr.HorizontalOptions = LayoutOptions.FillAndExpand;
                }
                this.addContainer(ContainerType.FullWidth, wvr);
            });
        }

        /// <summary>
        /// Clears the previous result on the main thread, checks the input, then runs the network
        /// work on a background task.
        /// </summary>
        private void CheckCredit_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                btn.IsEnabled = false;
                slSc.Children.Clear();
                wvr.HtmlBodyContent = "";
            });

            bool hasError = false;
            entryCardNr.BackgroundColor = Color.Transparent;
            entryCardControlNr.BackgroundColor = Color.Transparent;
            // "^[0-9]+$" rejects empty text, spaces and separators; both fields are checked so
            // both can be marked red at once.
            if (!Regex.IsMatch(entryCardNr.Text, "^[0-9]+$"))
            {
                entryCardNr.BackgroundColor = Color.Red;
                hasError = true;
            }
            if (!Regex.IsMatch(entryCardControlNr.Text, "^[0-9]+$"))
            {
                entryCardControlNr.BackgroundColor = Color.Red;
                hasError = true;
            }

            if (!hasError)
            {
                // .Result waits for GetCookie inside this background task, not on the UI thread.
                Task.Run(() =>
                {
                    Cookie cookie = GetCookie().Result;
                    if (cookie != null)
                    {
                        // The form login at j_security_check needs the session cookie from the
                        // earlier GET of the inquiry page.
                        CheckCard(Environment.GetEnvironmentVariable("GEM2GO_SERVER") + "/giftcard/plb/PayLifeBalanceInquiry/j_security_check", true, cookie);
                    }
                    else
                    {
                        // No cookie means the GET failed or sent no Set-Cookie header; the button
                        // is re-enabled and no message is shown.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            btn.IsEnabled = true;
                        });
                    }
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                    {
                        btn.IsEnabled = true;
                        App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.lblCheckInput, App.MessageBoxButtons.Ok);
                    });
            }
        }

        /// <summary>
        /// Sends a GET to the inquiry page with a 15-second timeout, reads only the headers, and
        /// builds a JSESSIONID cookie from the first Set-Cookie value. It returns null on a
        /// non-success status, a missing header, or any exception, which is logged.
        /// </summary>
        async Task<Cookie> GetCookie()
        {
            try
            {
                HttpClient cookieClient = new HttpClient();
                cookieClient.Timeout = new TimeSpan(0, 0, 15);

                Uri uri = new Uri(Environment.GetEnvironmentVariable("GEM2GO_SERVER") + "/giftcard/plb/PayLifeBalanceInquiry/");

                HttpResponseMessage response = await cookieClient.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead);
                if (response != null && response.IsSuccessStatusCode && response.Headers != null)
                {
                    IEnumerable<string> values;
                    if (response.Headers.TryGetValues("Set-Cookie", out values))
                    {
                        // For example "JSESSIONID=ABC123; Path=/giftcard; Secure" becomes
                        // "ABC123;/giftcard;Secure" once the prefixes and whitespace are removed,
                        // so parts[0] is the session id and parts[1] is the path.
                        String sCookie = values.FirstOrDefault().Replace("JSESSIONID=", "").Replace("Path=", "");
                        sCookie = Regex.Replace(sCookie, @"\s+", "");
                        string[] parts = sCookie.Split(';');
                        Cookie cookie = new Cookie("JSESSIONID", parts[0]);
                        if (parts.Length > 1)
                        {
                            cookie.Path = parts[1];
                        }
                        // True whenever the text "Secure" appears anywhere in the remaining header
                        // value.
                        cookie.Secure = sCookie.Contains("Secure");
                        return cookie;
                    }
                    return null;
                }
                return null;
            }
            catch (Exception e)
            {
                Logger.Log(e.ToString());
            }
            return null;
        }

        /// <summary>
        /// Posts the credentials together with the session cookie, scrapes the balance and the
        /// transaction table from the HTML, then updates the UI on the main thread. When login is
        /// false, postData stays null and no form fields are sent. Exceptions inside the try are
        /// logged, and the finally re-enables the button.
        /// </summary>
        async void CheckCard(String url, Boolean login, Cookie cookie)
        {

            Uri uri = new Uri(url);
            CookieContainer cookieContainer = new CookieContainer();
            // A new handler and cookie container are made for each call and disposed when the call
            // ends.
            using (var handler = new HttpClientHandler { CookieContainer = cookieContainer })
            using (HttpClient client = new HttpClient(handler))
            {
                client.BaseAddress = uri;

                string balance = "";
                string transaction = "";

                try
                {
                    FormUrlEncodedContent postData = null;
                    if (login)
                    {
                        postData = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string, string>("j_username", entryCardNr.Text),
                            new KeyValuePair<string, string>("j_password", entryCardControlNr.Text)
                        });
                    }

                    // Registering the cookie for the target uri makes the container send it with
                    // the POST.
                    cookieContainer.Add(uri, cookie);

                    string responseBody = await (await client.PostAsync(uri, postData)).Content.ReadAsStringAsync();
                    balance = "";
                    // Takes the text from "Remaining Balance", skips past the next "<b>", then
                    // collects leading digits, commas and dots. For example "Remaining Balance:
                    // <b>12,50 EUR" yields "12,50". With no "<b>", collection starts at "R" and
                    // stops at once, leaving the balance empty.
                    if (!string.IsNullOrEmpty(responseBody) && responseBody.Contains("Remaining Balance"))
                    {
                        responseBody = responseBody.Substring(responseBody.IndexOf("Remaining Balance"));
                        if (responseBody.IndexOf("<b>") >= 0)
                        {
                            responseBody = responseBody.Substring(responseBody.IndexOf("<b>") + 3);
                        }
                        foreach (char c in responseBody)
                        {
                            if (!Char.IsDigit(c) && !c.Equals(',') && !c.Equals('.'))
                            {
                                break;
                            }
                            balance += c.ToString();
                        }
                    }

                    transaction = "";
                    try
                    {
                        // The table search starts after the balance, because responseBody was cut
                        // above. If "<table" is missing, the first Substring throws and
                        // transaction stays empty. If "</table>" is missing, the second throws
                        // after transaction already holds everything from "<table" on.
                        transaction = responseBody.Substring(responseBody.IndexOf("<table"));
                        transaction = transaction.Substring(0, transaction.IndexOf("</table>"));
                        transaction = transaction + "</table>";
                        transaction = Regex.Replace(transaction, @"<a.*?</a>", "");
                    }
                    catch (Exception eTran)
                    {
                        Logger.Log(eTran.ToString());
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Only a balance that starts with a digit counts as success, so ",50"
                        // fails. Only a success saves the numbers and time that loadDetailData
                        // reuses within a day.
                        if (!string.IsNullOrEmpty(balance) && char.IsDigit(balance[0]))
                        {
                            SqlDatabase.setSetting(gnr, gem2go.data.sql.userSetting.SettingType.Date1, DateTime.Now);
                            SqlDatabase.setSetting(gnr, gem2go.data.sql.userSetting.SettingType.Text1, entryCardNr.Text);
                            SqlDatabase.setSetting(gnr, gem2go.data.sql.userSetting.SettingType.Text2, entryCardControlNr.Text);

                            Label lblBalance = new Label();
                            TextLabel tl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                            lblBalance.VerticalTextAlignment = TextAlignment.Center;
                            lblBalance.HorizontalTextAlignment = TextAlignment.Center;
                            // Uses 16 when the container is at most 320 wide and the balance is
                            // over five characters, such as "1234,56", and 20 otherwise.
                            lblBalance.FontSize = LayoutSettings.appContainerWidth <= 320 && balance.Length > 5 ? 16 : 20;
                            lblBalance.FontAttributes = FontAttributes.Bold;
                            lblBalance.TextColor = Color.Black;
                            lblBalance.Text = "€" + balance;

                            Image imgSc = new Image { Source = ImageSource.FromFile(DeviceExtensions.OnPlatform<string>("sc.png", "sc.png", "Assets/sc.png")), HeightRequest = 200, HorizontalOptions = LayoutOptions.Center };

                            RelativeLayout relLaySc = new RelativeLayout { HeightRequest = 200 };
                            slSc.Children.Add(relLaySc);

                            // The image fills the 200-high layout. The label is 85 wide, starts at
                            // 66.5% of the image width and matches the image's top and height. For
                            // an image 300 wide at X 0, the label starts at X 199.5.
                            relLaySc.Children.Add(imgSc, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));
                            relLaySc.Children.Add(lblBalance, Constraint.RelativeToView(imgSc, (pobjRelativeLayout, pobjView) => { return (pobjView.Width * 0.665) + pobjView.X; }), Constraint.RelativeToView(imgSc, (pobjRelativeLayout, pobjView) => { return pobjView.Y; }), Constraint.RelativeToView(imgSc, (pobjRelativeLayout, pobjView) => { return 85; }), Constraint.RelativeToView(imgSc, (pobjRelativeLayout, pobjView) => { return pobjView.Height; }));

                            // Only table HTML longer than 1180 characters is shown. The prepended
                            // style hides columns 2 and 4 to 7 and shades odd rows gray.
                            if (!string.IsNullOrEmpty(transaction) && transaction.Length > 1180)
                            {
                                transaction = @"<style type=""text/css"">table{border-collapse:collapse;} table, table td {border: 1px solid black;} td:nth-child(2), td:nth-child(4), td:nth-child(5), td:nth-child(6), td:nth-child(7) { display: none;} tr:nth-child(odd) { background-color: gray; color: white; }</style>" + transaction + "<br>";
                                wvr.HtmlBodyContent = transaction;
                            }
                        }
                        else
                        {
                            App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.lblSteyrerCardErr, App.MessageBoxButtons.Ok);
                        }
                    });
                }
                catch (Exception e)
                {
                    Logger.Log(e.ToString());
                }
                finally
                {
                    // Runs whether the query showed a balance, showed the error dialog or threw
                    // inside the try.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        btn.IsEnabled = true;
                    });
                }
            }
        }

        /// <summary>
        /// Returning true consumes the back press after removing the scanner overlay; without an
        /// overlay, the base class handles it.
        /// </summary>
        public override bool OnBackButtonPressed()
        {
            if (alScanner != null && alRootLayout.Children.IndexOf(alScanner) >= 0)
            {
                Device.BeginInvokeOnMainThread(() =>
                    {
                        alRootLayout.Children.Remove(alScanner);
                    });
                return true;
            }
            return base.OnBackButtonPressed();
        }


        /// <summary>
        /// CheckPermission returning true starts the scanner directly, and the callback starts it
        /// when it reports that camera access was granted.
        /// </summary>
        private void Qrscan_Clicked(object sender, EventArgs e)
        {
            if (App.CheckPermission(new App.AppPermission[] { App.AppPermission.Camera }, true, (allowed) =>
            {
                if (allowed)
                {
                    StartQRCodeScanner();
                }
            }))
            {
                StartQRCodeScanner();
            }
        }

        /// <summary>
        /// Builds a scanner limited to Code 128 and QR codes inside a full-size overlay, using
        /// proportional bounds (0,0,1,1) with All flags, added on top of alRootLayout.
        /// </summary>
        private void StartQRCodeScanner()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                QrScanRender scanner = new QrScanRender();
                scanner.Formats = new List<BarcodeFormat>() { BarcodeFormat.CODE_128, BarcodeFormat.QR_CODE };
                scanner.OnScanResult += Qsr_OnScanResult;

                this.alScanner = new AbsoluteLayout();
                AbsoluteLayout.SetLayoutBounds(this.alScanner, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(this.alScanner, AbsoluteLayoutFlags.All);
                alRootLayout.Children.Add(this.alScanner);

                // The overlay's height is copied to the scanner only if the overlay has already
                // been measured taller than 1.
                if (this.alScanner.Height > 1)
                {
                    scanner.HeightRequest = this.alScanner.Height;
                }
                this.alScanner.Children.Add(scanner);
            });
        }

        /// <summary>
        /// Closes the overlay and clears any previous result on the main thread, then parses the
        /// code. It returns true for an accepted code or a null result, and false after showing the
        /// unsupported-code dialog.
        /// </summary>
        private bool Qsr_OnScanResult(object sender, Result res)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                slSc.Children.Clear();
                wvr.HtmlBodyContent = "";

                alRootLayout.Children.Remove(alScanner);
            });

            if (res != null)
            {
                if (!string.IsNullOrEmpty(res.Text))
                {
                    string strCd = res.Text;
                    if (strCd.StartsWith("http"))
                    {
                        Uri url = new Uri(strCd);
                        string[] ss = url.AbsolutePath.Split('/');
                        strCd = "";
                        foreach (string s in ss)
                        {
                            string ts = s.Replace("/", "");
                            if (!string.IsNullOrEmpty(ts))
                            {
                                strCd += ts;
                            }
                        }
                    }
                    // Only 25-character codes are accepted: the first 19 characters go to the card
                    // number and the last six to the control number. The query itself still has to
                    // be started with the button.
                    if (!string.IsNullOrEmpty(strCd) && strCd.Length == 25)
                    {
                        try
                        {
                            entryCardNr.Text = strCd.Substring(0, strCd.Length - 6);
                            entryCardControlNr.Text = strCd.Substring(strCd.Length - 6, 6);
                        }
                        catch (Exception e)
                        {
                            Logger.Log(e.ToString());
                        }

                        return true;
                    }
                }

                // Reached for a non-null result whose text is empty or not 25 characters long
                // after URL handling.
                App.GetMessageBoxDialog("Hinweis", "Der erkannte Code wird leider nicht unterstützt!", App.MessageBoxButtons.Ok);
                return false;
            }
            // A null result only closes the scanner, with no dialog shown.
            return true;
        }
    }
}
