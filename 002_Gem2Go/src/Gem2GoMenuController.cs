/*
 * Builds and maintains a side menu view: a header that closes the menu on tap, a grouped list of
 * menu entries, and footer rows for search, an accessibility size mode and settings, plus a
 * compact icon row used in kiosk landscape. GetView must run first, because it creates every
 * control this class later resizes, hides or rebinds; the other public methods null-check those
 * fields and do nothing for controls not yet built. Taps are turned into events (CloseMenu,
 * MenuItemClicked, TapBarClicked, SwitchContent), so the host decides what a selection does. Sizes
 * come from LayoutSettings on each refresh, and the shared image converter carries the icon size
 * from layout code into the item templates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using gem2go.data.sql;
using Gem2Go.Contracts.Models;
using Gem2Go.Contracts.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gem2Go
{
	/// <summary>
	/// Implements both the menu and the nav-bar contracts, so one instance serves as menu content
	/// and as a source of bottom-bar taps.
	/// </summary>
	public class Gem2GoMenuController : IMenuController, INavBarController
	{
		/// <summary>
		/// Root container returned by GetMenu; it is replaced each time GetView is called.
		/// </summary>
		Xamarin.Forms.AbsoluteLayout alMenu;

		/// <summary>
		/// Grouped list of menu entries; its ItemsSource is expected to be an ObservableCollection
		/// of groupItem, as SetBindingContext and UpdateMenuList cast it that way.
		/// </summary>
		TorreviaColletionView lvItems;

		/// <summary>
		/// Shared between the item template and layout updates: its PreferedWidth and
		/// PreferedHeight, a quarter of the list item height, size every list icon and footer icon.
		/// </summary>
		ImageSourceValueConverter imageSrcConverterMenu;

		TextLabel lblSuche;
		TextLabel lblSettings;
		TextLabel lblHandiCap;
		TextLabel lblMenu;

		Xamarin.Forms.StackLayout slBeforeList;
		IconImage imgBotBarSearchSmall;
		IconImage imgBotBarHomeSmall;
		IconImage imgBarriereSmall;
		IconImage imgSettingMini;

		/// <summary>
		/// Kept as one instance so SetBarButtons can test with IndexOf whether the accessibility
		/// column is already in footerRowMini and remove exactly that column later.
		/// </summary>
		ColumnDefinition barriereFreiheitColumnMini;

		TaggedImage imgBotBarSwitchLangSmall;

		Grid headerTitleMenu;
		Grid footerRowSettings;
		Grid footerRow;
		Grid footerRowHandiCap;
		/// <summary>
		/// Compact icon row shown only in kiosk landscape, in place of the three full-width footer
		/// rows.
		/// </summary>
		Grid footerRowMini;
		BoxView headerMenuSeperator;
		BoxView headerLeftBorder;

		FontAwesomeIconTextLabel imgEinstellungen;
		FontAwesomeIconTextLabel imgSuche;

		FontAwesomeIconTextLabel imgHandyCap;

		FontAwesomeIconTextLabel imgArrowLeftCloseMenu;

		public event INavBarController.SwitchContentDelegate SwitchContent;
		public event INavBarController.TabBarDelegate TapBarClicked;

		/// <summary>
		/// Raises SwitchContent only when a handler is attached; the tap handlers use it to ask for
		/// the accessibility view after changing the reduce factor.
		/// </summary>
		protected void OnSwitchContent(object sender, EventArgs e)
		{
			if (SwitchContent != null)
				this.SwitchContent(sender, e);

		}

		/// <summary>
		/// Raises TapBarClicked only when a handler is attached; the sender tells the listener
		/// which footer action was tapped.
		/// </summary>
		protected void OnTapBarClicked(object sender, EventArgs e)
		{
			if (TapBarClicked != null)
				this.TapBarClicked(sender, e);
		}

		/// <summary>
		/// Builds a new view tree on every call, so the fields afterwards point at the controls of
		/// the latest tree only.
		/// </summary>
		public View GetView()
		{
			return GetMenu();
		}

		/// <summary>
		/// Does nothing before GetView has created the list.
		/// </summary>
		public void SetBindingContext(object context)
		{
			if(lvItems != null)
			{
				// A null context clears the list.
				if (context == null)
					lvItems.ItemsSource = null;
				
				// Only an ObservableCollection of groupItem is taken; any other non-null context
				// leaves the current items unchanged.
				if (context is System.Collections.ObjectModel.ObservableCollection<groupItem>)
					lvItems.ItemsSource = (System.Collections.ObjectModel.ObservableCollection<groupItem>)context;
			}
		}

		/// <summary>
		/// Re-applies sizes after the layout scale changes: the converter size is recomputed first,
		/// and every icon below copies its PreferedHeight, so the order matters. When the converter
		/// is missing (GetView not yet called) only RefreshMenuItems runs.
		/// </summary>
		public void LoadBarriereFreiheitsView()
		{
			if (imageSrcConverterMenu != null)
			{
				// For example, a list item height of 120 gives icons of 30 by 30; the cast to int
				// drops any fraction.
				imageSrcConverterMenu.PreferedWidth = (int)(LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 4);
				imageSrcConverterMenu.PreferedHeight = (int)(LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 4);

				if (footerRow != null)
				{
					footerRow.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0);
					// Footer rows are half a list item high, 60 for a height of 120, matching the
					// rows built by the item templates.
					footerRow.RowDefinitions[0].Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2;
					footerRow.ForceLayout();
				}

				if (footerRowSettings != null)
				{
					footerRowSettings.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0);
					footerRowSettings.RowDefinitions[0].Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2;
					footerRowSettings.ForceLayout();
				}

				if (footerRowHandiCap != null)
				{
					footerRowHandiCap.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0);
					footerRowHandiCap.RowDefinitions[0].Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2;
					footerRowHandiCap.ForceLayout();
				}

				if (lblSettings != null)
				{
					lblSettings.CustomFontSize = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelMainMenuItem).CustomFontSize;
				}

				if (lblHandiCap != null)
				{
					lblHandiCap.CustomFontSize = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelMainMenuItem).CustomFontSize;
				}

				if (lblSuche != null)
				{
					lblSuche.CustomFontSize = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelMainMenuItem).CustomFontSize;
				}

				if (footerRowMini != null)
				{
					footerRowMini.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0);
					footerRowMini.RowDefinitions[0].Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2;
				}

				// imgBackSmall exists from construction, so this branch runs even before
				// AddFooterMenu has replaced it.
				if (imgBackSmall != null)
				{
					imgBackSmall.fIcon.CustomFontSize = imageSrcConverterMenu.PreferedHeight;
				}

				if (imgBotBarHomeSmall != null)
				{
					imgBotBarHomeSmall.fIcon.CustomFontSize = imageSrcConverterMenu.PreferedHeight;
				}

				if (imgBotBarSearchSmall != null)
				{
					imgBotBarSearchSmall.fIcon.CustomFontSize = imageSrcConverterMenu.PreferedHeight;
				}

				if (imgSettingMini != null)
				{
					imgSettingMini.fIcon.CustomFontSize = imageSrcConverterMenu.PreferedHeight;
				}

				if (imgBarriereSmall != null)
				{
					imgBarriereSmall.fIcon.CustomFontSize = imageSrcConverterMenu.PreferedHeight;
				}

				// The language switch image exists only in the FensaRen build of the mini row,
				// hence this guard on top of the null check.
				if (App.ApplicationRunAs == App.AppRunAs.FensaRen)
				{
					if (imgBotBarSwitchLangSmall != null)
					{
						imgBotBarSwitchLangSmall.WidthRequest = imageSrcConverterMenu.PreferedHeight;
						imgBotBarSwitchLangSmall.HeightRequest = imageSrcConverterMenu.PreferedHeight;
					}
				}
			}

			// Runs in every case, including when the converter is null; labels then get their new
			// font size and text on the main thread.
			RefreshMenuItems();
		}

		/// <summary>
		/// Hiding the back icon also clears its alternative text, so screen readers do not announce
		/// a hidden control.
		/// </summary>
		public void SetBackButtonAccessibility(bool isVisible)
		{
			if (imgBackSmall != null)
			{
				imgBackSmall.IsVisible = isVisible;
				imgBackSmall.AltText = imgBackSmall.IsVisible ? AppResourceTexts.sprback : null;
			}
		}

		public void UpdateHeader(string HeaderText)
		{
		}

		/// <summary>
		/// Called on layout changes; without forceUpdate only the list height and header row height
		/// are refreshed.
		/// </summary>
		public void UpdateView(bool forceUpdate = false)
		{
			if (lvItems != null)
				lvItems.HeightRequest = LayoutSettings.appContainerHeightCurrentWithFaktor;
			
			if(headerTitleMenu != null)
			{
				// The header is a full top bar high normally and half as high in kiosk landscape,
				// e.g. 80 becomes 40.
				headerTitleMenu.RowDefinitions[0].Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) * (!LayoutSettings.isKioskLandscape ? 1 : 0.5);
				headerTitleMenu.ForceLayout();
			}

			// A forced update closes the menu first, then rebuilds the list and switches between
			// the full footer rows and the compact mini row.
			if (forceUpdate)
			{
				OnCloseMenu(null, null);
				UpdateMenuList();

				// The close arrow is hidden in kiosk landscape and shown otherwise.
				if (LayoutSettings.isKioskLandscape && imgArrowLeftCloseMenu != null)
				{
					
					imgArrowLeftCloseMenu.IsVisible = false;
				}
				else if (imgArrowLeftCloseMenu != null)
				{
					imgArrowLeftCloseMenu.IsVisible = true;
				}

				if (footerRow != null)
				{
					// Full footer rows are shown only outside kiosk landscape; footerRowMini below
					// gets the opposite value, so exactly one of the two footer styles is visible.
					footerRow.IsVisible = !LayoutSettings.isKioskLandscape;
				}

				if (footerRowSettings != null)
				{
					footerRowSettings.IsVisible = !LayoutSettings.isKioskLandscape;
				}

				if (footerRowHandiCap != null)
				{
					// The accessibility row also needs a loaded configuration with a ReduceSize
					// above zero; a missing config keeps it hidden.
					footerRowHandiCap.IsVisible = !LayoutSettings.isKioskLandscape && Tools.instanceConfig != null && Tools.instanceConfig.ReduceSize > 0;
					// When hidden, the row is also moved out of the visible area by translation.
					footerRowHandiCap.TranslationY = footerRowHandiCap.IsVisible ? 0 : LayoutSettings.appContainerOutOfBounds;
				}

				if (footerRowMini != null)
				{
					footerRowMini.IsVisible = LayoutSettings.isKioskLandscape;
				}

				if (headerTitleMenu != null)
				{
					headerTitleMenu.RowDefinitions[0].Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) * (!LayoutSettings.isKioskLandscape ? 1 : 0.5);
				}

				if (headerLeftBorder != null)
				{
					headerLeftBorder.IsVisible = !LayoutSettings.isKioskLandscape;
				}
			}
		}

		/// <summary>
		/// Forces the list to redraw with current font sizes; does nothing if there is no list or
		/// no items yet.
		/// </summary>
		public void UpdateMenuList()
		{
			if (lvItems != null && lvItems.ItemsSource != null)
			{
				// The cast fails with an exception if ItemsSource holds any other collection type.
				System.Collections.ObjectModel.ObservableCollection<groupItem> items = (System.Collections.ObjectModel.ObservableCollection<groupItem>)lvItems.ItemsSource;
				// Assigning an empty collection before the old one makes the property actually
				// change twice; setting the same reference again would be ignored and the views
				// would not be rebuilt.
				lvItems.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<groupItem>();
				lvItems.ItemsSource = items;

				// Groups get the group font size and each entry the item font size; the templates
				// bind DynamicCustomFontSize to these values and react to their changes.
				foreach (var item in items)
				{
					item.CustomFontSize = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelMainMenuGroup).CustomFontSize;

					// ToList copies the group's entries, so the loop does not enumerate the group
					// while entries are updated.
					foreach (var subitem in item.ToList())
					{
						subitem.CustomFontSize = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelMainMenuItem).CustomFontSize;
					}
				}
			}
		}

		/// <summary>
		/// Lets outside code raise MenuItemClicked with this controller as sender.
		/// </summary>
		public void OnMenuItemClicked(MenuItemClickedEventArgs menuItemClickedEventArgs)
		{
			MenuItemClicked?.Invoke(this, menuItemClickedEventArgs);
		}

		public event EventHandler<MenuItemClickedEventArgs> MenuItemClicked;



		/// <summary>
		/// Raised before every navigation from the menu, and by a forced UpdateView.
		/// </summary>
		public void OnCloseMenu(object sender, EventArgs ev)
		{
			CloseMenu?.Invoke(sender, ev);
		}

		public event EventHandler CloseMenu;

		/// <summary>
		/// Fires also when the selection is cleared at the end of this method; the null check makes
		/// that second call do nothing.
		/// </summary>
		protected void OnMenuSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (lvItems.SelectedItem != null)
			{
				// The menu is asked to close before the click is reported.
				OnCloseMenu(sender, e);

				menuItem obj = (menuItem)lvItems.SelectedItem;
				// MenuGroupReihung of -1 marks a click coming from the list, with the tile id of
				// the selected entry as target.
				MenuItemClicked.Invoke(sender, new MenuItemClickedEventArgs() { MenuGroupReihung = -1, MenuGuid = obj.KachelGid });
				// Clearing the selection lets the same entry be chosen again; a repeated tap would
				// not change the selection otherwise.
				lvItems.SelectedItem = null;
			}
		}

		/// <summary>
		/// Builds the whole menu tree and stores the controls in fields for later updates; it calls
		/// AddFooterMenu, which also creates the mini row and its icons.
		/// </summary>
		Xamarin.Forms.AbsoluteLayout GetMenu()
		{
			alMenu = new Xamarin.Forms.AbsoluteLayout();

			StackLayout slMenu = new StackLayout() { Spacing = 0 };

			slBeforeList = new StackLayout() { Spacing = 0 };

			// Three columns: left border line, stretching title, and the close arrow sized to
			// content.
			headerTitleMenu = new Grid() {
				RowDefinitions = { 
					new RowDefinition() { Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) * (!LayoutSettings.isKioskLandscape ? 1 : 0.5) }           
				},
				ColumnDefinitions = {
					new ColumnDefinition() { Width = GridLength.Auto },
					new ColumnDefinition() { Width = GridLength.Star },
					new ColumnDefinition() { Width = GridLength.Auto }
				},
				RowSpacing = 0,
				Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0) 
			};
			slBeforeList.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));

			headerLeftBorder = new BoxView() { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.FillAndExpand, WidthRequest = 1 };
			headerLeftBorder.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
			// The left border follows the kiosk state at build time; UpdateView keeps it in sync
			// afterwards.
			headerLeftBorder.IsVisible = !LayoutSettings.isKioskLandscape;
			headerTitleMenu.Children.Add(headerLeftBorder, 0, 0);
		
			lblMenu = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelMainMenuText);
			lblMenu.Text = AppResourceTexts.lblMenu;
			lblMenu.VerticalTextAlignment = TextAlignment.Center;
			lblMenu.AltText = AppResourceTexts.lblMenu;
			// One unit less left padding than content spacing, so together with the one unit
			// border the title lines up with the list text.
			lblMenu.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) - 1,0, 0, 0);
			headerTitleMenu.Children.Add(lblMenu, 1, 0);

			imgArrowLeftCloseMenu = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularMenuArrow);
			imgArrowLeftCloseMenu.Text = FontAwesome.FAChevronRight;
			imgArrowLeftCloseMenu.AltText = AppResourceTexts.sprclosemenu;
			imgArrowLeftCloseMenu.CustomFontSize = lblMenu.CustomFontSize;
			imgArrowLeftCloseMenu.VerticalOptions = LayoutOptions.Center;
			imgArrowLeftCloseMenu.HorizontalOptions = LayoutOptions.Center;
			// Arrow spacing scales with the reduce factor, e.g. 5 at factor 1 and 4 at factor 0.8.
			imgArrowLeftCloseMenu.Padding = new Thickness(5 * LayoutSettings.reduzeFaktor, 0, 0, 0);
			headerTitleMenu.Children.Add(imgArrowLeftCloseMenu, 2, 0);

			// The tap is placed on the whole header row, not only on the arrow, so any tap on the
			// title closes the menu.
			var closeMenu = new TapGestureRecognizer();
			closeMenu.Tapped += (s, e) => {
				OnCloseMenu(s, e);
			};
			headerTitleMenu.GestureRecognizers.Add(closeMenu);

			// Title and arrow are hidden from screen readers; the header row is announced once
			// with a name built from the menu text.
			AutomationProperties.SetIsInAccessibleTree(lblMenu, false);
			AutomationProperties.SetIsInAccessibleTree(imgArrowLeftCloseMenu, false);
			AutomationProperties.SetIsInAccessibleTree(headerTitleMenu, true);
			AutomationProperties.SetName(headerTitleMenu, String.Format(AppResourceTexts.lblClickToClose, lblMenu.Text));

			slBeforeList.Children.Add(headerTitleMenu);

			// Separator line between the header and the list.
			headerMenuSeperator = LayoutSettings.getLayoutLine();
			slBeforeList.Children.Add(headerMenuSeperator);

			// Two columns: a one unit dark line on the left and the menu content filling the rest.
			var gridList = new Grid()
			{
				RowDefinitions = {
					 new RowDefinition() { Height = GridLength.Star },                   
				},
				ColumnDefinitions = {
					new ColumnDefinition() { Width = GridLength.Auto },
					new ColumnDefinition() { Width = GridLength.Star }
				},
				RowSpacing = 0,
				ColumnSpacing = 0
			};
			gridList.VerticalOptions = LayoutOptions.FillAndExpand;
			var lineLeftContent = new BoxView() { VerticalOptions = LayoutOptions.FillAndExpand, WidthRequest = 1 };
			lineLeftContent.SetBinding(BoxView.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));

			gridList.Children.Add(lineLeftContent, 0, 0);
			var verticalMenu = new StackLayout() { Spacing = 0 };
			verticalMenu.VerticalOptions = LayoutOptions.FillAndExpand;
			verticalMenu.SetBinding(StackLayout.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));

			// The list hides its scroll bar and has a transparent background, so the verticalMenu
			// colour shows through.
			lvItems = new TorreviaColletionView();
			lvItems.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
			lvItems.BackgroundColor = Color.Transparent;
			lvItems.isMenu = true;
			// Selection is how entries are opened; see OnMenuSelectionChanged.
			lvItems.SelectionChanged += OnMenuSelectionChanged;

			// Grouped mode makes the list use GroupHeaderTemplate for each groupItem and
			// ItemTemplate for its entries.
			lvItems.IsGrouped = true;


			// Created here and captured by the item template, so later changes to its size in
			// LoadBarriereFreiheitsView apply to rows created afterwards.
			imageSrcConverterMenu = new ImageSourceValueConverter()
			{
				PreferedWidth = (int)(LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 4),
				PreferedHeight = (int)(LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 4)
			};

			// Group header rows: a grid half a list item high holding a single truncated label.
			lvItems.GroupHeaderTemplate = new DataTemplate(() =>
			{
				Grid itemRow = new Grid()
				{
					RowDefinitions = {
						new RowDefinition() { Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2 }
					},
					ColumnDefinitions = {
						new ColumnDefinition()
					},
					RowSpacing = 0,
					ColumnSpacing = 0,
					Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0)
				};
				// In dark theme the header uses a theme colour; otherwise it binds to the item's
				// own BackgroundColor property.
				if (ThemeColor.Instance.eThemeMode == ThemeColor.ThemeMode.Dark)
					itemRow.SetBinding(Grid.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailBackgroundTitle"));
				else
					itemRow.SetBinding(Grid.BackgroundColorProperty, "BackgroundColor");

				StackLayout stackLayoutLeft = new StackLayout();
				stackLayoutLeft.VerticalOptions = LayoutOptions.CenterAndExpand;

				TextLabel groupKey = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelMainMenuGroup);
				// When the bound font size value changes, the label takes the current size from
				// LayoutSettings rather than the bound number; a text change sets the row's
				// accessible name.
				groupKey.PropertyChanged += (sender, ev) =>
				{
					if (ev.PropertyName == TextLabel.DynamicCustomFontSizeProperty.PropertyName)
					{
						groupKey.CustomFontSize = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelMainMenuGroup).CustomFontSize;
					}
					if (ev.PropertyName == Label.TextProperty.PropertyName)
					{
						AutomationProperties.SetIsInAccessibleTree(itemRow, true);
						// Screen readers hear the group name followed by a heading suffix from
						// resources, once for the whole row.
						AutomationProperties.SetName(itemRow, groupKey.Text + " " + AppResourceTexts.lblUeberschrift);
					}
				};
				groupKey.LineBreakMode = LineBreakMode.TailTruncation;
				stackLayoutLeft.Children.Add(groupKey);
				itemRow.Children.Add(stackLayoutLeft, 0, 0);

				AutomationProperties.SetIsInAccessibleTree(groupKey, false);
				AutomationProperties.SetIsInAccessibleTree(stackLayoutLeft, false);

				// Bindings are set after the handlers above, so the first bound text already
				// updates the accessible name.
				groupKey.SetBinding(Label.TextProperty, new Binding("Name"));
				groupKey.SetBinding(TextLabel.DynamicCustomFontSizeProperty, "CustomFontSize");
				return itemRow;
			});

			// Entry rows: title on the left, and on the right either a cached image or a font
			// icon, chosen by the item's HasIconImage and HasFontAwesomeIcon bindings.
			lvItems.ItemTemplate = new DataTemplate(() =>
			{
				// Entries are indented by the full left spacing, while group headers use half, so
				// entries sit to the right of their group titles.
				Grid itemRow = new Grid()
				{
					RowDefinitions = {
						new RowDefinition() { Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2 }
					},
					ColumnDefinitions = {
						new ColumnDefinition() { Width = GridLength.Star },
						new ColumnDefinition() { Width = GridLength.Auto }
					},
					RowSpacing = 0,
					ColumnSpacing = 0,
					Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0)
				};


				StackLayout stackLayout = new StackLayout();
				stackLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
				stackLayout.HorizontalOptions = LayoutOptions.StartAndExpand;

				TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelMainMenuItem);
				lblTitle.SetBinding(Label.TextProperty, "Title");
				lblTitle.Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0);
				lblTitle.LineBreakMode = LineBreakMode.TailTruncation;
				stackLayout.Children.Add(lblTitle);
				itemRow.Children.Add(stackLayout, 0, 0);

				// Image and font icon share one absolute layout, both centred, so whichever is
				// visible takes the same spot.
				AbsoluteLayout stackLayoutRight = new AbsoluteLayout();
				CachedImageFF cachedImage = new CachedImageFF();
				cachedImage.WidthRequest = imageSrcConverterMenu.PreferedWidth;
				cachedImage.HeightRequest = imageSrcConverterMenu.PreferedHeight;
				cachedImage.SetBinding(VisualElement.BackgroundColorProperty, "GetBackgroundColor");
				cachedImage.Aspect = Aspect.Fill;
				// The image source goes through the shared converter, which carries the preferred
				// icon size.
				cachedImage.SetBinding(CachedImageFF.CacheUrlSource, new Binding("Image", BindingMode.OneWay, imageSrcConverterMenu));
				cachedImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasIconImage"));
				AbsoluteLayout.SetLayoutBounds(cachedImage, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
				AbsoluteLayout.SetLayoutFlags(cachedImage, AbsoluteLayoutFlags.PositionProportional);
				stackLayoutRight.Children.Add(cachedImage);

				// Keeps the image's alternative text in step with the title; on iOS the resource
				// prefix is left out.
				lblTitle.PropertyChanged += (sender, ev) =>
				{
					if (ev.PropertyName == Label.TextProperty.PropertyName)
					{
						cachedImage.AltText = (Device.RuntimePlatform != "iOS" ? AppResourceTexts.sprbildfor + " " : "") + " " + lblTitle.Text;
					}
				};

				// Font icon size equals the converter height captured when the row is created.
				FontAwesomeIconTextLabel lblFAIcon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidListIcon);
				lblFAIcon.CustomFontSize = imageSrcConverterMenu.PreferedHeight;
				lblFAIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
				lblFAIcon.SetBinding(Label.TextProperty, "FontChar");
				lblFAIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasFontAwesomeIcon"));
				AbsoluteLayout.SetLayoutBounds(lblFAIcon, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
				AbsoluteLayout.SetLayoutFlags(lblFAIcon, AbsoluteLayoutFlags.PositionProportional);
				stackLayoutRight.Children.Add(lblFAIcon);

				itemRow.Children.Add(stackLayoutRight, 1, 0);

				// Sets the row's accessible name from the title, and reloads the item font size
				// from LayoutSettings when the bound size value changes.
				lblTitle.PropertyChanged += (sender, ev) =>
				{
					if (ev.PropertyName == Label.TextProperty.PropertyName)
					{
						AutomationProperties.SetIsInAccessibleTree(itemRow, true);
						AutomationProperties.SetName(itemRow, lblTitle.Text + " " + AppResourceTexts.sprclicktoopen);
					}
					if (ev.PropertyName == TextLabel.DynamicCustomFontSizeProperty.PropertyName)
					{
						lblTitle.CustomFontSize = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelMainMenuItem).CustomFontSize;
					}
				};

				AutomationProperties.SetIsInAccessibleTree(lblTitle, false);
				AutomationProperties.SetIsInAccessibleTree(cachedImage, false);
				AutomationProperties.SetIsInAccessibleTree(lblFAIcon, false);

				// Text is bound again here, after the PropertyChanged handlers above are attached.
				lblTitle.SetBinding(Label.TextProperty, "Title");
				lblTitle.SetBinding(TextLabel.DynamicCustomFontSizeProperty, "CustomFontSize");

				return itemRow;
			});
			verticalMenu.Children.Add(lvItems);

			BoxView lineBottomContent = LayoutSettings.getLayoutLine();

			verticalMenu.Children.Add(lineBottomContent);

			// Footer rows are appended under the list inside the same vertical stack, so they
			// scroll with nothing and stay below the list.
			AddFooterMenu(verticalMenu, imageSrcConverterMenu);


			slMenu.Children.Add(slBeforeList);
			gridList.Children.Add(verticalMenu, 1, 0);

			slMenu.Children.Add(gridList);
			// Proportional bounds of 0,0,1,1 make the stack fill the whole absolute layout.
			alMenu.Children.Add(slMenu,
				new Rectangle(0, 0, 1, 1),             
				AbsoluteLayoutFlags.All);
			return alMenu;
		}

		/// <summary>
		/// Creates the search, accessibility and settings rows plus the mini icon row, stores them
		/// in fields and adds them to slList in that order; visibility is set at the end from the
		/// kiosk state and configuration.
		/// </summary>
		void AddFooterMenu(StackLayout slList, ImageSourceValueConverter imageSrcConverter)
		{
			// Each full footer row has a stretching text column and an auto-sized icon column,
			// with one row added just below.
			footerRow =
					new Grid()
					{
						RowDefinitions = { },
						ColumnDefinitions = {

							new ColumnDefinition() { Width = GridLength.Star },
							new ColumnDefinition() { Width = GridLength.Auto }
						},
						RowSpacing = 0,
						ColumnSpacing = 0
					};
			footerRow.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0);
			// Row height is half a list item, the same as entry rows, and children are placed in
			// the last row, which here is row 0.
			footerRow.RowDefinitions.Add(new RowDefinition() { Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2 });

			StackLayout slText = new StackLayout();
			slText.VerticalOptions = LayoutOptions.CenterAndExpand;
			slText.HorizontalOptions = LayoutOptions.StartAndExpand;

			lblSuche = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelMainMenuItem);
			lblSuche.LineBreakMode = LineBreakMode.TailTruncation;

			AbsoluteLayout alSearch = new AbsoluteLayout();
			imgSuche = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidListIcon);
			imgSuche.CustomFontSize = imageSrcConverter.PreferedHeight;
			imgSuche.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));

			imgSuche.Text = FontAwesome.FASearch;
			AbsoluteLayout.SetLayoutBounds(imgSuche, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			AbsoluteLayout.SetLayoutFlags(imgSuche, AbsoluteLayoutFlags.PositionProportional);

			// The handler is attached before the text is set, so the assignment below already
			// gives the row its accessible name.
			lblSuche.PropertyChanged += (sender, ev) =>
			{
				if (ev.PropertyName == Label.TextProperty.PropertyName)
				{
					AutomationProperties.SetIsInAccessibleTree(footerRow, true);
					AutomationProperties.SetName(footerRow, lblSuche.Text + " " + AppResourceTexts.sprclicktoopen);
				}
			};

			// The row is announced as its label plus the open suffix; label and icon themselves
			// are hidden from the accessibility tree.
			lblSuche.Text = AppResourceTexts.lblSuche;

			AutomationProperties.SetIsInAccessibleTree(lblSuche, false);
			AutomationProperties.SetIsInAccessibleTree(imgSuche, false);

			slText.Children.Add(lblSuche);
			footerRow.Children.Add(slText, 0, footerRow.RowDefinitions.Count - 1);

			alSearch.Children.Add(imgSuche);

			footerRow.Children.Add(alSearch, 1, footerRow.RowDefinitions.Count - 1);


			// Settings row, built the same way as the search row.
			footerRowSettings =
					new Grid()
					{
						RowDefinitions = { },
						ColumnDefinitions = {

							new ColumnDefinition() { Width = GridLength.Star },
							new ColumnDefinition() { Width = GridLength.Auto }
						},
						RowSpacing = 0,
						ColumnSpacing = 0
					};
			footerRowSettings.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0);
			footerRowSettings.RowDefinitions.Add(new RowDefinition() { Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2 });

			slText = new StackLayout();
			slText.VerticalOptions = LayoutOptions.CenterAndExpand;
			slText.HorizontalOptions = LayoutOptions.StartAndExpand;

			lblSettings = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelMainMenuItem);
			imgEinstellungen = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidListIcon);
			imgEinstellungen.CustomFontSize = imageSrcConverter.PreferedHeight;
			imgEinstellungen.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
			imgEinstellungen.Text = FontAwesome.FAEllipsisHAlt;
			AbsoluteLayout.SetLayoutBounds(imgEinstellungen, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			AbsoluteLayout.SetLayoutFlags(imgEinstellungen, AbsoluteLayoutFlags.PositionProportional);

			lblSettings.PropertyChanged += (sender, ev) =>
			{
				if (ev.PropertyName == Label.TextProperty.PropertyName)
				{
					AutomationProperties.SetIsInAccessibleTree(footerRowSettings, true);
					AutomationProperties.SetName(footerRowSettings, lblSettings.Text + " " + AppResourceTexts.sprclicktoopen);
				}
			};

			AutomationProperties.SetIsInAccessibleTree(lblSettings, false);
			AutomationProperties.SetIsInAccessibleTree(imgEinstellungen, false);

			lblSettings.Text = AppResourceTexts.lblHdrEinstellungen;
			lblSettings.LineBreakMode = LineBreakMode.TailTruncation;
			slText.Children.Add(lblSettings);
			footerRowSettings.Children.Add(slText, 0, footerRowSettings.RowDefinitions.Count - 1);

			alSearch = new AbsoluteLayout();
			alSearch.Children.Add(imgEinstellungen);
			footerRowSettings.Children.Add(alSearch, 1, footerRowSettings.RowDefinitions.Count - 1);

			// This recognizer is added to footerRow, the search row, and reports a search tap.
			var tapEinstellungen = new TapGestureRecognizer();
			tapEinstellungen.Tapped += (s, e) =>
			{
				this.OnCloseMenu(s, e);
				// The new IconImage serves only as sender and carries SearchButton as its tap
				// type; the menu is closed first.
				this.OnTapBarClicked(new IconImage(FontAwesome.FASearch, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBottomBar, IconImage.TapImageType.SearchButton), e);
			};

			footerRow.GestureRecognizers.Add(tapEinstellungen);

			// This recognizer is added to footerRowSettings and reports a settings tap with a new
			// IconImage of type SettingsButton.
			var tapSuche = new TapGestureRecognizer();
			tapSuche.Tapped += (s, e) =>
			{
				this.OnCloseMenu(s, e);
				this.OnTapBarClicked(new IconImage(FontAwesome.FAEllipsisHAlt, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightSettingIcon, IconImage.TapImageType.SettingsButton), e);
			};

			footerRowSettings.GestureRecognizers.Add(tapSuche);

			// Accessibility size row; shown only when the configuration has a ReduceSize above
			// zero.
			footerRowHandiCap =
					new Grid()
					{
						RowDefinitions = { },
						ColumnDefinitions = {

							new ColumnDefinition() { Width = GridLength.Star },
							new ColumnDefinition() { Width = GridLength.Auto }
						},
						RowSpacing = 0,
						ColumnSpacing = 0
					};
			footerRowHandiCap.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0);
			footerRowHandiCap.RowDefinitions.Add(new RowDefinition() { Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2 });

			slText = new StackLayout();
			slText.VerticalOptions = LayoutOptions.CenterAndExpand;
			slText.HorizontalOptions = LayoutOptions.StartAndExpand;

			lblHandiCap = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelMainMenuItem);
			imgHandyCap = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidListIcon);
			imgHandyCap.CustomFontSize = imageSrcConverter.PreferedHeight;
			imgHandyCap.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
			imgHandyCap.Text = FontAwesome.FAWheelchair;
			AbsoluteLayout.SetLayoutBounds(imgHandyCap, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			AbsoluteLayout.SetLayoutFlags(imgHandyCap, AbsoluteLayoutFlags.PositionProportional);

			lblHandiCap.PropertyChanged += (sender, ev) =>
			{
				if (ev.PropertyName == Label.TextProperty.PropertyName)
				{
					AutomationProperties.SetIsInAccessibleTree(footerRowHandiCap, true);
					AutomationProperties.SetName(footerRowHandiCap, lblHandiCap.Text + " " + AppResourceTexts.sprclicktoopen);
				}
			};

			AutomationProperties.SetIsInAccessibleTree(lblHandiCap, false);
			AutomationProperties.SetIsInAccessibleTree(imgHandyCap, false);

			lblHandiCap.Text = AppResourceTexts.lblBarriereFreiheitMode;
			lblHandiCap.LineBreakMode = LineBreakMode.TailTruncation;
			slText.Children.Add(lblHandiCap);
			footerRowHandiCap.Children.Add(slText, 0, footerRowHandiCap.RowDefinitions.Count - 1);

			alSearch = new AbsoluteLayout();
			alSearch.Children.Add(imgHandyCap);
			footerRowHandiCap.Children.Add(alSearch, 1, footerRowHandiCap.RowDefinitions.Count - 1);

			// Toggles the global reduce factor and then asks the host to reload the accessibility
			// view.
			var tapHanyCap = new TapGestureRecognizer();
			tapHanyCap.Tapped += (s, e) =>
			{
				this.OnCloseMenu(s, e);

				// For example ReduceSize 80 sets the factor to 0.8; tapping again while it is 0.8
				// sets it back to 1. Tools.instanceConfig must be loaded here, since the row is
				// only visible when it exists.
				if (LayoutSettings.reduzeFaktor == 1)
					LayoutSettings.reduzeFaktor = Tools.instanceConfig.ReduceSize / 100d;
				else
					LayoutSettings.reduzeFaktor = 1;

				// Sent with this controller as sender and the BarriereFreiheitsView target.
				this.OnSwitchContent(this, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.BarriereFreiheitsView });
			};

			footerRowHandiCap.GestureRecognizers.Add(tapHanyCap);

			// Order on screen: search, accessibility, settings.
			slList.Children.Add(footerRow);
			slList.Children.Add(footerRowHandiCap);
			slList.Children.Add(footerRowSettings);

			// One recognizer is shared by all mini icons; it forwards the tapped view as sender,
			// so the listener can tell which icon was hit.
			var tapMainMenuMini = new TapGestureRecognizer();
			tapMainMenuMini.Tapped += (s, e) => {
				this.OnCloseMenu(s, e);
				this.OnTapBarClicked(s, e);
			};


			// FensaRen has five equal mini columns, one extra for the language switch; other
			// builds have four.
			if (App.ApplicationRunAs == App.AppRunAs.FensaRen)
			{
				footerRowMini = new Grid()
				{
					ColumnDefinitions = {
					new ColumnDefinition() { Width = new GridLength(0.16, GridUnitType.Star) },
					new ColumnDefinition() { Width = new GridLength(0.16, GridUnitType.Star) },
					new ColumnDefinition() { Width = new GridLength(0.16, GridUnitType.Star) },
					new ColumnDefinition() { Width = new GridLength(0.16, GridUnitType.Star) },
					new ColumnDefinition() { Width = new GridLength(0.16, GridUnitType.Star) },

				},
					RowSpacing = 0,
					ColumnSpacing = 0
				};
			}
			else
			{

				footerRowMini = new Grid()
				{
					ColumnDefinitions = {
					new ColumnDefinition() { Width = new GridLength(0.2, GridUnitType.Star) },
					new ColumnDefinition() { Width = new GridLength(0.2, GridUnitType.Star) },
					new ColumnDefinition() { Width = new GridLength(0.2, GridUnitType.Star) },
					new ColumnDefinition() { Width = new GridLength(0.2, GridUnitType.Star) },

				},
					RowSpacing = 0,
					ColumnSpacing = 0
				};
			}

			// Same padding and half item height as the full footer rows.
			footerRowMini.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0);
			footerRowMini.RowDefinitions.Add(new RowDefinition() { Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2 });




			// Replaces the IconImage created at field declaration, so settings applied to the
			// earlier instance are not carried over.
			imgBackSmall = new IconImage(FontAwesome.FAChevronLeft, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBackButton, IconImage.TapImageType.BackButton);
			imgBackSmall.fIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorNavBarInaktiv"));
			imgBackSmall.fIcon.CustomFont = TextLabel.FontStyle.FontAwesomeSolid;
			imgBackSmall.fIcon.CustomFontSize = imageSrcConverter.PreferedHeight;
			imgBackSmall.AltText = AppResourceTexts.sprback;
			imgBackSmall.fIcon.HorizontalTextAlignment = TextAlignment.Center;
			imgBackSmall.fIcon.VerticalTextAlignment = TextAlignment.Center;
			imgBackSmall.GestureRecognizers.Add(tapMainMenuMini);

			imgBotBarHomeSmall = new IconImage(FontAwesome.FAHome, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBottomBar, IconImage.TapImageType.HomeButton);
			imgBotBarHomeSmall.fIcon.CustomFontSize = imageSrcConverter.PreferedHeight;
			imgBotBarHomeSmall.fIcon.CustomFont = TextLabel.FontStyle.FontAwesomeSolid;
			imgBotBarHomeSmall.fIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
			imgBotBarHomeSmall.AltText = AppResourceTexts.sprshowstartseite;
			imgBotBarHomeSmall.fIcon.HorizontalTextAlignment = TextAlignment.Center;
			imgBotBarHomeSmall.fIcon.VerticalTextAlignment = TextAlignment.Center;
			imgBotBarHomeSmall.GestureRecognizers.Add(tapMainMenuMini);

			imgBotBarSearchSmall = new IconImage(FontAwesome.FASearch, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBottomBar, IconImage.TapImageType.SearchButton);
			imgBotBarSearchSmall.fIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorNavBarInaktiv"));
			imgBotBarSearchSmall.AltText = AppResourceTexts.sprshowsearch;
			imgBotBarSearchSmall.fIcon.CustomFontSize = imageSrcConverter.PreferedHeight;
			imgBotBarSearchSmall.fIcon.CustomFont = TextLabel.FontStyle.FontAwesomeSolid;
			imgBotBarSearchSmall.fIcon.HorizontalTextAlignment = TextAlignment.Center;
			imgBotBarSearchSmall.fIcon.VerticalTextAlignment = TextAlignment.Center;
			imgBotBarSearchSmall.GestureRecognizers.Add(tapMainMenuMini);

			imgSettingMini = new IconImage(FontAwesome.FAEllipsisHAlt, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightSettingIcon, IconImage.TapImageType.SettingsButton);
			imgSettingMini.fIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorNavBarInaktiv"));
			imgSettingMini.fIcon.CustomFontSize = imageSrcConverter.PreferedHeight;
			imgSettingMini.fIcon.CustomFont = TextLabel.FontStyle.FontAwesomeSolid;
			imgSettingMini.fIcon.HorizontalTextAlignment = TextAlignment.Center;
			imgSettingMini.fIcon.VerticalTextAlignment = TextAlignment.Center;
			imgSettingMini.GestureRecognizers.Add(tapMainMenuMini);

			// Back, home and search take the first three columns in every build.
			footerRowMini.Children.Add(imgBackSmall, 0, 0);
			footerRowMini.Children.Add(imgBotBarHomeSmall, 1, 0);
			footerRowMini.Children.Add(imgBotBarSearchSmall, 2, 0);

			// Only FensaRen gets the language switch image, in column 3.
			if (App.ApplicationRunAs == App.AppRunAs.FensaRen)
			{
				imgBotBarSwitchLangSmall = new TaggedImage()
				{
					Source = ImageSource.FromFile(DeviceExtensions.OnPlatform<string>("tbilangswitch.png", "tbilangswitch.png", "Assets/tbilangswitch.png")),
					Tag = IconImage.TapImageType.SwitchLanguage,
					WidthRequest = imageSrcConverter.PreferedHeight,
					HeightRequest = imageSrcConverter.PreferedHeight
				};

				var alSearch1 = new AbsoluteLayout()
				{
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
				};
				AbsoluteLayout.SetLayoutBounds(imgBotBarSwitchLangSmall, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
				AbsoluteLayout.SetLayoutFlags(imgBotBarSwitchLangSmall, AbsoluteLayoutFlags.PositionProportional);
				imgBotBarSwitchLangSmall.AltText = AppResourceTexts.sprlangchange;
				alSearch1.Children.Add(imgBotBarSwitchLangSmall);
				alSearch1.GestureRecognizers.Add(tapMainMenuMini);

				footerRowMini.Children.Add(alSearch1, 3, 0);
			}

			// Settings goes in the last column: index 4 in FensaRen, 3 otherwise.
			footerRowMini.Children.Add(imgSettingMini, footerRowMini.ColumnDefinitions.Count - 1, 0);

			// Extra column for the accessibility icon, the same width as the others; SetBarButtons
			// adds it when needed.
			barriereFreiheitColumnMini = new ColumnDefinition() { Width = App.ApplicationRunAs == App.AppRunAs.FensaRen ? new GridLength(0.16, GridUnitType.Star) : new GridLength(0.2, GridUnitType.Star) };

			slList.Children.Add(footerRowMini);

			// Initial visibility: full rows outside kiosk landscape, mini row only in it.
			footerRow.IsVisible = !LayoutSettings.isKioskLandscape;
			footerRowSettings.IsVisible = !LayoutSettings.isKioskLandscape;
			// A hidden accessibility row is also translated out of bounds, as in UpdateView and
			// SetBarButtons.
			footerRowHandiCap.IsVisible = !LayoutSettings.isKioskLandscape && Tools.instanceConfig != null && Tools.instanceConfig.ReduceSize > 0;
			footerRowHandiCap.TranslationY = footerRowHandiCap.IsVisible ? 0 : LayoutSettings.appContainerOutOfBounds;
			footerRowMini.IsVisible = LayoutSettings.isKioskLandscape;
		}

		/// <summary>
		/// Re-applies texts and font sizes to the header and footer labels and icons; all work is
		/// queued on the main thread, so it runs after the caller returns.
		/// </summary>
		public void RefreshMenuItems()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				if (lblSettings != null)
				{
					lblSettings.CustomFontSize = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelMainMenuItem).CustomFontSize;
					lblSettings.Text = AppResourceTexts.lblHdrEinstellungen;

					// Removing and re-adding the label in its StackLayout forces the parent to
					// measure it again with the new font size.
					if (lblSettings.Parent != null && lblSettings.Parent.GetType() == typeof(StackLayout))
					{
						StackLayout sl = (StackLayout)lblSettings.Parent;
						sl.Children.Remove(lblSettings);
						sl.Children.Add(lblSettings);
						sl.ForceLayout();
					}
				}

				if (lblHandiCap != null)
				{
					lblHandiCap.CustomFontSize = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelMainMenuItem).CustomFontSize;
					lblHandiCap.Text = AppResourceTexts.lblBarriereFreiheitMode;

					if (lblHandiCap.Parent != null && lblHandiCap.Parent.GetType() == typeof(StackLayout))
					{
						StackLayout sl = (StackLayout)lblHandiCap.Parent;
						sl.Children.Remove(lblHandiCap);
						sl.Children.Add(lblHandiCap);
						sl.ForceLayout();
					}
				}

				if (imgEinstellungen != null)
				{
					// Icons take the current converter height; this assumes GetView has created
					// imageSrcConverterMenu.
					imgEinstellungen.CustomFontSize = imageSrcConverterMenu.PreferedHeight;

					if (imgEinstellungen.Parent != null && imgEinstellungen.Parent.GetType() == typeof(AbsoluteLayout))
					{
						AbsoluteLayout al = (AbsoluteLayout)imgEinstellungen.Parent;
						al.Children.Remove(imgEinstellungen);
						al.Children.Add(imgEinstellungen);
						al.ForceLayout();
					}
				}

				if (imgHandyCap != null)
				{
					imgHandyCap.CustomFontSize = imageSrcConverterMenu.PreferedHeight;

					if (imgHandyCap.Parent != null && imgHandyCap.Parent.GetType() == typeof(AbsoluteLayout))
					{
						AbsoluteLayout al = (AbsoluteLayout)imgHandyCap.Parent;
						al.Children.Remove(imgHandyCap);
						al.Children.Add(imgHandyCap);
						al.ForceLayout();
					}
				}

				if (lblSuche != null)
				{
					lblSuche.CustomFontSize = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelMainMenuItem).CustomFontSize;
					lblSuche.Text = AppResourceTexts.lblSuche;

					if (lblSuche.Parent != null && lblSuche.Parent.GetType() == typeof(StackLayout))
					{
						StackLayout sl = (StackLayout)lblSuche.Parent;
						sl.Children.Remove(lblSuche);
						sl.Children.Add(lblSuche);
						sl.ForceLayout();
					}
				}

				if (imgSuche != null)
				{
					imgSuche.CustomFontSize = imageSrcConverterMenu.PreferedHeight;

					if (imgSuche.Parent != null && imgSuche.Parent.GetType() == typeof(AbsoluteLayout))
					{
						AbsoluteLayout al = (AbsoluteLayout)imgSuche.Parent;
						al.Children.Remove(imgSuche);
						al.Children.Add(imgSuche);
						al.ForceLayout();
					}
				}

				// Right padding follows the current content spacing, as when the header was built.
				if (headerTitleMenu != null)
				{
					headerTitleMenu.Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0);
				}

				if (lblMenu != null)
				{
					lblMenu.CustomFontSize = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelMainMenuText).CustomFontSize;
					lblMenu.Text = AppResourceTexts.lblMenu;
					double leftPadding = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft);
					// Subtracts one unit for the border only when the padding exceeds 1, so the
					// padding never drops below zero; e.g. 20 gives 19 and 1 stays 1.
					lblMenu.Padding = new Thickness(leftPadding - (leftPadding > 1 ? 1 : 0), 0, 0, 0);

					if(imgArrowLeftCloseMenu != null)
					{
						imgArrowLeftCloseMenu.CustomFontSize = lblMenu.CustomFontSize;
						imgArrowLeftCloseMenu.Padding = new Thickness(5 * LayoutSettings.reduzeFaktor, 0, 0, 0);
					}

					// The title is re-added to column 1, row 0 of its grid, which is where GetMenu
					// placed it.
					if (lblMenu.Parent != null && lblMenu.Parent.GetType() == typeof(Grid))
					{
						Grid sl = (Grid)lblMenu.Parent;
						sl.Children.Remove(lblMenu);
						sl.Children.Add(lblMenu, 1, 0);
						sl.ForceLayout();
					}
				}
			});
		}

		/// <summary>
		/// Created at construction so imgBackSmall is never null; AddFooterMenu replaces it with
		/// the instance placed in the mini row.
		/// </summary>
		IconImage imgBackSmall = new IconImage(FontAwesome.FAChevronLeft, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBackButton, IconImage.TapImageType.BackButton);

		/// <summary>
		/// Updates the mini row for the current screen: search and home colours, home visibility,
		/// and whether the accessibility icon and its column exist.
		/// </summary>
		public void SetBarButtons(bool searchInaktiv, bool isGemeindeStartAktiv)
		{
			if (imgBotBarSearchSmall != null && imgBotBarSearchSmall.fIcon != null)
			{
				// An inactive search shows the inactive colour, otherwise the action colour.
				imgBotBarSearchSmall.fIcon.SetBinding(Label.TextColorProperty, searchInaktiv ? ThemeColor.Instance.GetBinding<ThemeColor>("ColorNavBarInaktiv") : ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));

				// Search icon accessibility follows its current visibility; a hidden icon gets no
				// name.
				AutomationProperties.SetIsInAccessibleTree(imgBotBarSearchSmall, imgBotBarSearchSmall.IsVisible);
				AutomationProperties.SetName(imgBotBarSearchSmall, imgBotBarSearchSmall.IsVisible ? imgBotBarSearchSmall.AltText : null);
			}

			if (imgBotBarHomeSmall != null)
			{
				// Home is shown only when a configuration is loaded and its Gnr is not zero.
				imgBotBarHomeSmall.IsVisible = Tools.instanceConfig != null && Tools.instanceConfig.Gnr != 0;

				AutomationProperties.SetIsInAccessibleTree(imgBotBarHomeSmall, imgBotBarHomeSmall.IsVisible);
				AutomationProperties.SetName(imgBotBarHomeSmall, imgBotBarHomeSmall.IsVisible ? imgBotBarHomeSmall.AltText : null);
			}

			// Keeps the accessibility row in sync with the configuration, which may have loaded
			// after the menu was built.
			if(footerRowHandiCap != null)
			{
				footerRowHandiCap.IsVisible = !LayoutSettings.isKioskLandscape && Tools.instanceConfig != null && Tools.instanceConfig.ReduceSize > 0;
				footerRowHandiCap.TranslationY = footerRowHandiCap.IsVisible ? 0 : LayoutSettings.appContainerOutOfBounds;
			}

			// Adds the accessibility icon once: it must be enabled by ReduceSize, not already
			// created, and its column not already in the grid.
			if (Tools.instanceConfig != null && Tools.instanceConfig.ReduceSize > 0 && imgBarriereSmall == null && footerRowMini != null &&
				footerRowMini.ColumnDefinitions != null && footerRowMini.ColumnDefinitions.IndexOf(barriereFreiheitColumnMini) < 0)
			{
				// The column is appended after settings, giving six columns in FensaRen and five
				// otherwise.
				footerRowMini.ColumnDefinitions.Add(barriereFreiheitColumnMini);

				imgBarriereSmall = new IconImage(FontAwesome.FAWheelchair, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBackButton, IconImage.TapImageType.BackButton);
				imgBarriereSmall.fIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorNavBarInaktiv"));
				imgBarriereSmall.fIcon.CustomFont = TextLabel.FontStyle.FontAwesomeSolid;
				// Sized directly from a quarter of the list item height, the same formula the
				// converter uses.
				imgBarriereSmall.fIcon.CustomFontSize = (int)(LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 4);
				imgBarriereSmall.AltText = AppResourceTexts.lblBarriereFreiheitMode;
				imgBarriereSmall.fIcon.HorizontalTextAlignment = TextAlignment.Center;
				imgBarriereSmall.fIcon.VerticalTextAlignment = TextAlignment.Center;

				var tapBarriereFreiheitMini = new TapGestureRecognizer();
				tapBarriereFreiheitMini.Tapped += (s, e) =>
				{
					OnCloseMenu(s, e);

					// Same toggle as the accessibility footer row: ReduceSize 80 switches between
					// 0.8 and 1.
					if (LayoutSettings.reduzeFaktor == 1)
						LayoutSettings.reduzeFaktor = Tools.instanceConfig.ReduceSize / 100d;
					else
						LayoutSettings.reduzeFaktor = 1;

					this.OnSwitchContent(this, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.BarriereFreiheitsView });
				};
				imgBarriereSmall.GestureRecognizers.Add(tapBarriereFreiheitMini);

				// Placed in the new last column, index 5 in FensaRen and 4 otherwise.
				footerRowMini.Children.Add(imgBarriereSmall, footerRowMini.ColumnDefinitions.Count - 1, 0);
			}
			else if (footerRowMini != null)
			{
				// Without a configuration or with ReduceSize of zero or less, the icon and its
				// column are removed.
				if (Tools.instanceConfig == null || Tools.instanceConfig.ReduceSize <= 0)
				{
					// Removal only when the grid has more than its base columns, five in FensaRen
					// and four otherwise, i.e. when the extra column was added.
					if (footerRowMini.ColumnDefinitions.Count > (App.ApplicationRunAs == App.AppRunAs.FensaRen ? 5 : 4))
					{
						footerRowMini.ColumnDefinitions.Remove(barriereFreiheitColumnMini);
						footerRowMini.Children.Remove(imgBarriereSmall);
					}

					// Cleared in any case, so a later call with ReduceSize above zero can create
					// the icon again.
					imgBarriereSmall = null;
				}
			}

			if (imgBotBarHomeSmall != null)
			{
				// Home is highlighted only on the municipality start page while search is
				// inactive.
				imgBotBarHomeSmall.fIcon.SetBinding(Label.TextColorProperty, isGemeindeStartAktiv && searchInaktiv ? ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction") : ThemeColor.Instance.GetBinding<ThemeColor>("ColorNavBarInaktiv"));
			}

			if (imgBarriereSmall != null)
			{
				imgBarriereSmall.fIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorNavBarInaktiv"));
			}

			// Title and close arrow always share one colour resource, chosen by the current world.
			if (lblMenu != null && imgArrowLeftCloseMenu != null)
			{
				string bindingColor = "ColorAction";
				// Bonus and Talberex worlds use their own accent colour; every other world uses
				// ColorAction.
				if (Tools.eWorlds == Tools.Worlds.Bonus)
				{
					bindingColor = "ColorBonusWeltMainActionColor";
				}
				else if (Tools.eWorlds == Tools.Worlds.Talberex)
				{
					bindingColor = "ColorTalberexWeltMainActionColor";
				}
				// Bindings are set on the main thread, since SetBarButtons may be called from
				// elsewhere.
				Device.BeginInvokeOnMainThread(() =>
				{
					lblMenu.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(bindingColor));
					imgArrowLeftCloseMenu.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(bindingColor));
				});
			}
		}
	}
}
