/*
 * Routes every navigation request of the main page through one re-entrant handler. Menus, lists,
 * detail views, maps, push links and timers all raise it. Depending on the argument type it runs a
 * device action (web link, file, call, mail, contact, calendar, push tags), shows an overlay, or
 * builds a new view and pushes its container onto the viewContainers stack. Arguments are
 * rewritten along the way: campaign links become HTML detail requests, object links become a
 * parsed function and onr, and links for another municipality trigger a reload that calls the
 * handler again. New list and detail views are wired back to this handler through GoBack and to
 * Content_Loaded, then loaded, and the last region slides the current container left and the next
 * one in. Shared state such as the busy indicator, autoSwitched, OnrGnr and the idle timer is
 * updated on each call, and the finally block switches the busy indicator off unless a branch
 * handed it to a new view.
 */
using gem2go.data;
using static gem2go.data.Logger;
using gem2go.data.sql;
using Gem2Go.Api.TalberexMobileApi;
using Gem2Go.Contracts.Views;
using Gem2Go.ViewModels.Base;
using Gem2Go.ViewModels.Detail;
using Gem2Go.views.Xaml.Talberex.Detail;
using Plugin.NFC;
using RedCorners.Forms;
using Syncfusion.SfImageEditor.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Syncfusion.SfListView.XForms;
using static gem2go.data.Gem2GoHttpConnection;
using static Gem2Go.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RefreshView = Xamarin.Forms.RefreshView;
using static Gem2Go.App;

namespace Gem2Go.views
{
	public partial class MainPage : ContentPage
	{
		/// <summary>
		/// Single entry point for navigation; the concrete EventArgs subtype decides the path.
		/// Every early return and every exception still passes through the finally block at the
		/// end. The method calls itself for follow-up requests: the menu overlay tap, a granted
		/// camera permission, the push prompt, rewritten links, start-parameter links and GoBack
		/// from lists and details. Any change here therefore also affects those second passes.
		/// </summary>
		private void MainPage_SwitchContent(object sender, EventArgs e)
		{
			// The idle timer is reset for user-driven navigation only. It is not reset for the
			// idle slideshow photo view or for kiosk playlist loads, which are themselves started
			// by inactivity. It is also not reset for PDFU function loads, or for the
			// accessibility view when its TypId is 1. Example: a plain LoadContentEventArgs with
			// Target GenericView and function News resets the timer.
			if (!(e is fotogalerieDetailView.LoadContentFotogalerieEventArgs &&
				(e as fotogalerieDetailView.LoadContentFotogalerieEventArgs).IsIdleTimerSlideshow) &&
				!(e is kioskView.LoadContentKioskEventArgs)) {
				if (!(e is LoadContentEventArgs) || (e as LoadContentEventArgs).TargetFunktion !=
					Gem2GoFunktion.PDFU) {
					// The repeated type tests reduce to one rule: skip the reset only when Target
					// is BarriereFreiheitsView and TypId is 1 at the same time. A
					// BarriereFreiheitsView request with TypId 0 still resets the timer.
					if (!(e is LoadContentEventArgs) || (e as LoadContentEventArgs).Target !=
						LoadContentEventArgs.SwitchTarget.BarriereFreiheitsView ||
						!(e is LoadContentEventArgs) || (e as LoadContentEventArgs).TypId != 1) {
						resetIdleTimer();
					}
				}
			}

			// Cleared on every call; the GemeindeManage branch is the only one that sets it back
			// to true for its page.
			RemovePanGestureRecognizer = false;

			// Snapshot of the top container before any branch adds or removes containers. The
			// view-switch region slides exactly this container out, so it has to be taken before
			// the stack changes.
			var currentViewContainer = viewContainers.Last();

			// Opening the side menu leaves the back button state alone. For every other request
			// the back button accessibility flag is set to false only when a municipality start
			// view is on top and the device is not a kiosk (KioskGnr 0); otherwise it is set to
			// true.
			if (!(e is LoadContentEventArgs) || e is LoadContentEventArgs &&
				((LoadContentEventArgs)e).Target != LoadContentEventArgs.SwitchTarget.Menu) {

				SetBackButtonAccessibility(!(currentViewContainer != null &&
					currentViewContainer.Content is IGemeindeStartView && KioskGnr == 0));
			}

			// Set by whichever branch builds the target container. The view-switch region at the
			// end dereferences it, so every branch that reaches that region must assign it.
			MainPageViewContainer nextViewContainer = null;

			// At most one of these four is filled from the incoming args, but later steps may
			// replace ale or lcd. External links become a web action in ale, and campaign push
			// links become a LoadContentEventArgs.
			MasterDetailView.ActionLoadEventArgs ale = null;
			LoadContentEventArgs lcd = null;
			LoadContentByUrlEventArgs lcbu = null;
			LoadBottomInfoSheetEventArgs libs = null;

			// True when the new view takes over switching the busy indicator off through its
			// ContentLoaded handler; the finally block then leaves the indicator on.
			bool busyIndicatorRelease = false;
			// Branches that open settings-like pages (favourites, languages, imprint, FAQ and
			// similar) set this so the menu page stays beneath them when the stack is tidied.
			bool keepMenuOnStack = false; // Discard selected Menu after use

			try
			{
				// Parameter und ItemData
				if (e is MasterDetailView.ActionLoadEventArgs)
				{
					// Only one of these casts succeeds for any argument object, because the four
					// argument types are checked independently and the object has a single runtime
					// type.
					ale = e as MasterDetailView.ActionLoadEventArgs;
				}
				if (e is LoadContentEventArgs)
				{
					lcd = e as LoadContentEventArgs;
				}

				//push
				if (e is LoadContentByUrlEventArgs)
				{
					lcbu = e as LoadContentByUrlEventArgs;
				}
	
				//BottomInfoSheet
				if (e is LoadBottomInfoSheetEventArgs)
				{
					libs = e as LoadBottomInfoSheetEventArgs;
				}

				// Arguments of any other type are ignored; the finally block still switches the
				// busy indicator off.
				if (lcd == null && ale == null
					&& lcbu == null
					&& libs == null)
				{
					return;
				}

				if (libs != null)
				{
					// Bottom info sheets bypass everything below, including bar buttons,
					// orientation and the container stack.
					ShowBottomInfoSheet(sender, libs);
					return;
				}

				if (lcd != null)
				{
					// Status-bar reloads and the accessibility view are side requests. They are
					// handled before autoSwitched, OnrGnr or orientation are touched, so they
					// leave that state as it was.
					if (lcd.Target == LoadContentEventArgs.SwitchTarget.ReloadStatusBar)
					{
						ReloadStatusBar();
						return;
					}

					if (lcd.Target == LoadContentEventArgs.SwitchTarget.BarriereFreiheitsView)
					{
						LoadBarriereFreiheitsView();
						return;
					}
				}

				//QR-Code Gewinnspiel
				if (lcbu != null && lcbu.Url != null)
				{
					// Push or QR links to campaign pages are not parsed as app start parameters.
					// They become an HtmlDetail request on the link itself, and clearing lcbu
					// keeps the URL-parsing branch at the end from running as well.
					if (lcbu.Url.Contains("campaign-host.example/kampagne/") || lcbu.Url.Contains("campaign-mirror.example/kampagne/"))
					{
						// The new args target GenericView, so they fall through to the function
						// switch and are shown by the HTML detail view.
						lcd = new LoadContentEventArgs
						{
							TargetFunktion = Gem2GoFunktion.HtmlDetail,
							SourceItemData = new htmlLinkItem { Url = lcbu.Url },
							Target = LoadContentEventArgs.SwitchTarget.GenericView
						};
						lcbu = null;
					}
				}
				
				if (lcd != null)
				{
					//Menuitem von außen
					if (lcd.TargetFunktion == Gem2GoFunktion.Menu &&
						lcd.SourceItemData is menuItem &&
						!string.IsNullOrEmpty(((menuItem)lcd.SourceItemData).ExternalLink))
					{
						//Falls es ein Gewinnspiel oder Corona Ergebnis ist, auf html weiterleiten
						if (((menuItem)lcd.SourceItemData).OpenNativ ||
							((menuItem)lcd.SourceItemData).ExternalLink.Contains("campaign-host.example/odata/corona") ||
							((menuItem)lcd.SourceItemData).ExternalLink.Contains("campaign-mirror.example/odata/corona"))

						{
							// Menu tiles with an external link normally open outside the app
							// through the external-link region. Tiles flagged OpenNativ, or
							// pointing at the corona result pages, are instead turned into an
							// in-app HtmlDetail request. Their source item is replaced by an
							// htmlLinkItem, which also keeps them out of that region.
							lcd.TargetFunktion = Gem2GoFunktion.HtmlDetail;

							lcd.SourceItemData = new htmlLinkItem
							{
								Url = ((menuItem)lcd.SourceItemData).ExternalLink
							};
						}
					}

					//ItemData
					if (lcd.SourceItemData is menuItem &&
						!string.IsNullOrEmpty(((menuItem)lcd.SourceItemData).ExternalLink))
					{
					}
					else
					{
						// Menu tiles that still carry an external link do not open a new view, so
						// their bar buttons stay as they are. Every other load clears the bar
						// buttons first so that the new view can set its own.
						SetBarButtons(sender, new ViewContainer.BarButtonEventArgs { addButton = false, barButtons = BarButtons.None }, IconImage.TapImageType.None);
					}
				}

				if (lcd != null && lcd.SourceItemData != null &&
					(lcd.SourceItemData.GetType() != typeof(App.AppStartParameter) ||
					(lcd.SourceItemData.GetType() == typeof(App.AppStartParameter) &&
					string.IsNullOrEmpty(((App.AppStartParameter)lcd.SourceItemData).InstanceId))))
				{
					// autoSwitched is cleared for any load that has a source item, except an
					// AppStartParameter carrying an InstanceId; such start parameters keep the
					// previous value.
					autoSwitched = false;
				}

				if (BeaconView != null && BeaconView.Items != null &&
					lcd != null && lcd.SourceItemData != null &&
					!string.IsNullOrEmpty(lcd.InstanceId))
				{
					autoSwitched = true;
					// A load that names an instance while the beacon list exists counts as
					// automatic. The beacon is marked as discovered, with float.MinValue passed as
					// its value argument.
					instanceHttpConnection.setBeaconDiscovered(lcd.InstanceId, float.MinValue, true);
				}

				//Dialog zum Quiz Neu laden schliessen?
				if (lcd != null)
				{
					if (lcd.TargetFunktion != Gem2GoFunktion.QuizDetailView && lcd.Target != LoadContentEventArgs.SwitchTarget.Menu)
					{
						// Leaving the quiz clears solvingQuiz, but opening the side menu on top of
						// the quiz does not.
						solvingQuiz = false;
					}

					if (lcd.Target != LoadContentEventArgs.SwitchTarget.Menu)
					{
						// Opening the menu keeps the current view untouched; every real navigation
						// first tidies the bluecode views and sets the orientation again.
						bool setToLandscape = false;

						MainPageViewContainer prevBlueCodeCardView = viewContainers.Where(w => w.Content != null && w.Content.GetType() == typeof(bluecodeCardView)).FirstOrDefault();
						if (prevBlueCodeCardView != null)
						{
							// A card view left on the stack is removed before any new navigation.
							// A new card view is only created when it is the target again, so at
							// most one exists.
							removeViewContainer(prevBlueCodeCardView);
						}

						MainPageViewContainer prevBlueCodePinView = viewContainers.Where(w => w.Content != null && w.Content.GetType() == typeof(bluecodePinView)).FirstOrDefault();
						// A pin view is kept on the stack but reset, so it shows a fresh state if
						// the user returns to it.
						if (prevBlueCodePinView != null)
						{
							((bluecodePinView)prevBlueCodePinView.Content).Reset();
						}

						// Pin and card views are always shown in portrait. Any other target may
						// rotate when Tools.AllowLandscape permits it.
						if (lcd.Target != LoadContentEventArgs.SwitchTarget.BlueCodePinView && lcd.Target != LoadContentEventArgs.SwitchTarget.BlueCodeCardView)
						{
							setToLandscape = Tools.AllowLandscape;
						}

						SetScreenOrientation(setToLandscape);
					}
				}

				#region instanceHttpConnection
				// OnrGnr carries the tile's tracking id into the following requests. It is taken
				// from a menu tile and kept unchanged for the other listed item types. It is set
				// to int.MinValue for anything else, including loads without a source item.
				if (instanceHttpConnection != null)
				{
					// Tracking-ID der Kachel an Anfrage senden
					if (lcd != null && lcd.SourceItemData != null &&
						(lcd.SourceItemData is menuItem ||
						lcd.SourceItemData is gelbeseiteItem ||
						lcd.SourceItemData is routesKatListItem ||
						lcd.SourceItemData is poiKat ||
						lcd.SourceItemData is themaKatListItem ||
						lcd.SourceItemData is kalenderItem ||
						lcd.SourceItemData is notdienstItem ||
						lcd.SourceItemData is gelbeseiteItem))
					{
						if (lcd.SourceItemData is menuItem)
						{
							instanceHttpConnection.OnrGnr = ((menuItem)lcd.SourceItemData).onrGnrAsInt;
						}
					}
					else
					{
						instanceHttpConnection.OnrGnr = int.MinValue;
					}
				} 
				#endregion

				#region External Link prüfen
				// The source item may be redirected here. Campaign links become a news detail
				// request, and other external links become a web action in ale, which the action
				// region handles before any view is built.
				if (lcd != null && lcd.SourceItemData != null)
				{
					// News mit externen Link
					if (lcd.SourceItemData is newsItem && !string.IsNullOrEmpty(((newsItem)lcd.SourceItemData).ExternalLink))
					{
						//Falls es ein Gewinnspiel ist, auf html weiterleiten
						if (((newsItem)lcd.SourceItemData).ExternalLink.Contains("campaign-host.example/kampagne/") ||
							((newsItem)lcd.SourceItemData).ExternalLink.Contains("campaign-mirror.example/kampagne/"))

						{
							// Campaign links on news items stay in the app: the function changes
							// to the news detail while the news item itself is kept.
							lcd.TargetFunktion = Gem2GoFunktion.GlobalAktuellesDetail;
						}
                        
						//Nur ein Link Menuitem
						else if (string.IsNullOrWhiteSpace(((newsItem)lcd.SourceItemData).VorschauText))
						{
							// A news item whose preview text is empty or whitespace has no content
							// of its own, so its link opens directly. News with preview text keeps
							// its detail view.
							ale = new MasterDetailView.ActionLoadEventArgs
							{
								TypeOfAction = MasterDetailView.ActionType.Web,
								ActionValue = ((newsItem)lcd.SourceItemData).ExternalLink
							};
						}
					}
					// Highlight mit externen Link
					else if ((lcd.SourceItemData is highlightItem) && !string.IsNullOrEmpty(((highlightItem)lcd.SourceItemData).ExternalLink))
					{
						//Falls es ein Gewinnspiel ist, auf html weiterleiten
						if (((highlightItem)lcd.SourceItemData).ExternalLink.Contains("campaign-host.example/kampagne/") ||
							((highlightItem)lcd.SourceItemData).ExternalLink.Contains("campaign-mirror.example/kampagne/"))

						{
							lcd.TargetFunktion = Gem2GoFunktion.GlobalAktuellesDetail;

							// The highlight is wrapped as a newsItem carrying its onr, onrgnr, Gnr
							// and link, so the news detail view can load it like a regular news
							// entry.
							lcd.SourceItemData = new newsItem
							{
								onr = ((highlightItem)lcd.SourceItemData).onr,
								onrgnr = ((highlightItem)lcd.SourceItemData).onrgnr,
								Gnr = ((highlightItem)lcd.SourceItemData).Gnr,
								ExternalLink = ((highlightItem)lcd.SourceItemData).ExternalLink
							};
						}
						else
						{
							// Highlights with any other external link open that link as a web
							// action instead of a detail view.
							ale = new MasterDetailView.ActionLoadEventArgs
							{
								TypeOfAction = MasterDetailView.ActionType.Web,
								ActionValue = ((highlightItem)lcd.SourceItemData).ExternalLink
							};
						}
					}

					// Menuitem mit externen Link
					if (lcd.SourceItemData is menuItem && !string.IsNullOrEmpty(((menuItem)lcd.SourceItemData).ExternalLink))
					{
						// This check is a separate if, not an else-if. A menu tile with an
						// external link always becomes a web action, whatever the news and
						// highlight checks above did.
						ale = new MasterDetailView.ActionLoadEventArgs
						{
							TypeOfAction = MasterDetailView.ActionType.Web,
							ActionValue = ((menuItem)lcd.SourceItemData).ExternalLink
						};
					}

					// Notification mit externen Link
					if (lcd.SourceItemData is notificationItem && !string.IsNullOrEmpty(((notificationItem)lcd.SourceItemData).ExternalLink))
					{
						//Falls es ein Gewinnspiel ist, auf html weiterleiten
						if (((notificationItem)lcd.SourceItemData).ExternalLink.Contains("campaign-host.example/kampagne/") ||
							((notificationItem)lcd.SourceItemData).ExternalLink.Contains("campaign-mirror.example/kampagne/"))
						{
							lcd.TargetFunktion = Gem2GoFunktion.GlobalAktuellesDetail;

							// Same conversion as for highlights: a campaign notification becomes a
							// news item shown in the news detail view.
							lcd.SourceItemData = new newsItem
							{
								onr = ((notificationItem)lcd.SourceItemData).onr,
								onrgnr = ((notificationItem)lcd.SourceItemData).onrgnr,
								Gnr = ((notificationItem)lcd.SourceItemData).Gnr,
								ExternalLink = ((notificationItem)lcd.SourceItemData).ExternalLink
							};
						}
						else
						{
							// Other notification links open as a web action.
							ale = new MasterDetailView.ActionLoadEventArgs
							{
								TypeOfAction = MasterDetailView.ActionType.Web,
								ActionValue = ((notificationItem)lcd.SourceItemData).ExternalLink
							};
						}
					}
				} 
				#endregion

                #region Action prüfen
				// Every action type ends this call with a return or a throw, so no view is pushed
				// for an action. Action types not listed below throw, and because there is no
				// catch, the exception reaches the caller after the finally block has run.
				if (ale != null)
				{
					// Push-Tags hinzufügen
					if (ale.TypeOfAction == MasterDetailView.ActionType.PushTagAdd)
					{
						// Both tag actions cast ActionValue to pushTags.
						pushTagAdd((pushTags)ale.ActionValue);
						return;
					}
					// Push-Tags entfernen
					else if (ale.TypeOfAction == MasterDetailView.ActionType.PushTagDel)
					{
						pushTagDel((pushTags)ale.ActionValue);
						return;
					}
					// kalender hinzufügen
					else if (ale.TypeOfAction == MasterDetailView.ActionType.Calender)
					{
						Tools.piwikTracker.trackAction(null, "Aktion, Kalendereintrag hinzufügen", null);
						// The calendar entry is only passed on when the manager delegate exists,
						// the value is CalendarData and both calendar permissions are granted.
						// Otherwise the action ends quietly after tracking.
						if (GetCalendarManager != null && ale.ActionValue is CalendarData && CheckPermission(new[] { AppPermission.Calender, AppPermission.CalenderRead }, true, null))
						{
							GetCalendarManager((CalendarData)ale.ActionValue);
						}
						return;
					}
					// Kontakt hinzufügen
					else if (ale.TypeOfAction == MasterDetailView.ActionType.Contact)
					{
						Tools.piwikTracker.trackAction(null, "Aktion, Kontakt hinzufügen", null);
						if (GetContactManager != null && ale.ActionValue is ContactData && CheckPermission(new[] { AppPermission.Contact }, true, null))
						{
							// Builds the display name with a single space only when a first name
							// exists. Example: Vorname "X" and Nachname "Y" give "X Y"; an empty
							// Vorname gives "Y".
							string contactDisplayName = (!string.IsNullOrEmpty(((ContactData)ale.ActionValue).Vorname) ?
								((ContactData)ale.ActionValue).Vorname + " " : "") +
								((ContactData)ale.ActionValue).Nachname;

							// The button set differs per platform. The callback accepts both Yes
							// and Ok, so the confirm button of either set saves the contact.
							GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, string.Format(AppResourceTexts.lblSaveKontakt, contactDisplayName),
								DeviceExtensions.OnPlatform(MessageBoxButtons.Yes | MessageBoxButtons.No,
									MessageBoxButtons.Yes | MessageBoxButtons.No,
									MessageBoxButtons.Cancel | MessageBoxButtons.Ok), (vs, vr) =>
							   {
								   if (vr.ButtonClicked == MessageBoxButtons.Yes || vr.ButtonClicked == MessageBoxButtons.Ok)
								   {
									   GetContactManager((ContactData)ale.ActionValue);
								   }
							   });
						}
						return;
					}
					// Telefon anwählen
					else if (ale.TypeOfAction == MasterDetailView.ActionType.Telefon)
					{
						Tools.piwikTracker.trackAction(null, "Aktion, Telefonanruf", null);
						if (GetPhoneDialer != null && ale.ActionValue is ContactData)
						{
							// Dials Telefon1 when it is filled and otherwise Mobile, normalised by
							// ContactData.getNormalizedTelefon. The combined contact name is
							// passed along.
							GetPhoneDialer(ContactData.getNormalizedTelefon(!string.IsNullOrEmpty(((ContactData)ale.ActionValue).Telefon1) ? ((ContactData)ale.ActionValue).Telefon1 : ((ContactData)ale.ActionValue).Mobile), ((ContactData)ale.ActionValue).getCombinedName());
						}
						return;
					}
					// Mail versenden
					else if (ale.TypeOfAction == MasterDetailView.ActionType.Mail)
					{
						Tools.piwikTracker.trackAction(null, "Aktion, E-Mail verfassen", null);
						if (GetEmailLaucher != null && ale.ActionValue is ContactData)
						{
							// Only the first e-mail field of the contact is handed to the
							// launcher.
							GetEmailLaucher(((ContactData)ale.ActionValue).EMail);
						}
						return;
					}
					// Webadresse oder Dokument angeklickt
					else if (ale.TypeOfAction == MasterDetailView.ActionType.Web ||
						ale.TypeOfAction == MasterDetailView.ActionType.File ||
						ale.TypeOfAction == MasterDetailView.ActionType.ShopUrl ||
						ale.TypeOfAction == MasterDetailView.ActionType.VAAnmeldung)
					{
						//News, Dokumente, Shopurl (Fahrplan) - Webseiten
						if (ale.TypeOfAction == MasterDetailView.ActionType.Web ||
							ale.TypeOfAction == MasterDetailView.ActionType.ShopUrl ||
							ale.TypeOfAction == MasterDetailView.ActionType.VAAnmeldung)
						{
							// Tracking for web, shop and registration links. A menu tile adds its
							// text to the action name, giving "Aktion, Webadresse aufrufen / "
							// plus the tile text; other sources track the bare name.
							string itemText = "";
							if (lcd != null && lcd.SourceItemData != null &&
								lcd.SourceItemData is menuItem)
							{
								itemText = ((menuItem)lcd.SourceItemData).Text;
							}
							Tools.piwikTracker.trackAction((string)ale.ActionValue, "Aktion, Webadresse aufrufen" + (!string.IsNullOrEmpty(itemText) ? " / " + itemText : ""), null);

						}
						// Datei
						else if (ale.ActionValue is MasterDetailView.FileData)
						{
							// For files the tracked name contains the file title and the file URL
							// is passed as the tracked value.
							Tools.piwikTracker.trackAction(null, "Aktion, Webadresse (Datei: " + ((MasterDetailView.FileData)ale.ActionValue).FileBez + ") aufrufen", ((MasterDetailView.FileData)ale.ActionValue).FileUrl);
						}

						// Kiosk devices never hand links to the system: web links and files alike
						// go to the built-in PDF viewer, and the request ends.
						if (KioskGnr > 0)
						{
							OpenPDFViewer(ale);
							return;
						}

						// Without a URI launcher delegate, web and file actions are only tracked
						// and nothing opens.
						if (GetUriLauncher != null)
						{
							if (ale.ActionValue is MasterDetailView.FileData)
							{
								// The file title is wrapped in double quotes for the dialog text.
								// Example: Plan becomes "Plan". An empty or null title is passed
								// unchanged.
								string fileBezFootnoteMarker = ((MasterDetailView.FileData)ale.ActionValue).FileBez;
								if (!string.IsNullOrEmpty(fileBezFootnoteMarker))
								{
									fileBezFootnoteMarker = "\"" + fileBezFootnoteMarker + "\"";
								}

								// PDF files (the extension is compared case-insensitively, so
								// ".PDF" also matches) get a three-way dialog. Every other file
								// type gets a plain download confirmation.
								if (((MasterDetailView.FileData)ale.ActionValue).FileExtension != null &&
									((MasterDetailView.FileData)ale.ActionValue).FileExtension.EndsWith(".pdf", StringComparison.CurrentCultureIgnoreCase))
								{
									GetMessageBoxDialog(AppResourceTexts.dlgDatei, string.Format(AppResourceTexts.dlgDownloadOpen,
										fileBezFootnoteMarker, ((MasterDetailView.FileData)ale.ActionValue).FileSize),
										DeviceExtensions.OnPlatform(MessageBoxButtons.Download | MessageBoxButtons.Open | MessageBoxButtons.CancelNo,
											MessageBoxButtons.Download | MessageBoxButtons.Open | MessageBoxButtons.CancelNo,
											MessageBoxButtons.Cancel | MessageBoxButtons.Download | MessageBoxButtons.Open), (vs, vr) =>
											{
												if (vr.ButtonClicked == MessageBoxButtons.Download)
												{
													// Download hands the file URL to the system
													// launcher.
													GetUriLauncher(((MasterDetailView.FileData)ale.ActionValue).FileUrl);
												}
												else if (vr.ButtonClicked == MessageBoxButtons.Open)
												{
													// Open replaces the FileData in ActionValue with its
													// URL string before ale is passed to the PDF viewer,
													// so the viewer receives a string.
													ale.ActionValue = ((MasterDetailView.FileData)ale.ActionValue).FileUrl;
													OpenPDFViewer(ale);
												}
											});
									return;
								}

								// For non-PDF files, confirming with Yes or Ok launches the file
								// URL; any other button does nothing.
								GetMessageBoxDialog(AppResourceTexts.dlgTitleDownload, string.Format(AppResourceTexts.dlgDownload,
									fileBezFootnoteMarker, ((MasterDetailView.FileData)ale.ActionValue).FileSize),
									DeviceExtensions.OnPlatform(MessageBoxButtons.Yes | MessageBoxButtons.No,
									MessageBoxButtons.Yes | MessageBoxButtons.No,
									MessageBoxButtons.Cancel | MessageBoxButtons.Ok), (vs, vr) =>
									{
										if (vr.ButtonClicked == MessageBoxButtons.Yes || vr.ButtonClicked == MessageBoxButtons.Ok)
										{
											GetUriLauncher(((MasterDetailView.FileData)ale.ActionValue).FileUrl);
										}
									});
							}
							else
							{
                                //Is this maybe an external link that will be open inside the app?
                                if (((string)ale.ActionValue).StartsWith("gem2go://home?"))
                                {
                                    //must be Gnr="... , parse it and check if its a number
                                    int requestedGnr = 0;
                                    if (int.TryParse(Regex.Match((string)ale.ActionValue, @"[\?&]gnr=(\d+)").Groups[1].Value, out requestedGnr))
									{
										MainPage_OnGemeindeSwitch(requestedGnr, FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome, null, null, false, false);
									}
									else
									{
										GetUriLauncher((string)ale.ActionValue);
									}
								}
								else
								{
									// Any other string value is opened by the system launcher.
									GetUriLauncher((string)ale.ActionValue);
								}
							}
						}
						return;
					}
					else
					{
						// Reached for action types that none of the branches above handle.
						throw new Exception("Nicht ausprogrammiert (action, switchcontent)!");
					}
				}

                #endregion

				// Nur wenn der Content neu geladen werden soll
				if (lcd != null)
				{
					// Set only in the function switch; the list branch below reads it when the
					// source item is a menuItem.
					menuItem miTapped = null;

					#region Url prüfen und setzen
					// Funktion, Schnitzeljagd, OnrGnr evtl anhand Objektlink, Bewertung die url holen.
					string urlString = lcd.SourceItemData != null ? lcd.SourceItemData.getObjektlinkUrl() : null;

					// An object link overrides the requested function and onr. Example:
					// "category=News&onr=042&typ=3" sets TargetFunktion to News, onr to "42"
					// (int.Parse drops the leading zero) and TypId to 3. Enum.Parse throws when
					// the category value is missing or names no Gem2GoFunktion, and int.Parse
					// throws when onr is missing.
					if (!string.IsNullOrEmpty(urlString))
					{
						lcd.TargetFunktion = (Gem2GoFunktion)Enum.Parse(typeof(Gem2GoFunktion), Regex.Match(urlString, @"category=(\w+)").Groups[1].Value);
						if (lcd.SourceItemData != null)
						{
							// Calendar items with a positive objektlink keep their own onr; their
							// detail load later uses objektlink instead.
							if ((!(lcd.SourceItemData is kalenderItem) || ((kalenderItem)(lcd.SourceItemData)).objektlink <= 0))
							{
								lcd.SourceItemData.onr = int.Parse(Regex.Match(urlString, @"onr=(\d+)").Groups[1].Value).ToString();
							}

							//schnitzeljagd
							int schnitzeljagd = 0;
							// The typ parameter is optional; TypId is only overwritten when typ is
							// present and numeric.
							var matchSn = Regex.Match(urlString, @"typ=(\d+)");
							if (matchSn.Success && int.TryParse(matchSn.Groups[1].Value, out schnitzeljagd))
							{
								lcd.TypId = schnitzeljagd;
							}
						}
					}

					#endregion

					#region Intro
					// Intro, overlays, the photo view, the kiosk view, the menu, DoNothing and the
					// list map all return early. They never reach the view-switch region at the
					// end.
					if (lcd.Target == LoadContentEventArgs.SwitchTarget.Intro)
					{
						GC.Collect();

						Tools.piwikTracker.trackAction(null, "Intro", null);

						SetBarButtons(null, new ViewContainer.BarButtonEventArgs { addButton = false, barButtons = BarButtons.ButtonHome | BarButtons.ButtonNotification }, IconImage.TapImageType.None);

						// The flag tells the intro whether the favourites view raised the request.
						showIntro(sender is FavoritenView);
						return;
					}

					else if (lcd.Target == LoadContentEventArgs.SwitchTarget.HelpOverlay)
					{
						Tools.piwikTracker.trackAction(null, "Overlay", null);

						// The help overlay is dismissed by storing false for OverlayAnzeigen and
						// then reloading the current municipality without the welcome screen.
						SqlDatabase.setSetting<bool>(0, userSetting.SettingType.OverlayAnzeigen, false);
						EnableVoiceOver();

						MainPage_OnGemeindeSwitch(instanceConfig.Gnr, FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome);
						return;
					}
					else if (lcd.Target == LoadContentEventArgs.SwitchTarget.RatingOverlay)
					{
						Tools.piwikTracker.trackAction(null, "Bewertung Weiterleitung zum Store", null);

						// The rating overlay follows the same pattern: the setting is stored as
						// false, an event with redirectToStore set to 1 is logged, and RateApp is
						// called.
						SqlDatabase.setSetting<bool>(0, userSetting.SettingType.OverlayRatingAnzeigen, false);

						SetBarButtons(null, new ViewContainer.BarButtonEventArgs { addButton = false, barButtons = BarButtons.ButtonHome | BarButtons.ButtonNotification }, IconImage.TapImageType.None);

						Dictionary<string, string> logParam = new Dictionary<string, string>();
						logParam.Add("redirectToStore", "1");
						Gem2Go.App.LogEvent("rateApp", logParam);

						Gem2Go.App.RateApp();
						return;
					}
					#endregion

					#region Fotogalerie
					else if (lcd.Target == LoadContentEventArgs.SwitchTarget.FullscreenFotoView)
					{
						RemovePanGestureRecognizer = false;

						fotogalerieDetailView.LoadContentFotogalerieEventArgs lcfg = lcd as fotogalerieDetailView.LoadContentFotogalerieEventArgs;
						// The photo view is placed directly on rootGrid above the hidden main
						// layout instead of on the container stack, so no container bookkeeping
						// happens for it.
						fotoView newDetail = new fotoView(instanceHttpConnection, (lcfg == null ? false : lcfg.IsIdleTimerSlideshow));

						newDetail.OnFotoZoomed += OnZoomedIn;

						bool trackView = true;
						if (lcfg != null)
						{
							//Listedaten
							newDetail.GalerieItems = lcfg.GalerieItems;
							newDetail.ShowFotoBez = lcfg.ShowFotoBez;

							// Idle slideshows are not tracked as page views; manual full-screen
							// views are.
							trackView = !newDetail.IsIdleTimerSlideshow;
						}
						if (trackView)
						{
							Tools.piwikTracker.trackAction("v1?" + lcd.Target.ToString(), null, null);
						}

						// The photo view turns the busy indicator off through Content_Loaded once
						// its data has loaded.
						busyIndicatorRelease = true;

						newDetail.ContentLoaded += Content_Loaded;
						// A tap on a photo goes to OnBackToScreensaver, and a zoom goes to
						// OnZoomedIn.
						newDetail.OnFotoClicked += OnBackToScreensaver;

						// This target needs a fotogalerieItem as source item, because it is cast
						// without a check.
						newDetail.LoadDetailData((fotogalerieItem)lcd.SourceItemData);

						// Without animations the main layout is hidden at once; otherwise it fades
						// to 0 while the new view is added on top.
						if (!IsAnimationEnabled())
						{
							mainLayout.Opacity = 0;
						}
						else
						{
							mainLayout.FadeTo(0);
						}

						rootGrid.Children.Add(newDetail);
						return;
					}
					#endregion

					#region Kiosk
					else if (lcd.Target == LoadContentEventArgs.SwitchTarget.KioskView)
					{
						// Any linker panel is removed before the kiosk playlist view covers the
						// page. The view then uses the same fade-and-overlay pattern as the photo
						// view.
						if (overlayKioskLinker != null)
							this.RemoveLinkerPanel();
						kioskView.LoadContentKioskEventArgs lck = lcd as kioskView.LoadContentKioskEventArgs;

						// This target expects kioskView.LoadContentKioskEventArgs, because lck is
						// used without a null check.
						kioskView newDetail = new kioskView(instanceHttpConnection, lck.CurrentPlayList, kiosk);
						busyIndicatorRelease = true;

						newDetail.ContentLoaded += Content_Loaded;
						// In the kiosk view a tap loads a file from its URL rather than going back
						// to a screensaver.
						newDetail.OnFotoClicked += OnLoadFileFromUrl;
						newDetail.LoadDetailData(true);

						if (!IsAnimationEnabled())
						{
							mainLayout.Opacity = 0;
						}
						else
						{
							mainLayout.FadeTo(0);
						}

						rootGrid.Children.Add(newDetail);
						return;
					}
					#endregion

					else if (lcd.Target == LoadContentEventArgs.SwitchTarget.DoNothing)
					{
						// Raised by the dark overlay of the open menu, so that a tap outside the
						// menu closes it.
						closeMenu();
						return;
					}

					#region Menu
					else if (lcd.Target == LoadContentEventArgs.SwitchTarget.Menu)
					{
						// The kiosk landscape layout has no slide-in menu, so the request is
						// dropped.
						if (LayoutSettings.isKioskLandscape)
							return;

						Tools.piwikTracker.trackAction("v1?view=menu", "Menu", null);

						// The menu opens by shifting the whole rootGrid left by menuFaktor. A
						// settings layout parked on the right is moved by the same amount so it
						// stays off-screen; if the grid is back at 0 it is placed at the plain
						// container width.
						rootGrid.TranslationX -= LayoutSettings.menuFaktor;
						if (settingLayout.ParkPosition == MainPageViewContainer.ViewParking.Right)
						{
							if (rootGrid.TranslationX != 0)
							{
								settingLayout.TranslationX = (LayoutSettings.appContainerWidthCurrent + LayoutSettings.menuFaktor);
							}
							else
							{
								settingLayout.TranslationX = (LayoutSettings.appContainerWidthCurrent);
							}
						}

						// A black overlay at 70 percent opacity covers the whole grid to catch
						// taps next to the menu. Screen readers announce it as the close-menu
						// control.
						BoxView boxView = new BoxView();
						boxView.BackgroundColor = Color.Black;
						boxView.Opacity = 0.7d;
						AutomationProperties.SetIsInAccessibleTree(boxView, true);
						AutomationProperties.SetName(boxView, AppResourceTexts.sprclosemenu);

						// Proportional bounds 0,0,1,1 with all flags proportional make the overlay
						// fill the grid at any size.
						AbsoluteLayout.SetLayoutBounds(boxView, new Rectangle(0d, 0d, 1d, 1d));
						AbsoluteLayout.SetLayoutFlags(boxView, AbsoluteLayoutFlags.All);

						var menuCloserTap = new TapGestureRecognizer();
						menuCloserTap.Tapped += (s, ev) =>
						{
							resetIdleTimer();

							// Closing goes through this handler again with DoNothing, so the idle
							// timer is reset and closeMenu is called in one place.
							MainPage_SwitchContent(sender, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.DoNothing });
						};
						boxView.GestureRecognizers.Add(menuCloserTap);

						// Menu-Boxview hinzufügen, damit außerhalb des Menüs
						// der Tap abgefangen werden kann
						rootGrid.Children.Add(boxView, 0, 0);

						// The content beneath the menu is hidden from accessibility while the menu
						// is open.
						mainLayout.RemoveAccessibility = true;

						return;
					}
					#endregion

					#region Settings
					else if (lcd.Target == LoadContentEventArgs.SwitchTarget.Settings)
					{
						Tools.piwikTracker.trackAction("v1?view=settings", "Settings", null);

						// Settings reuses one persistent container instead of building a new one.
						// It is pushed on the stack, then every visible container loses
						// accessibility and any map view is disabled while settings covers them.
						// Unlike the earlier targets, settings continues into the view-switch
						// region.
						showSettings(true);

						nextViewContainer = settingLayout;
						addViewContainer(settingLayout);

						foreach (var container in viewContainers.Where(w => w.ParkPosition == MainPageViewContainer.ViewParking.Visible))
						{
							container.RemoveAccessibility = true;

							if (container.Content is mapView)
							{
								((mapView)container.Content).DisableMap();
							}
						}
					}
					#endregion

					#region Map 
					else if (lcd.Target == LoadContentEventArgs.SwitchTarget.ListMap)
					{
						// The list-map toggle only works when a MasterListView is on top;
						// otherwise the request is dropped.
						var lastViewContainer = viewContainers != null ? viewContainers.Last() : null;

						if (lastViewContainer == null || !(lastViewContainer.Content is MasterListView))
						{
							return;
						}

						MasterListView mlv = (MasterListView)lastViewContainer.Content;

						// An augmented-reality view left over from an earlier map is removed, so
						// only one exists.
						var prevWikitudeView = viewContainers.Where(w => w.Content.GetType() == typeof(wikitudeView)).FirstOrDefault();
						if (prevWikitudeView != null)
						{
							removeViewContainer(prevWikitudeView);
						}

						// Typ ist 92 bei der Suche auf der BeginView (diese hat nämlich selbst keinen Typ),
						// wenn die Suche von der Begin-/GemeindeStartView aus aufgerufen wird
						bool allowSearch = lcd.TargetFunktion == Gem2GoFunktion.EmbeddedMapAll ||
							viewContainers.Last().Content is IGemeindeStartView;

						// Search is allowed for municipality-wide maps and for maps opened from
						// the start view; the tracked action name gets " (Suche)" in that case.
						Tools.piwikTracker.trackAction(null, "Karte aufrufen" + (allowSearch ? " (Suche)" : ""), null);

						// Falls noch keine Karte vorhanden ist, diese neu generieren
						mapView map = mlv.map;
						// The list keeps its map instance. A map is created and attached only on
						// first use, and later toggles just show it again and reload its data.
						if (map == null)
						{
							map = new mapView(instanceHttpConnection, busyIndicator, instanceMenuItems, allowSearch, instanceConfig.HasWikitude, instanceConfig.HasBaseMap, false, false);
							map.SwitchContent += new ViewContainer.SwitchContentDelegate(MainPage_SwitchContent);

							mlv.AddMap(map);
						}

						mlv.ShowMap();

						busyIndicatorRelease = true;

						map.ContentLoaded += (s, ev) => { Content_Loaded(s, ev); };

						// Pin taps go to HandleMapClickAction with the map and the original
						// sender.
						map.LoadDetailData(lcd.MapData, new MapViewRender.PinClickCallback((s, ev) => HandleMapClickAction(s, ev, map, sender)), true);
						return;
					}

					else if (lcd.Target == LoadContentEventArgs.SwitchTarget.MapView || lcd.TargetFunktion == Gem2GoFunktion.EmbeddedMapAll)
					{
						// Separate map page: any augmented-reality view on the stack is removed
						// first, as for the list map.
						var prevWikitudeView = viewContainers.Where(w => w.Content.GetType() == typeof(wikitudeView)).FirstOrDefault();
						if (prevWikitudeView != null)
						{
							removeViewContainer(prevWikitudeView);
						}

						bool allowSearch = lcd.TargetFunktion == Gem2GoFunktion.EmbeddedMapAll ||
							viewContainers.Last().Content is IGemeindeStartView;

						Tools.piwikTracker.trackAction(null, "Karte aufrufen" + (allowSearch ? " (Suche)" : ""), null);

						// Gemeinde als einzigen Pin anzeigen
						if (lcd.TargetFunktion == Gem2GoFunktion.EmbeddedMapAll)
						{
							// A municipality-wide map request has no pin data of its own, so a
							// single pin is built from the municipality's configured title and
							// coordinates.
							mapViewData mapData = new mapViewData();
							mapData.Pins = new List<mapViewDataPin>();
							mapData.Pins.Add(new mapViewDataPin
							{
								PinTitle = instanceConfig.Title,
								Latitude = instanceConfig.Latitude,
								Longitude = instanceConfig.Longitude
							});
							lcd.MapData = mapData;
						}

						mapView map;
						// Scavenger-hunt maps pass true as the seventh argument. The eighth is
						// true only when the SchnitzeljagdMap function was requested directly, and
						// false when the map is opened from a scavenger-hunt list.
						if (lcd.TargetFunktion == Gem2GoFunktion.SchnitzeljagdMap || viewContainers.Last().Content is schnitzeljagdListView)
						{
							if (lcd.TargetFunktion == Gem2GoFunktion.SchnitzeljagdMap)
							{
								map = new mapView(instanceHttpConnection, busyIndicator, instanceMenuItems, allowSearch, instanceConfig.HasWikitude, instanceConfig.HasBaseMap, true, true);
							}
							else
							{
								map = new mapView(instanceHttpConnection, busyIndicator, instanceMenuItems, allowSearch, instanceConfig.HasWikitude, instanceConfig.HasBaseMap, true, false);
							}
						}
						else
						{
							map = new mapView(instanceHttpConnection, busyIndicator, instanceMenuItems, allowSearch, instanceConfig.HasWikitude, instanceConfig.HasBaseMap, false, false);
						}

						// The map gets its own container parked on the right, so the view-switch
						// region slides it in like any content page.
						MainPageViewContainer mapViewContainer = new MainPageViewContainer()
						{
							Content = map,
							ContentType = MainPageViewContainer.ViewContentType.Content,
							ParkPosition = MainPageViewContainer.ViewParking.Right
						};

						nextViewContainer = mapViewContainer;
						addViewContainer(mapViewContainer);

						busyIndicatorRelease = true;

						map.SetBarButtons += new ViewContainer.BarButtonDelegate(SetBarButtons);
						map.ContentLoaded += (s, ev) => { Content_Loaded(s, ev); };

						map.LoadDetailData(lcd.MapData, new MapViewRender.PinClickCallback((s, ev) => HandleMapClickAction(s, ev, map, sender)), true);
						// Bar buttons are restored after loading starts, so the map's own buttons
						// replace the ones cleared earlier.
						map.RestoreBarButtons();
					}
					#endregion

					#region BlueCode
					else if (lcd.Target == LoadContentEventArgs.SwitchTarget.BlueCodePinView)
					{
						SetScreenOrientation(false);

						Tools.piwikTracker.trackAction(null, "Bluecode Pinview aufrufen", null);

                        // The setting defaults to true when never stored. Both cases log a
                        // bluecode event; only the parameter differs (openIntro or openBluecode).
                        if (SqlDatabase.getSetting<bool>(0, userSetting.SettingType.BlueCodeIntroShown, true))
						{
							Dictionary<string, string> logParam = new Dictionary<string, string>();
							logParam.Add("openIntro", "1");
							Gem2Go.App.LogEvent("bluecode", logParam);
						} else
						{
							Dictionary<string, string> logParam = new Dictionary<string, string>();
							logParam.Add("openBluecode", "1");
							Gem2Go.App.LogEvent("bluecode", logParam);
						}

						// A pin view already on the stack is removed when it has no carousel. With
						// a carousel it is kept and its carousel reset. After 50 ms a background
						// task looks the view up again, since the stack may have changed in the
						// meantime, and hides its message.
						MainPageViewContainer prevBlueCodePinView = viewContainers.Where(w => w.Content.GetType() == typeof(bluecodePinView)).FirstOrDefault();
						if (prevBlueCodePinView != null)
						{
							if (!((bluecodePinView)prevBlueCodePinView.Content).HasCarousel())
							{
								removeViewContainer(prevBlueCodePinView);
							}
							else
							{
								((bluecodePinView)prevBlueCodePinView.Content).ResetCarousel();

								Task.Factory.StartNew(async () =>
								{
									await Task.Delay(50);

									//remove the winner message
									if (viewContainers != null)
									{
										MainPageViewContainer existingPinView = viewContainers.Where(w => w.Content.GetType() == typeof(bluecodePinView)).FirstOrDefault();
										if (existingPinView != null)
										{
											((bluecodePinView)existingPinView.Content).AnimateMessage(false);
										}
									}
								});
							}
						}

						// Available height is the container height minus the top and bottom bars.
						// Example: 800 − 2 × 60 = 680.
						double pinHeight = LayoutSettings.appContainerHeight - (2 * LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar));

						//Account for safe area
						if (Device.RuntimePlatform == Device.iOS)
						{
							// On iOS a non-zero bottom safe area is subtracted as well. Example:
							// 680 − 34 = 646.
							if (Tools.safeArea.Bottom > 0)
							{
								//iOS includes the safe area in the pin height, so it overlaps with the status bar sometimes
								pinHeight = pinHeight - Tools.safeArea.Bottom;
							}
						}

						bluecodePinView newView = new bluecodePinView(pinHeight);

						// Pin and card views are parked as Visible right away, unlike list and
						// detail containers, which start parked on the right.
						MainPageViewContainer pinViewContainer = new MainPageViewContainer()
						{
							Content = newView,
							ContentType = MainPageViewContainer.ViewContentType.Content,
							ParkPosition = MainPageViewContainer.ViewParking.Visible
						};

						nextViewContainer = pinViewContainer;
						addViewContainer(pinViewContainer);

						busyIndicatorRelease = true;
						newView.RestoreBarButtons();

						newView.ContentLoaded += (s, ev) => { Content_Loaded(s, ev); };
						// The pin view loads its data through the shared connection;
						// Content_Loaded releases the busy indicator afterwards.
						newView.LoadDetailData(instanceHttpConnection);
					}

					else if (lcd.Target == LoadContentEventArgs.SwitchTarget.BlueCodeCardView)
					{
						SetScreenOrientation(false);

						Tools.piwikTracker.trackAction(null, "Bluecode Cardview aufrufen", null);

						Dictionary<string, string> logParam = new Dictionary<string, string>();
						logParam.Add("openWallet", "1");
						Gem2Go.App.LogEvent("bluecode", logParam);

						double pinHeight = LayoutSettings.appContainerHeight - (2 * LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar));

						//Account for safe area
						if (Device.RuntimePlatform == Device.iOS)
						{
							if (Tools.safeArea.Bottom > 0)
							{
								//iOS includes the safe area in the pin height, so it overlaps with the status bar sometimes
								pinHeight = pinHeight - Tools.safeArea.Bottom;
							}
						}

						// The card view uses the same height rule and container setup as the pin
						// view. An older card view was already removed before the orientation was
						// set, so no duplicate check is needed here.
						bluecodeCardView newView = new bluecodeCardView(pinHeight);

						MainPageViewContainer pinViewContainer = new MainPageViewContainer()
						{
							Content = newView,
							ContentType = MainPageViewContainer.ViewContentType.Content,
							ParkPosition = MainPageViewContainer.ViewParking.Visible
						};

						nextViewContainer = pinViewContainer;
						addViewContainer(pinViewContainer);

						newView.RestoreBarButtons();

						busyIndicatorRelease = true;

						newView.ContentLoaded += (s, ev) => { Content_Loaded(s, ev); };
						newView.LoadDetailData(instanceHttpConnection);
					}
					#endregion

					#region Wikitude
					else if (lcd.Target == LoadContentEventArgs.SwitchTarget.WikitudeView)

					{
						Tools.piwikTracker.trackAction(null, "Wikitude aufrufen", null);

						wikitudeView newView = new wikitudeView();
						MainPageViewContainer wikitudeViewContainer = new MainPageViewContainer()
						{
							Content = newView,
							ContentType = MainPageViewContainer.ViewContentType.Content,
							ParkPosition = MainPageViewContainer.ViewParking.Visible
						};
						nextViewContainer = wikitudeViewContainer;
						addViewContainer(wikitudeViewContainer);

						busyIndicatorRelease = true;

						newView.ContentLoaded += (s, ev) => { Content_Loaded(s, ev); };
						// MapData must carry pins for this target. Taps on pins go to
						// HandleClickAction with the original sender.
						newView.LoadDetailData(instanceHttpConnection, lcd.MapData.Pins, new WikitudeRender.PinClickCallback((s, ev) => HandleClickAction(ev, sender)));
					}
					#endregion

					#region FavoritenView aufrufen
					else if (lcd.Target == LoadContentEventArgs.SwitchTarget.GemeindeManage)
					{
						// Management pages keep the menu on the stack, so going back returns to
						// it.
						keepMenuOnStack = true;

						busyIndicator.setLoading(true);
						busyIndicatorRelease = true;

						FavoritenView newDetail = new FavoritenView(busyIndicator, FavoritenView.FavoriteViewMode.ViewVerwalten);
						newDetail.OnGemeindeSwitch += MainPage_OnGemeindeSwitch;
						// Changes in the favourites manager refresh the FavoritenView that is
						// expected in the first container of the stack; the cast fails if another
						// view sits there.
						newDetail.OnFavoritesListChanged += ((FavoritenView)viewContainers[0].Content).ReloadFavorites;

						// Pan gestures are disabled for this page; the next call clears the flag
						// again at the top.
						RemovePanGestureRecognizer = true;
						newDetail.ContentLoaded += (s, ev) => { Content_Loaded(s, ev); };
						newDetail.LoadListData(true, false);

						// getGenericInnerContentPage wraps the view in a titled inner page. Its
						// returned container becomes the next container, and this branch does not
						// call addViewContainer itself.
						nextViewContainer = getGenericInnerContentPage("Gemeinden verwalten", AppResourceTexts.lblGmdVerwalten, newDetail, false);
					}
					#endregion

					#region Barrierefreiheitserklärung aufrufen
					else if (lcd.Target == LoadContentEventArgs.SwitchTarget.BarriereFreiheitsDokument || lcd.TargetFunktion == Gem2GoFunktion.BarriereFreiheitsDetail)
					{
						keepMenuOnStack = true;

						busyIndicator.setLoading(true);
						busyIndicatorRelease = true;

						barrierefreiheitDetailView newDetail = new barrierefreiheitDetailView(busyIndicator);
						newDetail.LoadDetailData(instanceHttpConnection, new MasterDetailView.DetailLoadingData
						{
							Funktion = Gem2GoFunktion.BarriereFreiheitsDetail
						}, false);

						newDetail.ContentLoaded += (s, ev) => { Content_Loaded(s, ev); };

						nextViewContainer = getGenericInnerContentPage(AppResourceTexts.lblBarrierefreiheitserklärung, AppResourceTexts.lblBarrierefreiheitserklärung,
							newDetail, false);
					}
					#endregion

					#region Sprachwahl
					else if ((lcd.Target == LoadContentEventArgs.SwitchTarget.SprachenVerwalten) || lcd.TargetFunktion == Gem2GoFunktion.ListSprachWahl)
					{
						keepMenuOnStack = true;

						busyIndicator.setLoading(true);
						busyIndicatorRelease = true;

						SprachenListView newList = new SprachenListView(busyIndicator);
						newList.ContentLoaded += (s, ev) => { Content_Loaded(s, ev); };

						newList.LoadListData();
						// Choosing a language reloads the current municipality, refreshes the
						// favourites view when it exists, and refreshes the menu items, in
						// subscription order.
						newList.UpdateFavs += (s2, e2) =>
						{
							MainPage_OnGemeindeSwitch(instanceConfig.Gnr, FavoritenView.GemeindeSwitchMode.LoadGemeinde);
						};
						if (favoritenLayout != null)
						{
							newList.UpdateFavs += favoritenLayout.ReloadFavorites;
						}

						newList.UpdateFavs += (s2, e2) => MenuController?.RefreshMenuItems();

						nextViewContainer = getGenericInnerContentPage("Sprachen verwalten", AppResourceTexts.lblSprachenVerw, newList, false);
					}
					#endregion


					#region Eigenen Settingview aufrufen
					else if (lcd.Target == LoadContentEventArgs.SwitchTarget.MySettings)
					{
						keepMenuOnStack = true;

						busyIndicator.setLoading(true);
						busyIndicatorRelease = true;

						mySettingsView newDetail = new mySettingsView(busyIndicator);
						nextViewContainer = getGenericInnerContentPage("Meine Einstellungen", AppResourceTexts.lblEinstellungen, newDetail, false);
						newDetail.LoadDetailData(instanceHttpConnection, null, false);

						newDetail.ContentLoaded += (s, ev) => { Content_Loaded(s, ev); };
					}
					#endregion

					#region QR-Scanner
					else if (lcd.Target == LoadContentEventArgs.SwitchTarget.QrScanner || (lcd.TargetFunktion == Gem2GoFunktion.QrScanner))
					{
						// Without camera permission the request ends here. The callback repeats
						// the same request with the same args once the user grants it. No release
						// flag is set in this branch, so the finally block switches the busy
						// indicator off again.
						if (CheckPermission(new[] { AppPermission.Camera }, true, (res) => { if (res) MainPage_SwitchContent(sender, e); }))
						{
							keepMenuOnStack = true;

							busyIndicator.setLoading(true);

							qrScanView newDetail = new qrScanView();

							nextViewContainer = getGenericInnerContentPage("QR Scanner", AppResourceTexts.lblQrScanner, newDetail, false);
						}
						else
						{
							return;
						}
					}
					#endregion

					#region Gem2Go Impressum
					else if (lcd.Target == LoadContentEventArgs.SwitchTarget.Gem2GoImpressum)
					{
						keepMenuOnStack = true;

						impressumDetailView newDetail = new impressumDetailView();
						// The imprint needs no connection or loading data, so null is passed for
						// both.
						newDetail.LoadDetailData(null, null, false);

						nextViewContainer = getGenericInnerContentPage("Impressum", AppResourceTexts.lblImprint, newDetail, false);
					}

					#endregion

					#region Funktionen
					else
					{
						// Functions that belong to another world trigger a full reload. The
						// connection is dropped, the stack above the first container is cleared on
						// the main thread, and the current municipality is reloaded; the callback
						// then opens the accessibility view.
						if (RedirectToWorld(lcd.TargetFunktion))
						{
							cleanViewContainer(false);

							// The municipality number is read before the connection is set to
							// null.
							int currentGemeinde = instanceHttpConnection.Gnr;

							instanceHttpConnection = null;

							Device.BeginInvokeOnMainThread(() =>
							{

								// The loop counts down to index 1, so the first container
								// survives; removing from the end keeps the remaining indices
								// valid.
								for (int i = viewContainers.Count - 1; i > 0; i--)
								{
									removeViewContainer(viewContainers[i]);
								}
							});

							// The reload runs before the queued removal on the main thread has
							// necessarily happened, because BeginInvokeOnMainThread only queues
							// it.
							MainPage_OnGemeindeSwitch(currentGemeinde, FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome, () => {
								LoadBarriereFreiheitsView();
							}, null, false, false);
							return;
						}

						// In the bonus world the scanner, the competition scanner and the balance
						// list need a logged-in user. Without one, the request is redirected to
						// DigitalesRathaus, which opens the login view below.
						if (IsBonusWorld)
						{
							if (instanceHttpConnection.UserOnr <= 0 || instanceHttpConnection.BonusweltUserStatus != BonusWeltService.BonusUserStatus.LoggedIn)
							{
								if (lcd.TargetFunktion == Gem2GoFunktion.QrScanBonusView || lcd.TargetFunktion == Gem2GoFunktion.QrGewinnspielView || lcd.TargetFunktion == Gem2GoFunktion.GussaListeNeu)
								{
									lcd.TargetFunktion = Gem2GoFunktion.DigitalesRathaus;
								}
							}
						}

						// Only the notdienst case sets this; it is passed on as NotDienstTyp.
						int requestId = 0;


						MasterListView masterListView = null;
						MasterDetailView masterDetailView = null;

						// miTapped is non-null exactly when the source item is a menuItem; the
						// list branch depends on this.
						miTapped = lcd.SourceItemData as menuItem;

						// The indicator is switched on before the switch. Cases that return
						// without building a view rely on the finally block to switch it off.
						busyIndicator.setLoading(true);

						Dictionary<string, string> logParam = new Dictionary<string, string>();

						// Each case builds either a list view or a detail view, and the code after
						// the switch loads whichever is set. Cases that return start their own
						// work on a task or show a dialog, and the default case drops unknown
						// functions.
						switch (lcd.TargetFunktion)
						{
							// Haltestelle nicht verfügbar
							case Gem2GoFunktion.VerkehrNotAvailable:
								masterDetailView = new notavailableDetailView(busyIndicator);
								break;

							#region Notification
							case Gem2GoFunktion.iApiCall_Content_Screen_InfoList:
							case Gem2GoFunktion.PushListe:
								masterListView = new notificationListView();
								break;
							case Gem2GoFunktion.PushDetailedNotificationsDetailedViewData:
							case Gem2GoFunktion.PushDetail:
								masterDetailView = new notificationDetailView();
								break;
							#endregion

							#region FAQ
							case Gem2GoFunktion.FAQ:
							case Gem2GoFunktion.FAQListe:
								keepMenuOnStack = true;
								masterListView = new faqListView();
								break;
							#endregion

							#region Galerie
							case Gem2GoFunktion.Bildnachweis:
							case Gem2GoFunktion.BildnachweisListe:
								keepMenuOnStack = true;
								masterListView = new bildnachweisListView();
								break;
							#endregion

							#region Datenschutz
							case Gem2GoFunktion.Datenschutz:
								keepMenuOnStack = true;
								masterListView = new datenschutzListView();
								break;
							#endregion

							case Gem2GoFunktion.faqdetail:
							case Gem2GoFunktion.FAQDetail:
								masterDetailView = new faqDetailView();
								break;

							// Impressum
							case Gem2GoFunktion.kacheltexteditor:
							case Gem2GoFunktion.Impressum:
							case Gem2GoFunktion.spwebgetgeneric:
								masterDetailView = new textDetailView();
								break;

							// Veranstaltung Detail (Detail2)
							case Gem2GoFunktion.DetailsPageTermineContent:
							case Gem2GoFunktion.VADetail:
								masterDetailView = new veranstaltungDetailEventsView(busyIndicator);
								break;

							case Gem2GoFunktion.Gewinnspiel:
									masterDetailView = new unicornGewinnspielDetailView(busyIndicator);
									break;

							#region reviewObjekt
							case Gem2GoFunktion.DetailsPageBewertungenContent:
							case Gem2GoFunktion.ReviewObjekt:
								masterDetailView = new reviewObjektDetailView(busyIndicator);

								break;
							#endregion

							// Suche
							case Gem2GoFunktion.iApiCall_Content_Screen_SearchTextList:
							case Gem2GoFunktion.Search:
								// Search builds and pushes its own container here, so both view
								// variables stay null and the list and detail handling after the
								// switch is skipped.
								textSearchListView searchListView = new textSearchListView(instanceHttpConnection, instanceMenuItems);

								nextViewContainer = new MainPageViewContainer()
								{
									Content = searchListView,
									ContentType = MainPageViewContainer.ViewContentType.Content,
									ParkPosition = MainPageViewContainer.ViewParking.Visible
								};

								addViewContainer(nextViewContainer);
								searchListView.RestoreBarButtons();

								// Links chosen in the search results come back as URLs and
								// re-enter this handler with the search view as sender.
								searchListView.LoadContentByUrl += (loadContentByUrlArgs) =>
								{
									sender = searchListView;

									MainPage_SwitchContent(sender, new LoadContentByUrlEventArgs { Url = loadContentByUrlArgs });
								};

								Tools.piwikTracker.trackAction("v1?view=textSearch", AppResourceTexts.lblSuche, null);
								break;

							// Push-Liste Detail
							case Gem2GoFunktion.PushVerwalten:
							case Gem2GoFunktion.PushListeVocDetail:
							case Gem2GoFunktion.PushListeVoeDetail:
							case Gem2GoFunktion.PushListeVklDetail:
							case Gem2GoFunktion.PushListeVotDetail:
							case Gem2GoFunktion.getPushNachrichtenLayout:
								keepMenuOnStack = false;
								// A street item from a push selection is passed on to the push
								// list; any other source item gives null.
								masterDetailView = new pushListView(busyIndicator, lcd.SourceItemData is pushStrassenSaveItem ? (pushStrassenSaveItem)lcd.SourceItemData : null);
								((pushListView)masterDetailView).PushesChanged += (funktion, add, totalCount) => { };
								break;

							#region Nachrichtencenter
							case Gem2GoFunktion.iApiCall_Content_Screen_PushMitteilungPage:
							case Gem2GoFunktion.Nachrichtencenter:
							case Gem2GoFunktion.NachrichtencenterDetail:
								masterDetailView = new nachrichtencenterView();
								break;
							#endregion

							#region Appsetting
							case Gem2GoFunktion.UserAppSettings:
							case Gem2GoFunktion.Appsettings:
								// Opened from a menu entry view, the menu is not kept; from
								// anywhere else it is.
								keepMenuOnStack = !(sender is menuGroupView.menuItemView);

								// Settings changes can reload the menu, reload the layout
								// (switching the busy indicator off afterwards) or toggle the
								// payment code feature, which logs with the shared logParam.
								masterDetailView = new appsettingsDetailView(busyIndicator);
								((appsettingsDetailView)masterDetailView).OnReloadMenu += Menu_ReloadPageNeeded;
								((appsettingsDetailView)masterDetailView).Refresh += (s, ev) => { ReloadLayout(true); busyIndicator.setLoading(false); };
								((appsettingsDetailView)masterDetailView).OnEnableBlueCode += (s, eF) => OnBlueCodeSwitched(s, eF, logParam);
								break;
								#endregion

							#region Offline
							case Gem2GoFunktion.OfflineModeSettings:
							case Gem2GoFunktion.Offline:
								keepMenuOnStack = !(sender is menuGroupView.menuItemView);
								// The offline view gets the text of the first Offline menu tile as
								// its title, or null when no such tile exists.
								masterDetailView = new offlinemodeDetailView(busyIndicator, instanceMenuItems != null && instanceMenuItems.Any(f => f.KachelFunktion == Gem2GoFunktion.Offline) ? instanceMenuItems.FirstOrDefault(f => f.KachelFunktion == Gem2GoFunktion.Offline).Text : null);
								break;
							#endregion

							#region UserAuthentification
							case Gem2GoFunktion.iApiCall_Content_Screen_UserAuthentification:
							case Gem2GoFunktion.UserAuthentification:
								// Only one authentication view stays on the stack; an older one is
								// removed before the new one is created.
								var prevuserAuthentificationDetailView = viewContainers.Where(w => w.Content != null && w.Content.GetType() == typeof(userAuthentificationDetailView)).FirstOrDefault();
								if (prevuserAuthentificationDetailView != null)
								{
									removeViewContainer(prevuserAuthentificationDetailView);
								}

								userAuthentificationDetailView userauthdetailView = new userAuthentificationDetailView(busyIndicator, false);
								userauthdetailView.OnGemeindeSwitch += MainPage_OnGemeindeSwitch;

								masterDetailView = userauthdetailView;
								break;

							#endregion

							#region Sprechzeiten & Anfrage
							case Gem2GoFunktion.Sprechzeiten:
								{
									masterDetailView = new sprechzeitenDetailView();
									break;
								}

							case Gem2GoFunktion.AnfrageListe:
							case Gem2GoFunktion.AnfrageList:
								{
									masterListView = new anfrageListView();
									break;
								}

							case Gem2GoFunktion.AnfrageMeldung:
								{
									// The same request view class serves both cases; the flag is
									// true only for AnfrageMeldung.
									masterDetailView = new anfrageDetailView(busyIndicator, true);
									break;
								}

							case Gem2GoFunktion.anfrageDetail:
							case Gem2GoFunktion.AnfrageNeu:
								{
									masterDetailView = new anfrageDetailView(busyIndicator, false);
									break;
								}
                            #endregion

                            #region News
                            case Gem2GoFunktion.NewsListSOLNOREN:
                            case Gem2GoFunktion.GlobalAktuellesListe:
                            case Gem2GoFunktion.FUNKTION_NACHRICHT:
                            case Gem2GoFunktion.newslist:
								{
									masterListView = new newsListView();
									// Only NewsListSOLNOREN logs startNews with the municipality
									// name; the other news list functions use the same view
									// without logging.
									if (lcd.TargetFunktion == Gem2GoFunktion.NewsListSOLNOREN)
									{
										logParam.Add("gemeinde", instanceConfig.MobileName);
										Gem2Go.App.LogEvent("startNews", logParam);
									}
									break;
								}

							case Gem2GoFunktion.NewsListSub:
							case Gem2GoFunktion.NewsListe:
								masterListView = new newsFromGsListView();
								break;

							case Gem2GoFunktion.getNewsDetail:
							case Gem2GoFunktion.newsdetail:
							case Gem2GoFunktion.GlobalAktuellesDetail:
							case Gem2GoFunktion.News:
								{
									masterDetailView = new newsDetailView();
									break;
								}
							#endregion

							#region Zusatzseite
							case Gem2GoFunktion.ListInformation:
							case Gem2GoFunktion.ListInformationVerlinkteSeiten:
								masterListView = new zusatzseiteListView();
								break;

							case Gem2GoFunktion.GetPressDetailToggelzusatzseite:
							case Gem2GoFunktion.DetailInformation:
								masterDetailView = new zusatzseiteDetailView();
								break;
							#endregion

							#region Veranstaltung
							case Gem2GoFunktion.VAList:
							case Gem2GoFunktion.VAListSOLNOREN:
							case Gem2GoFunktion.FUNKTION_VERANSTALTUNG:
								masterListView = new veranstaltungListView();
								// Mirrors the news case: only VAList logs startVA.
								if (lcd.TargetFunktion == Gem2GoFunktion.VAList)
								{
									logParam.Add("gemeinde", instanceConfig.MobileName);
									Gem2Go.App.LogEvent("startVA", logParam);
								}
								break;

							case Gem2GoFunktion.VAListSub:
								masterListView = new veranstaltungFromGsListView();
								break;

							case Gem2GoFunktion.veranstaltungDetail:
							case Gem2GoFunktion.restViewVeranstaltung:
							case Gem2GoFunktion.VADetail1:
								masterDetailView = new veranstaltungDetailView();
								break;
							#endregion

							#region Foto
							case Gem2GoFunktion.ListFotogalerie:
								masterListView = new fotogalerieListView();
								break;

							case Gem2GoFunktion.GETJSONFOTOGALERIEDETAIL:
							case Gem2GoFunktion.DetailFotogalerie:
								masterDetailView = new fotogalerieDetailView();
								break;
							#endregion

							#region Person
							case Gem2GoFunktion.ListPersonen:
								masterListView = new personListView();
								break;

							case Gem2GoFunktion.getPersonDetails:
							case Gem2GoFunktion.personjson:
							case Gem2GoFunktion.detailPerson:
							case Gem2GoFunktion.DetailPersonen:
								masterDetailView = new personDetailView();
								break;
							#endregion

							#region Notdienst
							case Gem2GoFunktion.NotdienstListe:
								masterListView = new notdienstListView();
								break;

							case Gem2GoFunktion.getNotdienstDetail:
							case Gem2GoFunktion.NotdienstDetail:
								// LocalNotdienst
								if (lcd.SourceItemData != null && lcd.SourceItemData is notdienstItem)
								{
									// A notdienst item with Typ above 0 stands for a sub-type
									// list, so a list is opened and Typ becomes the request id.
									// Typ 0 or below opens the date detail instead.
									notdienstItem ni = (notdienstItem)lcd.SourceItemData;

									// Liste mit Sub Notdienst-Typ
									int test = ni.Typ;
									if (test > 0)
									{
										requestId = test;
										masterListView = new notdienstListView();
									}

									// Datumdetails für local/sub Notdienst anzeigen
									else
									{
										masterDetailView = new notdienstDetailView(null);
									}
								}
								break;
							#endregion

							#region Branche/Gelbe Seiten
							//Wirtschaft-Branchenliste
							case Gem2GoFunktion.ListGaststaetten:

								// Every yellow-pages entry point below opens the same list view;
								// the function passed in the load data tells them apart.
								masterListView = new branchenListView();
								break;

							// Kalender in GelbeView suchen
							case Gem2GoFunktion.ListObjektkalender:
								masterListView = new gelbeseiteListView();
								break;

							// Wirtschaft-Eintragliste
							case Gem2GoFunktion.GelbeSeiten:
								//wie zB Kategorie Urlaubsbetreuung!
								masterListView = new gelbeseiteListView();
								break;

							// Wirtschaft per Link zu GelbeSeiteItem
							case Gem2GoFunktion.GelbeSeitenMenu:
								masterListView = new gelbeseiteListView();
								break;

							// Gastronomieliste per Link
							case Gem2GoFunktion.GastronomieMenu:
								masterListView = new gelbeseiteListView();
								break;

							// Wirtschaft/Gastronomieliste per Tap auf GelbeSeiteItem
							case Gem2GoFunktion.ListGelbeSeiten:
								masterListView = new gelbeseiteListView();
								break;

							// GelbeSeitenDetail
							case Gem2GoFunktion.nsc_gelbe_seiten_detail:
							case Gem2GoFunktion.bonusshop_rabatt_detail:
							case Gem2GoFunktion.gemetz_details:
							case Gem2GoFunktion.branchen_detail:
							case Gem2GoFunktion.bethel_detailinfo:
							case Gem2GoFunktion.gsbranchendetail:
							case Gem2GoFunktion.DetailGelbeSeiten:
								//ist aus gelbeSeiteTypListView direkt aufrufbar, 
								//nicht zu verwechseln mit Gem2GoFunktion.DetailWirtschaftsInfo
								masterDetailView = new gelbeseiteDetailView();

								//Detail aus PushListViewSub?
								if (viewContainers != null && viewContainers.Any() && viewContainers.LastOrDefault().Content != null)
								{
									// When the top container is a push list opened from a
									// yellow-pages detail, both are removed, so the new detail
									// replaces the pair instead of stacking a second detail.
									// Example: a stack ending in detail, pushList ends before them
									// when the new detail is pushed.
									if (viewContainers.LastOrDefault().Content.GetType() == typeof(pushListView))
									{
										int pos = viewContainers.IndexOf(viewContainers.LastOrDefault());
										if (pos > 0)
										{
											if (viewContainers != null && viewContainers.Any() && viewContainers[pos - 1].Content != null)
											{
												if (viewContainers[pos - 1].Content.GetType() == typeof(gelbeseiteDetailView))
												{
													removeViewContainer(viewContainers.LastOrDefault());
													removeViewContainer(viewContainers.LastOrDefault());
												}
											}
										}
									}
								}

								break;
							#endregion

							#region Beitrag
							case Gem2GoFunktion.ListBeitrag:
							case Gem2GoFunktion.ListBeitragSolnoRen:
								masterListView = new zeitungListView();
								break;

							case Gem2GoFunktion.GetPressDetails:
							case Gem2GoFunktion.DetailBeitrag:
								// Press articles open as a file. LoadZeitungFile runs on a
								// thread-pool task and no view is pushed here.
								new Task(() => LoadZeitungFile(lcd)).Start();
								return;
							#endregion

							#region Zuständigkeit
							case Gem2GoFunktion.ListStellenangebot:
								masterListView = new zustaendigkeitListView();
								break;

							case Gem2GoFunktion.loadZustaendigkeitDetail:
							case Gem2GoFunktion.DetailStellenangebot:
								masterDetailView = new zustaendigkeitDetailView();
								break;
							#endregion

							#region Abteilung
							case Gem2GoFunktion.ListVeranstaltung:
								masterListView = new abteilungListView();
								break;

							case Gem2GoFunktion.fnkt038:
							case Gem2GoFunktion.DetailVeranstaltung:
								masterDetailView = new abteilungDetailView();
								break;
							#endregion

							#region Gemeindebetrieb
							case Gem2GoFunktion.ListStellenangeboteUnternehmen:
							case Gem2GoFunktion.ListStellenangeboteGemeinden:
								masterListView = new gemeindebetriebListView();
								break;

							case Gem2GoFunktion.GnrICE95:
							case Gem2GoFunktion.DetailStellenangeboteUnternehmen:
								masterDetailView = new gemeindebetriebDetailView();
								break;
							#endregion

							#region Führungsperson
							case Gem2GoFunktion.ListFunktion:
								masterListView = new fuehrungspersonListView();
								break;
							#endregion

							#region Amtlicher Terminplan
							case Gem2GoFunktion.ListKategorieGremien:
								masterListView = new amtlicherTerminListView();
								break;

							case Gem2GoFunktion.amtlicherTermin:
							case Gem2GoFunktion.DetailGremien:
								masterDetailView = new amtlicherTerminDetailView();
								break;
							#endregion

							#region Gremien
							case Gem2GoFunktion.ListGremien:
								masterListView = new gremiumListView();
								break;

							case Gem2GoFunktion.listFuehrungsgremien:
							case Gem2GoFunktion.DetailEinzelGremium:
								masterDetailView = new gremiumDetailView();
								break;
							#endregion

							#region Gebühr
							case Gem2GoFunktion.ListGebuehren:
								masterListView = new gebuehrListView();
								break;

							case Gem2GoFunktion.getItemGebuehr:
							case Gem2GoFunktion.getItemSuche:
							case Gem2GoFunktion.DetailGebuehren:
								masterDetailView = new gebuehrDetailView();
								break;
							#endregion

							#region Förderung
							case Gem2GoFunktion.ListFoerderung:
								masterListView = new foerderungListView();
								break;

							case Gem2GoFunktion.b49_foerderung_detail:
							case Gem2GoFunktion.DetailFoerderung:
								masterDetailView = new foerderungDetailView();
								break;
							#endregion

							// Notrufnummern
							#region Notruf
							case Gem2GoFunktion.ListNotruf:
								masterListView = new notrufListView();
								break;

							case Gem2GoFunktion.ONoAppPinwandOrgDetailViewData:
							case Gem2GoFunktion.DetailNotruf:
								masterDetailView = new notrufDetailView();
								break;
							#endregion

							#region Presse
							case Gem2GoFunktion.ListPresseAktuellesTxt:
								masterListView = new presseinfoListView();
								break;

							case Gem2GoFunktion.DataDetailPresseinfo:
							case Gem2GoFunktion.DetailPressmitteilungTmplt:
								masterDetailView = new presseinfoDetailView();
								break;
							#endregion

							#region Datei
							case Gem2GoFunktion.ListDateien:
							case Gem2GoFunktion.ListDateienNeuste:
								masterListView = new dateiListView();
								break;

							case Gem2GoFunktion.nachricht:
							case Gem2GoFunktion.ShowFileFromListDateien:
								// Files from the file list follow the same pattern and run
								// LoadDateiFile on a task.
								new Task(() => LoadDateiFile(lcd)).Start();
								return;
							#endregion

							#region Archiv
							case Gem2GoFunktion.ListArchive:
							case Gem2GoFunktion.ListZuletztGeaendertArchive:
								masterListView = new archivListView();
								break;

							case Gem2GoFunktion.DetilViewArchiv:
							case Gem2GoFunktion.DetailArchive:
								masterDetailView = new archivDetailView();
								break;
							#endregion

							#region Link
							case Gem2GoFunktion.ListLinks:
							case Gem2GoFunktion.ListLinksNeuste:
								masterListView = new linkListView();
								break;
							#endregion

							#region Sitzungsprotokoll
							case Gem2GoFunktion.ListSitzungsprotokoll:
								masterListView = new sitzungsprotokollListView();
								break;

							case Gem2GoFunktion.APP_SITZUNGSPROTOKOLL_DETAIL:
							case Gem2GoFunktion.DetailSitzungsprotokolle:
								masterDetailView = new sitzungsprotokollDetailView();
								break;
							#endregion

							#region Objektkalender/Jugnendkalender
							case Gem2GoFunktion.ListJugendkalender:
								masterListView = new kalenderListView(null);
								break;

							case Gem2GoFunktion.ListObjektkalenderUebersicht:
								masterListView = new kalenderTypListView();
								break;

							//from Favoriten and calc overview
							case Gem2GoFunktion.ListTonnen:
							case Gem2GoFunktion.Muellkalender:
								// The waste calendar list is the only calendar list that receives
								// the busy indicator; starting it also logs startMuell with the
								// municipality name.
								masterListView = new kalenderListView(busyIndicator);
								busyIndicatorRelease = true;
								logParam.Add("gemeinde", instanceConfig.MobileName);
								Gem2Go.App.LogEvent("startMuell", logParam);
								break;

							case Gem2GoFunktion.KalInformationHistorie:
							case Gem2GoFunktion.KalenderTypItem:
							case Gem2GoFunktion.DetailObjektkalender:
								masterDetailView = new kalenderDetailView();
								break;
							#endregion

							#region offizielle Mitteilungen
							case Gem2GoFunktion.ListOffiziellTafel:
							case Gem2GoFunktion.OffiziellTafelMiS:
								{
									// listImageType stays 0 unless a menu tile supplies it. The
									// detail variant is chosen when any of three conditions on
									// ListImageTyp, the interface version and the kiosk number
									// holds; otherwise the list view is used. Example: a tile with
									// 8500 and IfVersionId 320 gets the detail view; with
									// IfVersionId 300 and KioskGnr 0 it gets the list.
									int listImageType = 0;
									if (lcd.SourceItemData is menuItem)
									{
										listImageType = ((menuItem)lcd.SourceItemData).ListImageTyp;
									}

									if ((listImageType == 8500 && Gem2GoHttpConnection.IfVersionId >= 314) || //DBL Listenkachel ist gesetzt
										(Gem2GoHttpConnection.IfVersionId < 416 && KioskGnr > 0 && KioskGnr != 91) || //Altes Abfrageverhalten
										(Gem2GoHttpConnection.IfVersionId >= 416 && listImageType == 8503 && KioskGnr > 0)) //IF says dblView and it a kiosk
									{
										masterDetailView = new amtstafelDetailView(true);
									}
									else
									{
										masterListView = new amtstafelListView();
									}
								}
								break;

							case Gem2GoFunktion.amtstafel:
							case Gem2GoFunktion.OffiziellTafelSD:
								masterDetailView = new amtstafelDetailView(false);
								break;
							#endregion

							#region Amtstafel der SGVs
							case Gem2GoFunktion.amtstafelSolnorenList:
							case Gem2GoFunktion.ListOffiziellTafelSOLNOREN:
								// The SOLNOREN list is told whether it was opened without a list item,
								// which means directly rather than from a parent entry.
								masterListView = new amtstafelSolnorenListView(!(lcd != null && lcd.SourceItemData != null && lcd.SourceItemData is AmtstafelSolnorenListItem), lcd.TypeIds);
								break;

							case Gem2GoFunktion.amtstafelSolnorenDetail:
							case Gem2GoFunktion.OffiziellTafelSOLNORENDetail:
								// Type ids from the request go to both the SOLNOREN list and its
								// detail.
								masterDetailView = new amtstafelSolnorenDetailView(lcd.TypeIds);
								break;
							#endregion

							#region Sehenswürdigkeit
							case Gem2GoFunktion.ListSehenswuerdigkeiten:
								masterListView = new sehenswuerdigkeitListView();
								break;

							case Gem2GoFunktion.sehenswuerdigkeit:
							case Gem2GoFunktion.DetailSehenswuerdigkeiten:
								masterDetailView = new sehenswuerdigkeitDetailView();
								break;
							#endregion

							#region Televoting
							case Gem2GoFunktion.ListTelevoting:
								masterListView = new televotingListView();
								break;

							case Gem2GoFunktion.Televoting:
							case Gem2GoFunktion.VotingErgebnis:
								masterDetailView = new televotingDetailView(busyIndicator);
								break;
							#endregion

							#region Fachl. Themenseite + Gemeindeinfo
							case Gem2GoFunktion.GemeindeInfos:
								masterDetailView = new gemeindeinfoDetailView();
								break;
							#endregion

							#region POI
							case Gem2GoFunktion.POIFromSOLNOREN:
								masterListView = new poiListView();
								break;

							// ListWoOptionalPath
							case Gem2GoFunktion.POIFromMenueSolnoRen:
								masterListView = new poiListView();
								if (lcd.SourceItemData != null && lcd.SourceItemData is poiKat)
								{
									masterListView = new poiListView();
								}
								break;

							case Gem2GoFunktion.Poi_Item:
							case Gem2GoFunktion.Poi_Kat_Item:
							case Gem2GoFunktion.POIDetailView:
							case Gem2GoFunktion.GetPoiData:
							case Gem2GoFunktion.poiDetail:
							case Gem2GoFunktion.poiSpeisen_beschreibung:
								// A POI category source opens a list for that category; any other
								// source opens the POI detail.
								if (lcd.SourceItemData != null && lcd.SourceItemData is poiKat)
								{
									masterListView = new poiListView();
								}
								else
								{
									masterDetailView = new poiDetailView();
								}

								break;
							#endregion

							#region Route
							case Gem2GoFunktion.getRoutenList:
							case Gem2GoFunktion.ListRouten:
							case Gem2GoFunktion.ListRoutenAll:
								masterListView = new routeListView();
								break;

							case Gem2GoFunktion.neueRouteWithPraesentation:
							case Gem2GoFunktion.DetailRoutenAll:
							case Gem2GoFunktion.locWegbeschreibung:
								masterDetailView = new routeDetailView();
								break;
							#endregion

							#region Tourismuslexikon/Themen
							case Gem2GoFunktion.ListThemenEssenTrinken:
							case Gem2GoFunktion.ListThemenFreizeit:
							case Gem2GoFunktion.ListThemenKatLebensmittel:
							case Gem2GoFunktion.ListThemenKatWellness:
							case Gem2GoFunktion.ListThemenKatGetraenke:
							case Gem2GoFunktion.ListThemenKatBrauchtum:
							case Gem2GoFunktion.ListThemen:
								masterListView = new themaListView();
								break;
							#endregion

							#region Immobilien
							case Gem2GoFunktion.ListImmobilien:
								masterListView = new immobilienListView();
								break;

							case Gem2GoFunktion.funcImmobilieData:
							case Gem2GoFunktion.DetailImmobilien:
								masterDetailView = new immobilienDetailView(null);
								break;
							#endregion

							#region Jobs
							case Gem2GoFunktion.ListJobs:
								masterListView = new jobsListView();
								break;

							case Gem2GoFunktion.JOB_DETAIL:
							case Gem2GoFunktion.DetailJobs:
								masterDetailView = new jobsDetailView(null);
								break;
							#endregion

							#region Jobprofil
							case Gem2GoFunktion.ListJobProfil:
								masterListView = new jobProfilListView();
								break;

							case Gem2GoFunktion.jobprofil:
							case Gem2GoFunktion.DetailJobProfil:
								masterDetailView = new jobProfilDetailView(null);
								break;
							#endregion

							#region Lebenslage
							case Gem2GoFunktion.ListLebenslage:
								masterListView = new lebenslageListView();
								break;

							case Gem2GoFunktion.APPJSON_LEBENSLAGENCONTENT:
							case Gem2GoFunktion.DetailLebenslage:
							case Gem2GoFunktion.DetailLebenslageSubInfo:
								masterDetailView = new lebenslageDetailView();
								break;
							#endregion

							#region Schnitzeljagd
							case Gem2GoFunktion.ListSchnitzeljagd:

								masterListView = new schnitzeljagdListView();
								// Scavenger-hunt lists register with App for updates, just as
								// beacon lists do below for their ranking.
								App.subscribeForSchnitzeljagd((schnitzeljagdListView)masterListView);
								break;

							case Gem2GoFunktion.spappgetschnitzeljadg:
							case Gem2GoFunktion.SchnitzeljagdReset:
							case Gem2GoFunktion.DetailSchnitzeljagd:
							case Gem2GoFunktion.DetailSchnitzeljagdQR:
							case Gem2GoFunktion.DetailSchnitzeljagdAward:
								masterDetailView = new schnitzeljagdDetailView();
								break;
							#endregion

							// Beacons
							#region Beacon
							case Gem2GoFunktion.ListBeacon:
							case Gem2GoFunktion.BEACONVLIST:
								masterListView = new beaconListView();
								// Subscribe für Listenranking
								App.subscribeForBeacon((beaconListView)masterListView);
								break;

							case Gem2GoFunktion.DetailBeacon:
								masterDetailView = new beaconDetailView();

								if (BeaconView != null && BeaconView.Items != null && lcd != null && lcd.SourceItemData != null && lcd.SourceItemData.GetType() == typeof(App.AppStartParameter))
								{
									App.AppStartParameter asp = (App.AppStartParameter)lcd.SourceItemData;

									if (asp != null)
									{
										lcd.SourceItemData = asp;
									}
								}

								break;
							#endregion

							#region Awards
							case Gem2GoFunktion.AwardsMenu:
							case Gem2GoFunktion.awardDetails:

								masterDetailView = new awardDetailView();
								break;
							#endregion

							#region ShoppingCard
							case Gem2GoFunktion.ShoppingCard:
								masterDetailView = new shoppingcardView();
								break;
							#endregion

							case Gem2GoFunktion.iApiCall_Content_Screen_Datei:
							case Gem2GoFunktion.iApiCall_Page_Screen:
							case Gem2GoFunktion.PDF:
							case Gem2GoFunktion.PDFU:
								// All listed PDF and file screen functions use the same PDF detail
								// view with the busy indicator.
								masterDetailView = new PdfDetailView(busyIndicator);
								break;

							#region StrassenSuche
							case Gem2GoFunktion.StrassenSucheVonNach:
							case Gem2GoFunktion.StrassenSucheStandort:
							case Gem2GoFunktion.muellkalenderstrassendetail:
							case Gem2GoFunktion.muellkalenderstrassendetailhausnummer:
								masterDetailView = new strassenSearchView(busyIndicator);
								break;
							#endregion

							#region Verordnungen
							case Gem2GoFunktion.ListVerordnungen:
							case Gem2GoFunktion.ListVerordnungenNeuste:
								masterListView = new verordnungListView();
								break;

							case Gem2GoFunktion.VERORDNUN_SHOW_DETAIL:
							case Gem2GoFunktion.DetailVerordnung:
								masterDetailView = new verordnungDetailView();
								break;
							#endregion

							#region Vor
							case Gem2GoFunktion.DetailVor:
							case Gem2GoFunktion.DetailVorTypLink:
							case Gem2GoFunktion.DetailVorListTyp:
							case Gem2GoFunktion.DetailVorRathausreport:
								masterDetailView = new vorDetailView();
								break;
							#endregion

							#region Beschlüsse
							case Gem2GoFunktion.ListBeschluesseSOLNOREN:
								masterListView = new beschluesseSolnorenListView();
								break;

							case Gem2GoFunktion.beschluesseSolnorenDetail:
							case Gem2GoFunktion.DetailBeschluesseSOLNOREN:
								masterDetailView = new beschluesseSolnorenDetailView();
								break;
							#endregion

							#region Fundamt
							case Gem2GoFunktion.ListFundamt:
								masterListView = new fundamtListView(busyIndicator);
								break;

							case Gem2GoFunktion.fundamt_detail:
							case Gem2GoFunktion.DetailFundamt:
								masterDetailView = new fundamtDetailView(null);
								break;
							#endregion

							#region Video
							case Gem2GoFunktion.ListVideo:
							case Gem2GoFunktion.ListVideoNeuste:
								masterListView = new videoListView();
								break;

							case Gem2GoFunktion.VIDEO_SHOW_DETAIL:
							case Gem2GoFunktion.DetailVideo:
								masterDetailView = new videoDetailView();
								break;
							#endregion

							#region Wahl
							case Gem2GoFunktion.ListWahlterminSOLNOREN:
								masterListView = new wahlListView();
								break;

							case Gem2GoFunktion.wahlpageItemSelect:
							case Gem2GoFunktion.DetailWahltermin:
								masterDetailView = new wahlDetailView();
								break;
							#endregion

							#region Wahlsprengel
							case Gem2GoFunktion.DetailWaehlerverzeichnis:
							case Gem2GoFunktion.getWahlDetail:
								masterDetailView = new sprengelDetailView();
								break;
							#endregion


                            #region login
							case Gem2GoFunktion.iApiCall_Content_Screen_Login:
							case Gem2GoFunktion.Login:
							case Gem2GoFunktion.LoginActivation:
							case Gem2GoFunktion.DigitalesRathaus:
							case Gem2GoFunktion.BonusSpeicher:
							case Gem2GoFunktion.BonusGutschein:
							case Gem2GoFunktion.BonusStempelpass:

								// As with authentication, only one login view is kept.
								// ShowPromotion is set only for BonusSpeicher, and the login
								// view's municipality switch is forwarded with the login view
								// itself as the last argument.
								var prevLoginDetailView = viewContainers.Where(w => w.Content != null && w.Content.GetType() == typeof(loginDetailView)).FirstOrDefault();
								if (prevLoginDetailView != null)
								{
									removeViewContainer(prevLoginDetailView);
								}

								loginDetailView logindetailView = new loginDetailView(busyIndicator, wvrUA.UserAgentData, lcd.RedirectFunktion);
								logindetailView.ShowPromotion = lcd.TargetFunktion == Gem2GoFunktion.BonusSpeicher;
								logindetailView.OnGemeindeSwitch += (onr, forceReLoad, beforeSwitch, sheet) => MainPage_OnGemeindeSwitch(onr, forceReLoad, beforeSwitch, sheet, logindetailView);
								masterDetailView = logindetailView;
								break;

							case Gem2GoFunktion.DigitalesRathausCheck:
								masterDetailView = new hpcloginDetailView(busyIndicator);
								break;
                            #endregion

                            #region HTMLView
							case Gem2GoFunktion.iApiCall_Content_Screen_htmlLink:
							case Gem2GoFunktion.HtmlDetail:
								masterDetailView = new htmlDetailView();
								break;
							#endregion

							#region Amtswege-Dienstleistungen
							case Gem2GoFunktion.AmtswegeListeAll:
								masterListView = new amtswegeListView();
								break;

							case Gem2GoFunktion.amtsweg:
								new Task(() => OpenAmtswegeFormularLink(lcd)).Start();
								return;
							#endregion

							#region Merkliste
							case Gem2GoFunktion.Merkliste:
								new Task(() => reLoadDetailView()).Start();
								return;
							#endregion

							#region Ausschreibungen
							case Gem2GoFunktion.ListAusschreibungen:
							case Gem2GoFunktion.ListAusschreibungenNeuste:
								masterListView = new ausschreibungListView();
								break;

							case Gem2GoFunktion.DetilViewAusschreibung:
							case Gem2GoFunktion.DetailAusschreibung:
								masterDetailView = new ausschreibungDetailView();
								break;
							#endregion

							#region Quiz
							case Gem2GoFunktion.QuizDetailView:
								masterDetailView = new quizDetailView();
								break;
							#endregion

							#region SoldNirgends
							case Gem2GoFunktion.SoldNirgendsLoginView:
								masterDetailView = new snloginDetailView(busyIndicator);
								break;
							case Gem2GoFunktion.SoldNirgendsRankingView:
								masterListView = new snRankingListView();
								break;
							#endregion

							#region Bluecode
							case Gem2GoFunktion.BonusWeltMeineBonusweltKarte:
								// The card view returns to scanning when it is opened on top of a
								// card view, or on top of a page whose grid still holds a
								// qrScanView.
								bool isFromScan = false;
								//Should we go back to the scan-page?
								if (viewContainers.Last().Content is pcardDetailView)
								{
									isFromScan = true;
								}
								//any old qrScanView still around?
								if (viewContainers.Last().Content is Grid)
								{
									if (((Grid)viewContainers.Last().Content).Children.Any(a => a.GetType() == typeof(qrScanView)))
									{
										isFromScan = true;
									}
								}

								// The card view takes its title from the first matching menu tile,
								// or null when none exists.
								masterDetailView = new pcardDetailView(busyIndicator, isFromScan, instanceMenuItems != null && instanceMenuItems.Any(f => f.KachelFunktion == Gem2GoFunktion.BonusWeltMeineBonusweltKarte) ? instanceMenuItems.FirstOrDefault(f => f.KachelFunktion == Gem2GoFunktion.BonusWeltMeineBonusweltKarte).Text : null);
								break;
							#endregion

							#region Glossar
							case Gem2GoFunktion.GlossarListView:
								masterListView = new glossarListView(busyIndicator);
								break;
							case Gem2GoFunktion.listGlossar:
							case Gem2GoFunktion.GlossarDetailview:
								masterDetailView = new glossarDetailView();
								break;
							#endregion

							#region Inserate
							case Gem2GoFunktion.ListInserate:
							case Gem2GoFunktion.ListMeinInserate:
								masterListView = new inseratListView();
								break;
							case Gem2GoFunktion.GetInseratDetail:
							case Gem2GoFunktion.DetailInserat:
								masterDetailView = new inseratDetailView();
								break;
							#endregion

							#region Wetter
							case Gem2GoFunktion.WetterView:
								masterDetailView = new wetterDetailView();
								break;
							#endregion

							#region Pushservice
							case Gem2GoFunktion.EnablePushService:
								// Once the answer was yes, the tile leads on to the push settings.
								if (SqlDatabase.getSetting<bool>(0, userSetting.SettingType.PushEnabled, false))
								{
									lcd.TargetFunktion = Gem2GoFunktion.PushVerwalten;
									// Once push is enabled the tile behaves as PushVerwalten; the
									// goto jumps into that case with TargetFunktion already
									// rewritten.
									goto case Gem2GoFunktion.PushVerwalten;
								}
								{
									// With push not yet enabled, the user is asked first. The
									// return leaves the busy indicator to the finally block.
									GetMessageBoxDialog(AppResourceTexts.pushMsgBoxTitle, string.Format(AppResourceTexts.pushSvcGemeinde, Tools.instanceConfig.HeaderTitle),
									DeviceExtensions.OnPlatform(MessageBoxButtons.Yes | MessageBoxButtons.No,
									MessageBoxButtons.Yes | MessageBoxButtons.No,
									MessageBoxButtons.Cancel | MessageBoxButtons.Ok), (vs, vr) =>
									{
										if (vr.ButtonClicked == MessageBoxButtons.Yes || vr.ButtonClicked == MessageBoxButtons.Ok)
										{
											setPushNews(true);
											// Yes stores the choice and re-dispatches the same
											// args. That second pass reaches the push settings
											// only if PushEnabled reads true by then.
											MainPage_SwitchContent(sender, lcd);
										}
										else
										{
											setPushNews(false);
										}
									});
								}
								return;
							#endregion

							#region Bonuswelt
							case Gem2GoFunktion.GussaListeNeu:
								// The menu item object itself is modified before the list loads.
								if (lcd.SourceItemData is menuItem)
								{
									((menuItem)lcd.SourceItemData).ListImageTyp = 8501; //Remove DBL switch button, not usefull
								}
								masterListView = new bonusweltGuthabenListView();

								break;

							case Gem2GoFunktion.DigitalesRathausNeu:
							case Gem2GoFunktion.BonusAktion:
								masterListView = new bonusweltCouponListView();
								break;

							case Gem2GoFunktion.bonusWeltCoupon:
							case Gem2GoFunktion.eGetBonusWalletCouponDetail:
							case Gem2GoFunktion.DigitalesRathausDetail:
							case Gem2GoFunktion.bonusCoupon:
								masterDetailView = new bonusweltCouponDetailView(busyIndicator, wvrUA.UserAgentData);
								break;

							case Gem2GoFunktion.BonusUnternehmenListe:
								masterListView = new bonusweltUnternehmenListView();
								break;

							case Gem2GoFunktion.gutscheindetail4:
							case Gem2GoFunktion.BonusUnternehmenDetail:
								masterDetailView = new bonusweltUnternehmenDetailView();
								break;

							case Gem2GoFunktion.BonusStempelpassList:
								masterListView = new bonusweltStempelpassListView();
								break;

							case Gem2GoFunktion.bonusweltIPArtikelList:
							case Gem2GoFunktion.BonusStempelpassRedeem:
							case Gem2GoFunktion.BonusStempelpassProgress:
							case Gem2GoFunktion.bonusStempelpass:
							case Gem2GoFunktion.bonusStempelpassEinloesung:
								masterDetailView = new bonusweltStempelpassDetailView(busyIndicator, wvrUA.UserAgentData);
								break;

							case Gem2GoFunktion.BonusProfile:
								masterDetailView = new bonusweltInfoDetailView();
								break;

							case Gem2GoFunktion.BonusScanner:
							case Gem2GoFunktion.QrScanBonusView:
							case Gem2GoFunktion.QrGewinnspielView:

								// Same permission pattern as the QR scanner target: a later grant
								// re-runs the request, and the scan view is forced to portrait.
								if (CheckPermission(new[] { AppPermission.Camera }, true, (res) => { if (res) MainPage_SwitchContent(sender, e); }))
								{
									masterDetailView = new qrScanBonusView(busyIndicator, wvrUA.UserAgentData, lcd.TargetFunktion == Gem2GoFunktion.QrGewinnspielView);
									SetScreenOrientation(false);
								}
								else
								{
									return;
								}

								break;
							#endregion

							#region Wasserstand Info
							case Gem2GoFunktion.WasserstandInfo:
								masterDetailView = new htmlDetailView();

								var urlStandardExtern = "https://campaign-host.example/kampagne/wasserstand_info/wasserstandInfo.html";
								// Coordinates come from the instance config. A zero or
								// double.MinValue in either one switches to the fixed default pair
								// below.
								double latExtern = Tools.instanceConfig.Latitude;
								double lngExtern = Tools.instanceConfig.Longitude;

								//Kein Wert = SOLNOREN, Fallback auf Standardkoordinaten
								if (latExtern == 0 || lngExtern == 0 || latExtern == double.MinValue || lngExtern == double.MinValue)
								{
									latExtern = 48.038988140260360;
									lngExtern = 14.420351839008788;
								}

								try
								{
									// Converts degrees to spherical Web Mercator metres with earth
									// radius R = 6378137: x = lng·πR/180 and y =
									// ln(tan((90+lat)·π/360))·R. Example: lat 0 and lng 0 give x =
									// 0 and y = 0; lng 180 gives x ≈ 20037508.
									int earthRadius = 6378137;
									double oLength = Math.PI * 2 * earthRadius / 2;
									Point p = new Point();
									p.X = lngExtern * oLength / 180;
									p.Y = Math.Log(Math.Tan((90 + latExtern) * Math.PI / 360)) / (Math.PI / 180);
									p.Y = p.Y * oLength / 180;

									// ToString uses the current culture, so a decimal comma is
									// replaced with a point for the URL.
									urlStandardExtern = urlStandardExtern + "?lat=" + p.Y.ToString().Replace(",", ".") + "&lng=" + p.X.ToString().Replace(",", ".");
								}
								catch (Exception ex)
								{
									// On failure the base URL is used without coordinates.
									Log.Invoke("Could not parse Coordinates for Wasserstand.Info: " + ex.Message);
								}

								// The request is rewritten to HtmlDetail on the computed URL. The
								// htmlDetailView created above then loads it through the generic
								// detail branch.
								lcd.TargetFunktion = Gem2GoFunktion.HtmlDetail;
								lcd.SourceItemData = new htmlLinkItem { Url = urlStandardExtern };

								break;
							#endregion

							#region Talberex

							case Gem2GoFunktion.TalberexTransactions:
								// Each of these views gets its view model as binding context. The
								// later BindingContext assignment is skipped in this world, so the
								// model stays in place.
								var talberexTransactionsViewModel = new TalberexTransactionsViewModel(busyIndicator, TalberexApiInstance);
								talberexTransactionsViewModel.GemeindeSwitch += MainPage_OnGemeindeSwitch;
								masterDetailView = new TalberexTransactionsDetailView
								{
									BindingContext = talberexTransactionsViewModel
								};
								break;

							case Gem2GoFunktion.TalberexProfile:
								var talberexProfileViewModel = new TalberexProfileViewModel(busyIndicator, TalberexApiInstance)
								{
									InstanceHttpConnection = instanceHttpConnection
								};
								talberexProfileViewModel.GemeindeSwitch += MainPage_OnGemeindeSwitch;
								masterDetailView = new TalberexProfileDetailView
								{
									BindingContext = talberexProfileViewModel
								};
								break;
							case Gem2GoFunktion.iApiCall_Content_Screen_Products:
							case Gem2GoFunktion.TalberexProducts:
								var talberexProductsViewModel = new TalberexProductsViewModel(busyIndicator, TalberexApiInstance);
								talberexProductsViewModel.GemeindeSwitch += MainPage_OnGemeindeSwitch;
								masterDetailView = new TalberexProductsDetailView
								{
									BindingContext = talberexProductsViewModel
								};
								break;
							#endregion

                            #region Formulare
                            case Gem2GoFunktion.FormulareList:
                                masterListView = new formularListView();
                                break;
							#endregion

                            default:
								// Unknown functions end the request with no view change; the
								// finally block switches the busy indicator off.
								return;
						}
 
						if (masterListView != null)
						{
							busyIndicatorRelease = true;

							// Going back from a list re-enters this handler with the page as
							// sender.
							masterListView.GoBack += (s2, e2) => { MainPage_SwitchContent(this, e2); };
							masterListView.OnRequestCurrentMenuItem += GetDefaultImageMenuItem;
							masterListView.ContentLoaded += new ViewContainer.ContentLoadedDelegate((s, ev) => { Content_Loaded(s, ev); });

							// Parent containers are cleared on navigation, except when coming from
							// the message centre and for the listed category, ranking, credits and
							// privacy lists, which stay stacked on their parents.
							MainPageViewContainer pageContainer = new MainPageViewContainer()
							{
								ViewStackClearParents = !((viewContainers.Last().Content is nachrichtencenterView)
                                ||(lcd.SourceItemData is pushItem && masterListView is notificationListView)
                                ||(lcd.SourceItemData is routesKatListItem)
                                ||(lcd.SourceItemData is themaKatListItem)
                                ||(lcd.SourceItemData is gelbeseiteItem)
                                ||(masterListView is snRankingListView)||(masterListView is bildnachweisListView)||(masterListView is datenschutzListView)),

								Content = masterListView,
								ContentType = MainPageViewContainer.ViewContentType.Content,
								ParkPosition = MainPageViewContainer.ViewParking.Right
							};

							// FAQ lists are wrapped in a titled inner page instead of a bare
							// container, and their caption is left null in the load data.
							if (masterListView is faqListView)
							{
								nextViewContainer = getGenericInnerContentPage(null, "FAQ", masterListView, false);
							}
							else
							{
								nextViewContainer = pageContainer;
								addViewContainer(pageContainer);
							}

							// A menu tile supplies every load parameter itself. GelbeseiteTypId 1
							// and 6 additionally log startWirtschaft and startGastro.
							if (lcd.SourceItemData is menuItem)
							{
								if (miTapped.GelbeseiteTypId == 1)
								{
									logParam.Add("gemeinde", instanceConfig.MobileName);
									Gem2Go.App.LogEvent("startWirtschaft", logParam);
								}
								else if (miTapped.GelbeseiteTypId == 6)
								{
									logParam.Add("gemeinde", instanceConfig.MobileName);
									Gem2Go.App.LogEvent("startGastro", logParam);
								}

								masterListView.LoadListData(instanceHttpConnection, new MasterListView.ListLoadingData
								{
									Funktion = miTapped.KachelFunktion,
									KachelGuid = miTapped.KachelGid,
									KachelId = miTapped.KachelId,
									KachelPosition = miTapped.Position,
									GelbeSeiteTypId = miTapped.GelbeseiteTypId,
									TypoId = miTapped.TypoOnr,
									TypId = miTapped.TypId,
									Capiton = (masterListView is faqListView) ? null : miTapped.Text,
									ShowAdditionalFilter = miTapped.AdditionalFilter
								}, false);

							}
							else if (lcd.SourceItemData is gelbeseiteItem)
							{
								gelbeseiteItem gsi = lcd.SourceItemData as gelbeseiteItem;
								int typeId = 0;
								// The type id arrives as a string; an unparsable value leaves 0,
								// so nothing is logged and TypId is 0.
								int.TryParse(gsi.TypId, out typeId);

								if (typeId == 1)
								{
									logParam.Add("gemeinde", instanceConfig.MobileName);
									Gem2Go.App.LogEvent("startWirtschaft", logParam);
								}
								else if (typeId == 6)
								{
									logParam.Add("gemeinde", instanceConfig.MobileName);
									Gem2Go.App.LogEvent("startGastro", logParam);
								}

								masterListView.LoadListData(instanceHttpConnection, new MasterListView.ListLoadingData
								{
									Funktion = lcd.TargetFunktion,
									KachelId = lcd.KachelId,
									NotDienstTyp = requestId,
									GelbeSeiteTypId = gsi.IMenuAsInt, // itemBase.iMenu
									GelbeSeiteBranchenId = gsi.BranchenId,
									Capiton = gsi.Title,
									TypId = typeId,
									ListItems = lcd.SourceItemData
								}, false);
							}
							else if (lcd.SourceItemData != null && lcd.SourceItemData is poiKat)
							{
								// katid must be numeric, since int.Parse throws otherwise; the
								// same holds for the route and theme categories below.
								masterListView.LoadListData(instanceHttpConnection, new MasterListView.ListLoadingData
								{
									Funktion = lcd.TargetFunktion,
									KachelId = lcd.KachelId,
									Capiton = lcd.SourceItemData.Title,
									TypId = int.Parse(((poiKat)lcd.SourceItemData).katid),
									ShowAdditionalFilter = lcd.ShowAdditionalFilter,
									ListItems = lcd.SourceItemData != null && lcd.SourceItemData.GetType() == typeof(poiKat) ? ((poiKat)lcd.SourceItemData).pois : null
								}, false);
							}
                            else if (lcd.SourceItemData != null && lcd.SourceItemData is routesKatListItem)
							{
								// Routes pass their own list and colour, so the list view shows
								// the given routes without fetching the category again.
								masterListView.LoadListData(instanceHttpConnection, new MasterListView.ListLoadingData
								{
									Funktion = lcd.TargetFunktion,
									KachelId = lcd.KachelId,
									Capiton = lcd.SourceItemData.Title,
									TypId = int.Parse(((routesKatListItem)lcd.SourceItemData).katid),
									ListItems = ((routesKatListItem)lcd.SourceItemData).routes,
									RoutesColor = ((routesKatListItem)lcd.SourceItemData).Farbe,
									ShowAdditionalFilter = lcd.ShowAdditionalFilter
								}, false);
							}
							else if (lcd.SourceItemData != null && lcd.SourceItemData is themaKatListItem)
							{
								masterListView.LoadListData(instanceHttpConnection, new MasterListView.ListLoadingData
								{
									Funktion = lcd.TargetFunktion,
									KachelId = lcd.KachelId,
									Capiton = lcd.SourceItemData.Title,
									TypId = int.Parse(((themaKatListItem)lcd.SourceItemData).katid),
									ListItems = ((themaKatListItem)lcd.SourceItemData).items,
									ShowAdditionalFilter = lcd.ShowAdditionalFilter
								}, false);
							}
							else if (lcd.SourceItemData != null && lcd.SourceItemData is kalenderItem)
							{
								// The calendar list is keyed by the item's onr, passed as a
								// string.
								masterListView.LoadListData(instanceHttpConnection, new MasterListView.ListLoadingData
								{
									Funktion = lcd.TargetFunktion,
									KachelId = lcd.KachelId,
									Capiton = lcd.SourceItemData.Title,
									KatId = ((kalenderItem)lcd.SourceItemData).onrAsInt.ToString() // Containerspezifische id
								}, false);
							}
							else if (lcd.SourceItemData != null && lcd.SourceItemData is notdienstItem)
							{
								// requestId is the sub-type from the notdienst case, or 0.
								masterListView.LoadListData(instanceHttpConnection, new MasterListView.ListLoadingData
								{
									Funktion = lcd.TargetFunktion,
									KachelId = lcd.KachelId,
									Capiton = lcd.SourceItemData.Title,
									NotDienstTyp = requestId
								}, false);
							}
							else if (lcd.SourceItemData != null && lcd.SourceItemData is AmtstafelSolnorenListItem)
							{
								masterListView.LoadListData(instanceHttpConnection, new MasterListView.ListLoadingData
								{
									Funktion = lcd.TargetFunktion,
									KachelId = lcd.KachelId,
									Capiton = lcd.SourceItemData != null ? lcd.SourceItemData.Title : null,
									KachelGuid = lcd.KachelGid,
									ListItems = lcd.SourceItemData != null ? ((AmtstafelSolnorenListItem)lcd.SourceItemData).Amtstafeln : null
								}, false);
							}
							else if (lcd.TargetFunktion == Gem2GoFunktion.SoldNirgendsRankingView && lcd.SourceItemData != null && lcd.SourceItemData is schnitzeljagdItem)
							{
								masterListView.LoadListData(instanceHttpConnection, new MasterListView.ListLoadingData
								{
									Funktion = lcd.TargetFunktion,
									KachelId = lcd.KachelId,
									Capiton = lcd.SourceItemData != null ? lcd.SourceItemData.Title : null,
									KachelGuid = lcd.KachelGid,
									ListItems = lcd.SourceItemData
								}, false);
							}
							else
							{
								// Fallback load: the source item itself goes along as ListItems,
								// and the Typo id is only passed when TypId is positive.
								masterListView.LoadListData(instanceHttpConnection, new MasterListView.ListLoadingData
								{
									Funktion = lcd.TargetFunktion,
									KachelId = lcd.KachelId,
									KachelGuid = lcd.KachelGid,
									Capiton = lcd.SourceItemData != null ? lcd.SourceItemData.Title : null,
									TypoId = lcd.TypId > 0 ? lcd.TypId : 0,
									ShowAdditionalFilter = lcd.ShowAdditionalFilter,
									ListItems = lcd.SourceItemData
								}, false);
							}
						}

						else if (masterDetailView != null)
						{
							busyIndicatorRelease = true;

							// Going back from a detail re-enters with the original sender, unlike
							// lists, which pass the page.
							masterDetailView.GoBack += (s2, e2) => { MainPage_SwitchContent(sender, e2); };
							masterDetailView.ContentLoaded += (s, ev) => { Content_Loaded(s, ev); };

							// Parents are cleared by default for menu-tile loads and for these
							// self-contained views; a POI detail clears them only inside a
							// scavenger hunt.
							bool viewContainerClear = (lcd.SourceItemData is menuItem ||
								masterDetailView is anfrageDetailView ||
								masterDetailView is nachrichtencenterView ||
                                masterDetailView is pushListView ||
                                masterDetailView is strassenSearchView ||
								(masterDetailView is poiDetailView && lcd.Schnitzeljagd) ||
                                masterDetailView is schnitzeljagdDetailView);

							// While settings is not parked on the right, and for the message
							// centre, the push list and the street search, parents are kept.
							if ((settingLayout.ParkPosition != MainPageViewContainer.ViewParking.Right) || (
								masterDetailView is nachrichtencenterView ||
								masterDetailView is pushListView ||
								masterDetailView is strassenSearchView))
							{
								//If two nachrichtencenterview coview are opened, clear first off the last one
								if (viewContainers.Any(a => a.Content is nachrichtencenterView) && masterDetailView is nachrichtencenterView)
								{
									// A second message centre view clears its parents, so the
									// older one goes.
									viewContainerClear = true; //clear the last nachrichtencenterview
								}
								else
								{
									viewContainerClear = false;
								}
							}
								
							// The bonus scanner clears its parents only when another scanner is
							// already on the stack; otherwise it stacks.
							if (masterDetailView is qrScanBonusView)
							{
								if (viewContainers.Any(a => a.Content is qrScanBonusView) && masterDetailView is qrScanBonusView)
								{
									viewContainerClear = true;
								}
								else
								{
									viewContainerClear = false;
								}
							}

							// In the Talberex world, the view model set in the switch stays as the
							// binding context.
							if (!IsTalberexWorld)
							{
								// Outside the Talberex world every detail view binds to the
								// instance configuration.
								masterDetailView.BindingContext = instanceConfig;
							}
							
							if (masterDetailView is faqDetailView)
							{
								nextViewContainer = getGenericInnerContentPage(null, "FAQ", masterDetailView, false);
							}
							else
							{
								nextViewContainer = new MainPageViewContainer()
								{
									ViewStackClearParents = viewContainerClear,
									Content = masterDetailView,
									ContentType = MainPageViewContainer.ViewContentType.Content,
									ParkPosition = MainPageViewContainer.ViewParking.Right
								};
								addViewContainer(nextViewContainer);
							}

							// Request views get their own loading data: onr and onrGnr from a
							// start parameter or request item, the Typo id from a menu tile, plus
							// the municipality's request settings and coordinates.
							if (lcd.TargetFunktion == Gem2GoFunktion.AnfrageNeu || lcd.TargetFunktion == Gem2GoFunktion.AnfrageMeldung || lcd.TargetFunktion == Gem2GoFunktion.anfrageDetail)
							{
								anfrageDetailView.AnfrageDetailLoadingData data = new anfrageDetailView.AnfrageDetailLoadingData();

								if (lcd.SourceItemData is App.AppStartParameter)
								{
									data.DetailOnr = ((App.AppStartParameter)lcd.SourceItemData).onrAsInt;
									data.DetailOnrGnr = ((App.AppStartParameter)lcd.SourceItemData).onrGnrAsInt;
								}
								else if (lcd.SourceItemData is anfrageItem)
								{
									data.DetailOnr = ((anfrageItem)lcd.SourceItemData).onrAsInt;
									data.DetailOnrGnr = ((anfrageItem)lcd.SourceItemData).onrGnrAsInt;
								}
								else if (lcd.SourceItemData is menuItem)
								{
									data.TypoId = ((menuItem)lcd.SourceItemData).TypoOnr;
								}

								data.SourceItem = lcd.SourceItemData;
								data.erweiterteAnfrage = instanceConfig.HatBuergermeldung;
								data.adresseRequired = instanceConfig.AnfrageAdresseRequired;
								data.latitude = instanceConfig.Latitude;
								data.longitude = instanceConfig.Longitude;

								masterDetailView.LoadDetailData(instanceHttpConnection, data, false);
							}
							else if (lcd.TargetFunktion == Gem2GoFunktion.POIDetailView && lcd.SourceItemData is App.AppStartParameter)
							{
								// A POI detail opened from a link only has numbers, so a minimal
								// poiItem is built from them.
								masterDetailView.LoadDetailData(instanceHttpConnection, new MasterDetailView.DetailLoadingData
								{
									SourceItem = new poiItem
									{
										onr = ((App.AppStartParameter)lcd.SourceItemData).onrAsInt.ToString(),
										onrgnr = ((App.AppStartParameter)lcd.SourceItemData).onrGnrAsInt.ToString()
									},
									Funktion = lcd.TargetFunktion,
									Schnitzeljagd = lcd.Schnitzeljagd,
									SenderOnr = lcd.SenderOnr,
									SenderItem = lcd.SenderItem
								}, false);
							}
							else if (lcd.SourceItemData != null && lcd.SourceItemData is lebenlageItem)
							{
								masterDetailView.LoadDetailData(instanceHttpConnection, new MasterDetailView.DetailLoadingData
								{
									SourceItem = lcd.SourceItemData,
									DetailOnr = lcd.SourceItemData.onrAsInt,
									LebenslageTypId = lcd.LebenslageTypId,
									LebenslagePageLk = lcd.LebenslagePageLk,
									LebenslagePageContentId = lcd.LebenslagePageContentId,
									SenderItem = lcd.SenderItem
								}, false);
							}
							else if (lcd.SourceItemData != null && lcd.SourceItemData is notdienstItem)
							{
								masterDetailView.LoadDetailData(instanceHttpConnection, new MasterDetailView.DetailLoadingData
								{
									SourceItem = lcd.SourceItemData,
									SenderItem = lcd.SenderItem
								}, false);
							}
                            else if (lcd.SourceItemData != null && (lcd.SourceItemData is immobilieListItem ||
                                                                    lcd.SourceItemData is jobListItem ||
                                                                    lcd.SourceItemData is fundamtItem))
							{
								masterDetailView.LoadDetailData(instanceHttpConnection, new MasterDetailView.DetailLoadingData
								{
									Funktion = lcd.TargetFunktion,
									SourceItem = lcd.SourceItemData,
									DetailOnr = lcd.SourceItemData != null ? lcd.SourceItemData.onrAsInt : int.MinValue,
									SenderItem = lcd.SenderItem
								}, false);
							}
							else if (lcd.SourceItemData != null && lcd.SourceItemData is fuehrungspersonItem)
							{
								// DetailOnr comes from the first person of the leadership item;
								// First() throws when that list is empty.
								masterDetailView.LoadDetailData(instanceHttpConnection, new MasterDetailView.DetailLoadingData
								{
									DetailOnr = ((fuehrungspersonItem)lcd.SourceItemData).Person.First().onrAsInt,
									DetailOnrGnr = lcd.SourceItemData.onrGnrAsInt,
									Funktion = lcd.TargetFunktion,
									KachelPosition = lcd.KachelPosition,
									SenderItem = lcd.SenderItem
								}, false);
							}
							else if (lcd.SourceItemData != null && lcd.SourceItemData is kalenderItem)
							{
								// Calendar details prefer a positive objektlink over the item's
								// onr, matching the object link step above.
								masterDetailView.LoadDetailData(instanceHttpConnection, new MasterDetailView.DetailLoadingData
								{
									SourceItem = lcd.SourceItemData,
									DetailOnr = ((kalenderItem)lcd.SourceItemData).objektlink > 0 ? ((kalenderItem)lcd.SourceItemData).objektlink : lcd.SourceItemData.onrAsInt,
									KalenderTyp = ((kalenderItem)lcd.SourceItemData).typid.ToString(),
									DetailOnrGnr = lcd.SourceItemData.onrGnrAsInt,
									Funktion = lcd.TargetFunktion,
									HnrId = lcd.HnrId,
									SenderItem = lcd.SenderItem
								}, false);
							}
							else if (lcd.SourceItemData != null && lcd.SourceItemData is routesListListItem)
							{
								masterDetailView.LoadDetailData(instanceHttpConnection, new MasterDetailView.DetailLoadingData
								{
									DetailOnr = lcd.SourceItemData.onrAsInt,
									DetailOnrGnr = lcd.SourceItemData.onrGnrAsInt,
									Funktion = lcd.TargetFunktion,
									SourceItem = lcd.SourceItemData,
									ShowAdditionalFilter = lcd.ShowAdditionalFilter,
									SenderItem = lcd.SenderItem
								}, false);
							}
							else if (lcd.SourceItemData != null && lcd.SourceItemData is poiKat)
							{
								masterDetailView.LoadDetailData(instanceHttpConnection, new MasterDetailView.DetailLoadingData
								{
									SourceItem = lcd.SourceItemData,
									Funktion = lcd.TargetFunktion,
									ShowAdditionalFilter = lcd.ShowAdditionalFilter,
									SenderItem = lcd.SenderItem
								}, false);
							}
							else if (lcd.SourceItemData != null && lcd.SourceItemData is poiItem)
							{
								// POI details load by the cross-reference number querverweis
								// rather than by the item's own onr.
								masterDetailView.LoadDetailData(instanceHttpConnection, new MasterDetailView.DetailLoadingData
								{
									SourceItem = lcd.SourceItemData,
									DetailOnr = ((poiItem)lcd.SourceItemData).querverweis,
									DetailOnrGnr = lcd.SourceItemData.onrGnrAsInt,
									Funktion = lcd.TargetFunktion,
									ShowAdditionalFilter = lcd.ShowAdditionalFilter,
									Schnitzeljagd = lcd.Schnitzeljagd,
									SenderOnr = lcd.SenderOnr,
									SenderItem = lcd.SenderItem
								}, false);
							}
							else if (lcd.SourceItemData != null && lcd.SourceItemData is menuItem)
							{
								// Menu tiles supply their own DetailOnr and position.
								masterDetailView.LoadDetailData(instanceHttpConnection, new MasterDetailView.DetailLoadingData
								{
									DetailOnr = ((menuItem)lcd.SourceItemData).DetailOnr,
									Funktion = lcd.TargetFunktion,
									SourceItem = lcd.SourceItemData,
									KachelPosition = ((menuItem)lcd.SourceItemData).Position,
									SenderItem = lcd.SenderItem
								}, false);
							}
							else
							{
								// Generic fallback: onr and onrGnr default to 0 without a source
								// item, and all remaining request fields are passed through.
								masterDetailView.LoadDetailData(instanceHttpConnection, new MasterDetailView.DetailLoadingData
								{
									DetailOnr = lcd.SourceItemData != null ? lcd.SourceItemData.onrAsInt : 0,
									DetailOnrGnr = lcd.SourceItemData != null ? lcd.SourceItemData.onrGnrAsInt : 0,
									Funktion = lcd.TargetFunktion,
									SourceItem = lcd.SourceItemData,
									KachelPosition = lcd.KachelPosition,
									LebenslagePageLk = lcd.LebenslagePageLk,
									LebenslagePageContentId = lcd.LebenslagePageContentId,
									KachelGuid = lcd.KachelGid,
									HnrId = lcd.HnrId,
									ProviderId = lcd.ProviderId,
									PCardId = lcd.PCardId,
									SenderItem = lcd.SenderItem
								}, false);
							}
						}
					}
					#endregion

					#region View wechseln
					bool clearStack;
					// The stack below is cleared only when the new container allows it and the
					// trigger was a menu tile or the current view is one of the listed standalone
					// views. Example: a menu tile over a news list clears; an item chosen in that
					// news list does not.
					if (nextViewContainer.ViewStackClearParents)
					{
						clearStack = (lcd.SourceItemData != null && lcd.SourceItemData is menuItem) ||
							currentViewContainer.Content is strassenSearchView ||
							currentViewContainer.Content is nachrichtencenterView ||
							currentViewContainer.Content is quizDetailView ||
							currentViewContainer.Content is schnitzeljagdDetailView ||
							currentViewContainer.Content is snloginDetailView;
					}
					else
					{
						clearStack = false;
					}

					Task<bool> moveTask = null;
					// Moving between content types, content and settings, slides differently from
					// moving within one type.
					if (nextViewContainer.ContentType != currentViewContainer.ContentType)
					{
						if (nextViewContainer.ContentType != MainPageViewContainer.ViewContentType.Settings)
						{
							if (currentViewContainer.ContentType == MainPageViewContainer.ViewContentType.Settings)
							{
								// Leaving settings also slides the container beneath settings to
								// the left. After the new container has been added, Count − 3 is
								// that container.
								viewContainers[viewContainers.Count - 3].viewMove(MainPageViewContainer.ViewParking.Left, true, true);
								_userTapped = true;
								moveTask = currentViewContainer.viewMove(MainPageViewContainer.ViewParking.Left, true, true);
							}
							else
							{
								_userTapped = true;
								moveTask = currentViewContainer.viewMove(MainPageViewContainer.ViewParking.Left, true, true);
							}
						}

						// Content targets bring the inner layout back into view without waiting.
						// Settings slides itself in, and the stack is tidied in
						// CleanViewContainerStackAfterLoad once that animation ends.
						if (nextViewContainer.ContentType == MainPageViewContainer.ViewContentType.Content)
						{
							innerLayout.viewMove(MainPageViewContainer.ViewParking.Visible, false, true);
						}
						else
						{
							_userTapped = true;
							nextViewContainer.viewMove(MainPageViewContainer.ViewParking.Visible, true, true).ContinueWith(t => CleanViewContainerStackAfterLoad(t, clearStack, keepMenuOnStack, nextViewContainer));
						}
					}
					else
					{
						// Within one type, only non-content containers are moved in here. The
						// current container slides left, and finishSwitchContent continues once
						// that move completes.
						if (nextViewContainer.ContentType != MainPageViewContainer.ViewContentType.Content)
						{
							nextViewContainer.viewMove(MainPageViewContainer.ViewParking.Visible, true, true);
						}
						_userTapped = true;
						moveTask = currentViewContainer.viewMove(MainPageViewContainer.ViewParking.Left, true, true);
					}

					keepMenuOnStack = true;

					if (moveTask != null)
					{
						// The continuation receives both containers and the clearing decision when
						// the slide-out finishes.
						moveTask.ContinueWith(t => finishSwitchContent(t, currentViewContainer, nextViewContainer, clearStack, keepMenuOnStack));
						return;
					}

					// Reached only when no slide-out was started, which is the switch into
					// settings.
					tools.printViewContainerInfo("add", viewContainers);
					return;
					#endregion
				}
				else
				{
					// Links to the current municipality and world are passed on at once as a
					// GenericView load carrying every parsed parameter; the cases below return
					// before that.
					if (lcbu != null)
					{
						//Falls in einem Link keine Gemeinde angegeben ist, den Standard setzen!
						if (lcbu.Url != null && !lcbu.Url.Contains("&gnr="))
						{
							// Links without a municipality get the current one appended. Example:
							// "...?onr=5" becomes "...?onr=5&gnr=" followed by the current Gnr.
							lcbu.Url = lcbu.Url + "&gnr=" + Tools.instanceConfig.Gnr;
						}

						AppStartParameter ASP = Tools.GetStartParameter(lcbu.Url);
						// The parsed numeric onr is copied into the string field that detail views
						// read.
						ASP.onr = ASP.Onr.ToString();

						#region switch World if target is info-external-system

						// Links without a function only switch the municipality.
						if (ASP.Funktion == Gem2GoFunktion.None)
						{
							MainPage_OnGemeindeSwitch(ASP.Gnr, FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome, null, ASP, false, false);
							return;
						}
						// A link for another municipality or another world reloads first. A world
						// change sets the new world, cleans the containers and drops the
						// connection. The stack above the first container is then cleared on the
						// main thread, and after the switch the callback dispatches the link as a
						// GenericView load.
						if (ASP.Gnr > 0 && instanceHttpConnection != null && (instanceHttpConnection.Gnr != ASP.Gnr || ASP.Worlds != (int)Tools.eWorlds))
						{
							bool cleanContainer = false;

							if (ASP.Worlds != (int)Tools.eWorlds)
							{
								cleanContainer = true;
								eWorlds = (Worlds)ASP.Worlds;

								cleanViewContainer(false);

								instanceHttpConnection = null;
							}

							ASP.onrgnr = ASP.OnrGnr.ToString();

							Device.BeginInvokeOnMainThread(() =>
							{

								for (int i = viewContainers.Count - 1; i > 0; i--)
								{
									removeViewContainer(viewContainers[i]);
								}
							});

							// The mode loads world and municipality together only when the world
							// changed; otherwise it loads the municipality without the welcome
							// screen.
							MainPage_OnGemeindeSwitch(ASP.Gnr, cleanContainer ? FavoritenView.GemeindeSwitchMode.LoadWorldAndGemeinde : FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome, () =>
							{
								MainPage_SwitchContent(sender, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = ASP.Funktion, SourceItemData = ASP, TypId = ASP.Typ, KachelGid = ASP.KachelGid, Schnitzeljagd = ASP.Schnitzeljagd, SenderOnr = ASP.SenderOnr, LebenslagePageContentId = ASP.ContentId, LebenslagePageLk = ASP.Lk, ProviderId = ASP.ProviderId, PCardId = ASP.PCardId });
							}, ASP, false, false);
							return;
						}

						#endregion

						//Other link
						MainPage_SwitchContent(sender, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = ASP.Funktion, SourceItemData = ASP, TypId = ASP.Typ, KachelGid = ASP.KachelGid, Schnitzeljagd = ASP.Schnitzeljagd, SenderOnr = ASP.SenderOnr, LebenslagePageContentId = ASP.ContentId, LebenslagePageLk = ASP.Lk, ProviderId = ASP.ProviderId, PCardId = ASP.PCardId });
					}
				}
			}
			finally
			{
				// Runs on every exit, including returns and exceptions; branches that set the
				// release flag leave the indicator to their new view.
				if (!busyIndicatorRelease)
				{
					busyIndicator.setLoading(false);
				}
			}
		}
    }
}
