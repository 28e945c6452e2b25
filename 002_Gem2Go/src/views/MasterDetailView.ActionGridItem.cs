/*
 * Builds the entries of a view's action bar and decides what each entry does when tapped. For one
 * ActionBarItem, addActionGridItem first prepares a TapGestureRecognizer parameter. It then
 * applies the kiosk and SkipOnActionBar visibility rule and picks a label text and a Font Awesome
 * glyph by action type. Finally it appends an auto-width grid column holding a padded stack. The
 * tap handler is chosen afterwards: many types pass the prepared parameter to OnSwitchContent
 * through onActionbarItemTapped, while others open popups, scroll, share, call the server or
 * toggle favourites. updateActioItemBar rebuilds the whole bar after a favourite change, and
 * canScanning guards the GutscheinScannen request.
 */
using gem2go.data;
using gem2go.data.sql;
using Plugin.NFC;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public abstract partial class MasterDetailView : ViewContainer
    {

        /// <summary>
        /// Returns true only when an entry was placed in actionGrid; every return of false leaves
        /// the grid unchanged. Each successful call adds one column, so the bar's order is the
        /// order of calls. actionType selects the label, icon and tap behaviour, and actionData is
        /// cast per type, so its runtime type must match what that type's branch expects: an
        /// itemBase for the navigation types, a List&lt;string&gt; for Provider, a CalendarButton
        /// for Calender. Otherwise the cast throws when that branch runs, some while building and
        /// some only on tap.
        /// </summary>
        private bool addActionGridItem(Grid actionGrid, ActionBarItem data)
        {
                    ImageSourceValueConverter imgSourceValueConverter = new ImageSourceValueConverter();
            // Icon label of the entry. Every switch case that does not return assigns it, and the
            // layout code after the switch sizes, colours and places it.
            FontAwesomeIconTextLabel imgFont = null;
            // Phone-call entries are dropped on tablets, desktops and any other non-phone idiom
            // before anything is built; the caller gets false and no column is added.
            if (Device.Idiom != TargetIdiom.Phone && data.actionType == ActionType.Telefon)
            {
                return false;
            }
            // Only the Filter and Reminder cases create this horizontal wrapper. For them the icon
            // sits inside it, with the badge for Filter, and the wrapper rather than the bare icon
            // goes into the padded stack.
            StackLayout actionItemStack = null;
            // One recognizer per entry. Its CommandParameter is filled first and its Tapped
            // handler is attached after the layout is built. Xamarin.Forms hands the
            // CommandParameter to handlers as TappedEventArgs.Parameter, which is how
            // onActionbarItemTapped and OnInfoClicked get their arguments.
            TapGestureRecognizer tgr = new TapGestureRecognizer();
            // For every type except scrollViewScrollToPosKalender the tap parameter is prepared
            // here. The navigation types get a LoadContentEventArgs with a fixed target and server
            // function, and everything else gets an ActionLoadEventArgs carrying the type and the
            // raw data. The Provider, DetailPage and Info cases of the switch below assign
            // CommandParameter again, so for them the later value is the one a handler sees.
            if (data.actionType != ActionType.scrollViewScrollToPosKalender && data.actionType != ActionType.scrollViewScrollToPosKalender)
            {
                if (data.actionType == ActionType.Review)
                {
                    // Review passes the item to DetailsPageBewertungenContent. Like the other
                    // itemBase branches here, actionData is cast while the entry is being built,
                    // not when it is tapped, so a wrong data type throws at build time.
                    tgr.CommandParameter = new LoadContentEventArgs()
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.DetailsPageBewertungenContent,
                        SourceItemData = (itemBase)data.actionData
                    };
                }
                else if (data.actionType == ActionType.Firma)
                {
                    tgr.CommandParameter = new LoadContentEventArgs()
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.BonusEinstellungenFirmenanlegen,
                        SourceItemData = (itemBase)data.actionData
                    };
                }
                else if (data.actionType == ActionType.VereinAbo || data.actionType == ActionType.BonusAbo)
                {
                    // VereinAbo and BonusAbo share the NachrichtendienstBenachrichtigungContent
                    // target. Their switch cases differ only in icon style and in BonusAbo keeping
                    // its icon in a field.
                    tgr.CommandParameter = new LoadContentEventArgs()
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.NachrichtendienstBenachrichtigungContent,
                        SourceItemData = (itemBase)data.actionData
                    };
                }
                else if (data.actionType == ActionType.BonusUnternehmen)
                {
                    tgr.CommandParameter = new LoadContentEventArgs()
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.BonusEinstellungenBonusVerein,
                        SourceItemData = (itemBase)data.actionData
                    };
                }
                else if (data.actionType == ActionType.StartSchnitzeljagd)
                {
                    // StartSchnitzeljagd is the only type here that targets MapView. It carries no
                    // source item, only the map data from getOnMapClickData read at build time.
                    // Its dedicated Tapped handler calls getOnMapClickData again at tap time and
                    // does not use this parameter.
                    tgr.CommandParameter = new LoadContentEventArgs()
                    {
                        Target = LoadContentEventArgs.SwitchTarget.MapView,
                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.Map,
                        MapData = getOnMapClickData()
                    };
                }
                else if (data.actionType == ActionType.SNLogin)
                {
                    // SNLogin, ResetSchnitzeljagd, NextSnPoi and Bestenliste each send the item to
                    // their own Gem2GoFunktion with the GenericView target.
                    tgr.CommandParameter = new LoadContentEventArgs()
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.SchnitzeljagdProfil,
                        SourceItemData = (itemBase)data.actionData
                    };
                }
                else if (data.actionType == ActionType.ResetSchnitzeljagd)
                {
                    tgr.CommandParameter = new LoadContentEventArgs()
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.SchnitzeljagdReset,
                        SourceItemData = (itemBase)data.actionData
                    };
                }
                else if (data.actionType == ActionType.NextSnPoi)
                {
                    tgr.CommandParameter = new LoadContentEventArgs()
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.PoiDetails,
                        SourceItemData = (itemBase)data.actionData
                    };
                }
                else if (data.actionType == ActionType.Bestenliste)
                {
                    tgr.CommandParameter = new LoadContentEventArgs()
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.SchnitzeljagdBestenliste,
                        SourceItemData = (itemBase)data.actionData
                    };
                }
                else if (data.actionType == ActionType.CalenderEvents)
                {
                    // CalenderEvents opens DetailsPageTermineContent. This is a different type
                    // from Calender, whose entry calls SaveCalendar instead.
                    tgr.CommandParameter = new LoadContentEventArgs()
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.DetailsPageTermineContent,
                        SourceItemData = (itemBase)data.actionData
                    };
                }
                else
                {
                    // Fallback for every other type, including Telefon, Mail, Web, File, Contact,
                    // ShopUrl and scrollViewScrollToPosAnhang: the handler receives the action
                    // type and the unmodified actionData.
                    tgr.CommandParameter = new ActionLoadEventArgs()
                    {
                        TypeOfAction = data.actionType,
                        ActionValue = data.actionData
                    };
                }
            }

            // Visibility rule. && binds tighter than ||, so an entry is shown when KioskGnr is 0
            // and SkipOnActionBar is false. It is also shown when KioskGnr is above 0 and the type
            // is one of the nine listed, whatever SkipOnActionBar says. Example: a Web item with
            // KioskGnr 3 fails both parts and is not shown; with KioskGnr 0 it is shown unless
            // skipped. A negative KioskGnr matches neither part.
            if (data.SkipOnActionBar == false && App.KioskGnr == 0 || (App.KioskGnr > 0 && (data.actionType == ActionType.File || data.actionType == ActionType.DetailPage || data.actionType == ActionType.Filter || data.actionType == ActionType.Reminder || data.actionType == ActionType.Provider || data.actionType == ActionType.CalenderEvents || data.actionType == ActionType.Review || data.actionType == ActionType.Firma || data.actionType == ActionType.Info)))
            {
                // Entry text. It is never placed on screen itself; the layout below copies it into
                // the icon's AltText.
                TextLabel detlabel = null;

                // Each case picks the text and the glyph. Outside the bonus world most cases use
                // the solid icon style and inside it the regular style. Reminder, Provider,
                // BonusAbo, BonusFavoriten, BonusWeltInfo, BonusFlashLight and Calender always use
                // the regular style. A type without a case reaches default and returns false
                // before anything is counted or added.
                switch (data.actionType)
                {
                    case ActionType.Filter:
                        actionItemStack = new StackLayout()
                        {
                            Spacing = 0,
                            Orientation = StackOrientation.Horizontal
                        };
                        // Only a null actionText falls back to lblFilter; an empty string is used
                        // as the text. CalenderEvents and scrollViewScrollToPosKalender test
                        // IsNullOrEmpty instead, so for them an empty text also falls back.
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : AppResourceTexts.lblFilter };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FAFilter;

                        actionItemStack.Children.Add(imgFont);

                        LayoutSettings.setLayoutImage(new CircledImage(), LayoutSettings.LayoutImage.BadgeIcon);


                        // lblBadge is a field, so the Filter badge stays reachable after this
                        // method returns. Each Filter entry built replaces the previous reference,
                        // and the badge starts hidden.
                        lblBadge = new BadgeLabel();

                        lblBadge.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                        lblBadge.CustomFont = TextLabel.FontStyle.OpenSansBold;
                        lblBadge.HorizontalTextAlignment = TextAlignment.Center;
                        lblBadge.VerticalTextAlignment = TextAlignment.Start;
                        // Font size scales with the container width. Example: appContainerWidth
                        // 320 gives 320 / 640 * 21 * 0.875 = 9.1875. The top margin on the next
                        // line is then -(9.1875 / 2.5) = -3.675, shifting the badge up by that
                        // amount next to the icon.
                        lblBadge.CustomFontSize = (LayoutSettings.appContainerWidth / 640.0) * 21.0 * 0.875;
                        lblBadge.Margin = new Thickness(5, -(lblBadge.CustomFontSize / 2.5), 0, 0);
                        lblBadge.IsVisible = false;
                        // The badge is built in both worlds but added to the wrapper only outside
                        // the bonus world.
                        if (!Tools.IsBonusWorld)
                        {
                            actionItemStack.Children.Add(lblBadge);
                        }

                        break;
                    case ActionType.Reminder:
                        actionItemStack = new StackLayout()
                        {
                            Spacing = 0,
                            Orientation = StackOrientation.Horizontal
                        };
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : AppResourceTexts.lblPushVerwalten };
                        imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        imgFont.Text = FontAwesome.FAAlarmClock;

                        actionItemStack.Children.Add(imgFont);
                        break;

                    case ActionType.Telefon:

                        CircledImage imgCircledTelefon = new CircledImage();
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : AppResourceTexts.actionTelefon };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FAPhone;
                        break;
                    case ActionType.Mail:

                        CircledImage imgCircledMail = new CircledImage();
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : AppResourceTexts.actionMail };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FAEnvelope;
                        break;
                    case ActionType.CalenderEvents:

                        CircledImage imgCircledCalenderEvents = new CircledImage();
                        detlabel = new TextLabel();
                        // Without a text, a veranstaltungItem or amtlicherTerminItem with more
                        // than one date gets actionTermine. One with zero or one date gets
                        // actionCalender, and any other data also gets actionCalender. Example: an
                        // event with three Dates shows actionTermine, one with a single date shows
                        // actionCalender.
                        if (!string.IsNullOrEmpty(data.actionText))
                            detlabel.Text = data.actionText;
                        else if (data.actionData is veranstaltungItem)
                            detlabel.Text = (((veranstaltungItem)data.actionData).Dates.Count > 1 ? AppResourceTexts.actionTermine : AppResourceTexts.actionCalender);
                        else if (data.actionData is amtlicherTerminItem)
                            detlabel.Text = (((amtlicherTerminItem)data.actionData).Dates.Count > 1 ? AppResourceTexts.actionTermine : AppResourceTexts.actionCalender);
                        else
                            detlabel.Text = AppResourceTexts.actionCalender;
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FACalendarAlt;
                        break;
                    case ActionType.scrollViewScrollToPosKalender:

                        CircledImage imgCircledScrollViewScrollToPosKalender = new CircledImage();
                        detlabel = new TextLabel();
                        if (!string.IsNullOrEmpty(data.actionText))
                            detlabel.Text = data.actionText;
                        else
                            detlabel.Text = AppResourceTexts.lblTermine;
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FACalendarAlt;
                        break;
                    case ActionType.scrollViewScrollToPosAnhang:

                        CircledImage imgCircledScrollViewScrollToPosAnhang = new CircledImage();
                        detlabel = new TextLabel();
                        // The attachment scroll entry ignores actionText and always shows
                        // lblAnlagen with a down-angle glyph.
                        detlabel.Text = AppResourceTexts.lblAnlagen;
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FAAngleDown;
                        break;
                    case ActionType.Contact:

                        CircledImage imgCircledContact = new CircledImage();
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : AppResourceTexts.actionSaveContact };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FAUserCog;
                        break;
                    case ActionType.File:

                        CircledImage imgCircledFile = new CircledImage();
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : AppResourceTexts.actionFile };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FAFileDownload;
                        break;
                    case ActionType.Web:

                        CircledImage imgCircledWeb = new CircledImage();
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : AppResourceTexts.actionWeb };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FAGlobe;
                        break;
                    case ActionType.ShopUrl:

                        CircledImage imgCircledShop = new CircledImage();
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : AppResourceTexts.actionTicket };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FATicketAlt;
                        break;
                    case ActionType.VAAnmeldung:

                        CircledImage imgCircledAnmeldung = new CircledImage();
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : AppResourceTexts.lblAnmelden };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FATicketAlt;
                        break;
                    case ActionType.Review:

                        CircledImage imgCircledReview = new CircledImage();
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : AppResourceTexts.lblBewerten };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FAStar;
                        break;
                    case ActionType.ResetSchnitzeljagd:

                        CircledImage imgCircledResetSchnitzeljagd = new CircledImage();
                        detlabel = new TextLabel() { Text = AppResourceTexts.lblneustarten };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FAUndo;
                        break;
                    case ActionType.StartSchnitzeljagd:

                        CircledImage imgCircledStartStopSchnitzeljagd = new CircledImage();
                        // Start and stop are told apart by whether App.taskSchnitzelJagd is null.
                        // A non-null actionText still overrides the text, but the glyph below
                        // follows the same null test: play when null, stop otherwise.
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : (App.taskSchnitzelJagd == null ? AppResourceTexts.lblSnStart : AppResourceTexts.lblSnStop) };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }

                        imgFont.Text = (App.taskSchnitzelJagd == null ? FontAwesome.FAPlay : FontAwesome.FAStop);
                        break;
                    case ActionType.SNLogin:

                        // Both settings are read with an empty-string default. The user counts as
                        // signed in only when both are non-empty, which picks the sign-out glyph;
                        // otherwise the sign-in glyph is used. The text is always lblProfil.
                        string gameName = SqlDatabase.getSetting<string>(0, userSetting.SettingType.NNotificationSetting, "");
                        string playerName = SqlDatabase.getSetting<string>(0, userSetting.SettingType.SendeNotificationSetting, "");
                       
                        bool isUserLogedIn = !String.IsNullOrEmpty(gameName) && !String.IsNullOrEmpty(playerName);

                        CircledImage imgCircledLogIn = new CircledImage();
                        detlabel = new TextLabel() { Text = AppResourceTexts.lblProfil };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = (isUserLogedIn ? FontAwesome.FASignOut : FontAwesome.FASignIn);
                        break;
                    case ActionType.Bestenliste:

                        CircledImage imgCircledBestenliste = new CircledImage();
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : AppResourceTexts.lblBestenliste };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FAAward;
                        break;
                    case ActionType.NextSnPoi:

                        CircledImage imgCircledNextPoi = new CircledImage();
                        // NextSnPoi and both NotAvaliable types take actionText as it is, with no
                        // resource fallback.
                        detlabel = new TextLabel() { Text = data.actionText };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        // App.nextPoi equal to Int32.MinValue selects the award glyph; any other
                        // value selects binoculars.
                        imgFont.Text = App.nextPoi != Int32.MinValue ? FontAwesome.FABinoculars : FontAwesome.FAAward;
                        break;
                    case ActionType.NotAvaliableYes:
                        CircledImage imgCircledNotAvailableYes = new CircledImage();
                        detlabel = new TextLabel() { Text = data.actionText};
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FACheckCircle ;
                        break;
                    case ActionType.NotAvaliableNo:
                        CircledImage imgCircledNotAvailableNo = new CircledImage();
                        detlabel = new TextLabel() { Text = data.actionText };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FATimesCircle;
                        break;
                    case ActionType.Provider:

                        // Provider gets the same ActionLoadEventArgs as the fallback above, but
                        // its dedicated tap handler opens a URL from actionData instead of reading
                        // this parameter. Its text is a fixed literal, not a resource.
                        tgr.CommandParameter = new ActionLoadEventArgs() 
                        { 
                            TypeOfAction = ActionType.Provider, 
                            ActionValue = data.actionData 
                        };
                        detlabel = new TextLabel() { Text = "Copyright" };
                        imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        imgFont.Text = FontAwesome.FACopyright;
                        break;
                    case ActionType.Share:

                        CircledImage imgCircledShare = new CircledImage();
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : AppResourceTexts.lblTeilen };
                        
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        // Share is the only case whose glyph, not just its icon style, also
                        // depends on the bonus world.
                        imgFont.Text = (Tools.IsBonusWorld ? FontAwesome.FAShareSquare : FontAwesome.FAShareAlt);
                        break;
                    case ActionType.DetailPage:
                        // DetailPage replaces the prepared parameter with the raw actionData; its
                        // own tap handler builds the navigation arguments itself.
                        tgr.CommandParameter = data.actionData;
                        CircledImage imgCircledDetail = new CircledImage();
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : AppResourceTexts.lblDetails };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FAFileAlt;
                        break;
                    case ActionType.Info:
                        // Info also stores the raw actionData as the parameter. OnInfoClicked
                        // reads it back as a string when the entry is tapped. The text is always
                        // lblWeitereInformationen.
                        tgr.CommandParameter = data.actionData;
                        detlabel = new TextLabel() { Text = AppResourceTexts.lblWeitereInformationen };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FAInfo;
                        break;
                    case ActionType.VereinAbo:

                        CircledImage imgCircledVereinAbo = new CircledImage();
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : AppResourceTexts.nachrichtendienstBenachrichtigungen };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FABell;
                        break;
                    case ActionType.BonusAbo:
                        CircledImage imgCircledBonusAbo = new CircledImage();
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : AppResourceTexts.nachrichtendienstBenachrichtigungen };
                        imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        imgFont.Text = FontAwesome.FABell;
                        // The BonusAbo icon is kept in the pushAboImgFont field so it stays
                        // reachable after this method returns; a later BonusAbo entry replaces the
                        // reference.
                        pushAboImgFont = imgFont;

                        break;
                    case ActionType.Firma:

                        CircledImage imgCircledFirma = new CircledImage();
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : AppResourceTexts.lblFirma };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FABriefcase;
                        break;
                    case ActionType.GutscheinScannen:
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : AppResourceTexts.lblScanQrCode };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FABarcodeRead;
                        break;
                    case ActionType.BonusFavoriten:
                    
                        imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        // The text follows the current state: an inactive item offers adding the
                        // favourite and an active one offers removing it. In the bonus world the
                        // icon colour below also follows IsAktiv, which is why a successful toggle
                        // rebuilds the bar.
                        if (!data.IsAktiv)
                        {
                            detlabel = new TextLabel() { Text = AppResourceTexts.spraddfavorit };

                        }
                        else 
                        {
                            detlabel = new TextLabel() { Text = AppResourceTexts.sprremovefavorit };
                        }
                        imgFont.Text = FontAwesome.FAStar;
                        break;
                    case ActionType.BonusWeltInfo:
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : AppResourceTexts.lblWeitereInformationen };
                        imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        imgFont.Text = FontAwesome.FAInfoSquare;
                        break;
                    case ActionType.BonusFlashLight:
                        // BonusFlashLight falls back to lblBonusFlashLightEin; no flashlight state
                        // is read here.
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : AppResourceTexts.lblBonusFlashLightEin };
                        imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        imgFont.Text = FontAwesome.FAFlashlight;
                        break;
                    case ActionType.Calender:
                        detlabel = new TextLabel() { Text = data.actionText!= null ? data.actionText : AppResourceTexts.sprsavetermin };
                        imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        imgFont.Text = FontAwesome.FACalendarPlus;
                        break;
                    case ActionType.BonusUnternehmen:
                        CircledImage imgCircledBonusUnternehmen = new CircledImage();
                        detlabel = new TextLabel() { Text = data.actionText != null ? data.actionText : AppResourceTexts.lblPushZumUnternehmen };
                        if (Tools.IsBonusWorld)
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        }
                        else
                        {
                            imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        }
                        imgFont.Text = FontAwesome.FAGift;
                        break;
                    default:
                        return false;
                }
                // Counts entries that passed the switch; the default case returns before this
                // increment.
                actionBarItems++;

                // Each of 6 slots across the bar (5 in the bonus world) reserves bar height / 1.5
                // for its icon, and the rest of the width is split into left and right padding.
                // Example: width 360, bar height 60, divider 6 gives 6 * 40 = 240, then 360 - 240
                // = 120, then 120 / 12 = 10 on each side. If the icons alone exceed the width, the
                // margin comes out negative.
                int divider = 6;
                if (Tools.IsBonusWorld)
                {
                    divider = 5;
                }
                double margin = (LayoutSettings.appContainerWidth - (divider * (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 1.5)));
                margin = margin / (divider * 2);
                StackLayout lb = new StackLayout() { VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.Center, Spacing = 0 };

               // The padded stack receives the column and the recognizer, so its horizontal
               // padding is part of the tap area.
               StackLayout stack = lb;
               stack.Padding = new Thickness(margin, 0, margin, 0);

                if (actionItemStack != null)
                {
                    // Wrapped icons (Filter, Reminder) are sized at half the top/bottom bar
                    // height. In the bonus world they always take the inactive highlight colour,
                    // whatever IsAktiv says.
                    imgFont.CustomFontSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 2;
                    if (Tools.IsBonusWorld)
                    {
                        imgFont.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorHighlightFilterInaktiv"));
                    }
                    else
                    {
                        imgFont.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                    }
                    imgFont.VerticalOptions = LayoutOptions.Center;

                    if (detlabel != null)
                    {
                        // The label text becomes the icon's AltText, the only place the text is
                        // used.
                        imgFont.AltText = detlabel.Text;
                    }

                    stack.Children.Add(actionItemStack);
                }
                else if (imgFont != null)
                {
                    imgFont.CustomFontSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 2;
                    if (Tools.IsBonusWorld)
                    {
                        // For unwrapped icons in the bonus world the colour reflects IsAktiv: the
                        // action colour when active, the inactive colour otherwise. Outside the
                        // bonus world every icon binds to ColorActionBarText.
                        imgFont.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(data.IsAktiv ? "ColorHighlightFilterAction" : "ColorHighlightFilterInaktiv"));
                    }
                    else
                    {
                        imgFont.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                    }
                    imgFont.VerticalOptions = LayoutOptions.Center;

                    if (detlabel != null)
                    {
                        imgFont.AltText = detlabel.Text;
                    }

                    stack.Children.Add(imgFont);
                }

                // Each entry appends an auto-width column and is placed in that new last column of
                // row 0, so entries appear left to right in call order.
                actionGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                actionGrid.Children.Add(stack, actionGrid.ColumnDefinitions.Count - 1, 0);
                // The tap behaviour is chosen after layout. Info reads the prepared parameter
                // through OnInfoClicked, and BonusFlashLight passes the event arguments on. The
                // other dedicated handlers do not read it; only the final else forwards it to
                // OnSwitchContent.
                if (data.actionType == ActionType.Provider)
                {
                    tgr.Tapped += async (s, e) =>
                    {

                        // actionData must be a List<string> with at least three entries. The third
                        // entry is opened with the platform launcher, and a shorter list throws at
                        // tap time.
                        string url = ((List<string>)data.actionData)[2];
                        await Xamarin.Essentials.Launcher.OpenAsync(url);
                    };
                }
                else if (data.actionType == ActionType.Info)
                {
                    tgr.Tapped += (s, e) =>
                    {
                        // The parent element number is tracked only when actionData is an
                        // itemBase. The inner switch always adds the WeitereInfo element, since
                        // this branch handles only Info. The click is tracked before the info view
                        // opens.
                        Dictionary<string, string> eventProperties = new Dictionary<string, string>();

                        if (data.actionData is itemBase)
                            eventProperties.Add(AppInfCenter.TrackingConstants.PROPERTY_PARENT_ELEM, ((itemBase)data.actionData).GNr.ToString());
                     

                       switch (data.actionType)
                        {
                            case ActionType.Info:
                                eventProperties.Add(AppInfCenter.TrackingConstants.PROPERTY_ELEM, "WeitereInfo");
                                break;
                        }

                        AppInfCenter.TrackEvent(AppInfCenter.TrackingConstants.EVENT_CLICK, eventProperties);
                        // OnInfoClicked casts e to TappedEventArgs and its Parameter, set to
                        // actionData in the Info case, to a string.
                        OnInfoClicked(e);
                    };
                }
                else if (data.actionType == ActionType.GutscheinScannen)
                {
                    tgr.Tapped += async (s, e) =>
                    {
                            // NFC must be operational. Otherwise only an alert is shown and no
                            // request is sent.
                            var scanner = CrossNFC.Current;
                            if (scanner.IsOperational == false)
                            {
                                await DisplayAlert(AppResourceTexts.lblNFCDeaktiviert, AppResourceTexts.msgNFCDeaktiviert, AppResourceTexts.lblOk);
                            }
                            else
                            {
                                // canScanning blocks a second request while one is pending. It is
                                // set before the request and cleared in the Success and default
                                // branches.
                                if (canScanning == false)
                                {
                                    canScanning = true;
                                    gem2go.data.Gem2GoHttpConnection gem2GoWebNFC = new gem2go.data.Gem2GoHttpConnection();
                                    // The QR code string is built from the ExtendedQrCodeItem and
                                    // the stored VereinUrl setting. postValuesAsync is called
                                    // without await, and deleteFirst is then awaited for the
                                    // Gem2GoFullActionResult that the switch reads.
                                    gem2GoWebNFC.postValuesAsync(
                                        gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.SchnitzeljagdVideoFinish,
                                        Gem2ItemConverter.Tools.itemToQrCodeString(((ExtendedQrCodeItem)data.actionData),
                                            SqlDatabase.getSetting<string>(0, userSetting.SettingType.VereinUrl))
                                        );
                                    var startSn = await gem2GoWebNFC.deleteFirst<Gem2GoFullActionResult>();

                                    switch (startSn.TypeResult)
                                    {
                                        case gem2go.data.Gem2GoHttpConnection.Gem2GoActionResult.Success:
                                            canScanning = false;
                                            if (App.KioskGnr == 0)
                                            {
                                                // Outside kiosk mode a successful scan opens
                                                // SchnitzeljagdRaetsel with a new itemBase whose Bez
                                                // is the server message and whose GNr is RaeTselGnr
                                                // from the result.
                                                LoadContentEventArgs e2 = new LoadContentEventArgs()
                                                {
                                                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                                    TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.SchnitzeljagdRaetsel
                                                };
                                                e2.SourceItemData = new itemBase();
                                                ((itemBase)e2.SourceItemData).Bez = startSn.Msg;
                                                ((itemBase)e2.SourceItemData).GNr = startSn.RaeTselGnr;

                                                OnSwitchContent(this, e2);
                                            }
                                            else
                                            {
                                                // In kiosk mode the view first switches to the LogIn
                                                // target, then the server message is shown in the
                                                // note dialog.
                                                OnSwitchContent(null, new LoadContentEventArgs()
                                                {
                                                    Target = LoadContentEventArgs.SwitchTarget.LogIn,
                                                    TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.Default
                                                });
                                                OnSendOkMessageFullscreen(s, startSn.Msg);
                                            }
                                            break;
                                        case gem2go.data.Gem2GoHttpConnection.Gem2GoActionResult.Failed:
                                            if (App.KioskGnr == 0)
                                                {
                                                // Outside kiosk mode a Failed result opens
                                                // SchnitzeljagdVideoPlay with the first entry of
                                                // SnVideos; in kiosk mode it returns to LogIn
                                                // without a message.
                                                LoadContentEventArgs e2 = new LoadContentEventArgs()
                                                {
                                                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                                    TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.SchnitzeljagdVideoPlay
                                                };
                                                e2.SourceItemData = ((gem2go.data.sql.SnGeraetItem)data.actionData).SnVideos[0];

                                                OnSwitchContent(this, e2);
                                            }
                                            else
                                            {
                                                OnSwitchContent(null, new LoadContentEventArgs()
                                                {
                                                    Target = LoadContentEventArgs.SwitchTarget.LogIn,
                                                    TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.Default
                                                });
                                            }
                                            break;
                                        default:
                                            // Any result other than Success or Failed is reported
                                            // as a network error.
                                            await DisplayAlert(AppResourceTexts.lblErrorNoNetworkTitle, AppResourceTexts.lblErrorNoNetworkText, AppResourceTexts.btnOk);
                                            canScanning = false;
                                            break;
                                    }
                                }
                            }
                    };
                   
                }  else if (data.actionType == ActionType.BonusFavoriten)
                {
                    tgr.Tapped += async (s, e) =>
                    {
                        // The company's favourite is stored for the signed-in user, as OnActionButtonClicked (MasterDetailView.ActionButton.cs) does.
                        var stored = connection.setBonusFavorit(_loaderData.DetailOnr, _loaderData.DetailOnrGnr, !data.IsAktiv);

                        // The busy indicator is switched on before awaiting the result and off
                        // right after it returns. An exception in setBonusFavorit would skip the
                        // second Post and leave the indicator on.
                        OnSwitchContent(this, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.Busy, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.Default, Value = "true" });
                        // TypeResult awaits the task first, so the stored.Result read in Msg sees
                        // a finished task and does not block. For the message, data.IsAktiv still
                        // holds the old state: an active item gets the removed text and an
                        // inactive one the added text. Example: IsAktiv false and stored true give
                        // Success with lblBonusFavoritCouponUnternehmen.
                        var info = new Gem2GoFullActionResult { TypeResult = await stored ? Gem2GoHttpConnection.Gem2GoActionResult.Success : Gem2GoHttpConnection.Gem2GoActionResult.Failed,
                            Msg = !stored.Result ? AppResourceTexts.dlgErrCouldNotLoadData : data.IsAktiv ? AppResourceTexts.lblBonusFavoritCouponUnternehmenEntfernt : AppResourceTexts.lblBonusFavoritCouponUnternehmen };
                        OnSwitchContent(this, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.Busy, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.Default, Value = "false" });
                        switch (info.TypeResult)
                        {
                            case gem2go.data.Gem2GoHttpConnection.Gem2GoActionResult.Success:
                                // In the favourites listing, when the item was inactive before the
                                // tap, the view goes back and forces a reload next time instead of
                                // updating the bar.
                                if (itemAnzeigeTyp == gem2go.data.sql.itemBase.shopsortType.Favoriten && !data.IsAktiv)
                                {
                                    OnSwitchContent(null, new LoadContentEventArgs()
                                    {
                                        Target = LoadContentEventArgs.SwitchTarget.Back,
                                        ForceLoadNextTime = true
                                    });
                                }
                                else
                                {
                                    // Otherwise the state is flipped first and the whole bar is
                                    // rebuilt, so the entry's text and colour match the new state
                                    // before the message is shown.
                                    data.IsAktiv = !data.IsAktiv;
                                    updateActioItemBar();
                                    OnSendMessage(s, info.Msg);
                                }
                                break;
                            case gem2go.data.Gem2GoHttpConnection.Gem2GoActionResult.Failed:
                                OnSendMessage(s, info.Msg);
                                break;
                            default:
                                await DisplayAlert(AppResourceTexts.lblErrorNoNetworkTitle, AppResourceTexts.lblErrorNoNetworkText, AppResourceTexts.btnOk);
                                break;
                        }
                    };
                }
                else if (data.actionType == ActionType.DetailPage)
                {
                    tgr.Tapped += (s, e) =>
                    {
                        // DetailPage opens the detail page with actionData, which must be an
                        // itemBase, as source and its GNr as Id.
                        OnSwitchContent(null, new LoadContentEventArgs() {

                            Target = LoadContentEventArgs.SwitchTarget.GenericView,
                            TargetFunktion =  Gem2GoHttpConnection.Gem2GoFunktion.DetailsPage,
                            SourceItemData = (itemBase)data.actionData,
                            Id = ((itemBase)data.actionData).GNr
                        } );
                    };
                }
                else if (data.actionType == ActionType.BonusWeltInfo)
                {
                    tgr.Tapped += (s, e) =>
                    {
                       
                        // BonusWeltInfo opens a generic view for the current loader function with
                        // no source item and Id 0.
                        OnSwitchContent(null, new LoadContentEventArgs()
                        {
                            Target = LoadContentEventArgs.SwitchTarget.GenericView,
                            TargetFunktion = _loaderData.Funktion,
                            SourceItemData = null,
                            Id = 0
                        });
                    };
                }
                else if (data.actionType == ActionType.Filter)
                {
                    tgr.Tapped += async(s, e) =>
                    {
                        // The filter popup is built for the current _loaderData.Funktion and
                        // pushed through the Rg popup navigation.
                        FilterPopupView filterPopupView = new FilterPopupView(_loaderData.Funktion);
                        await PopupNavigation.Instance.PushAsync(filterPopupView);
                    };
                }
                else if (data.actionType == ActionType.Reminder)
                {
                    // The reminder popup takes no arguments from this view or its data.
                    tgr.Tapped += async(s, e) =>
                    {
                        gem2go.views.generics.ReminderPopupView remiderPopupView = new gem2go.views.generics.ReminderPopupView();
                        await PopupNavigation.Instance.PushAsync(remiderPopupView);
                    };
                }
                else if (data.actionType == ActionType.scrollViewScrollToPosKalender || data.actionType == ActionType.scrollViewScrollToPosAnhang)
                {
                    // Only a View in actionData gets a scroll handler; any other data leaves the
                    // entry without a tap action. The offset is 0.85 of the element's top minus
                    // the top/bottom bar and action row heights. Example: top 1000, bar 60 and row
                    // 50 give 850 - 60 - 50 = 740. The scroll is not awaited, and nothing happens
                    // if scrollView is null at tap time.
                    if(data.actionData is View VisualElement)
                    {
                        tgr.Tapped += (s, e) =>
                        {
                            if(scrollView != null)
                            {
                                var elementBounds = VisualElement.Bounds;
                                scrollView.ScrollToAsync(0, elementBounds.Top * 0.85 - LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) - LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ActionRow), true);
                            }
                        }; 
                    }
                }
                else if (data.actionType == ActionType.StartSchnitzeljagd)
                {
                    // getOnMapClickData is read again at tap time, so the map gets the data
                    // current then.
                    tgr.Tapped += (s, e) =>
                    {
                        OnSwitchContent(null, new LoadContentEventArgs() { 
                        Target = LoadContentEventArgs.SwitchTarget.MapView,
                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.Map,
                        MapData = getOnMapClickData()
                        });
                    };
                } else if (data.actionType == ActionType.ResetSchnitzeljagd)
                {
                    tgr.Tapped += (s, e) =>
                    {
                        // ResetSchnitzeljagd opens the reset view with actionData as itemBase, the
                        // same target as its prepared parameter.
                        OnSwitchContent(null, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.SchnitzeljagdReset, SourceItemData = (itemBase)data.actionData });
                    };
                } else if (data.actionType == ActionType.NotAvaliableNo)
                { 
                    tgr.Tapped += async (s, e) => 
                    {
                        // NotAvaliableNo only shows a confirmation alert; no request is made.
                        await DisplayAlert(AppResourceTexts.lblBuchungstornierungBestätigung, AppResourceTexts.lblBuchungstornierungNo, AppResourceTexts.lblOk);
                    };
                }
                else if (data.actionType == ActionType.NotAvaliableYes && !(data.actionData is BuchungsItem))
                {
                    // without a booking the "yes" is the Verkehrsinfo's report
                    tgr.Tapped += NotavailableTapped;
                }
                else if(data.actionType == ActionType.NotAvaliableYes)
                {
                    tgr.Tapped += async (s, e) =>
                    {
                        // A new connection object carries the cancellation, separate from the
                        // view's connection field used for reloading.
                        gem2go.data.Gem2GoHttpConnection gem2GoWeb = new gem2go.data.Gem2GoHttpConnection();
                        // The booking number is sent as the only value; other action data takes
                        // the Verkehrsinfo branch above.
                        gem2GoWeb.postValuesAsync(
                            gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.BuchungenStornieren, 
                            new string[1] { ((BuchungsItem)data.actionData).AGnr.ToString() }, 
                            true.ToString());

                        // On success the confirmation alert is awaited first, so the detail data
                        // is reloaded through LoadDetailData with true only after it is dismissed.
                        // Any other result, Failed included, shows the error text.
                        var info = await gem2GoWeb.deleteFirst<Gem2GoFullActionResult>();

                        switch (info.TypeResult)
                        {
                            case gem2go.data.Gem2GoHttpConnection.Gem2GoActionResult.Success:
                                await DisplayAlert(AppResourceTexts.lblBuchungstornierungBestätigung, AppResourceTexts.lblBuchungstornierungYes, AppResourceTexts.lblOk);
                                LoadDetailData(connection, _loaderData, true);
                                break;
                            default:
                                await DisplayAlert(AppResourceTexts.lblBuchungstornierungBestätigung, AppResourceTexts.lblBuchungstornierungFehler, AppResourceTexts.lblOk);
                                break;
                        }
                    };
                }
                else if (data.actionType == ActionType.BonusFlashLight)
                {
                    tgr.Tapped += (s, e) =>
                    {
                        // The flashlight toggle passes the tap's sender and arguments straight to
                        // OnSwitchBonusFlash.
                        OnSwitchBonusFlash(s, e);
                    };
                }
                else if (data.actionType == ActionType.Share)
                {
                    tgr.Tapped += async (s, e) => {
                        string message_subject = String.Empty;
                        string message_text = String.Empty;
                        // Only string actionData is shared. The subject depends on the concrete
                        // view: personDetailView, GelegenheitenView and immobilienDetailView each
                        // have their own header, and any other view uses the attachment header.
                        // Non-string data leaves both subject and text empty.
                        if (data.actionData is string tmp)
                        {
                            if (this is personDetailView)
                            {
                                message_subject = AppResourceTexts.shareContactHeader;

                            }
                            else if (this is gem2go.views.anhang.detailsPage.GelegenheitenView)
                            {
                                message_subject = AppResourceTexts.shareVehicleHeader;

                            }
                            else if (this is immobilienDetailView)
                            {
                                message_subject = AppResourceTexts.shareRealEstateHeader;
                            }
                            else
                            {
                                message_subject = AppResourceTexts.shareAttachmentHeader;
                            }
                            message_text = tmp;
                        }
                    gem2go.data.richMessageItem shareMessage = new gem2go.data.richMessageItem() { subject = message_subject, text = message_text };
                        
                        // The sheet's text is shareMessage.richText; its Title and Subject are
                        // fixed resource texts.
                        await Xamarin.Essentials.Share.RequestAsync(new Xamarin.Essentials.ShareTextRequest { Text = shareMessage.richText, Title = AppResourceTexts.shareLinkButton, Subject = AppResourceTexts.shareLinkSubject });
                        
                        

                    };
                } else if (data.actionType == ActionType.Calender) {

                    tgr.Tapped += (s, e) =>
                    {
                        // actionData must be a CalendarButton; its action is passed to
                        // SaveCalendar together with this view.
                        SaveCalendar(this, ((CalendarButton)data.actionData).action);

                    };
                }

                else
                {
                    // Every remaining type forwards the prepared CommandParameter to
                    // OnSwitchContent through onActionbarItemTapped.
                    tgr.Tapped += onActionbarItemTapped;
                }
                
                stack.GestureRecognizers.Add(tgr);
                return true;
            }
            else if (data.actionType == ActionType.scrollViewScrollToPosKalender || data.actionType == ActionType.scrollViewScrollToPosAnhang)
            {
                if (data.actionData is View VisualElement)
                {
                    tgr.Tapped += (s, e) =>
                    {
                        if (scrollView != null)
                        {
                            var elementBounds = VisualElement.Bounds;
                            scrollView.ScrollToAsync(0, elementBounds.Top * 0.85 - LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) - LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ActionRow), true);
                        }
                    };
                }
            }
            else
            {
                tgr.Tapped += onActionbarItemTapped;
            }
            return false;
        }

        /// <summary>
        /// True while a GutscheinScannen request is pending. The field is shared by every such
        /// entry of this view.
        /// </summary>
        private bool canScanning;

        /// <summary>
        /// Current listing sort. The favourite toggle compares it with Favoriten, and null matches
        /// no sort.
        /// </summary>
        protected itemBase.shopsortType? itemAnzeigeTyp;

        /// <summary>
        /// Shows a message box titled dlgTitleNote with a single Ok button and no callback; the
        /// sender is not used.
        /// </summary>
        private void OnSendMessage(object sender, string message)
        {
            App.GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, message, App.MessageBoxButtons.Ok, null);
        }

        /// <summary>
        /// Delegates to OnSendMessage, so the kiosk success message appears in the same note
        /// dialog.
        /// </summary>
        private void OnSendOkMessageFullscreen(object sender, string message)
        {
            OnSendMessage(sender, message);
        }

        /// <summary>
        /// Opens the INFO generic view at the current tile position. Its text comes from the tap
        /// parameter, so e must be a TappedEventArgs whose Parameter is a string.
        /// </summary>
        private void OnInfoClicked(EventArgs e)
        {
            OnSwitchContent(this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.INFO, KachelPosition = _loaderData.KachelPosition, SourceItemData = new textItem { Text = (string)((TappedEventArgs)e).Parameter } });
        }

        /// <summary>
        /// Rebuilds the bar from scratch. Children and column definitions are cleared before
        /// addActionsGrid runs because each addActionGridItem call appends a new column; without
        /// the clear, old columns would remain ahead of the new ones.
        /// </summary>
        private void updateActioItemBar()
        {
            grid.Children.Clear();
            grid.ColumnDefinitions.Clear();
            addActionsGrid();
        }

        /// <summary>
        /// Routes alerts through the application's current MainPage, so it requires MainPage to be
        /// set when an alert is raised.
        /// </summary>
        private System.Threading.Tasks.Task DisplayAlert(string title, string message, string cancel)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, cancel);
        }

        /// <summary>
        /// Default tap handler. The recognizer's CommandParameter arrives as
        /// TappedEventArgs.Parameter and is passed on as the EventArgs for OnSwitchContent, so it
        /// must be an EventArgs.
        /// </summary>
        private void onActionbarItemTapped(object sender, EventArgs e)
        {
            OnSwitchContent(sender, (EventArgs)((TappedEventArgs)e).Parameter);
        }

    }
}
