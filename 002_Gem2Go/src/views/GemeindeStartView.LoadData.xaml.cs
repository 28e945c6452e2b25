/*
 * Builds the municipality start page on each call to LoadData. It first works out the usable
 * height from the layout settings and splits it into a three-row grid: the header image area, an
 * optional highlight slider row, and a star-sized rest. It then picks the header content: a top
 * slider in the bonus world, a rotating carousel when there are several start pictures, or one
 * darkened image. It wraps the grid in a scroll view inside a new root layout, starts background
 * loading of slider and info data, builds the most-used list and sets Content. It shares fields
 * such as connection, gmdConfig, instanceMenuItems, isvc and thirdRow with the rest of the partial
 * class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using Gem2Go.Contracts.Views;
using gem2go.data;
using gem2go.data.sql;
using Syncfusion.SfRotator.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
namespace Gem2Go.views
{
	public partial class GemeindeStartView : ViewContainer, IGemeindeStartView
	{
		/// <summary>
		/// Width that both grid columns share equally, each getting half; it is also the preferred
		/// image width for both converters.
		/// </summary>
		double maxWidth;

		public void LoadData(Gem2GoHttpConnection connection, gemeindeKonfig gmdConfig, List<menuItem> instanceMenuItems, List<menuItem> lastUsed, bool ShowEntdecken)
		{
			// RowSpacing is set first because the innerHeight calculation and the grid below
			// subtract or reuse it.
			RowSpacing = LayoutSettings.appContainerHeight * 0.01;
			this.connection = connection;
			this.gmdConfig = gmdConfig;
			// In the bonus world this keeps the first two non-app items; otherwise the first two
			// highlights, or, with no highlight, the first simple app. A null argument leaves the
			// field as it was.
			if (instanceMenuItems != null)
			{
				if (Tools.eWorlds == Tools.Worlds.Bonus)
				{
					this.instanceMenuItems = instanceMenuItems.Where(a => a.IsApp == false).Take(2).ToList();
				}
				else if (instanceMenuItems.Any(a => a.IsHighlight == true))
				{
					this.instanceMenuItems = instanceMenuItems.Where(a => a.IsHighlight == true).Take(2).ToList();
				}
				else
				{
					this.instanceMenuItems = instanceMenuItems.Where(a => a.IsSimpleApp == true).Take(1).ToList();
				}
			}
			this.lastUsed = lastUsed;
			// showSlider needs an app configuration, at least one selected item and a positive
			// highlight count; it decides the row heights and whether slider data is loaded.
			showSlider = gmdConfig.HasApp && this.instanceMenuItems.Any() && gmdConfig.NrOfHighlightEntries > 0;

			// A top stack layout from an earlier call is emptied and dropped, so a repeated call
			// rebuilds the page from scratch.
			if (slTop != null)
			{
				slTop.Children.Clear();
				slTop = null;
			}

			lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderTitle, null, false);
			// In kiosk landscape the menu width is taken off; on Android it is then rounded up to
			// a whole value.
			maxWidth = LayoutSettings.appContainerWidthCurrentWithFaktor - (LayoutSettings.isKioskLandscape ? LayoutSettings.menuFaktor : 0);
			if (Device.RuntimePlatform == Device.Android && LayoutSettings.isKioskLandscape)
			{
				maxWidth = System.Math.Ceiling(maxWidth);
			}
			// Both branches of the bar multiplier give 3, so three bar heights are always
			// subtracted. Example: base 800, bar 50, RowSpacing 8, slider shown gives 800 - 150 -
			// 24 = 626.
			innerHeight = (LayoutSettings.isKioskLandscape ? LayoutSettings.appContainerHeightCurrentWithFaktor :
				Device.RuntimePlatform == Device.Android && !LayoutSettings.isLandscape ? LayoutSettings.appContainerHeightCurrentWithFaktor :
				LayoutSettings.appContainerHeight) -
					(LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation) * (LayoutSettings.isKioskLandscape ? 3 : 3)) - ((showSlider || LayoutSettings.isKioskLandscape ? 3 : 2) * RowSpacing);
			// The bonus world takes off a further 0.72 bar height, except in kiosk landscape.
			// Kommunalmesse adds two bar heights back and then scales the total by 0.9 in kiosk
			// landscape.
			if (Tools.IsBonusWorld)
			{
				innerHeight -= LayoutSettings.isKioskLandscape ? 0 : LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation) * 0.72;
			}
			else if (App.ApplicationRunAs == App.AppRunAs.Kommunalmesse)
			{
				innerHeight += 2 * LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation);
				if (LayoutSettings.isKioskLandscape)
				{
					innerHeight *= 0.9;
				}
			}
			// Whenever there is a bottom safe-area inset, on iOS or any other platform, the inset
			// scaled by reduzeFaktor is subtracted.
			if (Device.RuntimePlatform == Device.iOS && Tools.safeArea.Bottom > 0)
			{
				innerHeight -= LayoutSettings.reduzeFaktor * (Tools.safeArea.Bottom);
			}
			else if (Tools.safeArea.Bottom > 0)
			{
				innerHeight -= LayoutSettings.reduzeFaktor * (Tools.safeArea.Bottom);
			}






			// With innerHeight 626 and a slider outside the bonus world: (int)(626 * 0.33) = 206.
			// Without a slider: (int)(626 * 0.66) = 413.
			int appHeight =
				(int)(innerHeight *
				(gmdConfig.HasApp && showSlider ?
				(Tools.IsBonusWorld ? 0.36 : 0.33) : 0.66));
			// Kiosk landscape replaces the ratio: 0.39 with a slider, or the whole inner height
			// without one.
			if (LayoutSettings.isKioskLandscape)
			{
				if (showSlider)
				{
					appHeight = (int)(innerHeight * 0.39);
				}
				else
				{
					appHeight = (int)(innerHeight * 1);
				}
			}
			// In the bonus world the first row also holds the title label, so its font size and
			// one row spacing are added.
			if (Tools.IsBonusWorld)
			{
				appHeight = (int)(appHeight + lblTitle.CustomFontSize + RowSpacing);
			}
			// Row order: header (appHeight), slider (sized below or zero), then the star row kept
			// in thirdRow.
			alStartImage = new Grid() { RowSpacing = RowSpacing, ColumnSpacing = 0 };
			alStartImage.ColumnDefinitions.Add(new ColumnDefinition() { Width = maxWidth * 0.5 });
			alStartImage.ColumnDefinitions.Add(new ColumnDefinition() { Width = maxWidth * 0.5 });
			alStartImage.RowDefinitions.Add(new RowDefinition() { Height = appHeight });
			if (gmdConfig.HasApp && showSlider)
			{
				// Uses the same ratios as isvcCarousel's preferred height. The title font size is
				// added outside kiosk landscape.
				int sliderHeight = (int)(innerHeight *
				(LayoutSettings.isKioskLandscape ? 0.59 : Tools.IsBonusWorld ? 0.36 : 0.42)); //0.42 bei HasApp
				if (!LayoutSettings.isKioskLandscape)
				{
					sliderHeight = (int)(sliderHeight + lblTitle.CustomFontSize);
				}
				alStartImage.RowDefinitions.Add(new RowDefinition() { Height = sliderHeight });
			}
			else
			{
				alStartImage.RowDefinitions.Add(new RowDefinition() { Height = 0 });
			}
			thirdRow = new RowDefinition() { Height = GridLength.Star };
			alStartImage.RowDefinitions.Add(thirdRow);
			// isvc sizes header image requests to the first row. isvcCarousel sizes slider images
			// to the slider row without the title.
			isvc = new ImageSourceValueConverter()
			{
				PreferedWidth = (int)maxWidth,
				PreferedHeight = appHeight,
				UseCentering = Tools.IsBonusWorld
			};
			isvcCarousel = new ImageSourceValueConverter()
			{
				PreferedWidth = (int)maxWidth,
				PreferedHeight = (int)(innerHeight *
				(LayoutSettings.isKioskLandscape ? 0.59 : Tools.IsBonusWorld ? 0.36 : 0.42)), //0.42 bei HasApp
				UseCentering = true
			};

			gemeindeImage = new CachedImageFF(false, true, null, null) 
			{ 
				Aspect = Aspect.AspectFill
			};
			// Kommunalmesse stretches the image instead of cropping it.
			if (App.ApplicationRunAs == App.AppRunAs.Kommunalmesse)
			{
				gemeindeImage.Aspect = Aspect.Fill;
			}
			// The spoken prefix is left out on iOS.
			gemeindeImage.AltText = (Device.RuntimePlatform != Device.iOS ? AppResourceTexts.sprstartpicfor + " " : "" ) +
				(Tools.IsBonusWorld ? AppResourceTexts.lblBonusWelcomeStart : gmdConfig.HeaderTitle);
			gemeindeImage.HeightRequest = isvc.PreferedHeight;

			// al stays null in the bonus branch, so the title stack below is attached only for the
			// carousel or single-image headers.
			AbsoluteLayout al = null;
			hasSilderStartSeite = false;
			if (Tools.IsBonusWorld)
			{
				// InitTopSlider must run before carouselTop is added. The local lblTitle here
				// hides the field of the same name.
				InitTopSlider();
				TorreviaAbsolutelayout allayout = new TorreviaAbsolutelayout();
				AbsoluteLayout.SetLayoutBounds(allayout, new Rectangle(0, 0, 1, 1));
				AbsoluteLayout.SetLayoutFlags(allayout, AbsoluteLayoutFlags.SizeProportional);
				allayout.Children.Add(carouselTop);
				StackLayout slTTop = new StackLayout()
				{
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Padding = new Thickness(5 * LayoutSettings.reduzeFaktor, RowSpacing, 5 * LayoutSettings.reduzeFaktor, RowSpacing),
				};
				TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderTitle);

				lblTitle.LineBreakMode = LineBreakMode.TailTruncation;
				lblTitle.VerticalTextAlignment = TextAlignment.Center;
				lblTitle.HorizontalTextAlignment = TextAlignment.Center;
				lblTitle.TextColor = Color.White;
				lblTitle.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
				lblTitle.Text = AppResourceTexts.lblHighlightHeader.ToUpper();

				// Caps the font at 2.5% of container height; for a height of 800 it becomes at
				// most 20.
				if (lblTitle.CustomFontSize > LayoutSettings.appContainerHeight * 0.025)
				{
					lblTitle.CustomFontSize = LayoutSettings.appContainerHeight * 0.025;
				}

				slTTop.Children.Add(lblTitle);

				TorreviaStacklayout slAllTop = new TorreviaStacklayout()
				{
					Spacing = 0,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};

				slAllTop.Children.Add(slTTop);
				slAllTop.Children.Add(allayout);
				alStartImage.Children.Add(slAllTop, 0, 0);
				Grid.SetColumnSpan(slAllTop, 2);
				// Slider data is loaded after the layout is already in the grid.
				LoadTopSliderData(maxWidth);
			}
			else if (gmdConfig.StartseitenBilderList.Any() && gmdConfig.StartseitenBilderList.Count > 1)
			{
				hasSilderStartSeite = true;
				if (startseitenBildCarousel == null)
				{
					startseitenBildCarousel = new SfRotator();
					startseitenBildCarousel.ItemTemplate = getStartBildTemplate();
				}

				startseitenBildCarousel.VerticalOptions = LayoutOptions.FillAndExpand;
				startseitenBildCarousel.HorizontalOptions = LayoutOptions.FillAndExpand;
				startseitenBildCarousel.NavigationDirection = NavigationDirection.Horizontal;
				// The interval is in seconds and is turned into milliseconds, e.g. 5 becomes 5000.
				startseitenBildCarousel.NavigationDelay = gmdConfig.StartseitenInterval * 1000;
				startseitenBildCarousel.EnableSwiping = false;
				startseitenBildCarousel.EnableLooping = true;
				startseitenBildCarousel.DotPlacement = DotPlacement.Default;
				AutomationProperties.SetIsInAccessibleTree(startseitenBildCarousel, false);

				AbsoluteLayout.SetLayoutBounds(startseitenBildCarousel, new Rectangle(0, 0, 1, 1));
				AbsoluteLayout.SetLayoutFlags(startseitenBildCarousel, AbsoluteLayoutFlags.SizeProportional);
				al = new AbsoluteLayout();
				al.Children.Add(startseitenBildCarousel);
			}
			else
			{
				// The single image gets a 0.5 darkening overlay, except for Kommunalmesse and
				// FensaRen, which get 0.
				al = getDarkedImage(gemeindeImage, App.ApplicationRunAs == App.AppRunAs.Kommunalmesse || App.ApplicationRunAs == App.AppRunAs.FensaRen ? 0 : 0.5);
			}

			if (al != null)
			{
				AbsoluteLayout.SetLayoutBounds(al, new Rectangle(0, 0, 1, 1));
				AbsoluteLayout.SetLayoutFlags(al, AbsoluteLayoutFlags.SizeProportional);
			}
			slWappenTitle = new StackLayout()
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Spacing = LayoutSettings.reduzeFaktor * 6
			};
			// Starts hidden and empty; Refresh receives this panel below and fills it.
			StackLayout slInfoData = new StackLayout() { HorizontalOptions = LayoutOptions.CenterAndExpand, Spacing = 0, Orientation = StackOrientation.Horizontal };
			slInfoData.IsVisible = false;
			var titleLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStart);
			slWappenTitle.Children.Add(slInfoData);
			AbsoluteLayout.SetLayoutBounds(slWappenTitle, new Rectangle(0, 0.5, 1, 1));
			AbsoluteLayout.SetLayoutFlags(slWappenTitle, AbsoluteLayoutFlags.SizeProportional);
			if (al != null)
			{
				al.Children.Add(slWappenTitle);
				alStartImage.Children.Add(al, 0, 0);
				Grid.SetColumnSpan(al, 2);
			}
			alRootLayout = new TorreviaAbsolutelayout();

			TorreviaStacklayout stacklayout = new TorreviaStacklayout
			{
				Spacing = 0
			};
			ScrollView scrollView = new ScrollView { Content = alStartImage, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
			AbsoluteLayout.SetLayoutBounds(stacklayout, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(stacklayout, AbsoluteLayoutFlags.All);
			alRootLayout.Children.Add(stacklayout);
			stacklayout.Children.Add(scrollView);

			// With a slider, slider setup runs, gemeinde data is applied on the main thread and
			// server data loads in the background. Otherwise only the single header image gets a
			// URL.
			if (showSlider)
			{
				ShowSlider();
				Device.BeginInvokeOnMainThread(() =>
					initDataGotFromGemeinde());

				Task.Factory.StartNew(async () => await fromServer());
			}
			else
			{
				// Applies only when no carousel is used and a start image is configured; the URL
				// asks for the isvc preferred size.
				if (!hasSilderStartSeite && !string.IsNullOrEmpty(gmdConfig.StartImage))
				{
					gemeindeImage.UrlSource = isvc.getResizedImageUrl(gmdConfig.StartImage, width: isvc.PreferedWidth, height: isvc.PreferedHeight);
				}

			}
			BuildMostUsed(lastUsed);
			Content = alRootLayout;
			slInfoData.Children.Clear();
			// Refresh runs off the calling thread. Its handler switches to the weather view.
			Task.Factory.StartNew(async () => await Refresh(connection, slInfoData, (s, e) => OnSwitchContent(s, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.WetterView })));
			this.IsClippedToBounds = true;

			// Pictures are assigned after the page content is set, with autoplay off during the
			// assignment and turned back on afterwards.
			if (hasSilderStartSeite)
			{
				startseitenBildCarousel.BindingContext = new List<fotoinfoItem>();
				startseitenBildCarousel.EnableAutoPlay = false;
				startseitenBildCarousel.ItemsSource = gmdConfig.StartseitenBilderList;
				startseitenBildCarousel.EnableAutoPlay = true;
			}

		}
	}
}
