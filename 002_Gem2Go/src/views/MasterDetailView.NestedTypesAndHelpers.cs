/*
 * Holds the data containers that are passed between detail views, and builds the shared pieces of
 * a detail screen: collapsible sections, bottom info sheets, a clipboard confirmation and the
 * animations that open and close the filter and footer bars. Both expander builders use the same
 * header: a text label in a star column and a chevron in an auto column. Their Tapped handlers
 * re-apply one of two theme styles, expanded or collapsed, chosen from IsExpanded. The filter
 * handlers share the class's layout fields (slFilter, slFooterAction, hotButtonFilter,
 * hotButtonFilterClose, lblBadge) and move them in and out with TranslateTo. UI updates that
 * follow an animation go back through Device.BeginInvokeOnMainThread.
 */
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using gem2go.data;
using gem2go.data.sql;
using Syncfusion.DataSource.Extensions;
using Syncfusion.SfComboBox.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PancakeView;

namespace Gem2Go.views
{
	public abstract partial class MasterDetailView : ViewContainer
	{
		#region Datencontainer
		/// <summary>
		/// Carries the parameters for one detail load. It has no logic, so any property a caller
		/// leaves unset keeps its default (0, null, false or Guid.Empty).
		/// </summary>
		public class DetailLoadingData
		{
			public Gem2GoHttpConnection.Gem2GoFunktion Funktion { get; set; }
			public int DetailOnrGnr { get; set; }
			public int DetailOnr { get; set; }
			public Guid KachelGuid { get; set; }
			public int KachelPosition { get; set; }
			public string NotDienstTyp { get; set; }
			public int GelbeSeiteTypId { get; set; }
			public string KalenderTyp { get; set; }
			public string KatId { get; set; }
			public int LebenslageTypId { get; set; }
			public string LebenslagePageLk { get; set; }
			public string LebenslagePageContentId { get; set; }
			public bool Schnitzeljagd { get; set; }
			public int HnrId { get; set; }
			public bool ShowAdditionalFilter { get; set; }
			public itemBase SourceItem { get; set; }
			public int SenderOnr { get; set; }
			public int ProviderId { get; set; }
			public string PCardId { get; set; }
			public int TypoId { get; set; }
			public itemBase SenderItem { get; set; }

			public bool PageReload { get; set; }
			
		}

		/// <summary>
		/// The value and the list are typed as object, so each consumer has to cast them to
		/// whatever the given TypeOfAction carries.
		/// </summary>
		public class ActionLoadEventArgs : EventArgs
		{
			public ActionType TypeOfAction { get; set; }
			public object ActionValue { get; set; }
			public object ActionList { get; set; }
		}

		/// <summary>
		/// Describes one downloadable file. FileSize is a string, so whoever fills it is
		/// responsible for formatting it.
		/// </summary>
		public class FileData
		{
			public string FileUrl { get; set; }
			public string FileBez { get; set; }
			public string FileSize { get; set; }
			public string FileExtension { get; set; }
			public itemBase Item { get; set; }
		}
		/// <summary>
		/// One entry of the action bar. The filters list holds ready-made views instead of filter
		/// definitions.
		/// </summary>
		private class ActionBarItem
		{
			public ActionType actionType { get; set; }
			public object actionData { get; set; }
			public string actionText { get; set; }
			public bool IsHighPriority { get; set; }
			public bool SkipOnActionBar { get; set; }
			public List<View> filters { get; set; }
			public string FAIcon { get; set; }
			public bool IsAktiv { get; set; }
			public string Noti { get; set; }
		}
		
		/// <summary>
		/// This nested class hides Xamarin.Essentials.Launcher inside MasterDetailView, which is
		/// why OpenLink has to name the library type in full.
		/// </summary>
		private class Launcher
		{
			public void OpenLink(string url)
			{
				// The task is not awaited, so OpenLink returns before the system has opened the
				// link, and the bool result of TryOpenAsync is never examined.
				Xamarin.Essentials.Launcher.TryOpenAsync(url);
			}
		}

		/// <summary>
		/// Plain string fields for a contact block. Every part, phone numbers and postal code
		/// included, is kept as text.
		/// </summary>
		protected class ContactBlockData
		{
			public string Bezeichnung { get; set; }
			public string TitelVorangestellt { get; set; }
			public string Vorname { get; set; }
			public string Nachname { get; set; }
			public string TitelNachgestellt { get; set; }
			public string Strasse { get; set; }
			public string Hausnummer { get; set; }
			public string Plz { get; set; }
			public string Ort { get; set; }
			public string Telefon1 { get; set; }
			public string Telefon2 { get; set; }
			public string Mobile { get; set; }
			public string FaxNummer { get; set; }
			public string EMail { get; set; }
			public string EMailPrivat { get; set; }
			public string PEC { get; set; }
			public string Web { get; set; }
			public string WebBez { get; set; }
		}

		/// <summary>
		/// The spacer is one unit high, or two units when the third-level footer action row is
		/// visible. In kiosk landscape a unit is half a list item; elsewhere it is one top/bottom
		/// bar. Example: a list item of 80 with the footer shown gives 2 * 80 / 2 = 80, and 40 with
		/// it hidden.
		/// </summary>
		public double GetBottomSpacerSize()
		{
            if(LayoutSettings.isKioskLandscape)
            {
				return (slThirdLevelFooterAction.IsVisible ? 2 : 1) * LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem)/2;
			}
            else
            {
				return (slThirdLevelFooterAction.IsVisible ? 2 : 1) * LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar);
			}

		}

		/// <summary>
		/// Wraps the caller's StackLayout in an Expander with a tappable header. When usePadding is
		/// true, the padding of the passed layout itself is overwritten, so any padding the caller
		/// set is lost.
		/// </summary>
		protected Expander GetExpander(string Header, StackLayout slExpander, bool isExpanded = false, bool usePadding = true)
		{
			Expander expander = new Expander();
			Grid gridHeader = new Grid
			{
				ColumnSpacing = 0,
				Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 10,
				LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 10),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ColumnDefinitions = {
					new ColumnDefinition
					{
						Width = GridLength.Star
					},
					new ColumnDefinition
					{
						Width = GridLength.Auto
					}
				}
			};
			TextLabel lblHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
			lblHeader.Text = Header;
			lblHeader.HorizontalTextAlignment = TextAlignment.Start;
			lblHeader.VerticalTextAlignment = TextAlignment.Center;
			gridHeader.Children.Add(lblHeader, 0, 0);
			FontAwesomeIconTextLabel imgFontExpander = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
			imgFontExpander.Text = FontAwesome.FAChevronDown;
			imgFontExpander.VerticalTextAlignment = TextAlignment.Center;
			// The chevron takes the header label's font size so both sit on the same line height.
			imgFontExpander.CustomFontSize = lblHeader.CustomFontSize;

			if (usePadding)
			{
				// The left and right insets are half the content spacing. The top inset is
				// DetailSpacingTop truncated to an int, and the bottom inset is 0.
				slExpander.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2, (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
					LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0);
			}

			gridHeader.Children.Add(imgFontExpander, 1, 0);

			// The initial styling must match the one the Tapped handler applies for the same
			// state. Expanded means an up chevron and action-bar text on the BonusWelt main
			// colour; collapsed means a down chevron and detail text on the odd-row background.
			if(isExpanded)
			{
				expander.IsExpanded = true;

				imgFontExpander.Text = FontAwesome.FAChevronUp;
				lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
				imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
				gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBonusWeltMainColor)));
			}
            else
            {
				imgFontExpander.Text = FontAwesome.FAChevronDown;
				lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorDetailText)));
				imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorDetailText)));
				gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBackgroundOdd)));
			}

			expander.Header = gridHeader;
			expander.Content = slExpander;
			// Picks the style from IsExpanded as it reads when the handler runs. SetBinding
			// replaces the earlier binding on the same property, so repeated taps do not stack
			// bindings.
			expander.Tapped += (s, e) =>
			{
				if (expander.IsExpanded)
				{
					imgFontExpander.Text = FontAwesome.FAChevronUp;
					lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
					imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
					gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBonusWeltMainColor)));
				}
				else
				{
					imgFontExpander.Text = FontAwesome.FAChevronDown;
					lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorDetailText)));
					imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorDetailText)));
					gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBackgroundOdd)));
				}
			};

			return expander;
		}

		/// <summary>
		/// Builds its own content layout around a web view. On iOS the HTML is loaded only once the
		/// section is expanded; on every other platform it is loaded at once.
		/// </summary>
		protected Expander GetWebViewExpander(string Header, string htmlText, bool isExpanded = false, bool usePadding = true)
		{
			StackLayout sl = new StackLayout()
			{
				Spacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			sl.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBackgroundOdd)));

			WebViewRender wvr = new WebViewRender(false, false, false);
			if (Device.RuntimePlatform == Device.iOS)
			{
				wvr.NoBounces = true;
			}
			wvr.AllowLinkKlick = true;
			// Every link tapped inside the HTML is URL-decoded and handed to the system launcher,
			// and the handler returns true for each one.
			wvr.OnNavigateTo += (s1, e1) =>
			{
				var launcher = new Launcher();
				launcher.OpenLink(System.Net.WebUtility.UrlDecode(e1.OriginalString));
				return true;
			};

			wvr.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBackgroundOdd)));
			sl.Children.Add(wvr);

			Expander expander = new Expander { IsExpanded = isExpanded };
			double curHeight = int.MinValue;
			// Once the core web view has loaded, each reported Height is pinned into
			// HeightRequest. The container is then sized to that height plus DetailSpacingTop,
			// which is the same top inset that usePadding applies. Example: a web view height of
			// 300 with DetailSpacingTop 10 gives a container request of 310.
			wvr.PropertyChanged += (s3, e3) =>
			{
				// The property name is compared as a literal string, so it must match the
				// property's name exactly.
				if (e3.PropertyName == "Height" && wvr.CoreWebViewLoaded)
				{
					if (curHeight != wvr.Height)
					{
						wvr.HeightRequest = wvr.Height;
						sl.HeightRequest = wvr.HeightRequest + LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop);
					}
				}
			};

			// Same header layout as GetExpander: a star column for the title and an auto column
			// that keeps the chevron at its natural width on the right.
			Grid gridHeader = new Grid
			{
				ColumnSpacing = 0,
				Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 10,
				LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 10),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ColumnDefinitions = {
					new ColumnDefinition
					{
						Width = GridLength.Star
					},
					new ColumnDefinition
					{
						Width = GridLength.Auto
					}
				}
			};
			TextLabel lblHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
			lblHeader.Text = Header;
			lblHeader.HorizontalTextAlignment = TextAlignment.Start;
			lblHeader.VerticalTextAlignment = TextAlignment.Center;
			gridHeader.Children.Add(lblHeader, 0, 0);
			FontAwesomeIconTextLabel imgFontExpander = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
			imgFontExpander.Text = FontAwesome.FAChevronDown;
			imgFontExpander.VerticalTextAlignment = TextAlignment.Center;
			imgFontExpander.CustomFontSize = lblHeader.CustomFontSize;

			if (usePadding)
			{
				sl.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2, (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
					LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0);
			}

			gridHeader.Children.Add(imgFontExpander, 1, 0);
			expander.Header = gridHeader;
			expander.Content = sl;

			
			
			if (isExpanded)
			{
				imgFontExpander.Text = FontAwesome.FAChevronUp;
				lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
				imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
				gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBonusWeltMainColor)));

				// On iOS the HTML is set here only when the section starts expanded; a collapsed
				// iOS section gets its content when it is first opened.
				if(Device.RuntimePlatform == Device.iOS)
				{
					wvr.HtmlBodyContent = htmlText;
				}
				
				
			}
			else
			{
				imgFontExpander.Text = FontAwesome.FAChevronDown;
				lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorDetailText)));
				imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorDetailText)));
				gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBackgroundOdd)));
			}

			// Header styling and HTML loading are subscribed as two separate Tapped handlers. Both
			// decide from the current IsExpanded value.
			expander.Tapped += (s, e) =>
			{
				
				if (expander.IsExpanded)
				{
					imgFontExpander.Text = FontAwesome.FAChevronUp;
					lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
					imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
					gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBonusWeltMainColor)));
				}
				else
				{
					imgFontExpander.Text = FontAwesome.FAChevronDown;
					lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorDetailText)));
					imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorDetailText)));
					gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBackgroundOdd)));
				}
			};

			// Starts as true for an expanded section because its iOS HTML was already set above.
			// The flag keeps later expand taps from reloading the same HTML into the web view.
			bool iosHtmlSet = isExpanded;
			expander.Tapped += (s, e) =>
			{
				if (!iosHtmlSet && expander.IsExpanded && Device.RuntimePlatform == Device.iOS)
				{
					wvr.HtmlBodyContent = htmlText;
					iosHtmlSet = true;
				}
			};

			// Off iOS the HTML is assigned straight away, whether or not the section starts
			// expanded.
			if(Device.RuntimePlatform != Device.iOS)
			{
				wvr.HtmlBodyContent = htmlText;
			}

			return expander;
		}

		#endregion

		#region Events

		public event SwitchBonusFlashDelegate SwitchBonusFlash;
		/// <summary>
		/// Forwards the caller's sender and arguments unchanged; nothing happens when no handler is
		/// subscribed.
		/// </summary>
		protected void OnSwitchBonusFlash(object sender, EventArgs e)
		{
			if (SwitchBonusFlash != null)
			{
				SwitchBonusFlash(sender, e);
			}
		}

		#endregion

		/// <summary>
		/// Builds the arguments for a bottom info sheet, adding an optional rounded button as its
		/// content. meldung must not be null, because ToUpper is called on it. With a null or empty
		/// buttonText, Content is left unset and the sheet shows no button.
		/// </summary>
		protected LoadBottomInfoSheetEventArgs GetBottomInfoSheetItem(string meldung, string fAIcon, LoadBottomInfoSheetEventArgs.Status status, bool autoHide, string buttonText, TapGestureRecognizer tgr = null)
		{
			LoadBottomInfoSheetEventArgs sheetResult = new LoadBottomInfoSheetEventArgs
			{
				FAMeldungIcon = fAIcon,
				EStatus = status,
				AutoHide = autoHide,

			};
			// ToUpper without arguments uses the current culture's casing rules.
			sheetResult.Meldung = meldung.ToUpper();

			if (!String.IsNullOrEmpty(buttonText))
			{
				StackLayout slButton = new StackLayout()
				{
					Spacing = 0,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};

				slButton.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));


				Grid gridButton = new Grid
				{
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					ColumnDefinitions = {
						new ColumnDefinition
						{
							Width = GridLength.Star
						},
						new ColumnDefinition
						{
							Width = GridLength.Auto
						}
					},
					RowDefinitions = {
						new RowDefinition
						{
							Height = GridLength.Auto
						},
					},
					Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
					LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot))
				};

				TextLabel lblText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);

				lblText.Text = buttonText.ToUpper();
				lblText.VerticalTextAlignment = TextAlignment.Center;
				lblText.LineBreakMode = LineBreakMode.TailTruncation;
				// The button colour follows the status: Lila uses the BonusWelt main colour, Green
				// uses the green action colour, and every other status falls back to red. The icon
				// below uses the same choice.
				lblText.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(status == LoadBottomInfoSheetEventArgs.Status.Lila ? nameof(ThemeColor.ColorBonusWeltMainColor) :
					status == LoadBottomInfoSheetEventArgs.Status.Green ? nameof(ThemeColor.ColorBonusActionGreen) : nameof(ThemeColor.ColorBonusActionRed)));
				// Both inner labels are taken out of the accessibility tree. The PancakeView
				// carries buttonText in its original case as its accessible name, so a screen
				// reader announces one element.
				AutomationProperties.SetIsInAccessibleTree(lblText, false);
				gridButton.Children.Add(lblText, 0, 0);

				TextLabel lblIcon = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
				lblIcon.CustomFont = TextLabel.FontStyle.FontAwesomeSolid;
				lblIcon.VerticalTextAlignment = TextAlignment.Center;
				lblIcon.Text = FontAwesome.FAChevronRight;
				lblIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(status == LoadBottomInfoSheetEventArgs.Status.Lila ? nameof(ThemeColor.ColorBonusWeltMainColor) :
					status == LoadBottomInfoSheetEventArgs.Status.Green ? nameof(ThemeColor.ColorBonusActionGreen) : nameof(ThemeColor.ColorBonusActionRed)));
				AutomationProperties.SetIsInAccessibleTree(lblIcon, false);
				gridButton.Children.Add(lblIcon, 1, 0);

				slButton.Children.Add(gridButton);

				// The corner radius scales with reduzeFaktor; for example a factor of 0.8 gives a
				// radius of 8.
				PancakeView frmResult = new PancakeView
				{
					VerticalOptions = LayoutOptions.Center,
					Border = new Xamarin.Forms.PancakeView.Border
					{
						Thickness = 0,
						Color = Color.Transparent
					},
					CornerRadius = 10 * LayoutSettings.reduzeFaktor,
					Padding = 0,
					Content = slButton,
					HasShadow = false,
					
					IsClippedToBounds = true,
				};

				// Without a gesture recognizer the button is only drawn; tapping it does nothing.
				if (tgr != null)
				{
					frmResult.GestureRecognizers.Add(tgr);
				}
				AutomationProperties.SetName(frmResult, buttonText);
				AutomationProperties.SetIsInAccessibleTree(frmResult, true);
				sheetResult.Content = frmResult;
			}
			return sheetResult;
		}
		/// <summary>
		/// SetTextAsync is not awaited, so the confirmation sheet is raised before the clipboard
		/// write has finished. A null or whitespace message falls back to the resource text, and
		/// the text shown is upper-cased.
		/// </summary>
		public void CopyToClipboard(string textToCopy, string message = null)
		{
			Clipboard.SetTextAsync(textToCopy);
			OnSwitchContent(null, new LoadBottomInfoSheetEventArgs
			{
				Meldung = (string.IsNullOrWhiteSpace(message) ? AppResourceTexts.lblBonusCopyClipboardText : message).ToUpper(),
				FAMeldungIcon = FontAwesome.FACheckCircle,
				AutoHide = true,
				EStatus = LoadBottomInfoSheetEventArgs.Status.Green
			});
		}

		/// <summary>
		/// Runs when the filter form closes after being cleared. A view that has only a filter
		/// (hasFilterOnly set and hasMoreFilters not set) shows slFilter again and reloads the
		/// multiselect dropdowns. Every other view slides the footer action bar in from the right
		/// edge.
		/// </summary>
		private void ClearFilterFormLayoutClosed(object s, EventArgs e)
		{
			if (!hasMoreFilters && hasFilterOnly)
			{
				// With animations off, the filter panel is placed at Y = 0 directly; otherwise it
				// is made visible first so the slide can be seen.
				if (!App.IsAnimationEnabled())
				{
					slFilter.TranslationY = 0;
					slFilter.IsVisible = true;
					slMain.RemoveAccessibility = true;
				}
				else
				{
					slFilter.IsVisible = true;
					slMain.RemoveAccessibility = true;
					slFilter.TranslateTo(0, 0).ContinueWith(t =>
					{
						return;
					});
				}


				// Runs right after the slide starts, without waiting for it to finish.
				ReloadMultiselectDD();


			}
			else
			{
				// The bar is parked one container width to the right, so the TranslateTo below
				// slides it in from off screen. Both bars get half a list item's height as their
				// minimum and requested height.
				slFooterAction.TranslationX = LayoutSettings.appContainerWidthCurrent;
				slFooterAction.MinimumHeightRequest = slActionBar.MinimumHeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem)/2;
				slFooterAction.HeightRequest = slActionBar.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2;
				slFooterAction.IsVisible = true;

				  hotButtonFilter.IsVisible = false;
				  // The filter button is hidden and moved off to the left, and the close button
				  // takes its place once the slide ends.
				  hotButtonFilter.TranslationX = -(LayoutSettings.appContainerOutOfBounds);

				  slFooterAction.TranslateTo(0, 0).ContinueWith(t =>
				  {
					  // The ContinueWith continuation is not tied to the UI thread, so the button
					  // change is marshalled back to the main thread.
					  Device.BeginInvokeOnMainThread(() =>
					  {
						hotButtonFilterClose.TranslationX = 0;
						hotButtonFilterClose.IsVisible = true;
					});
				  });
			}
		}
		/// <summary>
		/// Resets every filter control and recounts the active-filter badge. Controls are found
		/// only two Grid levels deep inside slFilterContent, and exact type checks mean subclasses
		/// of Grid are not searched.
		/// </summary>
		private void ClearFilterFormLayoutOpen(object s, EventArgs e)
		{
			if (slFilterContent != null && slFilterContent.Children != null && slFilterContent.Children.Any())
			{
				var badgeCount = 0;
				// alle Felder löschen
				foreach (var cn in slFilterContent.Children)
				{
					if (cn.GetType() == typeof(Grid) && ((Grid)cn).Children != null)
					{

						foreach (var cm in ((Grid)cn).Children)
						{
							if (cm.GetType() == typeof(Grid) && ((Grid)cm).Children != null)
							{
								foreach (var cb in ((Grid)cm).Children)
								{
									if (cb.GetType() == typeof(FilterCombo))
									{
										#region Filter Combo
										var filter = ((FilterCombo)cb);
										if (filter.IsMultiselect)
										{
											// Multiselect combos are cleared completely and add
											// nothing to the badge count.
											filter.SelectedIndices = null;
										}
										else
										{
											filter.SelectedIndex = 0;  // Ersten Eintrag vorwählen
																	   // Wert ermitteln
											int val = 0;
											// After reset, a single-select combo counts toward the
											// badge only if its first entry's value parses to an
											// int above 0. Example: "5" counts, while "0" or
											// non-numeric text does not.
											if (filter.SelectedItem != null && int.TryParse(filter.SelectedItem.Value.ToString(), out val) && val > 0)
											{
												badgeCount++;
											}
										}
										#endregion

									}
									if (cb.GetType() == typeof(FilterUmkreisSlider))
									{
										#region Filter Umkreis
										var filter = ((FilterUmkreisSlider)cb);
										filter.Value = 100;
										#endregion

									}
								}
							}
						}

					}


				}

				if (lblBadge != null)
				{
					// The badge is capped in text and hidden at zero. Example: 12 active filters
					// show "9+", 3 show "3", and 0 hides it.
					Device.BeginInvokeOnMainThread(() =>
					{
						lblBadge.Value = badgeCount;
						lblBadge.Text = badgeCount > 9 ? "9+" : badgeCount.ToString();
						lblBadge.IsVisible = badgeCount > 0;
					});
				}
			}
		}

		/// <summary>
		/// Reverses the footer opening: the close button is hidden and parked off to the left, the
		/// footer slides out to the right edge, and then the filter button is shown on the main
		/// thread and slides to the left content inset.
		/// </summary>
		private void FooterActionLayoutClosed(object s, EventArgs e)
		{
			hotButtonFilterClose.IsVisible = false;
			hotButtonFilterClose.TranslationX = -(LayoutSettings.appContainerOutOfBounds);

			slFooterAction.TranslateTo(LayoutSettings.appContainerWidthCurrent, 0).ContinueWith(t =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					hotButtonFilter.IsVisible = true;

						hotButtonFilter.TranslateTo(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0);
				});
			});
		}

		/// <summary>
		/// A closed back layout is treated as a back-button press.
		/// </summary>
		private void pressedBackLayoutClosed(object s, EventArgs e)
		{
			OnBackButtonPressed();
		}

    }
}
