/*
 * Loads one card record from the server and, on the main thread, builds a detail page whose
 * content depends on the record's user type. The Organisation type gets an HTML text and a logout
 * control, the Gemeinde type gets a user block and a QR code, and the Fahrgast type gets a view
 * for starting, stopping and cancelling transactions. If no record comes back, a login form is
 * shown when there is no session; otherwise an exception is thrown. The controls and the running
 * transaction live in fields so that click handlers, SwitchButtons and ShowTransaction can toggle
 * them. Any of these controls may still be null. Login, logout, stop and cancel all end by
 * reloading the page with PageReload set and SourceItem cleared, or by going back when a scan view
 * is in use.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using RedCorners.Forms;
using Syncfusion.SfRotator.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode;

namespace Gem2Go.views
{
    /// <summary>
    /// Detail view that renders one card record and runs the login, logout and transaction flows
    /// against the connection passed to loadDetailData.
    /// </summary>
    public class pcardDetailView : MasterDetailView
    {
        /// <summary>
        /// Busy indicator shared with the caller. Handlers turn it on before a server call and turn
        /// it off in finally, so it is cleared even when the call throws.
        /// </summary>
        private busyIndicatorView busyLoader;
        /// <summary>
        /// Reward list. It stays null when the record has no rewards, which is why every later
        /// access checks it for null first.
        /// </summary>
        private TorreviaColletionView lvPraemien;
        /// <summary>
        /// Reward currently highlighted in the list. The start handler reads it and resets it to
        /// null after each start attempt that does not throw.
        /// </summary>
        private praemienItem selPraemie;
        /// <summary>
        /// Start button. It is created only in the Fahrgast branch, so SwitchButtons and the
        /// visibility code must tolerate null here.
        /// </summary>
        private Button btnStartTranscation;
        /// <summary>
        /// Stop button. It is created hidden and only shown by SwitchButtons(false).
        /// </summary>
        private Button btnStopTranscation;
        /// <summary>
        /// Cancel button. It is created hidden, like the stop button, and shares its visibility
        /// rules.
        /// </summary>
        private Button btnCancelTranscation;
        /// <summary>
        /// Tappable circle that opens the QR scanner.
        /// </summary>
        private AbsoluteLayout alQr;
        /// <summary>
        /// Logout control created by ShowAbmelden. Callers set its visibility after calling
        /// ShowAbmelden, because the method creates it hidden.
        /// </summary>
        private AbsoluteLayout alLogout;
        /// <summary>
        /// Heading above the reward list. It exists only when getPraemien receives a non-empty
        /// header.
        /// </summary>
        private TextLabel lblListHeader;
        /// <summary>
        /// Transaction currently in progress. It comes from the local database, from the server
        /// record, or from a fresh start call, and ShowTransaction reads it directly.
        /// </summary>
        private transaktionen transaction;
        /// <summary>
        /// Chooses what happens after a successful stop or cancel. When true the view navigates
        /// back; when false it reloads itself.
        /// </summary>
        private bool hasScanView;
        /// <summary>
        /// Two-column grid that holds the transaction details. It must exist before ShowTransaction
        /// runs, because that method clears and refills it.
        /// </summary>
        private Grid gridTransactionen;
        /// <summary>
        /// Title passed to LoadStartElements. It is null unless the constructor received one.
        /// </summary>
        private string header;
        /// <summary>
        /// Card record loaded in loadDetailData. GenerateUser reads its Geschlecht value, so it
        /// must be set before GenerateUser is called.
        /// </summary>
        private pcardItem itemData { get; set; }

        /// <summary>
        /// Only stores its arguments. All content is built later, in loadDetailData.
        /// </summary>
        public pcardDetailView(busyIndicatorView busyLoader,bool hasScanView=false,string header=null)
        {
            this.busyLoader = busyLoader;
            this.hasScanView = hasScanView;
            this.header = header; 
        }
        /// <summary>
        /// Fetches the card list synchronously through .Result and uses only the first entry. All
        /// UI building is queued to the main thread. Note that the empty-list branch can throw back
        /// to the caller.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // The passenger number is sent as an empty string when SourceItem is null or its
            // number is not positive. Reloads clear SourceItem, so a reload always sends the empty
            // value.
            var pcardlist = connection.getDataList<jsonPcardListItem>(data.Funktion.ToString(),
             new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()),
             new KeyValuePair<string, string>("fahrgastOnr", data.SourceItem != null && data.SourceItem.onrAsInt > 0 ? data.SourceItem.onrAsInt.ToString() : ""),
             new KeyValuePair<string, string>("pcardalt", data.PCardId)
            ).Result;
            // A null list and an empty list are handled the same way: login form or exception,
            // depending on the session.
            if (pcardlist != null && pcardlist.Count > 0)
            {
                Device.BeginInvokeOnMainThread(new Action(() =>
                 {
                     this.itemData = new pcardItem();
                     // Builds the pcardItem from the first JSON entry. Every branch of the switch
                     // below depends on this record.
                     this.itemData.loadFromJson(connection.Gnr, false, pcardlist[0]);
                     this.LoadStartElements(this.itemData.Image, header, null, !hasActionBarItems());
                     this.addActionsGrid(false);
                     // Only three user types get content. Any other value leaves the page with
                     // just the start elements and the actions grid.
                     switch (this.itemData.eUser)
                     {
                         case pcardItem.PCardUser.Organisation:
                             {
                                 // For the Organisation user type, the record's Text is rendered
                                 // as HTML, followed by a logout control that is made visible
                                 // right away.
                                 WebViewRender webViewRender = new WebViewRender(true,false,true);
                                 webViewRender.HtmlBodyContent = this.itemData.Text;
                                 this.addContainer(ContainerType.FullWidth, webViewRender);
                                 this.ShowAbmelden(connection);
                                 this.alLogout.IsVisible = true;
                             }
                             break;
                         case pcardItem.PCardUser.Gemeinde:
                             {
                                 this.GenerateUser(this.itemData);
                                 // The QR code encodes a gem2go URI carrying the record's Gnr and
                                 // number, for example gnr 5 and onr 42 gives "...&gnr=5&onr=42".
                                 this.addContainer(ContainerType.Content, this.GenerateQR("gem2go://detailview?category=pcard&gnr=" + this.itemData.Gnr + "&onr=" + this.itemData.onrAsInt));
                             }
                             break;
                         case pcardItem.PCardUser.Fahrgast:
                             {
                                 // A transaction saved locally for this Gnr and user number takes
                                 // precedence over any transaction sent by the server.
                                 this.transaction = SqlDatabase.transaktionGet(connection.Gnr, this.itemData.onrAsInt);
                                 // Only when nothing is stored locally is the first server
                                 // transaction adopted. It is then saved locally, so the next load
                                 // finds it in the database.
                                 if(this.transaction==null && this.itemData.Transaktion != null && this.itemData.Transaktion.Any())
                                 {
                                     this.transaction = this.itemData.Transaktion.FirstOrDefault();
                                     SqlDatabase.transaktionAdd(this.transaction);
                                 }
                                 if(this.itemData.Fahrgast != null && this.itemData.Fahrgast.Any())
                                 {
                                     // Only the first passenger entry is displayed. GenerateUser
                                     // takes its name and dates from this entry but its icon from
                                     // itemData.
                                     var driver = this.itemData.Fahrgast.FirstOrDefault();
                                     this.GenerateUser(driver);
                                 }
                                 StackLayout mainbuttonslayout = new StackLayout();
                                 // The first column sizes to its labels and the second column
                                 // takes the rest. ShowTransaction places labels at column 0 and
                                 // values at column 1.
                                 this.gridTransactionen = new Grid() { ColumnDefinitions = { new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) }, new ColumnDefinition() }, ColumnSpacing = 15 };

                                 // The grid is filled only when a transaction exists, and it stays
                                 // hidden otherwise.
                                 if (this.transaction != null)
                                     this.ShowTransaction(this.transaction);

                                 this.gridTransactionen.IsVisible = this.transaction != null;
                                 mainbuttonslayout.Children.Add(this.gridTransactionen);

                                 // Builds the reward list before the buttons, so the list appears
                                 // above them in the page.
                                 this.getPraemien(AppResourceTexts.lblSelectdKategorie, this.itemData.Praemien);
                                 this.btnStartTranscation = LayoutSettings.getLayoutButton();
                                 this.btnStartTranscation.Text = AppResourceTexts.lblTransStart;

                                 // Starts a transaction for the selected reward. A reward must be
                                 // selected and a session must exist; otherwise the user only sees
                                 // the "select category" error.
                                 this.btnStartTranscation.Clicked += async (object sender, EventArgs e) =>
                                 {
                                     if (this.selPraemie != null && !string.IsNullOrEmpty(connection.SessionId))
                                     {
                                         try
                                         {
                                             this.busyLoader.setLoading(true);
                                             // The passenger number is the first Fahrgast entry's
                                             // number, or 0 when there is none. The amount comes
                                             // from the selected reward. A null result is treated
                                             // as a failed connection.
                                             var transactionNo = await connection.setStartTransaktion(this.itemData.Fahrgast != null && this.itemData.Fahrgast.Any() ? this.itemData.Fahrgast[0].onrAsInt : 0, (int)this.selPraemie.onrAsInt, this.selPraemie.Betrag);
                                             if (transactionNo != null)
                                             {
                                                 // Builds the local transaction record. Its start
                                                 // time is the device's current time, not a time
                                                 // returned by the server.
                                                 this.transaction = new transaktionen
                                                 {
                                                     Transaktionsnummer = transactionNo,
                                                     UserOnr = this.itemData.onrAsInt,
                                                     Gnr = connection.Gnr,
                                                     Praemie = (int)this.selPraemie.onrAsInt,
                                                     PraemieBez = this.selPraemie.Bezeichnung,
                                                     Transaktionstarted = DateTime.Now,
                                                     FahrgastOnr = this.itemData.Fahrgast != null && this.itemData.Fahrgast.Any() ? this.itemData.Fahrgast[0].onrAsInt : 0
                                                 };
                                                 // Rewards booked immediately are shown once without
                                                 // a duration and are not saved locally, because
                                                 // there is nothing left to stop.
                                                 if (this.selPraemie.SofortBuchen)
                                                 {
                                                     Device.BeginInvokeOnMainThread(() =>
                                                     {
                                                         // SwitchButtons(false) makes the stop and cancel
                                                         // buttons visible, so the nested post below hides
                                                         // them again. Because SwitchButtons queues its own
                                                         // change, the nested post runs after it and wins.
                                                         this.ShowTransaction(this.transaction,false);
                                                         this.SwitchButtons(false);
                                                         Device.BeginInvokeOnMainThread(() =>
                                                         {
                                                             if (this.btnCancelTranscation != null)
                                                                 this.btnCancelTranscation.IsVisible = false;
                                                             if (this.btnStopTranscation != null)
                                                                 this.btnStopTranscation.IsVisible = false;
                                                         });

                                                         App.GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, AppResourceTexts.lblTransaktionBeendet, App.MessageBoxButtons.Ok);

                                                     });
                                                 }
                                                 else
                                                 {
                                                     // For ordinary rewards, saving the transaction
                                                     // locally lets a later reload find it and restore
                                                     // the running view.
                                                     SqlDatabase.transaktionAdd(this.transaction);
                                                     this.ShowTransaction(this.transaction);
                                                     this.SwitchButtons(false);
                                                 }
                                            }
                                             else
                                             {
                                                 Device.BeginInvokeOnMainThread(() =>
                                                 {
                                                     App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.errorNoConnection, App.MessageBoxButtons.Ok);
                                                 });
                                             }
                                             // Clears the selection after every start attempt that
                                             // does not throw, including a null result. The list
                                             // highlight is left as it is.
                                             this.selPraemie = null;
                                         }
                                         catch(Exception ex)
                                         {
                                             Device.BeginInvokeOnMainThread(() =>
                                             {
                                                 App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.errorNoConnection, App.MessageBoxButtons.Ok);
                                             });
                                         }
                                         finally
                                         {
                                             this.busyLoader.setLoading(false);
                                         }
                                     }
                                     else
                                     {
                                         Device.BeginInvokeOnMainThread(() =>
                                         {
                                             App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.errSelectKategorie, App.MessageBoxButtons.Ok);
                                         });
                                     }
                                 };
                                 mainbuttonslayout.Children.Add(this.btnStartTranscation);

                                 this.btnStopTranscation = LayoutSettings.getLayoutButton();
                                 this.btnStopTranscation.IsVisible = false;
                                 this.btnStopTranscation.Text = AppResourceTexts.lblTransStop;
                                 // Ends the running transaction on the server with the cancel flag
                                 // false. Without a transaction or a session, the handler only
                                 // toggles the busy indicator.
                                 this.btnStopTranscation.Clicked += async (object sender, EventArgs e) =>
                                 {
                                     try
                                     {
                                         this.busyLoader.setLoading(true);
                                         if (this.transaction != null && !string.IsNullOrEmpty(connection.SessionId))
                                         {
                                             var value = await connection.setStopTransaktion(this.transaction.Transaktionsnummer, false);
                                             // A result of 0 or more counts as success. A negative
                                             // result shows the connection error and leaves the
                                             // local record in place.
                                             if (value >= 0)
                                             {
                                                 // Removes the local record before navigating, so the
                                                 // reload that follows falls back to the server data.
                                                 SqlDatabase.transaktionDel(this.transaction.Gnr, this.transaction.UserOnr);
                                                 if (hasScanView)
                                                 {
                                                     this.OnGoBack(new EventArgs());
                                                 }
                                                 else
                                                 {
                                                     // Reloads with SourceItem cleared, which sends an
                                                     // empty passenger number on the next request.
                                                     this._loaderData.PageReload = true;
                                                     this._loaderData.SourceItem = null;
                                                     this.LoadDetailData(connection, this._loaderData);
                                                 }
                                             }
                                             else
                                             {
                                                 Device.BeginInvokeOnMainThread(() =>
                                                 {
                                                     App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.errorNoConnection, App.MessageBoxButtons.Ok);
                                                 });
                                             }
                                         }
                                     }
                                     catch (Exception ex)
                                     {
                                         Device.BeginInvokeOnMainThread(() =>
                                         {
                                             App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.errorNoConnection, App.MessageBoxButtons.Ok);
                                         });
                                     }
                                     finally
                                     {
                                         this.busyLoader.setLoading(false);
                                     }
                                 };
                                 mainbuttonslayout.Children.Add(this.btnStopTranscation);

                                 this.btnCancelTranscation = LayoutSettings.getLayoutButton();
                                 this.btnCancelTranscation.Text = AppResourceTexts.lblTransCancel;
                                 this.btnCancelTranscation.IsVisible = false;
                                 // Same flow as the stop handler, but the server call passes true
                                 // as the cancel flag.
                                 this.btnCancelTranscation.Clicked += async (object sender, EventArgs e) =>
                                 {
                                     try
                                     {
                                         this.busyLoader.setLoading(true);
                                         if (this.transaction != null && !string.IsNullOrEmpty(connection.SessionId))
                                         {
                                             var value = await connection.setStopTransaktion(this.transaction.Transaktionsnummer, true);
                                             if (value >= 0)
                                             {
                                                 // On success, the local record is deleted exactly as
                                                 // in the stop handler.
                                                 SqlDatabase.transaktionDel(this.transaction.Gnr, this.transaction.UserOnr);
                                                 if (hasScanView)
                                                 {
                                                     this.OnGoBack(new EventArgs());
                                                 }
                                                 else
                                                 {
                                                     this._loaderData.PageReload = true;
                                                     this._loaderData.SourceItem = null;
                                                     this.LoadDetailData(connection, this._loaderData);
                                                 }
                                             }
                                             else
                                             {
                                                 Device.BeginInvokeOnMainThread(() =>
                                                 {
                                                     App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.errorNoConnection, App.MessageBoxButtons.Ok);
                                                 });
                                             }
                                         }
                                     }
                                     catch (Exception ex)
                                     {
                                         Device.BeginInvokeOnMainThread(() =>
                                         {
                                             App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.errorNoConnection, App.MessageBoxButtons.Ok);
                                         });
                                     }
                                     finally
                                     {
                                         this.busyLoader.setLoading(false);
                                     }
                                 };
                                 mainbuttonslayout.Children.Add(this.btnCancelTranscation);

                                 var tapGestureRecognizerQr = new TapGestureRecognizer();
                                 tapGestureRecognizerQr.Tapped += (s, e) =>
                                 {
                                     this.StartQRScanner();
                                 };

                                 // The QR control is a circle 30% of the container width across,
                                 // with the icon at 25% and the label at 75% of its height.
                                 // Positions are proportional, so they scale with the circle.
                                 this.alQr = new AbsoluteLayout();
                                 CircledImage ciQr = new CircledImage();
                                 LayoutSettings.setLayoutImage(ciQr, LayoutSettings.LayoutImage.ListImage);
                                 ciQr.WidthRequest = LayoutSettings.appContainerWidth * 0.3;
                                 ciQr.HeightRequest = LayoutSettings.appContainerWidth * 0.3;
                                 ciQr.SetBinding(CircledImage.FillColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
                                 AbsoluteLayout.SetLayoutBounds(ciQr, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                                 AbsoluteLayout.SetLayoutFlags(ciQr, AbsoluteLayoutFlags.PositionProportional);
                                 this.alQr.Children.Add(ciQr);

                                 FontAwesomeIconTextLabel qricon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightBigAction);
                                 qricon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                                 qricon.Text = FontAwesome.FACamera;
                                 AbsoluteLayout.SetLayoutBounds(qricon, new Rectangle(0.5, 0.25, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                                 AbsoluteLayout.SetLayoutFlags(qricon, AbsoluteLayoutFlags.PositionProportional);
                                 this.alQr.Children.Add(qricon);

                                 TextLabel qrlabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelQrCodeScanner);
                                 qrlabel.Text = AppResourceTexts.lblScanQrCode;
                                 qrlabel.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                                 // The label is limited to 80% of the circle's width, so the text
                                 // wraps inside it.
                                 qrlabel.WidthRequest = ciQr.WidthRequest * 0.8;

                                 AbsoluteLayout.SetLayoutBounds(qrlabel, new Rectangle(0.5, 0.75, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                                 AbsoluteLayout.SetLayoutFlags(qrlabel, AbsoluteLayoutFlags.PositionProportional);
                                 this.alQr.Children.Add(qrlabel);

                                 this.alQr.GestureRecognizers.Add(tapGestureRecognizerQr);
                                 // The QR control is offered only when no transaction is running
                                 // and the record has no passenger list at all. A non-null empty
                                 // list still hides it.
                                 this.alQr.IsVisible = this.transaction == null && this.itemData.Fahrgast==null;
                                 mainbuttonslayout.Children.Add(this.alQr);

                                 this.addContainer(ContainerType.Content, mainbuttonslayout, true, true);
                                 // Adds the logout control after the button stack. Its visibility
                                 // then follows the same rule as the QR control.
                                 this.ShowAbmelden(connection);
                                 this.alLogout.IsVisible = this.transaction == null && this.itemData.Fahrgast==null;
                                 // A running transaction puts the view into its transaction state:
                                 // the selection controls are hidden, and stop, cancel and details
                                 // are shown.
                                 if (this.transaction != null)
                                 {
                                     this.SwitchButtons(false);
                                 }
                                 else if (this.itemData.Fahrgast == null || (this.itemData.Fahrgast.Any() && this.itemData.Fahrgast[0].Abgelaufen))
                                 {
                                     if (this.lvPraemien != null)
                                         this.lvPraemien.IsVisible = false;
                                     if (this.lblListHeader != null)
                                         this.lblListHeader.IsVisible = false;
                                     if (this.btnStartTranscation != null)
                                         this.btnStartTranscation.IsVisible = false;
                                 }
                             }
                             break;
                     }
                 }));

            }else
            {
                // No card data and no session is treated as "not logged in". No card data with a
                // session is treated as a connection failure.
                if (string.IsNullOrEmpty(connection.SessionId))
                {
                    this.ShowLogin(connection);
                }
                else
                    throw new Exception("No Connection");
            }
        }

        /// <summary>
        /// Adds a heading, an icon frame and a column of name, expiry and optional birth year,
        /// followed by a separator line. It is called with either the card record itself or its
        /// first passenger.
        /// </summary>
        public void GenerateUser(pcardItem pcard)
        {
            var lblBenutzerHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderTitle);
            lblBenutzerHeader.Text = AppResourceTexts.lblBenutzer;
            lblBenutzerHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            addContainer(ContainerType.Content, lblBenutzerHeader);
            var gridMain = new Grid()
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width =  LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing) },
                    new ColumnDefinition {   }
                },
            };
            gridMain.ColumnSpacing = 15;
            var gridContent = new Grid()
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition {   }
                },
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            gridContent.RowSpacing = 15;
            var icon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightBigIcon);
            // The icon is chosen from itemData, not from the pcard argument. The female icon
            // appears only when Geschlecht equals the value compared here; every other value gives
            // the male icon.
            icon.Text = itemData.Geschlecht == 521 ? FontAwesome.FAFemale : FontAwesome.FAMale;
            icon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
            icon.CustomFontSize = LayoutSettings.appContainerHeight * 0.09;
            icon.VerticalOptions = LayoutOptions.Center;
            icon.HorizontalOptions = LayoutOptions.Center;
            // The square frame is 11% of the container height on each side. The icon font inside
            // it is 9%, which leaves a margin around the glyph.
            var iconContainer = new ExtendedFrame
            {
                Content = icon,
                OutlineColor = Color.Black,
                BorderWidth = 3,
                BorderRadius = 0,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(0),
                WidthRequest = (int)(LayoutSettings.appContainerHeight * 0.11),
                HeightRequest = (int)(LayoutSettings.appContainerHeight * 0.11)
            };
            var lblName = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
            lblName.Text = pcard.Vorname + " " + pcard.Nachname;
            lblName.VerticalOptions = LayoutOptions.Center;
            var lblAblaufdatum = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
            // An expired card shows a red "expired" text instead of its date. Otherwise the local
            // expiry date is shown as day.month.year.
            if(pcard.Abgelaufen)
            {
                lblAblaufdatum.Text = AppResourceTexts.lblAblaufdatum + ": " + AppResourceTexts.lblAbgelaufen;
                lblAblaufdatum.TextColor = Color.Red;
            }
            else
                lblAblaufdatum.Text = AppResourceTexts.lblAblaufdatum + ": " + pcard.AblaufdatumLocalDate.ToString("dd.MM.yyyy");
            lblAblaufdatum.VerticalOptions = LayoutOptions.Center;
            gridContent.Children.Add(lblName, 0, 0);
            gridContent.Children.Add(lblAblaufdatum, 0, 1);
            // DateTime.MinValue marks an unknown birth date, and in that case the row is omitted.
            // Only the year of the local time is shown.
            if (pcard.Geburtsdatum != DateTime.MinValue)
            {
                var lblVorname = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                lblVorname.Text = AppResourceTexts.lblGebJahr + ": " + pcard.Geburtsdatum.ToLocalTime().ToString("yyyy");
                lblVorname.VerticalOptions = LayoutOptions.Center;
                gridContent.Children.Add(lblVorname, 0, 2);
            }
            
            gridMain.Children.Add(iconContainer,0,0);
            gridMain.Children.Add(gridContent,1,0);
            addContainer(ContainerType.Content, gridMain,true,true);

            addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
        }
        /// <summary>
        /// Replaces the page content with a login hint and a username and password form. The Click
        /// handler stores the session and reloads the page on success.
        /// </summary>
        public void ShowLogin(Gem2GoHttpConnection connection)
        {
            Device.BeginInvokeOnMainThread(new Action(() =>
            {
                LoadStartElements(null, AppResourceTexts.frmLogin, null, !hasActionBarItems(), false, true);
                var whtml = new WebViewRender(true, false, true);
                // The link is built from the instance root domain and the connection's language
                // id, then inserted into the localized hint through string.Format.
                var link = Tools.instanceRootDomain + "system/web/benutzer.aspx?sprache" + connection.SprachId;
                var htmlSource = string.Format(AppResourceTexts.lblLoginHinweis, link);
                whtml.HtmlBodyContent = htmlSource;
                addContainer(ContainerType.FullWidth, whtml);
                var vlLogin = new StackLayout();
                addContainer(ContainerType.FormInput, vlLogin,true,true);
                var entryUserName = new EntryRender() { Placeholder = "" };
                entryUserName.TextColor = Color.Black;
                var entryPasswort = new EntryRender() { Placeholder = "" };
                entryPasswort.TextColor = Color.Black;
                entryPasswort.IsPassword = true;
                var lblUserName = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                lblUserName.Text = AppResourceTexts.frmUserName + "*:";
                vlLogin.Children.Add(lblUserName);
                vlLogin.Children.Add(entryUserName);
                var lblPasswort = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                lblPasswort.Text = AppResourceTexts.frmPassword + "*:";
                vlLogin.Children.Add(lblPasswort);
                vlLogin.Children.Add(entryPasswort);
                var btnSave = LayoutSettings.getLayoutButton();
                btnSave.Text = AppResourceTexts.frmLogin;
                btnSave.Clicked += async (object sender, EventArgs e) =>
                {
                    int fehlt = 0;

                    string username = entryUserName.Text;
                    string passwort = entryPasswort.Text;


                    if (fehlt == 0)
                    {
                        busyLoader.setLoading(true);
                        try
                        {
                            // Push tags are read for the instance's configured Gnr, not the
                            // connection's, and are sent along with the login request.
                            var pushTags = SqlDatabase.gemeindePushList(Tools.instanceConfig.Gnr);
                            var loginResponse = await connection.setLogin(username, passwort, pushTags);
                            // Login counts as successful only when the first response entry
                            // carries a non-empty response. That value becomes the session id.
                            if (loginResponse != null && loginResponse.Count > 0 && !string.IsNullOrEmpty(loginResponse[0].response))
                            {
                                var userlog = new userLoging()
                                {
                                    Gnr = connection.Gnr,
                                    SessionId = loginResponse[0].response,
                                    BenutzerOnr = loginResponse[0].onrAsInt,
                                    LastLoggedIn = DateTime.Now,
                                    UserName = username
                                };
                                // The login is saved locally, and the connection's session and
                                // user number are updated before the reload, so the reload runs as
                                // the logged-in user.
                                SqlDatabase.userLoginAdd(userlog);
                                connection.SessionId = userlog.SessionId;
                                connection.UserOnr = userlog.BenutzerOnr;

                                _loaderData.PageReload = true;
                                _loaderData.SourceItem = null;

                                LoadDetailData(connection, _loaderData);

                            }
                            else
                            {
                                // On failure, any stored login for this Gnr is removed and the
                                // session is cleared. int.MinValue marks the user number as unset.
                                SqlDatabase.userLoginDel(connection.Gnr);
                                connection.SessionId = null;
                                connection.UserOnr = int.MinValue;
                                App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.frmLoggedInError, App.MessageBoxButtons.Ok);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions are logged and reported with the same dialog as a
                            // rejected login. The busy indicator is cleared in finally.
                            gem2go.data.Logger.Log(ex.ToString());
                            App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.frmLoggedInError, App.MessageBoxButtons.Ok);
                        }
                        finally
                        {
                            busyLoader.setLoading(false);
                        }

                    }
                    else
                    {
                        await this.scrollView.ScrollToAsync(0, 0, true);
                    }
                };
                vlLogin.Children.Add(btnSave);
            }));

        }
        /// <summary>
        /// Creates the logout control hidden and adds it to the page. Tapping it asks for
        /// confirmation, then logs out and reloads.
        /// </summary>
        public void ShowAbmelden(Gem2GoHttpConnection connection)
        {
            this.alLogout = new AbsoluteLayout();
            alLogout.IsVisible = false;
            CircledImage ci = new CircledImage();
            LayoutSettings.setLayoutImage(ci, LayoutSettings.LayoutImage.ListImage);
            ci.WidthRequest = LayoutSettings.appContainerWidth * 0.3;
            ci.HeightRequest = LayoutSettings.appContainerWidth * 0.3;
            ci.SetBinding(CircledImage.FillColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
            AbsoluteLayout.SetLayoutBounds(ci, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(ci, AbsoluteLayoutFlags.PositionProportional);
            alLogout.Children.Add(ci);

            FontAwesomeIconTextLabel logouticon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightBigAction);
            logouticon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
            logouticon.Text = FontAwesome.FASignOut;
            // The icon sits at 33% and the label at 66% of the circle's height, so the two split
            // it roughly into thirds.
            AbsoluteLayout.SetLayoutBounds(logouticon, new Rectangle(0.5, 0.33, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(logouticon, AbsoluteLayoutFlags.PositionProportional);
            alLogout.Children.Add(logouticon);

            TextLabel logoutlabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelQrCodeScanner);
            logoutlabel.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
            logoutlabel.Text = AppResourceTexts.frmLogout;
            logoutlabel.WidthRequest = ci.WidthRequest * 0.8;
            AbsoluteLayout.SetLayoutBounds(logoutlabel, new Rectangle(0.5, 0.66, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(logoutlabel, AbsoluteLayoutFlags.PositionProportional);
            alLogout.Children.Add(logoutlabel);

            var tapGestureRecognizerLogout = new TapGestureRecognizer();
            tapGestureRecognizerLogout.Tapped += (async (s, ev) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The dialog buttons depend on the platform: the first two platform arguments
                    // give Yes and No, and the third gives Cancel and Ok.
                    App.GetMessageBoxDialog(AppResourceTexts.frmLogout, AppResourceTexts.lblHinweisLogoutConfirm, DeviceExtensions.OnPlatform<App.MessageBoxButtons>(App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Cancel | App.MessageBoxButtons.Ok), (sender, e) =>
                    {
                        // The confirming button has to match the platform choice above: Yes for
                        // the first two platforms and Ok for the third.
                        if (e.ButtonClicked == DeviceExtensions.OnPlatform<App.MessageBoxButtons>(App.MessageBoxButtons.Yes, App.MessageBoxButtons.Yes, App.MessageBoxButtons.Ok))
                        {
                            // The logout runs on a background task. The stored login, session and
                            // user number are cleared only after the server call returns.
                            Task.Factory.StartNew(async () =>
                            {
                                await connection.setLogout(true);
                                SqlDatabase.userLoginDel(connection.Gnr);
                                connection.SessionId = null;
                                connection.UserOnr = int.MinValue;
                                // The reload is sent back to the main thread because it rebuilds
                                // UI from the background task.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    _loaderData.PageReload = true;
                                    _loaderData.SourceItem = null;
                                    this.LoadDetailData(connection, _loaderData);
                                });
                            });

                        }
                    });
                });
            });
            alLogout.GestureRecognizers.Add(tapGestureRecognizerLogout);

            addContainer(ContainerType.Content, alLogout, true, true, null, null, false);
        }
        /// <summary>
        /// Asks the hosting view to switch to the QR scanner. An empty menuItem is passed as the
        /// source.
        /// </summary>
        public void StartQRScanner()
        {
            OnSwitchContent(this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.QrScanner, SourceItemData = new menuItem() { } });
        }
        /// <summary>
        /// Asks the hosting view to open the generic view for AppAendernDetailSeite, with AppPCard
        /// set as the redirect target. The request is queued to the main thread.
        /// </summary>
        public void RedirectToLogin()
        {
            Device.BeginInvokeOnMainThread(new Action(() =>
            {
                OnSwitchContent(this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.AppAendernDetailSeite, RedirectFunktion = Gem2GoHttpConnection.Gem2GoFunktion.AppPCard, SourceItemData = null });
            }));
        }
        /// <summary>
        /// Returns a square QR view 80% of the container width on each side. For example, a width
        /// of 400 gives 320. The encoder size and the view size are the same, so the bitmap is not
        /// rescaled.
        /// </summary>
        public ZXingBarcodeImageView GenerateQR(string codeValue)
        {
            int qrsize = (int)(LayoutSettings.appContainerWidth * 0.8);
            var barcode = new ZXingBarcodeImageView
            {
                BarcodeFormat = BarcodeFormat.QR_CODE
            };
            barcode.BarcodeOptions = new QrCodeEncodingOptions
            {

                Height = qrsize,
                Width = qrsize
            };
            barcode.BarcodeValue = codeValue;
            barcode.VerticalOptions = LayoutOptions.CenterAndExpand;
            barcode.HorizontalOptions = LayoutOptions.CenterAndExpand;
            barcode.WidthRequest = qrsize;
            barcode.HeightRequest = qrsize;
            return barcode;
        }
        /// <summary>
        /// Builds the selectable reward list. A null or empty list adds nothing and leaves
        /// lvPraemien and lblListHeader null.
        /// </summary>
        private void getPraemien(string header, List<praemienItem> praemienlist)
        {
            if (praemienlist != null && praemienlist.Count > 0)
            {
                foreach (praemienItem item in praemienlist)
                {
                    // All items start white, so no item looks selected before the user taps one.
                    item.Color = ThemeColor.Instance.ColorWhite;
                }
                this.lvPraemien = new TorreviaColletionView(true);
                this.lvPraemien.SelectionChanged += ((object sender, SelectionChangedEventArgs e) =>
                {
                    // On each selection, selPraemie is updated and the whole source is repainted:
                    // the selected item turns light gray and every other item turns white.
                    Device.BeginInvokeOnMainThread(new Action(() =>
                    {
                        if (selPraemie != (praemienItem)lvPraemien.SelectedItem)
                        {
                            this.selPraemie = (praemienItem)lvPraemien.SelectedItem;
                        }
                        foreach (praemienItem item in lvPraemien.ItemsSource)
                        {
                            if (item == selPraemie)
                            {
                                item.Color = Color.LightGray;
                            }
                            else
                            {
                                item.Color = ThemeColor.Instance.ColorWhite;
                            }
                        }
                    }));
                });
                this.lvPraemien.ItemTemplate = this.getPraemienItemTemplateItem();
                this.lvPraemien.ItemsSource = praemienlist;
                this.lvPraemien.BackgroundColor = Color.Transparent;
                // The list is fixed at 30% of the container height and scrolls beyond that.
                this.lvPraemien.HeightRequest = LayoutSettings.appContainerHeight * 0.3;

                // When a header is given, it is created and passed to addContainer together with
                // the list. Otherwise the list is added alone.
                if (!string.IsNullOrEmpty(header))
                {
                    this.lblListHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderTitle);
                    this.lblListHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                    this.lblListHeader.Text = header;
                    addContainer(ContainerType.Content, lvPraemien, this.lblListHeader);
                }
                else
                    addContainer(ContainerType.Content, lvPraemien);
            }

        }

        /// <summary>
        /// Template for one reward. It binds background to Color, text to Title and SubTitle, and
        /// the subtitle's visibility to SubTitleVisible, so the selection highlight shows through
        /// the Color binding.
        /// </summary>
        private DataTemplate getPraemienItemTemplateItem()
        {

            return new DataTemplate(() =>
            {
                var layout_main = new StackLayout() { Orientation = StackOrientation.Vertical };
                layout_main.SetBinding(Grid.BackgroundColorProperty, "Color");
                var layout = new StackLayout();
                layout.VerticalOptions = LayoutOptions.CenterAndExpand;
                layout.SetBinding(Grid.BackgroundColorProperty, "Color");

                var lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                lblTitle.SetBinding(Label.TextProperty, "Title");
                lblTitle.HorizontalTextAlignment = TextAlignment.Center;
                layout.Children.Add(lblTitle);

                var lblSubtitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                lblSubtitle.SetBinding(Label.TextProperty, "SubTitle");
                lblSubtitle.SetBinding(Label.IsVisibleProperty, "SubTitleVisible");
                lblSubtitle.HorizontalTextAlignment = TextAlignment.Center;
                layout.Children.Add(lblSubtitle);

                layout_main.Children.Add(layout);
                layout_main.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem);
                return layout_main;
            });

        }
        /// <summary>
        /// Toggles between two states on the main thread. Show true displays the selection controls
        /// (QR, logout, list, header, start) and hides stop, cancel and the details grid; Show
        /// false does the reverse. Null controls are skipped.
        /// </summary>
        public void SwitchButtons(bool Show)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
            if(this.alQr!=null) this.alQr.IsVisible = Show;
            if(this.alLogout!=null)    this.alLogout.IsVisible = Show;
            if(this.lvPraemien!=null)    this.lvPraemien.IsVisible = Show;
                if(this.lblListHeader != null) this.lblListHeader.IsVisible = Show;
            
             if(this.btnStartTranscation!=null)      this.btnStartTranscation.IsVisible = Show;
                if(this.btnCancelTranscation != null) this.btnCancelTranscation.IsVisible = !Show;
            
                if(this.btnStopTranscation != null)this.btnStopTranscation.IsVisible = !Show;

                if(this.gridTransactionen !=null) this.gridTransactionen.IsVisible = !Show;

            });
        }
        /// <summary>
        /// Rebuilds the details grid with start time, optional duration and category. Values are
        /// read from the transaction field, so that field must be set first, and gridTransactionen
        /// must already exist.
        /// </summary>
        public void ShowTransaction(transaktionen transactionItem,bool showDauer=true)
        {
            gridTransactionen.Children.Clear();
            TextLabel lblLabelBenutzerNr = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
            lblLabelBenutzerNr.Text = AppResourceTexts.lblStartzeit;
            lblLabelBenutzerNr.VerticalOptions = LayoutOptions.Center;
            TextLabel lblvalueBenutzerNr = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
            lblvalueBenutzerNr.Text = transaction.TransaktionstartedLocalDate.ToString("dd.MM.yyyy HH:mm");
            lblvalueBenutzerNr.VerticalOptions = LayoutOptions.Center;

            TextLabel lblLabelDauer = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
            lblLabelDauer.Text = AppResourceTexts.lblRouteDauer;
            lblLabelDauer.VerticalOptions = LayoutOptions.Center;
            TextLabel lblvalueDauer = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
            // The duration is computed once, at render time, and is not refreshed afterwards.
            TimeSpan timeSpan = DateTime.Now - transaction.TransaktionstartedLocalDate;
            // Only the minutes and seconds components are shown, so hours are dropped. For
            // example, 1 h 5 min 7 s displays as "05:07".
            lblvalueDauer.Text = timeSpan.Minutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00");
            lblvalueDauer.VerticalOptions = LayoutOptions.Center;

            TextLabel lblLabelKategorie = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
            lblLabelKategorie.Text = AppResourceTexts.lblKategorie;
            lblLabelKategorie.VerticalOptions = LayoutOptions.Center;
            TextLabel lblvalueKategorie = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
            lblvalueKategorie.Text = transaction.PraemieBez;
            lblvalueKategorie.VerticalOptions = LayoutOptions.Center;

            gridTransactionen.Children.Add(lblLabelBenutzerNr, 0, 0);
            gridTransactionen.Children.Add(lblvalueBenutzerNr, 1, 0);
            if (showDauer)
            {
                gridTransactionen.Children.Add(lblLabelDauer, 0, 1);
                gridTransactionen.Children.Add(lblvalueDauer, 1, 1);
            }
            // The category row moves up to row 1 when the duration row is omitted, so no empty row
            // is left in between.
            gridTransactionen.Children.Add(lblLabelKategorie, 0, showDauer? 2:1);
            gridTransactionen.Children.Add(lblvalueKategorie, 1, showDauer ? 2 : 1);
        }
    }
}
