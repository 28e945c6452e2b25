using RedCorners.Forms;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Windows.Input;
using XF.Material.Forms.UI;
using Xamarin.Forms.Markup;
using ZXing.Net.Mobile.Forms;
using Sharpnado.Shadows;
using Syncfusion.SfRating.XForms;
using FFImageLoading.Transformations;
using Newtonsoft.Json;
using Gem2Go.Api;
using System.Xml.Serialization;
using MvvmHelpers;
using Gem2Go.Api.TalberexMobileApi;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using static Gem2Go.App;
using Xamarin.Forms.PancakeView;
using Xamarin.Essentials;

/// <summary>
/// Page to login.
/// </summary>
namespace Gem2Go.views
{
    /// <summary>
    /// LoginDetail class.
    /// </summary>
    public partial class loginDetailView : MasterDetailView
    {
#if false
        /// <summary>
        /// Shared guard for the page's tap handlers, so a transition is not started while another
        /// is still running.
        /// </summary>
        bool isAnimating = false;
        /// <summary>
        /// Duration in milliseconds for every fade and for the delays that wait for a fade to end.
        /// </summary>
        int speed = 200;
        const int BonusweltUserStatusBlocked = 3903;

        async Task openForm()
        {
            // The panel is picked from the current text of btnJoinBonusWorld. Once that text is
            // set to btnOpenBonusData (as at line 55), this method and hideJoinBonusProgram both
            // work on slBonusPromotion instead of slJoinBonusProgram. The text must change before
            // either is called, or the wrong panel fades.
            var slBonusProgram = ((string)btnJoinBonusWorld.Text == AppResourceTexts.btnOpenBonusData) ? slBonusPromotion : slJoinBonusProgram;
            // Both bonus panels are only created when Tools.IsBonusWorld is set, so this branch is
            // the path taken outside the bonus world.
            if (slBonusProgram == null)
            {
                if (user == null)
                    ToggleBonusWorldUserForm();
                else if (!string.IsNullOrEmpty(user.SessionId))
                    ToggleForm(showUserForm: false);
                setIsVisible(btnCancelBonusWorld, false);
                // Setting this text switches later calls of openForm and hideJoinBonusProgram over
                // to slBonusPromotion.
                btnJoinBonusWorld.Text = AppResourceTexts.btnOpenBonusData;

                return;
            }

            // Random.Next excludes its upper bound, so the number is 10000 to 99998: always five
            // digits. The same value is copied to lblControlNumber2 so both forms show one number.
            lblControlNumber.Text = new Random().Next(10000, 99999).ToString();
            lblControlNumber2.Text = lblControlNumber.Text;
            // The consent panel opens when the join switch is on, or when the join button shows
            // while nobody is logged in (logout hidden). Otherwise the panel is faded out and the
            // bonus user form is shown instead.
            if (getSwitchChecked(swJoinBonusProgram) || (btnJoinBonusWorld.IsVisible && !btnLogout.IsVisible))
            {
                // The panel fades in first so the hide calls below apply to a form that is already
                // visible.
                await slBonusProgram.FadeTo(1, speed);
                ToggleForm(showUserForm: false);
                setIsVisible(cbwBonusWorldTel, false);
                setIsVisible(cbwBonusWorldEmail, false);
                setIsVisible(btnCancelBonusWorld, false);
                setIsVisible(btnJoinBonusWorld, false);
                setIsVisible(btnCancelJoinBonusWorld, true);
                setIsVisible(btnNewUser, false);
                setIsVisible(btn, false);
                setIsVisible(btnGrid, false);
                setIsVisible(gNewUser, false);
                setIsVisible(gPwdForgottenUser, false);
                await scrollGrid?.ScrollToAsync(gridLoginForm, ScrollToPosition.End, false);
            }
            else
            {
                await hideJoinBonusProgram();
                ToggleBonusWorldUserForm();
                setIsVisible(cbwBonusWorldTel, false);
                setIsVisible(cbwBonusWorldEmail, false);
                setIsVisible(btnNewUser, false);
                setIsVisible(btn, false);
                setIsVisible(btnGrid, false);
                setIsVisible(btnBack, false);
                setIsVisible(btnAbsenden, false);
                setIsVisible(gNewUser, false);
                setIsVisible(gPwdForgottenUser, false);
            }
        }

        async Task hideJoinBonusProgram()
        {
            // Uses the same text-based rule as openForm, so both methods always act on the same
            // panel for a given button text.
            var slBonusProgram = ((string)btnJoinBonusWorld.Text == AppResourceTexts.btnOpenBonusData) ? slBonusPromotion : slJoinBonusProgram;
            await slBonusProgram.FadeTo(0, speed);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Gem2Go.views.loginDetailView"/> class.
        /// </summary>
        public loginDetailView()
        {
            InitializeComponent();

            // The action bar flag is passed negated, so the page's own chrome is set up only when
            // no action bar items exist.
            LoadStartElements(this, AppResourceTexts.frmLogin, null, (!hasActionBarItems()), false, false);
            
            wvrLogin = new WebViewRender(false, false, true);
            string url = Tools.instanceRootDomain + "system/web/benutzer.aspx?sprache" + httpConnection.SprachId;
            // The resource text is used as a format string: {0} in it receives the user page
            // address.
            string htmlBody = string.Format(Tools.IsBonusWorld? AppResourceTexts.lblRegisterBonuswelt : AppResourceTexts.lblRegister, url);
            // Extra login text is appended only when exactly one entry exists and its text is
            // non-empty.
            if (loginText != null && loginText.Count == 1 && !string.IsNullOrEmpty(loginText[0].text))
            {
                htmlBody += loginText[0].text;
            }
            wvrLogin.HtmlBodyContent = htmlBody;

            addContainer(ContainerType.FullWidth, wvrLogin);

            var slContent = new StackLayout();
            addContainer(ContainerType.FormInput, slContent, true, true);

            // label wich opens password forgotten form
            slPwdForgotton = new StackLayout { Spacing = 0 };
            btnPwdForgotten = new TorreviaButton(AppResourceTexts.lblPwdForgotten);
            // isAnimating blocks a second tap while the form transition runs. It is cleared only
            // after pwdForgotten completes.
            btnPwdForgotten.Clicked += async (s, e) =>
            {
                if (isAnimating)
                    return;

                isAnimating = true;
                resetAllControlls();
                setIsVisible(btnWeiter, false);
                setIsVisible(btnAbsenden, true);
                setIsVisible(btnBack, false);
                setIsVisible(gridBtnSubmit, true);
                setIsVisible(btnLogout, false);

                // The link stays visible until the password form has been shown, then hides so it
                // cannot be tapped again on that form.
                await pwdForgotten();
                setIsVisible(btnPwdForgotten, false);
                isAnimating = false;
            };
            slPwdForgotton.Children.Add(btnPwdForgotten);
            slPwdForgotton.SetBinding(Xamarin.Forms.View.BackgroundColorProperty, ThemeColor.Instance.GetBinding("ColorBackgroundEven"));
            // The password link container's extra flag follows Tools.IsBonusWorld.
            addContainer(ContainerType.FormInput, slPwdForgotton, Tools.IsBonusWorld, true);


            entryUserName = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmUserName };
            entryPasswort = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmPassword, InputType = MaterialTextFieldInputType.Password };
#else
        /// <summary>
        /// The register and password-reset forms with their buttons, which loadDetailData adds to its page.
        /// </summary>
        void addRegisterForms(StackLayout slContent)
        {
#endif
            entryPasswortBestaetigen = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.btnConfirmPassword, InputType = MaterialTextFieldInputType.Password };
#if false
            frameUserName = GetFormInput(entryUserName, true);
            slContent.Children.Add(frameUserName);
            framePasswort = GetFormInput(entryPasswort, true);
            slContent.Children.Add(framePasswort);
#endif
            framePasswortBestaetigen = GetFormInput(entryPasswortBestaetigen, true);
            // The confirm field stays hidden until a flow that needs it makes it visible.
            setIsVisible(framePasswortBestaetigen, false);
            slContent.Children.Add(framePasswortBestaetigen);
            gNewUser = new Grid { ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) } }, ColumnSpacing = 10 };
            setIsVisible(gNewUser, false);

            // header contact data
            var bonusLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderSubTitleBonus, null, false);
            bonusLabel.LineBreakMode = LineBreakMode.WordWrap;
            bonusLabel.HorizontalTextAlignment = TextAlignment.Center;
            bonusLabel.VerticalTextAlignment = TextAlignment.Center;
            bonusLabel.Text = AppResourceTexts.lblContactData.ToUpper();
            // The header row is twice the label font size, so up to two lines of the upper-cased
            // title fit.
            gNewUser.RowDefinitions.Add(new RowDefinition { Height = bonusLabel.CustomFontSize * 2 });
            // Each field adds a row and then places itself in the last row (Count - 1). Paired
            // fields such as first and last name add no row of their own, so they share the row of
            // the field before them.
            gNewUser.Children.Add(bonusLabel, 0, gNewUser.RowDefinitions.Count - 1);
            Grid.SetColumnSpan(bonusLabel, 2);

            // email address
            entryEMail = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmEMail };
            entryEMail.InputType = MaterialTextFieldInputType.Email;
            PancakeView emailFrame = GetFormInput(entryEMail, true, true);

            gNewUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gNewUser.Children.Add(emailFrame, 0, gNewUser.RowDefinitions.Count - 1);
            Grid.SetColumnSpan(emailFrame, 2);

            // Anrede
            TextLabel lblAnrede = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel, null, false);
            lblAnrede.CustomFont = TextLabel.FontStyle.Default;
            lblAnrede.Text = AppResourceTexts.frmAnrede;
            lblAnrede.CustomFontSize = entryUserName.TextFontSize;

            comboAnrede = new FilterCombo(AppResourceTexts.frmAnrede, false, false, null, lblAnrede);
            List<ListBoxHelper.ListBoxEntry> anrede = new List<ListBoxHelper.ListBoxEntry>();
            anrede.Add(new ListBoxHelper.ListBoxEntry { Text = AppResourceTexts.frmAnredeKeineAuswahl, Value = 523 });
            anrede.Add(new ListBoxHelper.ListBoxEntry { Text = AppResourceTexts.frmAnredeHerr, Value = 520 });
            anrede.Add(new ListBoxHelper.ListBoxEntry { Text = AppResourceTexts.frmAnredeFrau, Value = 521 });
            anrede.Add(new ListBoxHelper.ListBoxEntry { Text = AppResourceTexts.frmAnredeDamenHerren, Value = 522 });
            anrede.Add(new ListBoxHelper.ListBoxEntry { Text = AppResourceTexts.frmAnredeFamilie, Value = 524 });
            anrede.Add(new ListBoxHelper.ListBoxEntry { Text = AppResourceTexts.frmAnredeVerein, Value = 525 });
            anrede.Add(new ListBoxHelper.ListBoxEntry { Text = AppResourceTexts.frmAnredeOrg, Value = 526 });
            anrede.Add(new ListBoxHelper.ListBoxEntry { Text = AppResourceTexts.frmAnredeFirma, Value = 527 });
            comboAnrede.ComboBoxSource = anrede;

            comboAnrede.comboBox.ShowBorder = false;
            // Index 0 is the no-selection entry, so registration starts without a chosen
            // salutation.
            comboAnrede.SelectedIndex = 0;

            Grid gfi = new Grid { ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Star } } };
            // Left padding is the content spacing divided by 2 on iOS and by 1.5 elsewhere.
            // Vertical padding is applied on iOS only. For example, spacing 30 gives 15 on iOS and
            // 20 on other platforms.
            gfi.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / (Device.RuntimePlatform == "iOS" ? 2 : 1.5), Device.RuntimePlatform == "iOS" ? (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop) : 0, 0, Device.RuntimePlatform == "iOS" ? (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot) : 0);
            gfi.SetBinding(View.BackgroundColorProperty, ThemeColor.Instance.GetBinding("ColorBackgroundOdd"));
            lblAnrede.VerticalTextAlignment = TextAlignment.Center;

            gfi.Children.Add(lblAnrede, 0, 0);
            gfi.Children.Add(comboAnrede, 1, 0);

            PancakeView anredeFrame = new PancakeView
            {
                Border = new Border { Thickness = 0, Color = Color.Transparent },
                CornerRadius = (10 * LayoutSettings.reduzeFaktor),
                Padding = 0,
                Content = gfi,
                HasShadow = false,
                IsClippedToBounds = true
            };

            gNewUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gNewUser.Children.Add(anredeFrame, 0, gNewUser.RowDefinitions.Count - 1);
            Grid.SetColumnSpan(anredeFrame, 2);

            // VTitel
            entryVTitel = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmVTitel };
            PancakeView vtitelFrame = GetFormInput(entryVTitel, false, true);
            gNewUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gNewUser.Children.Add(vtitelFrame, 0, gNewUser.RowDefinitions.Count - 1);
            Grid.SetColumnSpan(vtitelFrame, 2);

            // Vorname
            entryVName = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmVorname };
            PancakeView vnFrame = GetFormInput(entryVName, true, true);
            gNewUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gNewUser.Children.Add(vnFrame, 0, gNewUser.RowDefinitions.Count - 1);

            // Nachname
            entryNName = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmNachname };
            PancakeView nnFrame = GetFormInput(entryNName, true, true);
            // No new row: the last name takes column 1 beside the first name.
            gNewUser.Children.Add(nnFrame, 1, gNewUser.RowDefinitions.Count - 1);

            entryHTitel = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmHTitel };
            PancakeView htitelFrame = GetFormInput(entryHTitel, false, true);
            gNewUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gNewUser.Children.Add(htitelFrame, 0, gNewUser.RowDefinitions.Count - 1);
            Grid.SetColumnSpan(htitelFrame, 2);

            // PLZ
            entryPlz = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmPlz };
            PancakeView plzFrame = GetFormInput(entryPlz, false, true);
            gNewUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gNewUser.Children.Add(plzFrame, 0, gNewUser.RowDefinitions.Count - 1);

            // Ort
            entryOrt = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmOrt };
            PancakeView ortFrame = GetFormInput(entryOrt, false, true);
            gNewUser.Children.Add(ortFrame, 1, gNewUser.RowDefinitions.Count - 1);

            // Strasse
            entryStrasse = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmStrasse };
            PancakeView stFrame = GetFormInput(entryStrasse, false, true);
            gNewUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gNewUser.Children.Add(stFrame, 0, gNewUser.RowDefinitions.Count - 1);

            // Hnr
            entryHnr = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmHnr };
            PancakeView hnrFrame = GetFormInput(entryHnr, false, true);
            gNewUser.Children.Add(hnrFrame, 1, gNewUser.RowDefinitions.Count - 1);

            // Telefon
            entryTel = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmLoginTelefon };
            entryTel.InputType = MaterialTextFieldInputType.Telephone;
            PancakeView telFrame = GetFormInput(entryTel, false, true);
            gNewUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gNewUser.Children.Add(telFrame, 0, gNewUser.RowDefinitions.Count - 1);

            // Mobil
            entryMobil = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmMobil };
            entryMobil.InputType = MaterialTextFieldInputType.Telephone;
            PancakeView mobilFrame = GetFormInput(entryMobil, false, true);
            gNewUser.Children.Add(mobilFrame, 1, gNewUser.RowDefinitions.Count - 1);

            // Fax
            entryFax = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmFax };
            entryFax.InputType = MaterialTextFieldInputType.Telephone;
            PancakeView faxFrame = GetFormInput(entryFax, false, true);
            gNewUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gNewUser.Children.Add(faxFrame, 0, gNewUser.RowDefinitions.Count - 1);

            // Web
            entryWeb = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.frmWeb };
            entryWeb.InputType = MaterialTextFieldInputType.Url;
            PancakeView webFrame = GetFormInput(entryWeb, false, true);
            gNewUser.Children.Add(webFrame, 1, gNewUser.RowDefinitions.Count - 1);


            // forgot password
            gPwdForgottenUser = new Grid { ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) } }, ColumnSpacing = 10 };
            setIsVisible(gPwdForgottenUser, false);

            var slControlNumber = new StackLayout
            {
                VerticalOptions = LayoutOptions.End,
                Spacing = 0
            };

            var lblContoleNumber = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel, null, false);
            lblContoleNumber.Text = AppResourceTexts.frmControlNumberInput;
            slControlNumber.Children.Add(lblContoleNumber);

            gPwdForgottenUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gPwdForgottenUser.Children.Add(slControlNumber, 0, gPwdForgottenUser.RowDefinitions.Count - 1);
            Grid.SetColumnSpan(slControlNumber, 2);

            lblControlNumber2 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel, null, false);
            lblControlNumber2.CustomFont = TextLabel.FontStyle.OpenSansBold;
            // This is only the initial value. openForm replaces it with a fresh number each time
            // it runs.
            lblControlNumber2.Text = new Random().Next(10000, 99999).ToString();

            gPwdForgottenUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gPwdForgottenUser.Children.Add(lblControlNumber2, 0, gPwdForgottenUser.RowDefinitions.Count - 1);
            Grid.SetColumnSpan(lblControlNumber2, 2);

            // control number
            entryControlPwdForgotten = new TorreviaMaterialTextField { Placeholder = AppResourceTexts.lblKontrollnummer };
            PancakeView controlnumberFrame = GetFormInput(entryControlPwdForgotten, true, true);
            gPwdForgottenUser.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gPwdForgottenUser.Children.Add(controlnumberFrame, 0, gPwdForgottenUser.RowDefinitions.Count - 1);
            Grid.SetColumnSpan(controlnumberFrame, 2);

            btnWeiter = new TorreviaButton(AppResourceTexts.lblWeiter);
            btnAbsenden = new TorreviaButton(AppResourceTexts.frmSend);
            btnBack = new TorreviaButton(AppResourceTexts.lblZurueck);
#if false
            // With action bar items, this page is a modal and Back closes it. Without them, the
            // login buttons return and the sub-forms hide.
            btnBack.Clicked += (s, e) => {

                if (isAnimating)
                    return;

                ToggleForm(showUserForm: false);
                setIsVisible(cbwBonusWorldTel, false);
                setIsVisible(cbwBonusWorldEmail, false);

                if (!hasActionBarItems())
                {
                    setIsVisible(btnNewUser, true);
                    setIsVisible(btn, true);
                    setIsVisible(btnGrid, true);
                    setIsVisible(gNewUser, false);
                    setIsVisible(gPwdForgottenUser, false);
                    setIsVisible(gridBtnSubmit, false);

                    scrollGrid?.ScrollToAsync(gridLoginForm, ScrollToPosition.End, false);
                }
                else
                {
                    Navigation.PopModalAsync();
                }
            };
#else
            btnBack.Clicked += RegTapped;
#endif
            
            setIsVisible(btnWeiter, false);
#if false
            // Which submission runs depends on the visible grid. The registration grid is checked
            // first, and only a successful SendNewUser resets the grids and hides the bonus panel.
            btnAbsenden.Clicked += async (s, e) =>
            {
                if (isAnimating)
                    return;

                isAnimating = true;

                if (gNewUser.IsVisible)
                {
                    if (await SendNewUser())
                    {
                        ResetGrids();
                        await hideJoinBonusProgram();
                    }
                }
                else if (gPwdForgottenUser.IsVisible)
                {
                    // Not awaited, so isAnimating is cleared below while the request may still be
                    // running.
                    SendPwdForgottenUser();
                }

                isAnimating = false;
            };
#else
            btnAbsenden.Clicked += btnForgotPasswordSend_Click;
#endif
#if false
            // Continue reuses openForm, so it follows the same bonus panel choice as the join
            // button.
            btnWeiter.Clicked += async (s, e) => await openForm();
#else
            btnWeiter.Clicked += PasswortSubmit;
#endif
            
            gridBtnSubmit = new Grid { ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) } }, ColumnSpacing = 10 };
            setIsVisible(gridBtnSubmit, false);

            // btnWeiter and btnAbsenden share cell (1, 0). Callers keep exactly one of them
            // visible; if both were visible they would overlap.
            gridBtnSubmit.Children.Add(btnBack, 0, 0);
            gridBtnSubmit.Children.Add(btnWeiter, 1, 0);
            gridBtnSubmit.Children.Add(btnAbsenden, 1, 0);

            slContent.Children.Add(gNewUser);

#if false
            if (Tools.IsBonusWorld)
            {
                // join bonus program
                slJoinBonusProgram = new StackLayout { Padding = new Thickness(0, 0, 0, (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)) };
                var bonusWorldHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderSubTitleBonus, null, false);
                bonusWorldHeader.LineBreakMode = LineBreakMode.WordWrap;
                bonusWorldHeader.HorizontalTextAlignment = TextAlignment.Center;
                bonusWorldHeader.Text = AppResourceTexts.lblBonusZustimmungBonusProgramHeader.ToUpper();

                slJoinBonusProgram.Children.Add(bonusWorldHeader);

                var bonusWorlfdLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null, false);
                bonusWorlfdLabel.LineBreakMode = LineBreakMode.WordWrap;
                bonusWorlfdLabel.HorizontalTextAlignment = TextAlignment.Start;
                bonusWorlfdLabel.Text = AppResourceTexts.lblBonusZustimmungBonusInfo;
                slJoinBonusProgram.Children.Add(bonusWorlfdLabel);

                Grid gridJoinBonusWorld = new Grid { ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Star } }, ColumnSpacing = 10 };

                {
                    swJoinBonusProgram = new PushSwitch(AppResourceTexts.lblBonusZustimmungTeilnahme);
                    swJoinBonusProgram.VerticalOptions = LayoutOptions.StartAndExpand;
                    swJoinBonusProgram.HorizontalOptions = LayoutOptions.StartAndExpand;
                    gridJoinBonusWorld.Children.Add(swJoinBonusProgram, 0, 0);
                    wvrJoinBonusProgram = new WebViewRender(false, false, true) { AllowLinkKlick = true };
                    wvrJoinBonusProgram.SetBinding(View.BackgroundColorProperty, ThemeColor.Instance.GetBinding("ColorBackgroundEven"));
                    // Link taps in the consent text do not navigate inside the view. They open the
                    // card download page on the instance's domain, whose path carries app version,
                    // platform and idiom.
                    // .Result waits for the launcher synchronously on this thread.
                    wvrJoinBonusProgram.OnNavigateTo += (sender, navArgs) =>
                    {
                        string assemblyVersion = Tools.GetAssemblyVersion();
                        string url = Tools.instanceRootDomain + "SOLVOFENBonusWorld/MobileApp/Downloadkarten.php?download=" + assemblyVersion + "/" + Device.RuntimePlatform + "/" + Device.Idiom;
                        // If the launcher cannot open the address, a toast shows it as a link
                        // instead. Tools.RemovePwFromUrl is applied before the link is shown.
                        if (!Launcher.CanOpenAsync(url).Result || !Launcher.TryOpenAsync(url).Result)
                        {
                            string downloadInfoMessage = AppResourceTexts.lblBonusDownloadWebbrowser;
                            string downloadInfoMessageLinkName = AppResourceTexts.lblBonusDownloadWebbrowserLink;
                            string link = Tools.RemovePwFromUrl(Tools.instanceRootDomain + "SOLVOFENBonusWorld/MobileApp/Downloadkarten.php?download=" + assemblyVersion + "/" + Device.RuntimePlatform + "/" + Device.Idiom);
                            // The resource text must contain the literal "{Link}" placeholder;
                            // otherwise the anchor is never inserted.
                            string message = downloadInfoMessage.Replace("{Link}", "<a href=\"" + link + "\">" + downloadInfoMessageLinkName + "</a>");
                            DependencyService.Get<iToastMessage>().makeErrorText(message);
                        }
                    };
                    wvrJoinBonusProgram.HorizontalOptions = LayoutOptions.FillAndExpand;
                    wvrJoinBonusProgram.VerticalOptions = LayoutOptions.FillAndExpand;
                    // PropertyChanged fires for every property, including IsVisible and Opacity.
                    // The delay of one fade duration lets a running fade finish before the header
                    // button is scrolled to the top.
                    slJoinBonusProgram.PropertyChanged += async (sender, e) =>
                    {
                        await Task.Delay(speed);
                        await scrollGrid?.ScrollToAsync(prevBonusWorldHeaderBtn, ScrollToPosition.Start, false);
                    };
                    gridJoinBonusWorld.Children.Add(wvrJoinBonusProgram, 1, 0);
                }
                slJoinBonusProgram.Children.Add(gridJoinBonusWorld);

                btnJoinBonusWorld = new TorreviaButton(AppResourceTexts.lblBonusJetztMitmachen);
                btnJoinBonusWorld.Clicked += async (s, e) =>
                {
                    await openForm();
                };

                btnCancelJoinBonusWorld = new TorreviaButton(AppResourceTexts.btnCancel);
                // Cancel fades the panel out before resetting controls, so the reset does not show
                // through the fade.
                btnCancelJoinBonusWorld.Clicked += async (s, e) =>
                {
                    await hideJoinBonusProgram();
                    resetAllControlls();
                };

                slJoinBonusProgram.Children.Add(btnJoinBonusWorld);
                slJoinBonusProgram.Children.Add(btnCancelJoinBonusWorld);
                setIsVisible(slJoinBonusProgram, false);

                slContent.Children.Add(slJoinBonusProgram);
            }
#endif

            slContent.Children.Add(gPwdForgottenUser);
            slContent.Children.Add(gridBtnSubmit);
#if false

            // remove user
            btnLogout = new TorreviaButton(AppResourceTexts.frmLogout);
            setIsVisible(btnLogout, false);
            // login button
            btn = new TorreviaButton(AppResourceTexts.frmLogin);
            
            btn.Clicked += async (s, e) =>
            {
                if (isAnimating)
                    return;

                // Appending "" turns a null Text into an empty string, so Trim does not throw on
                // an untouched field.
                if (string.IsNullOrEmpty((entryUserName.Text + "").Trim()))
                {
                    DependencyService.Get<iToastMessage>().makeErrorText(AppResourceTexts.frmEnterUserName);
                    entryUserName.Focus();
                }
                else if (string.IsNullOrEmpty((entryPasswort.Text + "").Trim()))
                {
                    DependencyService.Get<iToastMessage>().makeErrorText(AppResourceTexts.frmEnterPassword);
                    entryPasswort.Focus();
                }
                else
                {
                    // The flag is set only once both fields pass validation, so a rejected tap
                    // leaves the page usable.
                    isAnimating = true;
                    await validateLogin();
                    isAnimating = false;
                }
            };

            // new user form
            btnNewUser = new TorreviaButton(AppResourceTexts.lblNewUser);
            btnNewUser.Clicked += async (s, e) =>
            {
                isAnimating = true;
                resetAllControlls();
                setIsVisible(btnWeiter, false);
                setIsVisible(gridBtnSubmit, true);
                setIsVisible(gNewUser, true);
                setIsVisible(btnAbsenden, true);
                setIsVisible(btnBack, true);
                setIsVisible(btnPwdForgotten, false);

                // This fade is not awaited. It runs alongside a delay of the same length, so the
                // scroll happens while the content is faded out, then it fades back in.
                slContent.FadeTo(0, speed);
                await Task.Delay(speed);
                await scrollGrid?.ScrollToAsync(0, 0, false);
                await slContent.FadeTo(1, speed);

                isAnimating = false;
            };
            btnGrid = new Grid { ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) } } };
            btnGrid.Children.Add(btn, 0, 0);
            btnGrid.Children.Add(btnNewUser, 1, 0);

            slContent.Children.Add(btnGrid);

            // Logout with nobody signed in does nothing. Otherwise the session, stored login
            // result and its timestamp, credentials and input are cleared before the form is
            // rebuilt.
            btnLogout.Clicked += (s, e) =>
            {
                if (user == null)
                {
                    return;
                }
                resetUser();
                user = null;
                Tools.AuthCredentials = null;
                user = null;
                connection = null;
                Tools.SetAppProperty("LoginResult", null);
                Tools.SetAppProperty("LoginResultTime", null);
                Settings.Logout();
                resetInput();

                // In the bonus world the logged-out page shows only the join button and the
                // password link. The explicit hides below enforce that whatever state was open.
                ToggleForm(Tools.IsBonusWorld);

                if (Tools.IsBonusWorld)
                {
                    setIsVisible(btnPwdForgotten, true);
                    setIsVisible(cbwBonusWorldEmail, false);
                    setIsVisible(cbwBonusWorldTel, false);
                    setIsVisible(btnLogout, false);
                    setIsVisible(btnJoinBonusWorld, true);
                    setIsVisible(btnCancelJoinBonusWorld, false);
                    setIsVisible(btnCancelBonusWorld, false);
                    setIsVisible(btnLogout, false);
                    setIsVisible(btnNewUser, false);
                    setIsVisible(btn, false);
                    setIsVisible(btnGrid, false);
                    setIsVisible(frameUserName, false);
                    setIsVisible(framePasswort, false);
                    setIsVisible(slJoinBonusProgram, false);
                    setIsVisible(gPwdForgottenUser, false);
                    setIsVisible(gNewUser, false);
                    setIsVisible(gridBtnSubmit, false);
                    setIsVisible(btnBack, false);
                    setIsVisible(btnAbsenden, false);

                    hideJoinBonusProgram();
                }

                // The parent must be a MasterDetailNav, or this cast throws. The menu is toggled
                // twice so it ends in its former state while the ad block redraws.
                var parent = (MasterDetailNav)this.Parent;
                // Reset User Name in Dashboard
                parent.Dashboard.ReloadData();
                // Reset reklameblock
                parent.ToggleMenu();
                parent.ToggleMenu();
            };
            lblLoggedInUser = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null, false);
            setIsVisible(lblLoggedInUser, false);
            slContent.Children.Add(lblLoggedInUser);
            slChangeUserPwd = GetChangeUserPwdView();
            slContent.Children.Add(slChangeUserPwd);
            slChangeUserData = GetChangeUserDataView();
            slContent.Children.Add(slChangeUserData);

            if (Tools.IsBonusWorld)
            {
                slBonusPromotion = GetBonusPromotionView();
                slContent.Children.Add(slBonusPromotion);
            }

            if (Tools.IsBonusWorld)
            {
                btnCancelBonusWorld = new TorreviaButton(AppResourceTexts.lblBonusVerlassen);
            
                btnCancelBonusWorld.Clicked += async (s, e) =>
                {
                    // Leaving the bonus programme runs VerifyUser, then scrolls to the cancel-join
                    // button while the content is faded out.
                    isAnimating = true;
                    resetAllControlls();

                    // remove bonusdata loginservice run
                    await VerifyUser();

                    setIsVisible(btnCancelBonusWorld, false);
                    slContent.FadeTo(0, speed);
                    await Task.Delay(speed);
                    await scrollGrid.ScrollToAsync(btnCancelJoinBonusWorld, ScrollToPosition.Start, true);
                    await slContent.FadeTo(1, speed);
                    isAnimating = false;
                };
                setIsVisible(btnCancelBonusWorld, false);

                slContent.Children.Add(btnCancelBonusWorld);
            }

            slContent.Children.Add(btnLogout);

            // The logged-in name is set here, but lblLoggedInUser only appears once ToggleForm
            // shows it.
            if (user != null)
            {
                lblLoggedInUser.Text = AppResourceTexts.frmLoggedIn + " " + user.UserName;
            }

            // The user form counts as logged in only with a non-empty session id, not just a
            // stored user.
            ToggleForm(user != null && !string.IsNullOrEmpty(user.SessionId));

            // Started without being awaited, so construction continues while control numbers load
            // in the background.
            Task.Factory.StartNew(LoadControlNumbers);

            // A blocked bonus member with an active session is sent straight to the notice sheet.
            // This compares the raw status with BonusweltUserStatusBlocked and reads connection,
            // so connection must be set whenever user has a session.
            if (Tools.IsBonusWorld && user != null && !string.IsNullOrEmpty(user.SessionId) && (int)connection.BonusweltUserStatus == BonusweltUserStatusBlocked)
            {
                var blockedInfoSheet = getUserBlockedBottomInfoSheet(true);
                OnSwitchContent(this, blockedInfoSheet);
            }
#endif
        }
    }
}
