/*
 * Builds and shows two bottom sheets on the main page: a coloured info sheet for short notices,
 * and a world menu for switching to other content worlds. ShowBottomInfoSheet puts a notice into
 * the shared bottomInfoSheet and sizes it only after its content grid has been measured, then
 * opens it. SetBottomSheetContent rebuilds the bottomSheetWorld menu from the current world and
 * instance configuration and sizes it from its item count. ReloadBottomSheetContent waits until
 * that sheet has finished closing before rebuilding it. Taps on world items change Tools.eWorlds,
 * unload the view containers and reload the current municipality.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Resources;
using FFImageLoading;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using gem2go.data;
using Gem2Go.Contracts.Api;
using Gem2Go.Api.TalberexMobileApi;
using MvvmHelpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RedCorners.Forms;
using RedCorners.Layouts;
using Sharpnado.Shades;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Switch = Xamarin.Forms.Switch;


namespace Gem2Go.views
{
	public partial class MainPage : ContentPage
	{
		/// <summary>
		/// Creates the info sheet and places it in row 2 of the main layout grid, but only when
		/// IsBottomInfoSheetAvailable is false, so later calls reuse the existing sheet.
		/// </summary>
		private void AddBottomInfoSheetMenu()
		{
			if (!IsBottomInfoSheetAvailable)
			{
				bottomInfoSheet = new BottomSheetMenu();
				// When the user pans the sheet closed, its content is dropped and voice-over is
				// restored, undoing the accessibility hiding done when it opened.
				bottomInfoSheet.OnPanClosed += delegate
				{
					bottomInfoSheet.SheetContent = null;
					EnableVoiceOver();
				};

				((Grid) mainLayout.Content).Children.Add(bottomInfoSheet, 0, 2);
			}
		}

		/// <summary>
		/// Needs bottomInfoSheet to exist already, because the sheet's padding and background are
		/// read and set before any content is attached.
		/// </summary>
		private void ShowBottomInfoSheet(object sender, LoadBottomInfoSheetEventArgs sheetItem)
		{
			if (sheetItem == null)
			{
				return;
			}

			// A notice with no text and no extra content means the sheet should close. With no
			// sheet yet, there is nothing to close and it returns.
			if (string.IsNullOrEmpty(sheetItem.Meldung) && sheetItem.Content == null)
			{
				if (!IsBottomInfoSheetAvailable)
				{
					return;
				}

				bottomInfoSheet.CloseSheet();
				EnableVoiceOver();
				return;
			}

			// Negative means the content grid has not been measured yet; the height handler below
			// and the fallback at the end both check for this.
			var gridHeight = -1d;

			var slBottomInfoSheet = new StackLayout
			{
				Spacing = 0
			};

			// shows bar on top of bottom sheet
			Grid gBottomInfoSheetBar = new Grid
			{
				Padding = new Thickness(0, 0, 0, bottomInfoSheet.SheetPadding.Top)
			};
			// A 40 by 5 bar with a corner radius of 2.5, half its height, which draws the rounded
			// grab handle.
			var boxViewBar = new BoxView
			{
				CornerRadius = 2.5,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start,
				HeightRequest = 5,
				WidthRequest = 40,
			};
			boxViewBar.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("White"));
			gBottomInfoSheetBar.Children.Add(boxViewBar);

			slBottomInfoSheet.Children.Add(gBottomInfoSheetBar);

			var scrollViewInnerBottomInfoSheet = new ScrollView();

			// The bottom padding, 20 on Android and 60 elsewhere, must match the value added into
			// sheetSpacing below, or the computed sheet height will be off by the difference.
			var slInnerBottomInfoSheet = new StackLayout
			{
				Spacing = 0,
				Padding = new Thickness(0, 0, 0, Device.RuntimePlatform == Device.Android ? 20 : 60)
			};

			scrollViewInnerBottomInfoSheet.Content = slInnerBottomInfoSheet;

			// colour background of info sheet according to sheetItem.EStatus
			switch (sheetItem.EStatus)
			{
				// Green and Lila get their own theme colours; any other status falls through to
				// the red action colour.
				case LoadBottomInfoSheetEventArgs.Status.Green:
					bottomInfoSheet.sheet.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusActionGreen")); 
					
					break;
				case LoadBottomInfoSheetEventArgs.Status.Lila:
					bottomInfoSheet.sheet.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusWeltMainColor"));
					
					break;
				default:
					bottomInfoSheet.sheet.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusActionRed"));

					break;
			}

			// needed for BottomSheet Height calculation
			var sheetSpacing = gBottomInfoSheetBar.Padding.VerticalThickness
			                   + bottomInfoSheet.SheetPadding.VerticalThickness
			                   + 5 // Boxview Height as defined in gBottomInfoSheetBar
			                   + (Device.RuntimePlatform == Device.Android ? 20 : 60); // as defined in slInnerBottomInfoSheet					

			// Column 0 takes the remaining width for the message text and column 1 sizes to the
			// icon. Optional content gets a second row.
			var gInhalt = new Grid
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ColumnDefinitions =
				{
					new ColumnDefinition {Width = GridLength.Star},
					new ColumnDefinition {Width = GridLength.Auto}
				},
				RowDefinitions =
				{
					new RowDefinition {Height = GridLength.Auto}
				},
				Padding = new Thickness(
					LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
					LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
					LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
					LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)
				)
			};

			// Sizes and opens the sheet once the grid has a real height. After a non-negative
			// height is stored in gridHeight, later Height changes return early, so the sheet
			// opens once per call. Example: grid height 120, bar padding 10, sheet padding 20,
			// handle 5 and Android padding 20 give 120 + 55 = 175, capped at the container height
			// minus one BottomSheetBar height.
			gInhalt.PropertyChanged += delegate(object s, PropertyChangedEventArgs ev)
			{
				if (!(ev.PropertyName == HeightProperty.PropertyName && gridHeight < 0 && bottomInfoSheet.HasContent))
				{
					return;
				}

				gridHeight = gInhalt.Height;

				if (slInnerBottomInfoSheet.Children.Count > 0 && gridHeight > 0)
				{
					bottomInfoSheet.SheetHeight = gridHeight + sheetSpacing;
					if (bottomInfoSheet.SheetHeight >
					    LayoutSettings.appContainerHeightCurrent - 1 *
					    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.BottomSheetBar))
					{
						bottomInfoSheet.SheetHeight = LayoutSettings.appContainerHeightCurrent - 1 *
							LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.BottomSheetBar);
					}
				}
				else
				{
					bottomInfoSheet.SheetContent = null;
				}

				// hide the map for accessibility
				var vc = from v in viewContainers
					where v.ParkPosition == MainPageViewContainer.ViewParking.Visible
					select v;

				// Visible containers are hidden from accessibility and any map among them is
				// disabled while the sheet is open.
				foreach (var viewContainer in vc)
				{
					viewContainer.RemoveAccessibility = true;
					if (viewContainer.Content is mapView)
					{
						((mapView)viewContainer.Content).DisableMap();
					}
				}

				// AutoHide from the notice is passed on, so the sheet decides whether it closes by
				// itself.
				bottomInfoSheet.OpenSheet(sheetItem.AutoHide);
			};	

			var scheduleLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelActionInfoSheetMeldung);
			scheduleLabel.Text = sheetItem.Meldung;
			scheduleLabel.VerticalTextAlignment = TextAlignment.Center;
			gInhalt.Children.Add(scheduleLabel, 0, 0);

			var scheduleIcon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout
				.IconTextLabelFontAwesomeLightActionInfoSheetMeldungIcon);
			scheduleIcon.Text = sheetItem.FAMeldungIcon;
			scheduleIcon.VerticalTextAlignment = TextAlignment.Center;
			gInhalt.Children.Add(scheduleIcon, 1, 0);

			// Extra content goes into a new last row and spans both columns, below the message and
			// icon.
			if (sheetItem.Content != null)
			{
				gInhalt.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
				gInhalt.Children.Add(sheetItem.Content, 0, gInhalt.RowDefinitions.Count - 1);
				Grid.SetColumnSpan(sheetItem.Content, 2);
			}


			slInnerBottomInfoSheet.Children.Add(gInhalt);
			slBottomInfoSheet.Children.Add(scrollViewInnerBottomInfoSheet);

			// set sheet content when there is content, when no content, close bottom sheet
			if (slInnerBottomInfoSheet.Children.Count > 0)
			{
				// Assigning content here triggers layout, and with it the Height change that the
				// handler above waits for.
				bottomInfoSheet.SheetContent = slBottomInfoSheet;
			}
			else
			{
				bottomInfoSheet.SheetContent = null;
			}

			// Until the grid is measured, the sheet gets a provisional height of one
			// ActionSheetBar, or 0 when it has no content.
			if (gridHeight < 0)
			{
				bottomInfoSheet.SheetHeight =
					bottomInfoSheet.HasContent ?
						LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ActionSheetBar) :
						0;
			}
		}

		public bool IsBottomSheetWorldAvailable => bottomSheetWorld != null;

		/// <summary>
		/// Uses bottomSheetMenu only for its padding; every other read and write goes to
		/// bottomSheetWorld, so callers pass that same sheet.
		/// </summary>
		private void SetBottomSheetContent(BottomSheetMenu bottomSheetMenu)
		{
			// The world sheet is hidden on the main thread while its content is rebuilt.
			Device.BeginInvokeOnMainThread(async () => { bottomSheetWorld.IsVisible = false; });

			var slBottomSheet = new StackLayout
			{
				Spacing = 0
			};

			// shows bar on top of bottom sheet
			var gBottomSheet = new Grid
			{
				Padding = new Thickness(0, 0, 0, bottomSheetMenu.SheetPadding.Top)
			};
			var boxViewBar = new BoxView
			{
				CornerRadius = 2.5,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start,
				HeightRequest = 5,
				WidthRequest = 40,
			};
			boxViewBar.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
			gBottomSheet.Children.Add(boxViewBar);

			slBottomSheet.Children.Add(gBottomSheet);

			var svBottomSheet = new ScrollView();

			// shadow adjustmend for inner bottomsheet scrollView
			var shadowYMove = -6;
			// A faint 5% black shadow shifted 6 units upward; the same shift is subtracted from
			// the inner bottom padding.
			var innerSheetShadow = new Shadows
			{
				CornerRadius = 10,
				Shades = new List<Shade>
				{
					new Shade
					{
						Color = Color.Black,
						Opacity = .05,
						Offset = new Point(0, shadowYMove)
					}
				}
			};
			
			var pancakeYLess = Device.RuntimePlatform == Device.Android ? 20 : 60;
			// 20 - 6 = 14 on Android and 60 - 6 = 54 elsewhere; this padding feeds directly into
			// the sheet height formula below.
			var innerBottomSheetHeightCorrection = pancakeYLess + shadowYMove;
			var slInnerBottomSheet = new StackLayout
			{
				Spacing = 0,
				Padding = new Thickness(0, 0, 0, innerBottomSheetHeightCorrection)
			};

			svBottomSheet.Content = slInnerBottomSheet;


			// Add Favoriten to Welt Dropdown
			if (viewContainers != null && viewContainers.Any() 
			                           && viewContainers.Last().ContentType != MainPageViewContainer.ViewContentType
				                           .FavoritenLayout)
			{
				var gestureRecognizerGoFavoriten = new TapGestureRecognizer();
				// Closes the info sheet, unloads the containers without stopping them, then
				// rebuilds this menu so the favourites item disappears.
				gestureRecognizerGoFavoriten.Tapped += delegate
				{
					// close Bottom sheet
					CloseBottomInfoSheet();
					
					cleanViewContainer(false);
					
					ReloadBottomSheetContent();
				};

				AddWorldMenu(slInnerBottomSheet,
					AppResourceTexts.lblBottomSheetMenuFavoritenAnzeigen,
					AppResourceTexts.lblBottomSheetMenuFavoritenAnzeigenDetail,
					Color.FromHex("E00033"),
					FontAwesome.FABars,
					gestureRecognizerGoFavoriten);
			}

			// wenn bonuswelt aktiv ist, aber nicht angezeigt wird, Menüpunkt anzeigen
			if (Tools.eWorlds != Tools.Worlds.Bonus && Tools.instanceConfig!=null && Tools.instanceConfig.HasBonusWelt)
			{
				var gestureRecognizerGoBonus = new TapGestureRecognizer();
				// The world is set before the municipality reload, so the reload runs with the new
				// world already in place.
				gestureRecognizerGoBonus.Tapped += delegate
				{
					// welt wechseln
					// world change;
					Tools.eWorlds = Tools.Worlds.Bonus;

					// Inhalte entladen, ohne zu stoppen
					//prevent sensor management deactivating map sensors

					cleanViewContainer(false);
					instanceHttpConnection = null;

					// lädt Bonuswelt systemweit
					
					MainPage_OnGemeindeSwitch(Tools.instanceConfig.Gnr, FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome, null, null, false, false);					
				};
				
				AddWorldMenu(slInnerBottomSheet,
					AppResourceTexts.lblBottomSheetMenuBonuswelt,
					AppResourceTexts.lblBottomSheetMenuBonusweltDetail,
					Color.FromHex("4D0099"),
					FontAwesome.FAGift,
					gestureRecognizerGoBonus);

			}

			if (Tools.eWorlds != Tools.Worlds.Talberex && Tools.instanceConfig!=null && Tools.instanceConfig.HasTalberexWelt)
			{
				var gestureRecognizerGoTalberex = new TapGestureRecognizer();
				// Follows the same order as the other world switch: set the world, clean the
				// containers, drop the HTTP connection, then reload the same Gnr without the
				// welcome screen.
				gestureRecognizerGoTalberex.Tapped += delegate
				{
					// welt wechseln
					// world change;
					Tools.eWorlds = Tools.Worlds.Talberex;

					// Inhalte entladen, ohne zu stoppen
					//prevent sensor management deactivating map sensors

					cleanViewContainer(false);
					instanceHttpConnection = null;

					MainPage_OnGemeindeSwitch(Tools.instanceConfig.Gnr, FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome, null, null, false, false);					

				};
				
				AddWorldMenu(slInnerBottomSheet,
					"Recyclinghof Info",
					"Webconnect - Infopoint von Talberex Wiege und Messtechnik GmbH",
					ThemeColor.Instance.TalberexWeltColor,
					FontAwesome.FADumpster,
					gestureRecognizerGoTalberex);

			}
			
			if (Tools.eWorlds != Tools.Worlds.Gemeindekarte && Tools.instanceConfig!=null && Tools.instanceConfig.HasGemeindekarte)
			{
				var gestureRecognizerGoGemeindekarte = new TapGestureRecognizer();
				// Uses the same switch sequence as the two world items above, with the
				// municipality card world as the target.
				gestureRecognizerGoGemeindekarte.Tapped += delegate
				{
					// welt wechseln
					// world change;
					Tools.eWorlds = Tools.Worlds.Gemeindekarte;

					// Inhalte entladen, ohne zu stoppen
					//prevent sensor management deactivating map sensors

					cleanViewContainer(false);
					instanceHttpConnection = null;

					MainPage_OnGemeindeSwitch(Tools.instanceConfig.Gnr, FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome, null, null, false, false);					

				};
				
				AddWorldMenu(slInnerBottomSheet,
					"Gemeindekarte",
					"Die Gemeindekarte als „Schlüsselerlebnis“: Bürger*innen können bei entsprechender Freischaltung mit ihrer Gemeindekarte Türen entriegeln",
					Color.FromHex("E00033"),
					FontAwesome.FAIdCard,
					gestureRecognizerGoGemeindekarte);

			}

			// Because && binds tighter than ||, the home item shows in any of the three special
			// worlds. Otherwise it shows only when the last container is the favourites layout and
			// a config with a positive Gnr exists.
			if (Tools.IsBonusWorld || Tools.IsTalberexWorld || Tools.IsGemeindekarteWorld || viewContainers!=null 
			                       && Tools.instanceConfig!=null
			                       && Tools.instanceConfig.Gnr >0
				&& viewContainers.Any()
				&& viewContainers.Last().ContentType == MainPageViewContainer.ViewContentType.FavoritenLayout)
			{
				var gestureRecognizerGoZurueckzurGemeinde = new TapGestureRecognizer();
				// Switching back sets the world to Default and reloads the same municipality
				// number.
				gestureRecognizerGoZurueckzurGemeinde.Tapped += delegate
				{
					// welt wechseln
					// world change;
					Tools.eWorlds = Tools.Worlds.Default;

					// Inhalte entladen, ohne zu stoppen
					//prevent sensor management deactivating map sensors

					cleanViewContainer(false);
					instanceHttpConnection = null;

					// lädt Startwelt
					
					MainPage_OnGemeindeSwitch(Tools.instanceConfig.Gnr, FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome, null, null, false, false);					

				};
				
				// The title uses the upper-cased official office name, or the region or
				// municipality label when that name is empty. The detail line uses the same choice
				// without upper-casing.
				AddWorldMenu(slInnerBottomSheet,
					string.Format(AppResourceTexts.lblBottomSheetMenuZurueckZurGemeinde,
						(!string.IsNullOrEmpty(Tools.instanceConfig.AmtsBezOffiziell)
							? Tools.instanceConfig.AmtsBezOffiziell.ToUpper()
							: Tools.instanceConfig.IsShell
								? AppResourceTexts.lblRegion.ToUpper()
								: AppResourceTexts.lblGemeinde.ToUpper())
					),
					string.Format(AppResourceTexts.lblBottomSheetMenuZurueckZurGemeindeDetail,
						!string.IsNullOrEmpty(Tools.instanceConfig.AmtsBezOffiziell)
							? Tools.instanceConfig.AmtsBezOffiziell
							: Tools.instanceConfig.IsShell
								? AppResourceTexts.lblRegion
								: AppResourceTexts.lblGemeinde
					),
					Color.Green,
					FontAwesome.FAHome,
					gestureRecognizerGoZurueckzurGemeinde);

			}		

			slBottomSheet.Children.Add(svBottomSheet);

			// Layout changes are posted to the main thread, since ReloadBottomSheetContent calls
			// this method from a background task.
			Device.BeginInvokeOnMainThread(async () =>
			{
				if (slInnerBottomSheet.Children.Count > 0)
				{
					bottomSheetWorld.SheetContent = slBottomSheet;
					// Every menu item counts as one BottomSheetBar height. Example: 3 items of 60
					// plus bar padding, sheet padding, 5 for the handle and 14 on Android give 194
					// plus the two paddings, capped like the info sheet.
					bottomSheetWorld.SheetHeight = slInnerBottomSheet.Children.Count *
					                               LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight
						                               .BottomSheetBar)
					                               + gBottomSheet.Padding.VerticalThickness
					                               + bottomSheetWorld.SheetPadding.VerticalThickness
					                               + 5 // Boxview Height as defined in gBottomSheet
					                               + slInnerBottomSheet.Padding.VerticalThickness;

					if (bottomSheetWorld.SheetHeight > LayoutSettings.appContainerHeightCurrent
					                                   - 1 * LayoutSettings
						                                   .getLayoutHeight(LayoutSettings.LayoutHeight.BottomSheetBar))
					{
						bottomSheetWorld.SheetHeight = LayoutSettings.appContainerHeightCurrent
						                               - 1 * LayoutSettings
							                               .getLayoutHeight(LayoutSettings.LayoutHeight.BottomSheetBar);
					}
				}
				else
				{
					bottomSheetWorld.SheetContent = null;
				}

				// The rebuilt menu is left collapsed; CloseSheet(false) only settles it in its
				// closed state.
				bottomSheetWorld.CloseSheet(false);
			});
		}

		/// <summary>
		/// reloads the bottom sheet content, closes the sheet if there is nothing to show
		/// </summary>
		private void ReloadBottomSheetContent()
		{
			if (IsBottomSheetWorldAvailable)
			{
				// Runs in the background and is not awaited; it polls closingSheet every 50 ms so
				// a rebuild does not swap content during the close animation.
				Task.Factory.StartNew(async () =>
				{
					while (bottomSheetWorld.closingSheet)
					{
						await Task.Delay(50);
					}

					SetBottomSheetContent(bottomSheetWorld);
				});
			}
		}
	}
}
