/*
 * Builds and runs a login page for a detail view. loadDetailData first fetches login texts,
 * bonus-world terms and the stored login for the current Gnr. It then builds one vertical layout
 * on the main thread: login web view, user name and password fields, action buttons, bonus-world
 * controls, a forgot-password field, registration and change-data forms and an optional promotion
 * block. Most controls are kept in fields so that ToggleForm can show or hide them as a group for
 * the logged-in or logged-out state through setIsVisible. The bonus-world user status on the
 * shared connection decides which bonus controls and texts appear. Validation helpers mark a field
 * red when its trimmed text is empty or fails a regular expression, and collect the messages for
 * contact data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Essentials;

using PancakeView = Xamarin.Forms.PancakeView;

using gem2go.data;
using gem2go.data.json;

using Gem2Go.Contracts;

namespace Gem2Go.views
{
    public partial class loginDetailView : MasterDetailView
    {
        //*
        //*    local data
        //*

        Gem2GoHttpConnection     httpConnection;
        busyIndicatorView         busyLoader;

        List<jsonBenutzer>       benutzerDaten = null;
        /// <summary>
        /// Participation terms; stays null unless they were loaded for a bonus-world user whose
        /// status is not started.
        /// </summary>
        List<jsonTextListItem>   teilnahmebedinungtext;

        string                   userAgent;

        /// <summary>
        /// Each input is kept twice: the text field, which the handlers read and clear, and its
        /// rounded PancakeView wrapper, which ToggleForm shows or hides.
        /// </summary>
        PancakeView.PancakeView           frameUserName;
        TorreviaMaterialTextField     entryUserName;

        PancakeView.PancakeView           framePasswort;
        TorreviaMaterialTextField     entryPasswort;

        Grid                     btnGrid;
        TorreviaButton                btn;
        TorreviaButton                btnNewUser;

        /// <summary>
        /// Logout button and user label are shown only while logged in, the reverse of the entry
        /// frames, button grid and login web view.
        /// </summary>
        TorreviaButton                btnLogout;
        TextLabel                    lblLoggedInUser;

        PancakeView.PancakeView framePasswortBestaetigen;
        TorreviaMaterialTextField     entryPasswortBestaetigen;
        
        Grid                     gNewUser;
        FilterCombo              comboAnrede;
        TorreviaMaterialTextField     entryEMail;
        TorreviaMaterialTextField     entryVTitel;
        TorreviaMaterialTextField     entryVName;
        TorreviaMaterialTextField     entryNName;
        TorreviaMaterialTextField     entryHTitel;
        TorreviaMaterialTextField     entryPlz;
        TorreviaMaterialTextField     entryOrt;
        TorreviaMaterialTextField     entryStrasse;
        TorreviaMaterialTextField     entryHnr;
        TorreviaMaterialTextField     entryTel;
        TorreviaMaterialTextField     entryMobil;
        TorreviaMaterialTextField     entryFax;
        TorreviaMaterialTextField     entryWeb;
        TorreviaMaterialTextField     entryControl;
        TorreviaMaterialTextField     entryControlPwdForgotten;

        Grid                     gridBtnSubmit;
        
        Grid                     gPwdForgottenUser;

        TorreviaButton                btnBack;
        TorreviaButton                btnWeiter;
        TorreviaButton                btnAbsenden;
        /// <summary>
        /// Function name passed as the run parameter of the logout URL when a stored login is
        /// found; the constructor defaults it to none.
        /// </summary>
        Gem2GoHttpConnection.Gem2GoFunktion redirectfunkion;

        WebViewRender wvrLogin;
        TorreviaButton btnPwdForgotten;
        StackLayout slPwdForgotton;

        StackLayout slJoinBonusProgram;
        TorreviaButton btnJoinBonusWorld;
        TorreviaButton btnCancelJoinBonusWorld;
        TorreviaButton btnCancelBonusWorld;
        PushSwitch swJoinBonusProgram;
        View slChangeUserPwd; 
        View slChangeUserData;
        FilterCombo comboAnredeChange;

        /// <summary>
        /// Stays null outside the bonus world; ToggleForm, TapGesture_Tapped and the ShowPromotion
        /// check all test for null before using it.
        /// </summary>
        StackLayout slBonusPromotion;
        /// <summary>
        /// Set by loadDetailData: false first, then true only in the bonus world when the user
        /// status is withPromotion and the promotion block exists.
        /// </summary>
        public bool ShowPromotion;

        public event SwitchGemeinde OnGemeindeSwitch;

        /// <summary>
        /// Back first closes an open salutation dropdown, the registration combo before the
        /// change-data combo, and returns true so the press is consumed. Only when neither is open
        /// does the base handling run, so two open dropdowns need two presses.
        /// </summary>
        public override bool OnBackButtonPressed()
        {
            if (comboAnrede != null && comboAnrede.IsDropDownOpen)
            {
                comboAnrede.IsDropDownOpen = false;

                return true;
            }

            if (comboAnredeChange != null && comboAnredeChange.IsDropDownOpen)
            {
                comboAnredeChange.IsDropDownOpen = false;

                return true;
            }

            return base.OnBackButtonPressed();
        }

        //*
        //*    konstruktor
        //*
        public loginDetailView(        busyIndicatorView biv,
                                    string              userAgent,
                                    Gem2GoHttpConnection.Gem2GoFunktion redirectfunkion = Gem2GoHttpConnection.Gem2GoFunktion.none )
        {
            // Only stores its arguments; no view is built here, the layout is created later in
            // loadDetailData once the connection is known.
            busyLoader          = biv;
            this.userAgent      = userAgent;
            this.redirectfunkion = redirectfunkion;
        }

        /// <summary>
        /// Loads the data on the calling thread first, blocking on each HTTP request through
        /// Result, and only then posts the whole layout build to the main thread. The order in
        /// which children are added to detail is their on-screen order from top to bottom.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, MasterDetailView.DetailLoadingData data)
        {
            // Kept for ToggleForm and the promotion query, which later read the bonus-world user
            // status from it.
            httpConnection = connection;

            // Stays null in the bonus world; it is read only in the non-bonus branch below, so
            // that branch needs no null guard.
            List<jsonTextListItem> loginText = null;

            if (!Tools.IsBonusWorld)
            {
                // Blocks until the login text list arrives; the layout is not built before that.
                loginText = httpConnection.getDataList<jsonTextListItem>("logintext").Result;
            }

            teilnahmebedinungtext = null;
            
            // Terms are fetched only for bonus-world users whose status is not started; for
            // started users the list stays null and the terms block below is built empty.
            if (Tools.IsBonusWorld && httpConnection.BonusweltUserStatus != Gem2GoHttpConnection.BonusWeltUserStatuses.started)
            {
                teilnahmebedinungtext = connection.getDataList<jsonTextListItem>("getBonusWeltTeilnahmebedingungText").Result;
            }

            // A stored login for this Gnr counts as logged in: in RunAfter it selects the logout
            // URL and the logged-in layout.
            gem2go.data.sql.userLoging user = SqlDatabase.userLoginGet(httpConnection.Gnr);

            Device.BeginInvokeOnMainThread(() =>
            {
                // The page is one vertical StackLayout with zero spacing; all gaps come from the
                // splitter views added between blocks.
                StackLayout detail = new StackLayout { Spacing = 0, BackgroundColor = ThemeColor.Instance.ColorBackgroundOdd };
                detail.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                               LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                                               LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                               LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot));

                // When the app container takes less than the full width, the detail gets side
                // margins and the container colour instead of the odd-row background.
                if (LayoutSettings.appContainerWidthProcentual < 100)
                {
                    detail.Margin = new Thickness(LayoutSettings.appContainerMarginLeftRight, 0);
                    detail.BackgroundColor = LayoutSettings.appContainerColor;
                }

                // Outside the bonus world each login text item becomes a headline label in one
                // white block, followed by a 10-unit and a 20-unit scaled spacer; the bonus world
                // gets only the 10-unit spacer.
                if (!Tools.IsBonusWorld)
                {
                    StackLayout slLoginText = LayoutSettings.getLayoutItem( LayoutSettings.LayoutItem.ViewDefaultWhiteBlock );
                    
                    foreach (jsonTextListItem item in loginText)
                    {
                        Label lblLoginText = LayoutSettings.getLayoutLabel( LayoutSettings.LabelLayout.LabelViewHeadline, item.Value, htmltext: true );

                        slLoginText.Children.Add(lblLoginText);
                    }

                    detail.Children.Add(slLoginText);

                    detail.Children.Add(createSplitter10());
                    detail.Children.Add(createSplitter20());
                }
                else
                {
                    detail.Children.Add(createSplitter10());
                }

                List<PushSwitchItem> pushSwitchDataJoinBonusProgram = new List<PushSwitchItem>();

                // Only push items of group 1 become entries of the join-bonus-program switch, each
                // keeping its value group and current selection.
                foreach (var item in AppPushes.pushItems.Where(x => x.GroupIndex == 1))
                {
                    pushSwitchDataJoinBonusProgram.Add(new PushSwitchItem() { Data = item, ValueGroup = item.Value, SelectedValue = item.ValueSelected });
                }

                applyGlobalFont(Application.Current.Resources);
                swJoinBonusProgram = new PushSwitch(pushSwitchDataJoinBonusProgram);

                // Only the first child of the switch view is used, and it must be a StackLayout:
                // the as cast yields null otherwise, and the HorizontalOptions assignment further
                // down would then fail.
                StackLayout slSwitchJoinBonusProgram = swJoinBonusProgram.GetSwitch().Children[0] as StackLayout;

                //*
                //*    Login-WebView fuer mobile Seite (MPA login)
                //*

                wvrLogin = WebViewRenderHelper.GetWebView(new Gem2GoWebViewSource
                {
                    BaseUrl = Gem2GoHttpConnection.AppWebLoginUri.ToString(),
                    RelativeUrl = "/de/anmeldung/logoutformJson",
                    IdParameter = "appid",
                    IsBonusEnabled = Tools.IsBonusWorld,
                    nohf = true,
                    Method = "POST",
                    ProvidState = true
                }, 
                true, false);
                
                // The login web view comes first in the form. It posts to the logout form endpoint
                // with the app id parameter and the bonus flag, and ToggleForm hides it while
                // logged in.
                detail.Children.Add(wvrLogin);

                // The text field is created inside the argument and stored in entryUserName at the
                // same time. With isRequired and validateInputChange both false, no asterisk or
                // text-change check is added, and the field spans both grid columns.
                frameUserName = GetFormInput(entryUserName = LayoutSettings.getLayoutFormInput(LayoutSettings.FormInputLayout.InputLoginUsername, "USERNAME_INPUT"), validateInputChange: false);
                entryUserName.IsClearButtonVisible = true;
                entryUserName.VerticalOptions = LayoutOptions.CenterAndExpand;
                
                detail.Children.Add(frameUserName);

                // Same wrapping as the user name, but without a clear button.
                framePasswort = GetFormInput(entryPasswort = LayoutSettings.getLayoutFormInput(LayoutSettings.FormInputLayout.InputLoginPassword, "PASSWORD_INPUT"), validateInputChange: false);
                entryPasswort.IsClearButtonVisible = false;
                entryPasswort.VerticalOptions = LayoutOptions.CenterAndExpand;

                detail.Children.Add(framePasswort);

                btnGrid = new Grid();
                btnGrid.Padding = new Thickness(5, 10);
                // Three equal columns, of which the login and new-user buttons fill the first two;
                // the third stays empty, so each button gets a third of the width.
                btnGrid.ColumnDefinitions = new ColumnDefinitionCollection {
                    new ColumnDefinition { Width = GridLength.Star  },
                    new ColumnDefinition { Width = GridLength.Star  },
                    new ColumnDefinition { Width = GridLength.Star  }
                };
                
                // The forgot-password button sits in its own layout so that ToggleForm can hide it
                // together with the web view.
                slPwdForgotton = new StackLayout();
                slPwdForgotton.Padding = new Thickness(5, 10);

                btn = LayoutSettings.getLayoutButton(LayoutSettings.ButtonLayout.ButtonFormAusfuehren, "BTN_LOGIN");
                btn.Clicked += btnLogin_Click;
                btnGrid.Children.Add(btn, 0, 0);

                btnPwdForgotten = LayoutSettings.getLayoutButton(LayoutSettings.ButtonLayout.ButtonFormChancel, "BTN_PWD_FORGOTTEN");
                btnPwdForgotten.Clicked += SwitchMode;
                slPwdForgotton.Children.Add(btnPwdForgotten);

                btnNewUser = LayoutSettings.getLayoutButton(LayoutSettings.ButtonLayout.ButtonFormChancel, "BTN_NEW_USER");
                btnNewUser.Clicked += btnForgotPassword_Click;
                btnGrid.Children.Add(btnNewUser, 1, 0);

                slJoinBonusProgram = new StackLayout();
                slJoinBonusProgram.Padding = new Thickness(5, 10);
                slSwitchJoinBonusProgram.HorizontalOptions = LayoutOptions.Center;
                slJoinBonusProgram.Children.Add(slSwitchJoinBonusProgram);                
                // Hidden here; ToggleForm shows it only for logged-in users whose bonus-world
                // status is someone.
                slJoinBonusProgram.IsVisible = false;

                if (Device.RuntimePlatform == "iOS")
                {
                    // Exact double comparison of height over width with 16/9. For example, 1920 by
                    // 1080 gives the same double as 16d/9d and gets 14 units top and bottom. Any
                    // other ratio, such as 2436 by 1125, gets 16 units at the bottom.
                    if (DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Width == 16d / 9d)
                    {
                        slJoinBonusProgram.Padding = new Thickness(5, 14);
                    }
                    else
                    {
                        slJoinBonusProgram.Padding = new Thickness(5, 14, 5, 16);
                    }
                }

                // On screen these follow the password frame in this order: button grid,
                // forgot-password button, join-bonus switch.
                detail.Children.Add(btnGrid);
                detail.Children.Add(slPwdForgotton);
                detail.Children.Add(slJoinBonusProgram);
                
                if (Tools.IsBonusWorld)
                {
                    // Bonus-world users get the participation terms block; it is added even when
                    // the list is null, in which case it stays empty.
                    StackLayout slBonusText = LayoutSettings.getLayoutItem(LayoutSettings.LayoutItem.ViewTeilnahmebedingung);

                    // The terms are loaded only for users who have not joined yet.
                    foreach (var item in teilnahmebedinungtext ?? new List<jsonTextListItem>())
                    {
                        slBonusText.Children.Add(LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelViewText, item.Value));
                    }
                    detail.Children.Add(slBonusText);          
                }
                else
                {
                    detail.Children.Add(createSplitter20());
                }

                // The join button's text depends on the status: started users see the join text,
                // all others the accept-and-participate text. Its click runs JhBonusOption.
                btnJoinBonusWorld = LayoutSettings.getLayoutButton(LayoutSettings.ButtonLayout.ButtonFormAusfuehren);
                btnJoinBonusWorld.Clicked += JhBonusOption;

                if (Tools.IsBonusWorld && httpConnection.BonusweltUserStatus == Gem2GoHttpConnection.BonusWeltUserStatuses.started)
                {
                    btnJoinBonusWorld.Text = AppResourceTexts.frmBonusJoinBonusWorld;
                }
                else
                {
                    btnJoinBonusWorld.Text = AppResourceTexts.frmBonusAcceptAndParticipate;
                }

                btnCancelJoinBonusWorld = LayoutSettings.getLayoutButton(LayoutSettings.ButtonLayout.ButtonFormAusfuehren);
                btnCancelJoinBonusWorld.Clicked += JhBonusOptionCancel;

                // Starts hidden; ToggleForm shows it only for logged-in users with status started.
                btnCancelBonusWorld = LayoutSettings.getLayoutButton(LayoutSettings.ButtonLayout.ButtonFormChancel);
                btnCancelBonusWorld.IsVisible = false;

                // The join, cancel-join and cancel buttons are stacked below the terms block or
                // spacer.
                detail.Children.Add(btnJoinBonusWorld);
                detail.Children.Add(btnCancelJoinBonusWorld);
                detail.Children.Add(btnCancelBonusWorld);

                detail.Children.Add(createSplitter20());

                btnLogout = LayoutSettings.getLayoutButton(LayoutSettings.ButtonLayout.ButtonFormAusfuehren, "BTN_LOGOUT");
                btnLogout.Clicked += btnLogout_Click;

                // The logged-in label is built from seven spans that alternate plain text and
                // FontAwesome solid spans, with a line break as the fifth span.
                lblLoggedInUser = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelViewLabel);
                lblLoggedInUser.HorizontalTextAlignment = TextAlignment.Center;
                lblLoggedInUser.FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span
                        {
                            Text = "",
                        },
                        new Span
                        {
                            Text = "",
                            FontFamily = FontAwesome.FASolid
                        },
                        new Span
                        {
                            Text = "",
                        },
                        new Span
                        {
                            Text = "",
                            FontFamily = FontAwesome.FASolid
                        },
                        new Span
                        {
                            Text = "\r\n",
                        },
                        new Span
                        {
                            Text = "",
                        },
                        new Span
                        {
                            Text = "",
                            FontFamily = FontAwesome.FASolid
                        }
                    }
                };
                lblLoggedInUser.Padding = new Thickness(5, 10);

                // Only started bonus-world users get a tap recogniser on the label;
                // TapGesture_Tapped then scrolls to the promotion block.
                if (Tools.IsBonusWorld && httpConnection.BonusweltUserStatus == Gem2GoHttpConnection.BonusWeltUserStatuses.started)
                {
                    TapGestureRecognizer tapGesture = new TapGestureRecognizer();
                    tapGesture.Tapped += TapGesture_Tapped;
                    lblLoggedInUser.GestureRecognizers.Add(tapGesture);
                }

                detail.Children.Add(btnLogout);
                detail.Children.Add(lblLoggedInUser);

                // Separate rounded container for the forgot-password user name. A 3 by 3 grid with
                // auto, star and auto columns holds the input wrapper in column 0 of row 2, and
                // the wrapper's inner text field is kept as entryControlPwdForgotten.
                PancakeView.PancakeView vslPwdForgotton = new PancakeView.PancakeView();
                vslPwdForgotton.Border = new PancakeView.Border { Thickness = 0 };
                vslPwdForgotton.Border.Color = Color.Transparent;
                vslPwdForgotton.CornerRadius = new CornerRadius((int)((10 * LayoutSettings.reduzeFaktor)));
                vslPwdForgotton.Padding = 0;
                InputWrapper iwUsername = LayoutSettings.getLayoutInputWrapper(   InputWrapper.WrapperTypes.FormInput,
                                                                                    LayoutSettings.getLayoutFormInput(LayoutSettings.FormInputLayout.InputLoginUsername, "USERNAME_INPUT"),
                                                                                    true);
                entryControlPwdForgotten = (TorreviaMaterialTextField)iwUsername.FormEntry;
                ((TorreviaMaterialTextField)iwUsername.FormEntry).IsClearButtonVisible = true;

                vslPwdForgotton.Content = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    Children =
                    {
                        { iwUsername,0,2 }
                    }
                };

                detail.Children.Add(vslPwdForgotton);
                detail.Children.Add(createSplitter20());
                // Registration forms are added after the forgot-password field and before the
                // change-data views.
                addRegisterForms(detail);

                lblLoggedInUser.Text = "";

                Label lblChangeCaption = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelViewHeadline, AppResourceTexts.frmAlreadyRegisteredUserDataTitle);
                Label lblChangePwdCaption = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelViewHeadline, AppResourceTexts.frmChangePwd);
                
                // Both change views are created and added below their captions, then hidden until
                // ToggleForm shows them for a logged-in user.
                slChangeUserData = createChangeUserDataView();
                slChangeUserPwd = createChangePasswordView();
                
                detail.Children.Add(lblChangeCaption);
                detail.Children.Add(slChangeUserData);
                
                detail.Children.Add(lblChangePwdCaption);
                detail.Children.Add(slChangeUserPwd);

                slChangeUserData.IsVisible = false;
                slChangeUserPwd.IsVisible = false;

                // Reset to null on every load, so that outside the bonus world ToggleForm and the
                // tap handler skip the promotion block.
                slBonusPromotion= null;

                if (Tools.IsBonusWorld)
                {
                    slBonusPromotion = LayoutSettings.getLayoutItem(LayoutSettings.LayoutItem.ViewDefaultWhiteBlock);
                    StackLayout promotionView = GetBonusPromotionView();
                    slBonusPromotion.Children.Add(promotionView);
                    // The promotion view hides itself; it shows once the user's promotions are there.
                    httpConnection.getMyPromotions().ContinueWith(t => { if (t.Result != null && t.Result.Count > 0) Device.BeginInvokeOnMainThread(() => setIsVisible(promotionView, true)); });

                    detail.Children.Add(slBonusPromotion);
                }

                detail.Children.Add(createFooter());    

                // setze Views
                addContainer(ContainerType.Content, detail, autoColor: false);
                // RunAfter is invoked right away on the main thread, after the content container
                // has been set.
                Action RunAfter = () =>
                {
                    if (user != null)
                    {
                        // The async action returns at its await, so ToggleForm below runs first.
                        // About 100 ms later the web view is pointed at the logout login URL, with
                        // the redirect function name as the run parameter.
                        new Action(async() =>
                        {
                            await Task.Delay(100);

                            wvrLogin.Url = Gem2GoHttpConnection.getWebLoginUrl(Gem2GoHttpConnection.Gem2GoAppWebLogin.logout, run: this.redirectfunkion.ToString());
                        })();
                    }

                    // Cleared before ToggleForm so that it stays false outside the bonus world.
                    ShowPromotion = false;
                    ToggleForm(user != null);

                    if (Tools.IsBonusWorld)
                    {
                        ShowPromotion = httpConnection.BonusweltUserStatus == Gem2GoHttpConnection.BonusWeltUserStatuses.withPromotion && slBonusPromotion != null;
                    }
                };
                RunAfter();
            });
        }

        /// <summary>
        /// Switches the page between states by visibility alone. The login web view,
        /// forgot-password layout, button grid and both input frames show only when logged out.
        /// Logout button, user label and both change forms show only when logged in. The work is
        /// posted to the main thread, so callers on other threads can use it too.
        /// </summary>
        private void ToggleForm(bool loggedIn)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                setIsVisible(wvrLogin, !loggedIn);
                setIsVisible(slPwdForgotton, !loggedIn);
                setIsVisible(btnLogout, loggedIn);
                setIsVisible(lblLoggedInUser, loggedIn);

                //*
                //*    check if user is in bonus and not yet joined (participant)
                //*  

                setIsVisible(slJoinBonusProgram, loggedIn && httpConnection.BonusweltUserStatus == Gem2GoHttpConnection.BonusWeltUserStatuses.someone);

                // The cancel button and promotion block are shown only for logged-in users with
                // status started, and skipped when they were never built.
                if (btnCancelBonusWorld != null)
                {
                    setIsVisible(btnCancelBonusWorld, loggedIn && httpConnection.BonusweltUserStatus == Gem2GoHttpConnection.BonusWeltUserStatuses.started);
                }

                if (slBonusPromotion != null)
                {
                    setIsVisible(slBonusPromotion, loggedIn && httpConnection.BonusweltUserStatus == Gem2GoHttpConnection.BonusWeltUserStatuses.started);
                }

                // The join and cancel-join buttons are made visible in every state, logged in or
                // not.
                setIsVisible(btnJoinBonusWorld, true);
                setIsVisible(btnCancelJoinBonusWorld, true);
                
                setIsVisible(btnGrid, !loggedIn);
                setIsVisible(framePasswort, !loggedIn);
                setIsVisible(frameUserName, !loggedIn);
                setIsVisible(slChangeUserData, loggedIn);
                setIsVisible(slChangeUserPwd, loggedIn);
            });
        }
        
        //*
        //*    Pruefung, ob Input-Felder ein bestimmtes Regex-Pattern matchen
        //*
        private bool isInputInvalid(TorreviaMaterialTextField input, string validationExpression, out string Value)
        {
            // Starts as invalid, so an empty field fails: null or whitespace-only text leaves
            // Value null or empty, and no regex runs. Otherwise the trimmed value only needs a
            // match somewhere, since IsMatch is not anchored. With \w+ the text ' a- ' is valid
            // and '--' is not.
            bool isInvalid = true;
            
            Value = null;

            if ( !string.IsNullOrEmpty( input.Text ) )
            {
                Value = input.Text.Trim();
            }

            if ( !string.IsNullOrEmpty(Value) )
            {
                isInvalid = !Regex.IsMatch(Value, validationExpression);
            }

            // Invalid fields get a red background with white placeholder and text; valid ones
            // return to the odd-row background and default colours. Value is handed back trimmed
            // for the caller.
            if ( isInvalid )
            {
                SetInputBackgroundColor(input, "ColorRed", "White");
            }
            else
            {
                SetInputBackgroundColor(input, "ColorBackgroundOdd");
            }

            return isInvalid;
        }

        /// <summary>
        /// Binds the colour to both the field and its parent container, so the field must already
        /// be placed inside a container; then adjusts the placeholder colours.
        /// </summary>
        private void SetInputBackgroundColor( TorreviaMaterialTextField input, string color, string placeHolderColor = null )
        {
            input.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(color) );
            input.Parent.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(color));

            SetInputPlaceholderColor(input, placeHolderColor);
        }

        /// <summary>
        /// With a colour name, the tint, placeholder, floating placeholder and text colours all
        /// bind to it; without one, the field resets its colours. If the parent is exactly a Grid
        /// with more than one child, and its last child is exactly a TextLabel such as the
        /// required-field asterisk from GetFormInput, that label takes the same colour or falls
        /// back to ColorDetailText.
        /// </summary>
        private void SetInputPlaceholderColor( TorreviaMaterialTextField input, string color = null )
        {
            if (!string.IsNullOrEmpty(color))
            {
                input.SetBinding(XF.Material.Forms.UI.MaterialTextField.TintColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(color));
                input.SetBinding(XF.Material.Forms.UI.MaterialTextField.PlaceholderColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(color));
                input.SetBinding(XF.Material.Forms.UI.MaterialTextField.FloatingPlaceholderColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(color));
                input.SetBinding(XF.Material.Forms.UI.MaterialTextField.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(color));
            }
            else
            {
                input.ResetColors();
            }

            if (input.Parent != null && input.Parent.GetType() == typeof(Grid))
            {
                Grid grid = input.Parent as Grid;

                if ( grid.Children != null &&
                     grid.Children.Count > 1 &&
                     grid.Children.LastOrDefault().GetType() == typeof(TextLabel) )
                {
                    (grid.Children.LastOrDefault() as TextLabel).SetBinding(Label.TextColorProperty, 
                                                                            ThemeColor.Instance.GetBinding<ThemeColor>(!string.IsNullOrEmpty( color ) ? color : "ColorDetailText" ));
                }
            }
        }

        /// <summary>
        /// Empties the password, confirmation and all registration fields and selects the first
        /// salutation entry; the user name entry keeps its text. All these fields must exist when
        /// it is called.
        /// </summary>
        private void ClearForm()
        {
            entryPasswort.Text = "";
            entryPasswortBestaetigen.Text = "";
            entryEMail.Text = "";
            entryVTitel.Text = "";
            entryVName.Text = "";
            entryNName.Text = "";
            entryHTitel.Text = "";
            entryPlz.Text = "";
            entryOrt.Text = "";
            entryStrasse.Text = "";
            entryHnr.Text = "";
            entryTel.Text = "";
            entryMobil.Text = "";
            entryFax.Text = "";
            entryWeb.Text = "";
            comboAnrede.SelectedIndex = 0;
        }

        /// <summary>
        /// Wraps an entry in a two-column grid inside a rounded PancakeView: a star column for the
        /// entry and an auto column for an optional asterisk. The PancakeView has a transparent
        /// zero-width border, no shadow, and clips to a corner radius of 10 times reduzeFaktor. On
        /// iOS the grid gets the detail top and bottom spacing as vertical padding, elsewhere none.
        /// Without isRequired the entry spans both columns.
        /// </summary>
        private PancakeView.PancakeView GetFormInput(EntryRender entry, bool isRequired = false )
        {
            Grid container = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection() {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },

                Padding = new Thickness( LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2,
                                               Device.RuntimePlatform == "iOS" ? (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop) : 0,
                                         LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2,
                                               Device.RuntimePlatform == "iOS" ? (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot) : 0)
            };

            // Only the container gets the odd-row background here; the entry keeps its own.
            container.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));

            container.Children.Add(entry, 0, 0);
            
            if (isRequired)
            {
                TextLabel formEntryAsterisk = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                formEntryAsterisk.Text = "*"; 
                formEntryAsterisk.VerticalTextAlignment = TextAlignment.Center;

                container.Children.Add(formEntryAsterisk, 1, 0);
            }
            else
            {
                Grid.SetColumnSpan(entry, 2);
            }

            PancakeView.PancakeView container0 = new PancakeView.PancakeView
            {
                Border = new PancakeView.Border { Thickness = 0 },
                CornerRadius = new CornerRadius((int)((10 * LayoutSettings.reduzeFaktor))),
                Padding = 0,
                Content = container
            };

            container0.Border.Color = Color.Transparent;
            container0.HasShadow = false;

            // Clipping keeps the grid's background inside the rounded corners.
            container0.IsClippedToBounds = true;

            return container0;
        }

        /// <summary>
        /// Same wrapper for material text fields, which also binds the field's own background. When
        /// required and validateInputChange is true, every text change reruns the \w+ check. The
        /// field turns red as soon as it is emptied and back once a word character is typed.
        /// </summary>
        private PancakeView.PancakeView GetFormInput(TorreviaMaterialTextField entry, bool isRequired = false, bool validateInputChange = true)
        {
            Grid container = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection() {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },

                Padding = new Thickness( LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2,
                                               Device.RuntimePlatform == "iOS" ? (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop) : 0,
                                         LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2,
                                               Device.RuntimePlatform == "iOS" ? (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot) : 0)
            };
            
            entry.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
            container.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));

            container.Children.Add(entry, 0, 0);

            if (isRequired)
            {
                if (validateInputChange )
                {
                    entry.TextChanged += (s, e) =>
                    {
                        isInputInvalid(entry, @"\w+", out string Value);
                    };
                }
                TextLabel formEntryAsterisk = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                formEntryAsterisk.Text = "*";
                formEntryAsterisk.VerticalTextAlignment = TextAlignment.Center;

                container.Children.Add(formEntryAsterisk, 1, 0);
            }
            else
            {
                Grid.SetColumnSpan(entry, 2);
            }

            PancakeView.PancakeView container0 = new PancakeView.PancakeView
            {
                Border = new PancakeView.Border { Thickness = 0 },
                CornerRadius = new CornerRadius((int)((10 * LayoutSettings.reduzeFaktor))),
                Padding = 0,
                Content = container
            };

            container0.Border.Color = Color.Transparent;
            container0.HasShadow = false;

            container0.IsClippedToBounds = true;

            return container0;
        }

        /// <summary>
        /// Shows the message in upper case through OnSwitchContent with a null sender. Only status
        /// Red gets the exclamation icon; every other status gets the check icon.
        /// </summary>
        private void ShowMessageInfoSheet(string text, bool autoHide, LoadBottomInfoSheetEventArgs.Status status)
        {
            OnSwitchContent(null, new LoadBottomInfoSheetEventArgs
            {
                Meldung = text.ToUpper(),
                FAMeldungIcon = status == LoadBottomInfoSheetEventArgs.Status.Red ? FontAwesome.FAExclamationCircle : FontAwesome.FACheckCircle,
                AutoHide = autoHide,
                EStatus = status
            });
        }

        /// <summary>
        /// Returns true when any contact field is invalid and collects one message per failing
        /// field, each followed by a blank line. E-mail, first name and last name are required and
        /// checked through isInputInvalid. Phone, mobile, fax and web are optional: an empty value
        /// passes, and only non-empty values are checked. For example, a blank e-mail, first name x
        /// and a blank last name give two messages and return true.
        /// </summary>
        private bool CheckKontaktFields(out string errorText)
        {
            // The local flag shares its name with the method isInputInvalid, which is why the
            // calls below go through this. Since isKontaktInvalid starts true and never changes,
            // each |= below sets the result to true.
            bool isKontaktInvalid = true, isInputInvalid = false;

            errorText = "";

            // E-mail is matched against ContactData.emailValidationRegex; each message names the
            // field by its placeholder.
            if (this.isInputInvalid(entryEMail, ContactData.emailValidationRegex, out string Email))
            {
                errorText += String.Format(AppResourceTexts.frmErrorEmail, entryEMail.Placeholder) + "\r\n\r\n";
                isInputInvalid = true;
            }

            if (this.isInputInvalid(entryVName, @"\w+", out string vName))
            {
                errorText += String.Format(AppResourceTexts.frmErrorRequiredField, entryVName.Placeholder) + "\r\n\r\n";
                isInputInvalid = true;
            }

            if (this.isInputInvalid(entryNName, @"\w+", out string nName))
            {
                errorText += String.Format(AppResourceTexts.frmErrorRequiredField, entryNName.Placeholder) + "\r\n\r\n";
                isInputInvalid = true;
            }

            // Optional fields treat null as empty; a failing value gets the same red marking as
            // the required fields, and a passing or empty one is reset to the normal colours.
            string Telefon = (entryTel.Text ?? "").Trim();
            if (!string.IsNullOrEmpty(Telefon) && !ContactData.isTelefonValid(Telefon))
            {
                errorText += String.Format(AppResourceTexts.frmErrorTelNumber, entryTel.Placeholder) + "\r\n\r\n";
                SetInputBackgroundColor(entryTel, "ColorRed", "White");
                isInputInvalid |= isKontaktInvalid;
            }
            else
            {
                SetInputBackgroundColor(entryTel, "ColorBackgroundOdd");
            }

            string Mobil = (entryMobil.Text ?? "").Trim();
            if (!string.IsNullOrEmpty(Mobil) && !ContactData.isTelefonValid(Mobil))
            {
                errorText += String.Format(AppResourceTexts.frmErrorTelNumber, entryMobil.Placeholder) + "\r\n\r\n";
                SetInputBackgroundColor(entryMobil, "ColorRed", "White");
                isInputInvalid |= isKontaktInvalid;
            }
            else
            {
                SetInputBackgroundColor(entryMobil, "ColorBackgroundOdd");
            }

            string Fax = (entryFax.Text ?? "").Trim();
            if (!string.IsNullOrEmpty(Fax) && !ContactData.isTelefonValid(Fax))
            {
                errorText += String.Format(AppResourceTexts.frmErrorTelNumber, entryFax.Placeholder) + "\r\n\r\n";
                SetInputBackgroundColor(entryFax, "ColorRed", "White");
                isInputInvalid |= isKontaktInvalid;
            }
            else
            {
                SetInputBackgroundColor(entryFax, "ColorBackgroundOdd");
            }

            string web = (entryWeb.Text ?? "").Trim();
            if (!string.IsNullOrEmpty(web) && !ContactData.isWebValid(web))
            {
                errorText += String.Format(AppResourceTexts.frmErrorWeb, entryWeb.Placeholder) + "\r\n\r\n";
                SetInputBackgroundColor(entryWeb, "ColorRed", "White");
                isInputInvalid |= isKontaktInvalid;
            }
            else
            {
                SetInputBackgroundColor(entryWeb, "ColorBackgroundOdd");
            }

            return isInputInvalid;
        }

        /// <summary>
        /// Hidden views are also moved left by appContainerOutOfBounds, and shown views move back
        /// to 0, so visibility and position change together. A null view is ignored, which lets
        /// callers pass controls that were not built.
        /// </summary>
        public void setIsVisible(View container, bool isVisible)
        {
            if (container != null)
            {
                if (isVisible)
                {
                    container.TranslationX = 0;
                    container.IsVisible = true;
                }
                else
                {
                    container.IsVisible = false;
                    container.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                }
            }
        }

        /// <summary>
        /// Fixed spacers scaled by reduzeFaktor: with a factor of 0.8 this one is 8 units high and
        /// createSplitter20 is 16.
        /// </summary>
        private StackLayout createSplitter10()
        {
            return new StackLayout { HeightRequest = 10 * LayoutSettings.reduzeFaktor };
        }

        private StackLayout createSplitter20()
        {
            return new StackLayout { HeightRequest = 20 * LayoutSettings.reduzeFaktor };
        }

        /// <summary>
        /// Room at the end of the page, as high as the bottom bar, so it does not cover the last
        /// controls.
        /// </summary>
        private StackLayout createFooter()
        {
            return new StackLayout { HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) };
        }

        /// <summary>
        /// Plain labels take the app font (OpenSans; iOS by family, Android by file, as FilterCombo
        /// names it) unless the resources already style them.
        /// </summary>
        private void applyGlobalFont(ResourceDictionary resources)
        {
            // Adds an implicit Label style keyed by the type's full name only when none exists
            // yet, so later page loads do not try to add the same key again.
            if (!resources.ContainsKey(typeof(Label).FullName))
            {
                string fontName = Device.RuntimePlatform == "iOS" ? "OpenSans" : "OpenSans-Regular-webfont.ttf";
                Style style = new Style(typeof(Label));
                style.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = fontName });
                resources.Add(style);
            }
        }

        /// <summary>
        /// A tap on the logged-in user scrolls to the promotion block.
        /// </summary>
        private async void TapGesture_Tapped(object sender, EventArgs e)
        {
            // Does nothing when the promotion block was not built or there is no scroll view;
            // otherwise scrolls with animation until the block starts at the top.
            if (slBonusPromotion != null && scrollView != null)
            {
                await scrollView.ScrollToAsync(slBonusPromotion, ScrollToPosition.Start, true);
            }
        }
    }
}
