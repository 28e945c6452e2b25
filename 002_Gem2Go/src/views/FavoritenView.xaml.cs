/*
 * Shows the user's favourite communities ("Gemeinden") as a swipeable Syncfusion list and lets
 * them add favourites through a built-in search panel. The list can also be sorted by GPS
 * distance. The shared community list `gemeinden` comes from `GemeindeData`. Favourites are stored
 * through `SqlDatabase` and rebuilt into `favoriteList` by `ReloadFavorites(object, EventArgs)`,
 * which becomes the list's `ItemsSource`. `LoadListData` must run first: it loads the communities,
 * seeds favourites for the shell-style app variants, then raises `OnContentLoaded` so the host can
 * prepare a community. Selecting, swiping or searching changes the stored favourites and raises
 * `OnGemeindeSwitch` or `OnFavoritesListChanged`. `FavoriteViewMode` chooses between big image
 * tiles that open a community and a manage list that removes one on tap.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;
using Xamarin.Forms;
using IValueConverter = Xamarin.Forms.IValueConverter;
using gem2go.data;
using gem2go.data.sql;
using RedCorners.Forms;
using Syncfusion.XForms.Shimmer;

namespace Gem2Go.views
{
	/// <summary>
	/// Container whose `Content` is one absolute layout holding two stacked panels: the favourites
	/// list and the search panel. Only one is visible at a time.
	/// </summary>
	public class FavoritenView : ViewContainer
	{
		/// <summary>
		/// Source of the community list, created for `App.IndependentGnr`. Both `LoadListData` and
		/// `UpdateSearchView` read `gemeinden` from it, and `CheckGemeindeList` refreshes it.
		/// </summary>
		private GemeindeData gemeindeData;
		
		/// <summary>
		/// Busy overlay shared with the host. Search selection, GPS lookup and favourite removal
		/// switch it on; callbacks or finally blocks switch it off.
		/// </summary>
		private busyIndicatorView busyLoader;
		/// <summary>
		/// Image converter sized for list thumbnails, bound to `FavImage` in both the search rows
		/// and the manage rows.
		/// </summary>
		public ImageSourceValueConverter imageSrcConverter;

		public delegate void FavoritesListChanged(object sender, EventArgs e);

		
		/// <summary>
		/// Static, so every instance shares the last loaded community list. `ReloadFavorites`,
		/// `InsertHomeFav`, the search and the map data all read it, so they need `LoadListData` or
		/// `UpdateSearchView` to have filled it first.
		/// </summary>
		public static List<gemeindeListItem> gemeinden;

		/// <summary>
		/// `ViewFavoriten` shows image tiles that open a community when tapped. `ViewVerwalten`
		/// shows compact rows where a tap asks to remove the favourite, plus a floating button that
		/// opens the search.
		/// </summary>
		public enum FavoriteViewMode
		{
			ViewFavoriten = 0,
			ViewVerwalten = 1
		} 

		/// <summary>
		/// The first five members have explicit values 0–4. By C# rules the unnumbered members that
		/// follow continue the count from 5 (`Initialize`) up to 10 (`LoadWorldAndGemeinde`), so
		/// inserting a member earlier shifts their numbers.
		/// </summary>
		public enum GemeindeSwitchMode
		{
			PrepareGemeinde = 0,
			LoadGemeindeWithoutWelcome = 1,
			LoadGemeindeWithWelcome = 2,
			LoadGemeindeNoForeground = 3,
			ReloadGemeinde = 4,
			Initialize, LoadGemeinde, FirstLoadGemeinde, AskBeforeSwitch, LoadGemeindeWithF2GWelcome, LoadWorldAndGemeinde
		}
		/// <summary>
		/// Payload passed to `OnContentLoaded`. `GnrToPrepare` is a community number, -1 when no
		/// community should be prepared (manage mode, FensaRen variants without favourites), or 0
		/// after loading failed three times. `SwitchTo` is set only when there is exactly one real
		/// favourite.
		/// </summary>
		public class FavoriteViewContentLoadedEventArgs : EventArgs
		{
			public int GnrToPrepare { set; get; }
			public bool SwitchTo { set; get; }
		}
		/// <summary>
		/// Favourites in display order, most recently used first. In favourites mode a placeholder
		/// entry with `Gnr` 0 is appended as an "add community" tile. Stays null until the first
		/// `ReloadFavorites`.
		/// </summary>
		private ObservableCollection<gemeindeFavorite> favoriteList;
		/// <summary>
		/// Raised through the private `ReloadFavorites()` overload after the favourites change. It
		/// is a public delegate field, not an event, so assigning to it replaces any earlier
		/// handler.
		/// </summary>
		public FavoritesListChanged OnFavoritesListChanged;
		/// <summary>
		/// One-shot flag taken from the `ForceGpsSearch` setting in `LoadListData`. When it is set
		/// and no favourites exist, `ReloadFavorites` offers to add the nearest community by GPS,
		/// then clears it.
		/// </summary>
		private bool addHomeGemeinde = false;

		/// <summary>
		/// Raised whenever the stored favourite list turns out empty, so listeners can drop all
		/// push registrations.
		/// </summary>
		public event ResetAllPushDelegate ResetAllPushes;

		protected void OnResetAllPushes (object sender, EventArgs e)
		{
			if (ResetAllPushes != null)
				ResetAllPushes (sender, e);
		}

		public delegate void ResetAllPushDelegate(object sender,EventArgs e);

		/// <summary>
		/// Debounce state for `EntrySearch_TextChanged`. While one search waits, further text
		/// changes only reset `_delay` back to `_delayTimes`. With 10 × 50 ms the search runs about
		/// half a second after the last keystroke.
		/// </summary>
		private bool _isSearchPreparing = false;
		private int _delayTimes = 10;
		private int _delay;

		/// <summary>
		/// Host callback that loads or prepares community `gnr`. `afterPrepare` is used here to
		/// turn the busy indicator off once preparing finishes.
		/// </summary>
		public delegate void SwitchGemeinde(int gnr, GemeindeSwitchMode switchMode, Action afterPrepare = null, App.AppStartParameter Params=null, bool reload=false, bool isRedirect = false);
		public event SwitchGemeinde OnGemeindeSwitch;

		/// <summary>
		/// Set by `SwView_SwipeChanging` while a valid row is being dragged and cleared in
		/// `SwView_SwipeEnded`.
		/// </summary>
		public bool swipeStarted = false;

		private StackLayout slList;
		private ObservableCollection<SearchListItem> searchList;
		/// <summary>
		/// Last GPS fix, or null. When set, search results are sorted by distance and show a km
		/// subtitle. A fix from an earlier lookup is kept when the user declines GPS later.
		/// </summary>
		private App.GpsLocation gpsLocation;
		private TorreviaAbsolutelayout alFavoritenView;
		private TorreviaAbsolutelayout alSlSearch;
		private TorreviaSfListView lvFavoriten;
		private TorreviaAbsolutelayout allvFavoritenList;
		private FavoriteViewMode favoritenMode;
		public StackLayout slSearchView;
		private TorreviaSfListView lvSearch;
		private EntryRender searchEntry;
		private ImageSourceValueConverter isvcSearch;
		private ImageSourceValueConverter isvcFavList;
		/// <summary>
		/// Count of failed `LoadListData` attempts while the app was awake. It gives up after the
		/// third and is reset to 0 on success.
		/// </summary>
		private int errors = 0;
		/// <summary>
		/// Width at the last resize handled by `OnSizeAllocated`, so repeated allocations with the
		/// same width do nothing.
		/// </summary>
		private double curWidth;
		
		/// <summary>
		/// Row model for the search panel. The badge flags are set in `EntrySearch_TextChanged` so
		/// that at most one of `IsPro`, `HasAmtswege` and `HasMapfinder` is true.
		/// </summary>
		public class SearchListItem
		{
			public int Gnr { get; set; }
			public string Name { get; set; }
			public string SubTitle { get; set; }
			public bool IsFavorite { get; set; }
			public string FavImage { get; set; }
			public bool IsPro { get; set; }
			public bool HasAmtswege { get; set; }
			public bool HasMapfinder { get; set; }
			public bool IsLight { 
				get {
					// Light badge appears only for real communities (`Gnr` > 0) that get none of
					// the other three badges. With how the search sets the flags, every real
					// result therefore shows exactly one badge.
					return Gnr > 0 && !IsPro && !HasAmtswege && !HasMapfinder;
				}
			}

		}
		
		/// <summary>
		/// Counts real favourites only, leaving out the `Gnr` 0 "add" placeholder. Returns
		/// `int.MinValue` before the list has been built, to tell that apart from an empty list.
		/// </summary>
		public int GetFavoritenCount()
		{
			if (favoriteList == null)
				return int.MinValue;
			return favoriteList.Count (c => c.Gnr > 0);
		}
		
		/// <summary>
		/// Before each layout pass, stretches the search list to its parent's current height so it
		/// fills the panel; a parent with zero height is ignored.
		/// </summary>
		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			if (lvSearch != null && lvSearch.Parent != null && lvSearch.Parent is VisualElement && ((VisualElement)lvSearch.Parent).Height> 0)
			{
				lvSearch.HeightRequest = ((VisualElement)lvSearch.Parent).Height;
			}
			base.LayoutChildren(x, y, width, height);
		}

		/// <summary>
		/// Reacts only to a real width change after the favourites are bound. It resizes the list
		/// and swipe distance to the container width, and rebuilds the tile image converter with
		/// the new width. It also updates each favourite's `Width`, which the tile templates bind
		/// to. Layout errors are logged, not rethrown.
		/// </summary>
		protected override void OnSizeAllocated(double width, double height) {
			base.OnSizeAllocated (width, height);
					if (width > 0 && width != curWidth && favoriteList != null && lvFavoriten.ItemsSource != null && isvcFavList != null) {
				try {
					if (lvSearch != null) {
						lvSearch.HeightRequest = height;
					}
					curWidth = width;
					lvFavoriten.WidthRequest = LayoutSettings.appContainerWidthCurrent;
					lvFavoriten.SwipeOffset = LayoutSettings.appContainerWidthCurrent;
					isvcFavList = new ImageSourceValueConverter {
							PreferedWidth = (int)LayoutSettings.appContainerWidthCurrent,
							PreferedHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ImageThird),
							UseCentering = false
						};
					if (favoriteList != null) {
						foreach (gemeindeFavorite g in favoriteList) {
							g.Width = LayoutSettings.appContainerWidthCurrent;
						}
					}
				} catch (Exception e) {
					Logger.Log (e.ToString ());
				}
			}
		}
        
		/// <summary>
		/// Builds the whole UI once. The mode picks the favourites list templates and item height,
		/// and the manage mode also gets a floating add button. The search panel (search bar,
		/// result list, GPS bar) is built for both modes and starts hidden.
		/// </summary>
		public FavoritenView(busyIndicatorView biv, FavoriteViewMode mode)
		{
			gemeindeData = new GemeindeData(App.IndependentGnr);
			// Start the debounce counter at its full value so the first search waits the full
			// delay.
			_delay = _delayTimes;
			favoritenMode = mode;
			busyLoader = biv;
			searchList = new ObservableCollection<SearchListItem> ();
			alFavoritenView = new TorreviaAbsolutelayout ();
			Content = alFavoritenView;
			imageSrcConverter = new ImageSourceValueConverter {
				PreferedWidth = (int) LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImage),
				PreferedHeight = (int) LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListImage)
			};

			isvcFavList = new ImageSourceValueConverter {
				PreferedWidth = (int) LayoutSettings.appContainerWidthCurrent,
				PreferedHeight = (int) LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ImageThird),
				UseCentering = false
			};
			lvFavoriten = new TorreviaSfListView ();
			lvFavoriten.SetBinding (BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor> ("ColorWhite"));
			lvFavoriten.WidthRequest = LayoutSettings.appContainerWidthCurrent;
			lvFavoriten.AllowSwiping = true;
			// Swipe distance equals the full list width, so the delete panel can cover the whole
			// row.
			lvFavoriten.SwipeOffset = lvFavoriten.WidthRequest;
			
			lvFavoriten.SelectionChanged += LvFavoriten_SelectionChanged;
			
			lvFavoriten.SwipeStarted += SwView_SwipeStarted;
			lvFavoriten.SwipeEnded += SwView_SwipeEnded;
			lvFavoriten.Swiping += SwView_SwipeChanging;
			
			// Favourites mode uses tall image tiles (`ImageThird` height). Manage mode uses
			// standard list-row height. Each mode uses its own six even/odd, swipe and shell
			// template variants.
			if (favoritenMode == FavoriteViewMode.ViewFavoriten) {
				lvFavoriten.ItemSize = (int)LayoutSettings.getLayoutHeight (LayoutSettings.LayoutHeight.ImageThird);
				// The tile variant of the swipe panel gets a 10-unit bottom margin, matching the
				// gap below each tile.
				lvFavoriten.RightSwipeTemplate = new DataTemplate (() => {
					return DeleteSwipeView ();
				});
				lvFavoriten.ItemTemplate = new AlternateColorDataTemplateSelector {
					EvenTemplate = GetDataTemplateStart (true),
					EvenTemplateEnableSwipe = GetDataTemplateStart (true, true),
					EvenTemplateEnableSwipeForShell = GetDataTemplateStart (true, false, true),
					OddTemplate = GetDataTemplateStart (false),
					OddTemplateEnableSwipe = GetDataTemplateStart (false, true),
					OddTemplateEnableSwipeForShell = GetDataTemplateStart (false, false, true)
				};

				AbsoluteLayout.SetLayoutBounds (lvFavoriten, new Rectangle (0, 0, 1, 1));
				AbsoluteLayout.SetLayoutFlags (lvFavoriten, AbsoluteLayoutFlags.All);
				allvFavoritenList = new TorreviaAbsolutelayout ();
				AbsoluteLayout.SetLayoutBounds (allvFavoritenList, new Rectangle (0, 0, 1, 1));
				AbsoluteLayout.SetLayoutFlags (allvFavoritenList, AbsoluteLayoutFlags.All);
				allvFavoritenList.Children.Add (lvFavoriten);

				alFavoritenView.Children.Add (allvFavoritenList);
				
			} else {
				lvFavoriten.ItemSize = (int)LayoutSettings.getLayoutHeight (LayoutSettings.LayoutHeight.ListItem);
				lvFavoriten.RightSwipeTemplate = new DataTemplate (() => {
					return DeleteSwipeView (true);
				});

				lvFavoriten.ItemTemplate = new AlternateColorDataTemplateSelector {
					EvenTemplate = GetGemeindeRemoveTemplate (true),
					EvenTemplateEnableSwipe = GetGemeindeRemoveTemplate (true, true),
					EvenTemplateEnableSwipeForShell = GetGemeindeRemoveTemplate (true, false, true),
					OddTemplate = GetGemeindeRemoveTemplate (false),
					OddTemplateEnableSwipe = GetGemeindeRemoveTemplate (false, true),
					OddTemplateEnableSwipeForShell = GetGemeindeRemoveTemplate (false, false, true)
				};

				allvFavoritenList = new TorreviaAbsolutelayout ();
				AbsoluteLayout.SetLayoutBounds (allvFavoritenList, new Rectangle (0, 0, 1, 1));
				AbsoluteLayout.SetLayoutFlags (allvFavoritenList, AbsoluteLayoutFlags.All);
				allvFavoritenList.Children.Add (lvFavoriten);
				alFavoritenView.Children.Add (allvFavoritenList);
				
				var tapRecognizer = new TapGestureRecognizer();
				tapRecognizer.Tapped += (s, e) => {
					toggleSearch();
				};
				ActionImage spGemeindeSearch = new ActionImage(LayoutSettings.LayoutImage.ActionHotButton, FontAwesome.FAPlus, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightBigAction);
				spGemeindeSearch.GestureRecognizers.Add(tapRecognizer);
				// Proportional position (.95, .97) with auto size puts the add button near the
				// bottom-right corner, floating over the list.
				AbsoluteLayout.SetLayoutBounds(spGemeindeSearch, new Rectangle(.95, .97, -1, -1));
				AbsoluteLayout.SetLayoutFlags(spGemeindeSearch, AbsoluteLayoutFlags.PositionProportional);

				alFavoritenView.Children.Add (spGemeindeSearch);
				spGemeindeSearch.AltText = AppResourceTexts.sprshowsearch;

			}

			isvcSearch = new ImageSourceValueConverter {
				PreferedWidth = (int) LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImage),
				PreferedHeight =(int) LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListImage)
			};
			// Both the stack and its wrapping layout start hidden; `toggleSearch` always flips the
			// two together.
			slSearchView = new StackLayout() {Spacing = 0, IsVisible = false};
			AbsoluteLayout.SetLayoutBounds(slSearchView, new Rectangle(0,0,1,1));
			AbsoluteLayout.SetLayoutFlags(slSearchView, AbsoluteLayoutFlags.All);
			alSlSearch = new TorreviaAbsolutelayout () { IsVisible = false };
			AbsoluteLayout.SetLayoutBounds (alSlSearch, new Rectangle (0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags (alSlSearch, AbsoluteLayoutFlags.All);
			alSlSearch.Children.Add (slSearchView);
			alFavoritenView.Children.Add (alSlSearch);
		       
			slSearchView.Children.Add (getSearchBar ());

			lvSearch = new TorreviaSfListView ();
			lvSearch.BackgroundColor = Color.Transparent;
			lvSearch.ItemsSource = searchList;
			lvSearch.ItemTemplate = new AlternateColorDataTemplateSelector {
				EvenTemplate = GetTemplate (true), OddTemplate = GetTemplate (false)
			};
			lvSearch.ItemSize = (int)LayoutSettings.getLayoutHeight (LayoutSettings.LayoutHeight.ListItem);
			// Search selection: adds the picked community to the favourites or moves it to the
			// top, closes the search, then opens or prepares it depending on the mode. The
			// selection is cleared at once so the same row can be picked again. All list and UI
			// changes run on the main thread.
			lvSearch.SelectionChanged += (sender, item) => {
				if (((SfListView)sender).SelectedItem is SearchListItem sli && sli != null) {
					busyLoader.setLoading(true);
					lvSearch.SelectedItem = null;
					Task.Factory.StartNew (() => {
						if (sli.Gnr > 0) {
							Device.BeginInvokeOnMainThread(() => {
								// A community already in the favourites only gets its `LastUsed`
								// refreshed and moves to index 0. A new one is built from
								// `gemeinden`, which must contain the picked `Gnr` because
								// `First()` throws otherwise. It is stored only if the database
								// does not already hold it.
								var gfi = favoriteList.Where (x => x.Gnr == sli.Gnr).FirstOrDefault ();
								if (gfi == null) {
									gfi = Tools.GetFavoriteFromGemeindeItem (gemeinden.Where (x => x.Gnr == sli.Gnr).First (), DateTime.Now);
									favoriteList.Insert (0, gfi);
									if (!SqlDatabase.gemeindeFavoriteGetList ().Where (x => x.Gnr == gfi.Gnr).Any ()) {
										SqlDatabase.gemeindeFavoriteAddFavorite (gfi);
									}
									// Usage events are logged on a background task so the UI
									// update does not wait for them; non-pro communities get an
									// extra event.
									Task.Factory.StartNew(() => {
										var parameters = new Dictionary<string, string>
										{
											{ "gemeinde", sli.Name }
										};
										App.LogEvent("addCommunity", parameters);
										
										if (!sli.IsPro) {
											var parameters2 = new Dictionary<string, string>
											{
												{ "gemeinde", sli.Name }
											};
											App.LogEvent("notProCommunity", parameters2);
										}
									});
								} else {
									gfi.LastUsed = DateTime.Now;
									SqlDatabase.gemeindeFavoriteUpdate(gfi);
									favoriteList.Remove (gfi);
									favoriteList.Insert (0, gfi);
								}
								toggleSearch();
								if (searchEntry != null) {
									searchEntry.Unfocus ();
								}
									// Resetting `ItemsSource` to null before reassigning it makes
									// the list rebind all rows after the reorder.
									lvFavoriten.ItemsSource = null;
									lvFavoriten.ItemsSource = favoriteList;
								// In favourites mode the newly selected community (now at index 0)
								// is loaded with the welcome screen. In manage mode the list is
								// only announced as changed. If it is now the sole entry, it is
								// prepared, and the busy indicator is cleared once preparing
								// finishes.
								if (favoritenMode == FavoriteViewMode.ViewFavoriten) {
									OnGemeindeSwitch (favoriteList [0].Gnr, GemeindeSwitchMode.LoadGemeindeWithWelcome);
								} else {
									ReloadFavorites ();
									if (favoriteList.Count == 1 && OnGemeindeSwitch != null) {
										OnGemeindeSwitch (favoriteList[0].Gnr, GemeindeSwitchMode.PrepareGemeinde, ()=>busyLoader.setLoading (false) );
									} else {
										busyLoader.setLoading (false);
									}
								}
								lvFavoriten.ScrollTo(gfi, Syncfusion.ListView.XForms.ScrollToPosition.End, true);
							});
						}
					});
				}
			};
			StackLayout slList = new StackLayout() { Spacing=0};
			slList.VerticalOptions = LayoutOptions.FillAndExpand;
			slList.SetBinding (BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor> ("ColorWhite"));
			this.slList = slList;
			slList.Children.Add(lvSearch);
			slSearchView.Children.Add(slList);
			
			var tapRecognizerLocation = new TapGestureRecognizer();
			tapRecognizerLocation.Tapped += (s, e) => {
				GetGPS (true);
			};
				
			StackLayout spGps = new StackLayout () {Spacing = 0};
			
			spGps.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
			spGps.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar);
			spGps.MinimumHeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar);
			spGps.HorizontalOptions = LayoutOptions.FillAndExpand;
			spGps.VerticalOptions = LayoutOptions.EndAndExpand;
			
			// Horizontal padding for the GPS button: a fifth of the width left after five
			// bar-height squares. For example, width 400 and bar height 50 give (400 − 250) × 0.2
			// = 30 on each side.
			double spt = LayoutSettings.appContainerWidth - 5*LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar);
			spt *= 0.2;
			StackLayout mainLocationLayout = new StackLayout() {VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.Center, Spacing=0, Padding = new Thickness(spt, 0, spt, 0)};
			FontAwesomeIconTextLabel lblGps = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
            lblGps.Text = FontAwesome.FALocation;
			lblGps.CustomFontSize = LayoutSettings.getLayoutHeight (LayoutSettings.LayoutHeight.TopBottomBar) / 2;
			lblGps.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
			lblGps.VerticalOptions = LayoutOptions.Center;
			lblGps.AltText = AppResourceTexts.lblSortByDistance;
			mainLocationLayout.Children.Add (lblGps);
			mainLocationLayout.GestureRecognizers.Add(tapRecognizerLocation);
			Grid griSearchMenu = new Grid {
				RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
				VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand,
				RowSpacing = 0
			};
			griSearchMenu.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar);
			griSearchMenu.ColumnDefinitions.Add(new ColumnDefinition{Width = GridLength.Auto});

			griSearchMenu.Children.Add(mainLocationLayout, griSearchMenu.ColumnDefinitions.Count, 0);
			spGps.Children.Add (griSearchMenu);
			
			slList.Children.Add(spGps);

			// Start with the map and search bar buttons; `toggleSearch` swaps the map button for
			// the active-search state while the panel is open.
			OnBarButtons (MainPage.BarButtons.ButtonMap | MainPage.BarButtons.ButtonSearch, false);
			
		}

		/// <summary>
		/// Builds the trash panel shown behind a swiped row. `SwView_SwipeChanging` expects this
		/// exact shape: a `TorreviaSwipeItem` whose first child is a `StackLayout` whose first
		/// child is the icon label. Changing this structure breaks the casts there.
		/// </summary>
		private object DeleteSwipeView(bool usedForRemove = false)
		{
			StackLayout deleteLayout = new StackLayout () { Spacing = 0 };
			deleteLayout.WidthRequest = LayoutSettings.appContainerWidthCurrent;
			// Platform-specific spacing: Android pads the whole panel on the right by 7% of the
			// width, while iOS pads the icon itself by 7% on both sides.
			if (Device.RuntimePlatform == "Android")
			{
				deleteLayout.Padding = new Thickness(0, 0, LayoutSettings.appContainerWidthCurrent * 0.07, 0);
			}

			deleteLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
			deleteLayout.VerticalOptions = LayoutOptions.FillAndExpand;
			FontAwesomeIconTextLabel lblFavoriteIcon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidBigAction);
			lblFavoriteIcon.Text = FontAwesome.FATrash;
			if (Device.RuntimePlatform == "iOS")
				lblFavoriteIcon.Padding = new Thickness(LayoutSettings.appContainerWidthCurrent * 0.07, 0, LayoutSettings.appContainerWidthCurrent * 0.07, 0);
			// Icon size is a third of the row height, e.g. a 120-unit tile gives a 40-unit trash
			// icon.
			lblFavoriteIcon.CustomFontSize = lvFavoriten.ItemSize / 3;
			lblFavoriteIcon.SetBinding (Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor> ("ColorBlack"));
			lblFavoriteIcon.VerticalOptions = LayoutOptions.CenterAndExpand;
			lblFavoriteIcon.VerticalTextAlignment = TextAlignment.Center;
			lblFavoriteIcon.HorizontalTextAlignment = TextAlignment.End;
			deleteLayout.Children.Add (lblFavoriteIcon);

			var deleteView = new TorreviaSwipeItem { Spacing = 0 };
			deleteView.WidthRequest = LayoutSettings.appContainerWidthCurrent;
			deleteView.SetBinding (BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor> ("ColorWhite"));
			deleteView.HorizontalOptions = LayoutOptions.FillAndExpand;
			deleteView.VerticalOptions = LayoutOptions.FillAndExpand;
			// The bottom margin of 10 matches the tile padding in `GetDataTemplateStart`; manage
			// rows have no gap, so they get none.
			if (!usedForRemove)
			{
				deleteView.Margin = new Thickness(0,0,0,10);
			}
			deleteView.Children.Add(deleteLayout);
			return deleteView;
		}

		/// <summary>
		/// Adapts the Syncfusion selection event to the `SelectedItemChangedEventArgs` shape used
		/// by `LvFavoriten_ItemSelected`; the index 0 passed in is not used there.
		/// </summary>
		private void LvFavoriten_SelectionChanged(object sender, ItemSelectionChangedEventArgs e)
		{
			LvFavoriten_ItemSelected(lvFavoriten, new SelectedItemChangedEventArgs(((SfListView)sender).SelectedItem, 0));
		}
		
		/// <summary>
		/// Row template for search results: thumbnail with badges, title with state subtitle, and a
		/// chevron, laid out in three columns. The thumbnail column width is
		/// `ListImageWithSpaceing`, the middle column takes the rest, and the icon column is
		/// `ListWidthIcons` wide.
		/// </summary>
		public DataTemplate GetTemplate(bool even) { 
		 
				return new DataTemplate(() => { 
				var itemRow = new Grid() { RowSpacing = 0, ColumnSpacing = 0};
				itemRow.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing)});
				itemRow.ColumnDefinitions.Add(new ColumnDefinition());
				itemRow.ColumnDefinitions.Add(new ColumnDefinition() {Width = (GridLength)(int)LayoutSettings.getLayoutWidth (LayoutSettings.LayoutWidth.ListWidthIcons)});
				itemRow.RowDefinitions.Add(new RowDefinition { Height = (GridLength)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) });
				itemRow.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even?"ColorBackgroundEven":"ColorBackgroundOdd"));
				itemRow.Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0);

				var image = new CachedImageFF(false);

  				LayoutSettings.setLayoutImage(image, LayoutSettings.LayoutImage.ListImage);
				image.HeightRequest = image.HeightRequest - 1;
				// The shimmer shows a pulsing placeholder over the thumbnail area until the cached
				// image reports `AfterLoading`, then it is stopped and hidden on the main thread.
				var shimmer = new SfShimmer ();

				Grid shView = new Grid () {

					ColumnDefinitions = new ColumnDefinitionCollection {
						new ColumnDefinition {
							Width = GridLength.Star
						}
					},
					RowDefinitions = new RowDefinitionCollection {
						new RowDefinition {
							Height = GridLength.Star
						}
					}
				};

				BoxView bx = new BoxView () {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				bx.SetBinding (BoxView.BackgroundColorProperty,ThemeColor.Instance.GetBinding<ThemeColor> (even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));

				shView.Children.Add (bx, 0, 0);

				shimmer.CustomView = shView;
				shimmer.SetBinding (SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor> ("ColorWhite"));
				shimmer.SetBinding (SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor> (even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
 				shimmer.WidthRequest = image.WidthRequest;
 				shimmer.HeightRequest = image.HeightRequest;
 				image.AfterLoading += (sender, ev) => {
					Device.BeginInvokeOnMainThread (() => {
						shimmer.IsActive = false;
						shimmer.IsVisible = false;
 					});
				};
				image.SetBinding(CachedImageFF.CacheUrlSource, "FavImage", BindingMode.OneWay, imageSrcConverter);

				AbsoluteLayout
					layout = new AbsoluteLayout ();
				AbsoluteLayout.SetLayoutBounds (image, new Rectangle (0, 0.5,  -1, -1));
				AbsoluteLayout.SetLayoutFlags (image, AbsoluteLayoutFlags.PositionProportional);

				layout.Children.Add (shimmer);
				layout.Children.Add (image);

				var proSign = new Image
				{
					IsVisible = false,
					Source = ImageSource.FromFile(DeviceExtensions.OnPlatform("proSign.png", "proSign.png", "Assets/proSign.png"))
				};
				
				LayoutSettings.setLayoutImage(proSign, LayoutSettings.LayoutImage.ProImageList);
				// Horizontal badge position as a proportion of the thumbnail column, placed near
				// the image's right edge. For example, a column of 80 and an image 60 wide give (1
				// − 20/80) × 0.95 ≈ 0.71.
				var signX = (1 - (LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing) - image.WidthRequest) / LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing))*0.95;
				// All four badges share the same spot; the binding flags decide which one is
				// visible, and `EntrySearch_TextChanged` sets them so that only one is true.
				proSign.SetBinding(IsVisibleProperty, "IsPro");
				AbsoluteLayout.SetLayoutBounds(proSign, new Rectangle(signX, 0, -1, -1));
				AbsoluteLayout.SetLayoutFlags(proSign, AbsoluteLayoutFlags.PositionProportional);
				layout.Children.Add(proSign);

				var mgovSign = new Image
				{
					IsVisible = false,
					Source = ImageSource.FromFile(DeviceExtensions.OnPlatform("mgovSign.png", "mgovSign.png", "Assets/mgovSign.png"))
				};
				
				LayoutSettings.setLayoutImage(mgovSign, LayoutSettings.LayoutImage.ProImageList);
				mgovSign.SetBinding(IsVisibleProperty, "HasAmtswege");
				AbsoluteLayout.SetLayoutBounds(mgovSign, new Rectangle(signX, 0, -1, -1));
				AbsoluteLayout.SetLayoutFlags(mgovSign, AbsoluteLayoutFlags.PositionProportional);
				layout.Children.Add(mgovSign);

				var mapSign = new Image
				{
					IsVisible = false,
					Source = ImageSource.FromFile(DeviceExtensions.OnPlatform("mapSign.png", "mapSign.png", "Assets/mapSign.png"))
				};
				
				LayoutSettings.setLayoutImage(mapSign, LayoutSettings.LayoutImage.ProImageList);
				mapSign.SetBinding(IsVisibleProperty, "HasMapfinder");
				AbsoluteLayout.SetLayoutBounds(mapSign, new Rectangle(signX, 0, -1, -1));
				AbsoluteLayout.SetLayoutFlags(mapSign, AbsoluteLayoutFlags.PositionProportional);
				layout.Children.Add(mapSign);

				var liteSign = new Image {
					IsVisible = false,
					Source = ImageSource.FromFile(DeviceExtensions.OnPlatform("liteSign.png", "liteSign.png", "Assets/liteSign.png"))
				};
				
				LayoutSettings.setLayoutImage(liteSign, LayoutSettings.LayoutImage.ProImageList);
				liteSign.SetBinding(IsVisibleProperty, "IsLight");
				AbsoluteLayout.SetLayoutBounds(liteSign, new Rectangle(signX, 0, -1, -1));
				AbsoluteLayout.SetLayoutFlags(liteSign, AbsoluteLayoutFlags.PositionProportional);
				layout.Children.Add(liteSign);

				itemRow.Children.Add(layout, 0, 0);

				var labels = new StackLayout();
				labels.VerticalOptions = LayoutOptions.CenterAndExpand;

				TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
				if (App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell) {
					lblTitle.LineBreakMode = LineBreakMode.TailTruncation;
				}
				var lblTitleIcons = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularListIconLarge);
				lblTitleIcons.Text = FontAwesome.FAChevronRight;
				lblTitleIcons.SetBinding (Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor> ("ColorListArrow"));
				labels.Children.Add(lblTitle);

				TextLabel lblSearchType = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
				lblSearchType.SetBinding(Label.TextProperty, "SubTitle");
				labels.Children.Add(lblSearchType);

				itemRow.Children.Add(labels, 1, 0);

				var labelsIcon = new StackLayout {HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center};
				labelsIcon.Children.Add(lblTitleIcons);
				itemRow.Children.Add(labelsIcon, 2, 0);
				
				// Children are hidden from accessibility so a screen reader reads the row as one
				// element, named below from the title.
				AutomationProperties.SetIsInAccessibleTree (lblTitle, false);
				AutomationProperties.SetIsInAccessibleTree (lblSearchType, false);
				AutomationProperties.SetIsInAccessibleTree (image, false);
				AutomationProperties.SetIsInAccessibleTree (proSign, false);
				AutomationProperties.SetIsInAccessibleTree (mgovSign, false);
				AutomationProperties.SetIsInAccessibleTree (mapSign, false);
				AutomationProperties.SetIsInAccessibleTree (liteSign, false);
				 
				AutomationProperties.SetIsInAccessibleTree (lblTitleIcons, false);
				var viewCell = new ViewCell ();
				viewCell.View = itemRow;
				// Subscribed before the `Name` binding is set, so the first binding also fires it.
				// The row becomes accessible with its name plus the "add favourite" hint.
				lblTitle.PropertyChanged += (sender, ev) => {
					if (ev.PropertyName == Label.TextProperty.PropertyName) {
						AutomationProperties.SetIsInAccessibleTree (itemRow, true);
						AutomationProperties.SetName (itemRow, lblTitle.Text + " " + AppResourceTexts.spraddfavorit);
					}
				};
				lblTitle.SetBinding (Label.TextProperty, "Name");
				return viewCell; });
			}

		/// <summary>
		/// Tile template for favourites mode: full-width image with the name centred on it,
		/// optional dark overlay, and badges at the top right. The plain variant (neither swipe nor
		/// shell) also shows a plus-circle icon and uses the action colour. That variant serves the
		/// `Gnr` 0 "add" entry.
		/// </summary>
		private DataTemplate GetDataTemplateStart(bool even,bool enableSwipe=false, bool isShell=false)
		{
			return new DataTemplate(() => {
				AbsoluteLayout itemLayout = new AbsoluteLayout();

				itemLayout.SetBinding(WidthRequestProperty,"Width");

				itemLayout.HeightRequest = lvFavoriten.ItemSize;
				itemLayout.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
 
				var image = new CachedImageFF(false);
				image.SetBinding (WidthRequestProperty, "Width");
				// The image is 10 units shorter than the item so the bottom padding set below
				// leaves a gap between tiles.
				image.HeightRequest = lvFavoriten.ItemSize-10;
				image.Aspect = Aspect.AspectFill;
				
 				image.SetBinding(CachedImageFF.CacheUrlSource, "FavImage", BindingMode.OneWay, isvcFavList);
				 
				itemLayout.Children.Add (image);

				AutomationProperties.SetIsInAccessibleTree (image, false);
				BoxView bx = new BoxView ();
				bx.Color = Color.Black;
				bx.Opacity = 0.5;
				// The overlay's opacity comes from the item's `OpacityGet`, replacing the fixed
				// 0.5. It is added only in the swipe and shell variants.
				bx.SetBinding (BoxView.OpacityProperty, "OpacityGet");

				AbsoluteLayout.SetLayoutBounds (bx, new Rectangle (0, 0, 1, 1));
				AbsoluteLayout.SetLayoutFlags (bx, AbsoluteLayoutFlags.SizeProportional);
				if ((enableSwipe) || isShell) {
					itemLayout.Children.Add (bx);
				}

				AutomationProperties.SetIsInAccessibleTree (bx, false);

				TextLabel lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFavoriteView);
				Grid addGemeindeControls = new Grid();
				addGemeindeControls.Padding = new Thickness(20, 0, 20, 0);
				if (!enableSwipe && !isShell) {
					TextLabel lblHinzufügen = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFavoriteView);
					lblHinzufügen.CustomFont = TextLabel.FontStyle.FontAwesomeRegular;
					lblHinzufügen.Text = FontAwesome.FAPlusCircle;
					lblHinzufügen.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
					addGemeindeControls.Children.Add (lblHinzufügen);
					AutomationProperties.SetIsInAccessibleTree (lblHinzufügen, false);
					lbl.SetBinding (Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor> ("ColorAction"));
				} else {
					lbl.TextColor = Color.White;
				}
					
				addGemeindeControls.Children.Add (lbl);
				AutomationProperties.SetIsInAccessibleTree (lbl, false);
				
				AbsoluteLayout.SetLayoutBounds(addGemeindeControls, new Rectangle(.5, .5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(addGemeindeControls, AbsoluteLayoutFlags.PositionProportional);
				itemLayout.Children.Add(addGemeindeControls);

				var proSign = new Image {IsVisible = false, HeightRequest = itemLayout.HeightRequest/4};
				

				proSign.Source = ImageSource.FromFile(DeviceExtensions.OnPlatform("proSign.png", "proSign.png", "Assets/proSign.png"));
				// This tile binds the pro badge to the favourite's `HasApp`, unlike the search
				// rows, which bind `IsPro`.
				proSign.SetBinding(IsVisibleProperty, "HasApp");
				// With only X proportional, X = 1 pins the badge to the right edge while Y −1 is
				// an absolute offset of one unit above the top. Badges are a quarter of the tile
				// height.
				AbsoluteLayout.SetLayoutBounds(proSign, new Rectangle(1, -1, -1, -1));
				AbsoluteLayout.SetLayoutFlags(proSign, AbsoluteLayoutFlags.XProportional);
				AutomationProperties.SetIsInAccessibleTree (proSign, false);
				itemLayout.Children.Add(proSign);

				var mgovSign = new Image {IsVisible = false, HeightRequest = itemLayout.HeightRequest/4};
				mgovSign.Source = ImageSource.FromFile(DeviceExtensions.OnPlatform("mgovSign.png", "mgovSign.png", "Assets/mgovSign.png"));
				mgovSign.SetBinding(IsVisibleProperty, "HasAmtswege");
				AbsoluteLayout.SetLayoutBounds(mgovSign, new Rectangle(1, -1, -1, -1));
				AbsoluteLayout.SetLayoutFlags(mgovSign, AbsoluteLayoutFlags.XProportional);
				AutomationProperties.SetIsInAccessibleTree (mgovSign, false);
				itemLayout.Children.Add(mgovSign);

				var mapSign = new Image {IsVisible = false, HeightRequest = itemLayout.HeightRequest/4};
				mapSign.Source = ImageSource.FromFile(DeviceExtensions.OnPlatform("mapSign.png", "mapSign.png", "Assets/mapSign.png"));
				mapSign.SetBinding(IsVisibleProperty, "HasMapfinder");
				AbsoluteLayout.SetLayoutBounds(mapSign, new Rectangle(1, -1, -1, -1));
				AbsoluteLayout.SetLayoutFlags(mapSign, AbsoluteLayoutFlags.XProportional);
				AutomationProperties.SetIsInAccessibleTree (mapSign, false);
				itemLayout.Children.Add(mapSign);

				var liteSign = new Image {IsVisible = false, HeightRequest = itemLayout.HeightRequest/4};
				liteSign.Source = ImageSource.FromFile(DeviceExtensions.OnPlatform("liteSign.png", "liteSign.png", "Assets/liteSign.png"));
				liteSign.IsVisible = false;
				liteSign.SetBinding(IsVisibleProperty, "IsLight");
				AbsoluteLayout.SetLayoutBounds(liteSign, new Rectangle(1, -1, -1, -1));
				AbsoluteLayout.SetLayoutFlags(liteSign, AbsoluteLayoutFlags.XProportional);
				AutomationProperties.SetIsInAccessibleTree (liteSign, false);
				itemLayout.Children.Add(liteSign);

				ViewCell viewCell = new ViewCell();
				viewCell.View = itemLayout;
				itemLayout.Padding = new Thickness(0, 0, 0, 10);

				// Besides naming the tile for accessibility, this watches the bound font size.
				// When `ReloadFavorites` changes an item's `CustomFontSize`, the label reloads its
				// size from the current `LabelFavoriteView` layout.
				lbl.PropertyChanged += (sender, ev) => {
					if (ev.PropertyName == Label.TextProperty.PropertyName) {
						AutomationProperties.SetIsInAccessibleTree (itemLayout, true);
						AutomationProperties.SetName (itemLayout, lbl.Text + " " + AppResourceTexts.sprclicktoopen);
					}
					if (ev.PropertyName == TextLabel.DynamicCustomFontSizeProperty.PropertyName) {
						lbl.CustomFontSize = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFavoriteView).CustomFontSize;
					}
				};
				lbl.SetBinding (TextLabel.DynamicCustomFontSizeProperty, "CustomFontSize");
				lbl.SetBinding (Label.TextProperty, "Name");
				itemLayout.ForceLayout();
				return viewCell;
			});
		}
			
		/// <summary>
		/// Row template for manage mode: thumbnail, title and a minus-circle icon signalling that a
		/// tap removes the entry. Column widths are the same as in the search rows.
		/// </summary>
		public DataTemplate GetGemeindeRemoveTemplate(bool even, bool enableSwipe=false, bool isShell=false) { 
			
			return new DataTemplate(() => { 
				Grid itemRow = new Grid();
				itemRow.WidthRequest = LayoutSettings.appContainerWidthCurrent;
				itemRow.HeightRequest = lvFavoriten.ItemSize;
				itemRow.Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0);

				itemRow.ColumnDefinitions = new ColumnDefinitionCollection {
					new ColumnDefinition { Width = (GridLength)LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing)},
					new ColumnDefinition (),
					new ColumnDefinition {Width = (GridLength)(int)LayoutSettings.getLayoutWidth (LayoutSettings.LayoutWidth.ListWidthIcons)}
				};

				itemRow.RowDefinitions = new RowDefinitionCollection {
					new RowDefinition { Height = (GridLength)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) },
				};

				itemRow.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even?"ColorBackgroundEven":"ColorBackgroundOdd"));
            
				// Gemeinde-Item-Bild anzeigen
				var image = new CachedImageFF(false);
				LayoutSettings.setLayoutImage(image, LayoutSettings.LayoutImage.ListImage);
				image.HeightRequest = image.HeightRequest - 1;
				image.SetBinding(CachedImageFF.CacheUrlSource, "FavImage", BindingMode.OneWay, imageSrcConverter);

				AutomationProperties.SetIsInAccessibleTree (image, false);
				AbsoluteLayout.SetLayoutBounds(image, new Rectangle(0, .5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(image, AbsoluteLayoutFlags.YProportional);
				itemRow.Children.Add(new AbsoluteLayout { Children = { image } }, 0, 0);
            
				var labels = new StackLayout();
				labels.VerticalOptions = LayoutOptions.CenterAndExpand;
				TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
				AutomationProperties.SetIsInAccessibleTree (lblTitle, false);
				if (App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell) {
					lblTitle.LineBreakMode = LineBreakMode.TailTruncation;
				}
				labels.Children.Add(lblTitle);
				itemRow.Children.Add(labels, 1, 0);

				StackLayout labelsIcon = new StackLayout(){HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
				FontAwesomeIconTextLabel lblIcon = LayoutSettings.getFontAwesomeIconsLabel (LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightListIconLarge);
				// Shrinks the icon to fit its column, e.g. a column of 40 with a font size of 48
				// gives 40.
				if (LayoutSettings.getLayoutWidth (LayoutSettings.LayoutWidth.ListWidthIcons) < lblIcon.CustomFontSize) {
					lblIcon.CustomFontSize = LayoutSettings.getLayoutWidth (LayoutSettings.LayoutWidth.ListWidthIcons);
				}
				lblIcon.Text = FontAwesome.FAMinusCircle;
				AutomationProperties.SetIsInAccessibleTree (lblIcon, false);
				labelsIcon.Children.Add (lblIcon);
				itemRow.Children.Add (labelsIcon, 2, 0);

				ViewCell viewCell = new ViewCell();
				viewCell.View = itemRow;
				lblTitle.PropertyChanged += (sender, ev) => {
					if (ev.PropertyName == Label.TextProperty.PropertyName) {
						AutomationProperties.SetIsInAccessibleTree (itemRow, true);
						AutomationProperties.SetName (itemRow, lblTitle.Text + " " + AppResourceTexts.sprremovefavorit);
					}
				};
				lblTitle.SetBinding(Label.TextProperty, "Name");
				itemRow.ForceLayout();
				return viewCell;
			});
		}

    	#region gem2go.data.Gem2GoListView.OnItemSelected

		/// <summary>
		/// Cancels a swipe on null items, on entries without a community number (such as the "add"
		/// placeholder) and on the app's own `IndependentGnr` community, so those rows can never be
		/// swiped away.
		/// </summary>
		private void SwView_SwipeStarted(object sender, Syncfusion.ListView.XForms.SwipeStartedEventArgs e)
		{
			if (e.ItemData == null || !(e.ItemData as gemeindeFavorite).HasGnr || (App.IndependentGnr > 0 && (e.ItemData as gemeindeFavorite).Gnr == App.IndependentGnr))
			{
				if (sender.GetType() == typeof(TorreviaSfListView))
				{
					e.Cancel = true;
				}
				return;
			}
		}

		/// <summary>
		/// Favourite chosen for removal by the last completed swipe; `SwView_SwipeEnded` sets it
		/// before removal starts.
		/// </summary>
		public gemeindeFavorite selectedItem;

		/// <summary>
		/// On release, the row is removed only if `SwView_SwipeChanging` marked the swipe item
		/// `Execute`. Removal waits 250 ms and then shows the confirmation through
		/// `RemoveFavorite`. The swipe is always reset afterwards, so a cancelled removal leaves
		/// the row in place.
		/// </summary>
		private void SwView_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
		{
			if (e.ItemData == null || !(e.ItemData as gemeindeFavorite).HasGnr || (App.IndependentGnr > 0 && (e.ItemData as gemeindeFavorite).Gnr == App.IndependentGnr))
			{
				if (sender.GetType () == typeof(TorreviaSfListView)) {
					((TorreviaSfListView)sender).ResetSwipe (false);
				}
				return;
			}
			swipeStarted = false;
			if (sender.GetType() == typeof(TorreviaSfListView))
			{
				// Only the first child of the visual container is inspected, expecting it to be
				// the Syncfusion `SwipeView` that hosts the panel from `DeleteSwipeView`.
				var visualContainer = SfListViewHelper.GetVisualContainer((TorreviaSfListView)sender);
				
				if (visualContainer != null && visualContainer.Children != null && visualContainer.Children.Count > 0)
				{
					var child = visualContainer.Children[0];
					if (child is Syncfusion.ListView.XForms.SwipeView)
					{
						var swipeview = ((Syncfusion.ListView.XForms.SwipeView)child);

						if (e.ItemData != null && e.ItemData is gemeindeFavorite)
						{
							if (swipeview.Content is TorreviaSwipeItem sItem)
							{
								if (sItem.Execute)
								{
									selectedItem = e.ItemData as gemeindeFavorite;
									if (selectedItem != null && selectedItem.Gnr > 0)
									{
										Task.Delay(250).ContinueWith((t) =>
										{
											RemoveFavorite (selectedItem);
										});
									}
								}
							}
						} 
					}
				}
			}
			if (sender.GetType() == typeof(TorreviaSfListView))
			{
			((TorreviaSfListView)sender).ResetSwipe(false);
			}
		}

		/// <summary>
		/// While dragging, a swipe of at least 20% of the container width arms the removal. For
		/// example, at width 400 that is 80 units. An armed panel turns red with a white icon;
		/// below the threshold it goes back to the theme colours and is disarmed.
		/// </summary>
		private void SwView_SwipeChanging(object sender, SwipingEventArgs e)
		{
			if (e.ItemData == null || !(e.ItemData as gemeindeFavorite).HasGnr || (App.IndependentGnr > 0 && (e.ItemData as gemeindeFavorite).Gnr == App.IndependentGnr))
			{
				if (sender.GetType() == typeof(TorreviaSfListView))
				{
					((TorreviaSfListView)sender).ResetSwipe (false);
				}
				return;
			}
			swipeStarted = true;
			if (sender.GetType() == typeof(TorreviaSfListView)) {
				var visualContainer = SfListViewHelper.GetVisualContainer ((TorreviaSfListView)sender);

				if (visualContainer != null && visualContainer.Children != null && visualContainer.Children.Count > 0) {
					var child = visualContainer.Children [0];
					if (child is Syncfusion.ListView.XForms.SwipeView) {
						var swipeview = ((Syncfusion.ListView.XForms.SwipeView)child);

						if (swipeview.Content is TorreviaSwipeItem sItem) {
							if (Math.Abs (e.SwipeOffSet) >= LayoutSettings.appContainerWidthCurrent * 0.2) {
								sItem.Execute = true;
								sItem.BackgroundColor = (Color.Red);
								((FontAwesomeIconTextLabel)((StackLayout)sItem.Children [0]).Children.FirstOrDefault ()).TextColor = Color.White;
							} else {
								sItem.Execute = false;
								sItem.SetBinding (BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor> ("ColorWhite"));
								((FontAwesomeIconTextLabel)((StackLayout)sItem.Children [0]).Children.FirstOrDefault ())
								.SetBinding (Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor> ("ColorBlack"));
							}
						}
					}
				}
			}
		}

		private void Swipe_Invoked(object sender, EventArgs e)
		{
			
		}
		
 
		/// <summary>
		/// In favourites mode a tap on the `Gnr` 0 placeholder opens the search. Any other tap
		/// marks the favourite as used, moves it to the top and loads it without the welcome
		/// screen. In manage mode a tap asks to remove the entry. The selection is then cleared on
		/// whichever list type raised the event so the row can be tapped again.
		/// </summary>
		private void LvFavoriten_ItemSelected(object sender, SelectedItemChangedEventArgs e) {
			if (e == null || e.SelectedItem == null) {
				return;
			}

			int gnr = ((gemeindeFavorite)e.SelectedItem).Gnr;
			
			if (favoritenMode == FavoriteViewMode.ViewFavoriten) {
				if (gnr == 0) {
					toggleSearch ();
					
				} else {
					// `First()` relies on the tapped item being in `favoriteList`, which is the
					// list's `ItemsSource`.
					gemeindeFavorite gfi = favoriteList.Where (x => x.Gnr == gnr).First ();
					gfi.LastUsed = DateTime.Now;
					SqlDatabase.gemeindeFavoriteUpdate(gfi);
					favoriteList.Remove (gfi);
					favoriteList.Insert (0, gfi);
					OnGemeindeSwitch?.Invoke (gnr, GemeindeSwitchMode.LoadGemeindeWithoutWelcome);
				}
			} else {
				RemoveFavorite ((gemeindeFavorite)e.SelectedItem);
			}
			if (sender is TorreviaColletionView)
			{
				((TorreviaColletionView) sender).SelectedItem = null;
			} else if (sender is SfListView)
			{
				((SfListView) sender).SelectedItem = null;
			} else
			{
				((TorreviaListView) sender).SelectedItem = null;
			}
		}
		

		/// <summary>
		/// Asks for confirmation, then deletes all stored data for the community and removes it
		/// from the list. If the removed entry was at the top (the current community) and another
		/// real favourite remains, the new top entry is prepared behind the busy indicator.
		/// </summary>
		private void RemoveFavorite(gemeindeFavorite item)
		{
			Device.BeginInvokeOnMainThread (() => {
				App.GetMessageBoxDialog.Invoke(AppResourceTexts.dlgTitleFavorite, string.Format (AppResourceTexts.dlgRemoveFavorite, item.Name), App.MessageBoxButtons.Cancel | App.MessageBoxButtons.Ok, (obj, mbr) => {
					if (mbr.ButtonClicked == App.MessageBoxButtons.Ok) {
						int selGnr = item.Gnr;

						ClearDataBaseForGemeinde (item);
						Device.BeginInvokeOnMainThread (() => {
							// The index is taken before removal, so `currItem` 0 means the removed
							// item was the top entry.
							var currItem = favoriteList.IndexOf (item);
							favoriteList.Remove (item);
							lvFavoriten.ItemsSource = null;
							lvFavoriten.ItemsSource = favoriteList;
							ReloadFavorites ();
							Tools.SetFavorit (selGnr, true);
							if (currItem == 0 && favoriteList != null && favoriteList.Any () && favoriteList [0].Gnr > 0 && OnGemeindeSwitch != null) {
								busyLoader.setLoading (true);
								OnGemeindeSwitch (favoriteList [0].Gnr, GemeindeSwitchMode.PrepareGemeinde, () => busyLoader.setLoading (false));
							}
						});
					}
				});
			});
		}


		/// <summary>
		/// Stores a favourite for `gnr` only if it is positive, known in `gemeinden` and not stored
		/// yet. The fixed early `LastUsed` makes it sort after all other favourites.
		/// </summary>
		public void appendFavorit(int gnr) {
			if (gnr > 0 && gemeinden.Any (w => w.Gnr == gnr) && !SqlDatabase.gemeindeFavoriteGetList ().Where (x => x.Gnr == gnr).Any ()) {
				SqlDatabase.gemeindeFavoriteAddFavorite (Tools.GetFavoriteFromGemeindeItem (gemeinden.FirstOrDefault (w => w.Gnr == gnr), new DateTime(2000,1,1)));
			}
			
		}
		
		/// <summary>
		/// Static flag checked when the view appears. Once set, the next appearance with a loaded
		/// community list rebuilds the favourites and clears it.
		/// </summary>
		public static bool needToReload;

		public override async Task OnViewAppeared() {
			await base.OnViewAppeared();
			if (needToReload && gemeinden != null) {
				needToReload = false;
				ReloadFavorites(this, null);
			}
		}

		/// <summary>
		/// Only notifies listeners; it does not rebuild the list. Rebuilding is done by the public
		/// overload below.
		/// </summary>
		private void ReloadFavorites() {
			OnFavoritesListChanged?.Invoke (this, null);
		}
		
        /// <summary>
        /// Rebuilds `favoriteList` from the database, keeping only favourites whose community is in
        /// `gemeinden`, newest `LastUsed` first, and binds it to the list. The font-size refresh at
        /// the start applies to the list being replaced. An empty result resets pushes and may
        /// offer the GPS home community. Favourites mode in non-shell variants then appends the
        /// "add" placeholder.
        /// </summary>
        public void ReloadFavorites(object sender, EventArgs e) {
			if (favoriteList != null) {
                foreach (gemeindeFavorite item in favoriteList)
                {
                    item.CustomFontSize = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFavoriteView).CustomFontSize;
                }

                lvFavoriten.RefreshListViewItem(-1, -1);
            }
			List<gemeindeFavorite> gfx = SqlDatabase.gemeindeFavoriteGetList();
            if (gfx != null && gfx.Any()) {
				// The join drops stored favourites with no matching community, and each entry is
				// rebuilt from the current community data with its stored `LastUsed`.
				favoriteList = new ObservableCollection<gemeindeFavorite>(from fav in gfx
						join gmd in gemeinden on fav.Gnr equals gmd.Gnr
						select Tools.GetFavoriteFromGemeindeItem(gmd, fav.LastUsed)
						into lst
					    orderby lst.LastUsed descending
						select lst);
            } else {
	            favoriteList = new ObservableCollection<gemeindeFavorite>();
            }

			if ((favoriteList == null || favoriteList.Count < 1))
			{
				OnResetAllPushes(this, null);
				if (addHomeGemeinde)
				{
					addHomeGemeinde = false;
					// The stored value is a `MessageBoxButtons` name written from
					// `ButtonClicked.ToString()`, defaulting to "None", so it parses back. "None"
					// means the user was never asked, which triggers the dialog below.
					App.MessageBoxButtons lastUsage = (App.MessageBoxButtons)Enum.Parse(typeof(App.MessageBoxButtons), SqlDatabase.getSetting(0, userSetting.SettingType.DistanceConfirmAsked, App.MessageBoxButtons.None.ToString()));
					if (lastUsage == App.MessageBoxButtons.None) {

					    Device.BeginInvokeOnMainThread(() =>
					    {
						    App.GetMessageBoxDialog.Invoke(AppResourceTexts.dlgTitleGps,
							    AppResourceTexts.dlgTextGpsDistance, App.MessageBoxButtons.Cancel | App.MessageBoxButtons.Ok, (s, mbr) => {
								    SqlDatabase.setSetting(0, userSetting.SettingType.DistanceConfirmAsked, mbr.ButtonClicked.ToString ());

								    if (mbr.ButtonClicked == App.MessageBoxButtons.Ok)
								    {
									    InsertHomeFav(true);
								    }
							    });
						    
					    });
					    
				    } else if (lastUsage == App.MessageBoxButtons.Ok) {
						InsertHomeFav(true);
					}
				}
			}
            // The placeholder's `LastUsed` of `DateTime.MinValue` keeps it last. Shell variants
            // show no add tile because their favourites are seeded automatically.
            if (favoritenMode == FavoriteViewMode.ViewFavoriten && App.ApplicationRunAs != App.AppRunAs.Shell && App.ApplicationRunAs != App.AppRunAs.FensaRenShell) {
                favoriteList.Add(new gemeindeFavorite() { Gnr = 0, Name = AppResourceTexts.gemeindeHinzufuegen, LastUsed = DateTime.MinValue });
            }
			lvFavoriten.ItemsSource = favoriteList;
        }

		/// <summary>
		/// Finds the nearest community to the user and adds it to the favourites. `InsertHomeFav`
		/// is passed as the permission callback, so granting permission later runs this method
		/// again. All work runs on a new background task; list changes go to the main thread.
		/// </summary>
		private void InsertHomeFav(bool allowed)
		{
			if (allowed)
			{
				new Task(() =>
				{
					
					App.AppPermission[] permissions = {App.AppPermission.Location};
					if (App.CheckPermission(permissions, true, InsertHomeFav))
					{
						gpsLocation = App.GetGpsLocation(false);
						if (gpsLocation != null)
						{    
							// Nearest community with `Blnr` other than 11 and no `nachbarn`
							// entries, measured with `gpsTools.Distance2Postition` from the
							// current fix.
							var userHomeGmd = gemeinden.Where(w => w.Blnr != 11).Where(lst => lst.nachbarn == null || !lst.nachbarn.Any()).OrderBy(lst => gpsTools.Distance2Postition(gpsLocation.lat, gpsLocation.lng, lst.Latitude, lst.Longitude)).Select(lst => new SearchListItem{Gnr = lst.Gnr}).Take(1).FirstOrDefault();
							if (userHomeGmd != null)
							{
								// Only the `Gem2Go` variant also adds the communities whose
								// `nachbarn` list contains the home community. They are inserted
								// first so the home community, inserted afterwards at index 0,
								// ends on top.
								var shells = App.ApplicationRunAs == App.AppRunAs.Gem2Go ? gemeinden.Where(x => x.nachbarn != null && x.Blnr != 11 && x.nachbarn.Contains(userHomeGmd.Gnr)) : null;
								var gfi = favoriteList.Where(x => x.Gnr == userHomeGmd.Gnr).FirstOrDefault();

								if (gfi == null)
								{
									Device.BeginInvokeOnMainThread(() =>
									{
										if(shells != null && shells.Any()){
											foreach (var item in shells) {
												var shellgfi = favoriteList.Where (x => x.Gnr == item.Gnr).FirstOrDefault ();
												if (shellgfi == null) {
													shellgfi = Tools.GetFavoriteFromGemeindeItem(gemeinden.Where(x => x.Gnr == item.Gnr).First(), DateTime.Now);
													
													if (shellgfi != null) {
														favoriteList.Insert (0, shellgfi);
														if (!SqlDatabase.gemeindeFavoriteGetList ().Where (x => x.Gnr == shellgfi.Gnr).Any ()) {
															SqlDatabase.gemeindeFavoriteAddFavorite (shellgfi);
														}
													}
												}
											}
										}
										gfi = Tools.GetFavoriteFromGemeindeItem(gemeinden.Where(x => x.Gnr == userHomeGmd.Gnr).First(), DateTime.Now);
										favoriteList.Insert(0, gfi);
										// The reload and content-loaded notification happen only
										// when the home community was not already in the database.
										if (!SqlDatabase.gemeindeFavoriteGetList().Where(x => x.Gnr == gfi.Gnr).Any())
										{
											SqlDatabase.gemeindeFavoriteAddFavorite(gfi);
											ReloadFavorites(this, null);
											if (favoritenMode == FavoriteViewMode.ViewFavoriten)
											{
												if (favoriteList.Where(x => x.Gnr > 0).Any())
												{
													OnContentLoaded(new FavoriteViewContentLoadedEventArgs
														{GnrToPrepare = favoriteList.First().Gnr});
												}
											}
											else
											{
												OnContentLoaded(new FavoriteViewContentLoadedEventArgs
													{GnrToPrepare = -1});
											}
										}
									});
								}
							}
						}
					}                      
						
				}).Start();
			}
		}

        /// <summary>
        /// Reloads `gemeinden` (optionally forcing a fresh list), then clears and reruns the
        /// search. The synthetic arguments have different old and new text, so the unchanged-text
        /// guard in `EntrySearch_TextChanged` lets them through.
        /// </summary>
        public void UpdateSearchView(bool forceNewList = false)
        {
            gemeinden = gemeindeData.GetGemeindeList(forceNewList);
			Device.BeginInvokeOnMainThread(()=>{
				searchList.Clear();
                EntrySearch_TextChanged(this,new TextChangedEventArgs(" ",""));
	            setPlaceholderText();
            });
        }

		/// <summary>
		/// Loads the community list on a background task and, for Shell, FensaRenShell and
		/// Valvolio, seeds missing favourites. It then rebuilds the list on the main thread and
		/// raises `OnContentLoaded` or switches to the intro. Failures retry after one second;
		/// after the third counted failure an error dialog is shown and `GnrToPrepare` 0 is
		/// reported.
		/// </summary>
		public void LoadListData (bool fireOnContentLoaded = true, bool isPush = false)
		{
			lvFavoriten.ItemsSource = null;
			Task.Factory.StartNew (() => {
				try {
					// Reads `ForceGpsSearch` (default true) and immediately stores false, so the
					// GPS home offer happens at most once per stored setting.
					addHomeGemeinde = SqlDatabase.getSetting(0, userSetting.SettingType.ForceGpsSearch, true);
					gemeinden = gemeindeData.GetGemeindeList ();
					SqlDatabase.setSetting(0, userSetting.SettingType.ForceGpsSearch, false);
					if (App.ApplicationRunAs == App.AppRunAs.Shell || App.ApplicationRunAs == App.AppRunAs.FensaRenShell || App.ApplicationRunAs == App.AppRunAs.Valvolio) {
						var gfx = SqlDatabase.gemeindeFavoriteGetList ();
						if (gfx == null || !gfx.Any ()) {
							OnResetAllPushes (this, null);
							foreach (var item in gemeinden.Where(w=>w.Gnr == App.IndependentGnr)) {
								// First start of a shell-style variant: the app's own community is
								// stored with the current time so it sorts first.
								SqlDatabase.gemeindeFavoriteAddFavorite (Tools.GetFavoriteFromGemeindeItem (item, DateTime.Now));
							}
							if (App.ApplicationRunAs != App.AppRunAs.Valvolio) {
								var lastUsed = DateTime.Now;
								foreach (var item in gemeinden.Where(w=>w.Gnr != App.IndependentGnr)) {
									// Every further community gets a time one second earlier than
									// the previous one, so the stored order matches the order of
									// `gemeinden`.
									lastUsed = lastUsed.AddSeconds (-1);
									SqlDatabase.gemeindeFavoriteAddFavorite (Tools.GetFavoriteFromGemeindeItem (item, lastUsed));
								}
							} else {
								var homeGnr = SqlDatabase.getSetting(App.IndependentGnr, userSetting.SettingType.HomeGnr, -1);
								appendFavorit (homeGnr);
							}
						} else if (App.ApplicationRunAs != App.AppRunAs.Valvolio) {
							// `gfx` is non-empty in this branch, so `Min` cannot throw. Newly
							// appearing communities are dated one second at a time before the
							// oldest existing favourite, so they sort after all existing ones.
							var minDate = gfx.Min (o => o.LastUsed);
							foreach (var gemeinde in gemeinden.Where(w => w.Blnr != 11)) {
								if (gfx.Where (w => w.Gnr == gemeinde.Gnr).FirstOrDefault () == null) {
									minDate = minDate.AddSeconds(-1);
									SqlDatabase.gemeindeFavoriteAddFavorite (Tools.GetFavoriteFromGemeindeItem (gemeinde, minDate));
								}
							}
						}
					}
					Device.BeginInvokeOnMainThread(() => {
						ReloadFavorites (this, null);
						Logger.Log ("fireOnContentLoaded: " + fireOnContentLoaded.ToString ());
						if (favoritenMode == FavoriteViewMode.ViewFavoriten) {
							if (fireOnContentLoaded) {
								// `SwitchTo` is true only when exactly one real favourite exists,
								// e.g. one community plus the placeholder.
								if (favoriteList.Where (x => x.Gnr > 0).Any ()) {
									OnContentLoaded (new FavoriteViewContentLoadedEventArgs {
										GnrToPrepare = favoriteList.First ().Gnr,
										SwitchTo = favoriteList.Where(x=>x.Gnr > 0).Count() == 1
									});
								} else {
									if (App.ApplicationRunAs != App.AppRunAs.Shell && App.ApplicationRunAs != App.AppRunAs.FensaRen && App.ApplicationRunAs != App.AppRunAs.FensaRenShell && App.ApplicationRunAs != App.AppRunAs.Valvolio) {
										OnSwitchContent (this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.Intro });
									} else if (App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell) {
										var GnrToPrepare = -1;
										OnContentLoaded (new FavoriteViewContentLoadedEventArgs {
											GnrToPrepare = GnrToPrepare,
											SwitchTo = false
										});
									}
								}
							}
						} else {
							OnContentLoaded (new FavoriteViewContentLoadedEventArgs {
								GnrToPrepare = -1,
								SwitchTo = false
							});
						}
						// Push-triggered loads skip the server check for a changed community list.
						if (!isPush) {
							CheckGemeindeList ();
						}
						errors = 0;
					});
				} catch (Exception hre) {
					// Failures while the app sleeps do not count, so a load that keeps failing in
					// the background retries without limit. This try only covers the background
					// part; the main-thread block above runs later, outside it.
					if (!App.appIsSleeping) {
						errors++;
					}
					if (errors < 3) {
						Task.Delay(1000).ContinueWith((t) =>
						{
							Device.BeginInvokeOnMainThread(() => LoadListData (fireOnContentLoaded, isPush));
						});
					} else {
						Device.BeginInvokeOnMainThread(() => {
							App.GetMessageBoxDialog.Invoke(AppResourceTexts.dlgTitleError,
								AppResourceTexts.dlgErrCouldNotLoadData, App.MessageBoxButtons.Ok, (sender, res) =>
								{
									OnContentLoaded(new FavoriteViewContentLoadedEventArgs {
										GnrToPrepare = 0,
									});
								});
						});
					}
				}
			});
		}
		
		/// <summary>
		/// Only on a fast connection, asks the server whether the community list changed and, if
		/// so, downloads it. An empty or missing download keeps the old list. The favourites are
		/// rebuilt either way.
		/// </summary>
		private void CheckGemeindeList() {
			if (App.IsConnectedFast() && gemeindeData != null) {
				Task.Factory.StartNew (async () => {
					if (await gemeindeData.IsGemeindeListModified ()) {
						var nGl = await gemeindeData.UpdateGemeindeList ();
						if (nGl != null && nGl.Count > 0) {
							gemeinden = nGl;
						}
						Device.BeginInvokeOnMainThread (() => {
							ReloadFavorites (this, null);
						});
					}
				});
			}
		}
	
        /// <summary>
        /// Map pins for the favourites: joined with `gemeinden`, skipping entries without a name or
        /// with NaN coordinates, and capped at 25 in list order. A pin click carries the community
        /// number to prepare. Returns null until both lists exist.
        /// </summary>
        public override mapViewData getOnMapClickData() {
            if (gemeinden == null || favoriteList == null) {
                return null;
            }

			var mvd = new mapViewData {
		        Pins = (from fav in favoriteList
						join gmd in gemeinden on fav.Gnr equals gmd.Gnr
						select new { fav, gmd })
					.Where(a => !String.IsNullOrEmpty(a.gmd.Name) && !Double.IsNaN(a.gmd.Latitude) && !Double.IsNaN(a.gmd.Longitude))
					.Select(a => new mapViewDataPin {
                PinTitle = a.gmd.Name,
                Latitude = a.gmd.Latitude,
                Longitude = a.gmd.Longitude,
                ClickInfo = (a.gmd.Plz + " " + a.gmd.Name).Trim(),
                ClickActionData = new FavoriteViewContentLoadedEventArgs {
                    GnrToPrepare = a.gmd.Gnr,
                },
					}).Take(25).ToList()
            };
            return mvd;
        }
		protected View getSearchBar() {
			Grid searchBar = new Grid() { RowSpacing = 0, ColumnSpacing = 0 };
			searchBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			searchBar.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 5, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 5);

			Frame2 inputAndShadow = new Frame2();
			inputAndShadow.SetBinding(RedCorners.Forms.Frame2.ShadowColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
			// Shadow radius differs per platform: 1 on iOS, 10 elsewhere.
			if (Device.RuntimePlatform == "iOS") {
				inputAndShadow.ShadowRadius = 1.0f;
			} else {
				inputAndShadow.ShadowRadius = 10.0f;
			}

			inputAndShadow.HasShadow = true;
			inputAndShadow.Padding = new Thickness(5,5,5,5);
			inputAndShadow.CornerRadius = 0;
			
			inputAndShadow.SetBinding (Xamarin.Forms.Frame.BorderColorProperty, ThemeColor.Instance.GetBinding<ThemeColor> ("ColorDetailText"));
			inputAndShadow.SetBinding (BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor> ("ColorWhite"));
		
			StackLayout sl = new StackLayout() {Spacing = 0, Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand};

			searchEntry = new EntryRender() {ShowBorder = false };
			searchEntry.SetBinding(Entry.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
			searchEntry.TextChanged += EntrySearch_TextChanged;
			searchEntry.Placeholder = AppResourceTexts.searchInList;
			searchEntry.VerticalOptions = LayoutOptions.CenterAndExpand;
			searchEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
			sl.Children.Add(searchEntry);
			FontAwesomeIconTextLabel closeButton = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightListIconLarge);
			closeButton.Text = FontAwesome.FATimes;
			
			closeButton.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
			closeButton.WidthRequest = LayoutSettings.getLayoutWidth (LayoutSettings.LayoutWidth.ListWidthIcons);
			closeButton.VerticalTextAlignment = TextAlignment.Center;
			closeButton.HorizontalTextAlignment = TextAlignment.Center;

			closeButton.AltText = AppResourceTexts.sprcleartextfield;
			
			sl.Children.Add(closeButton); 
			inputAndShadow.Content = sl;
			searchBar.Children.Add(inputAndShadow, 0, 0);
			var tapGesture = new TapGestureRecognizer();
			// Clearing the text fires `TextChanged`, which reruns the search with an empty filter.
			// The entry is then refocused on the main thread.
			tapGesture.Tapped += (s, e) => {
				searchEntry.Text = "";
				Device.BeginInvokeOnMainThread(() => {
					searchEntry.Focus();
				});
			};
			closeButton.GestureRecognizers.Add(tapGesture);
			var searchBarStackLayout = new StackLayout();
			searchBarStackLayout.Spacing = 0;
			searchBarStackLayout.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
			searchBarStackLayout.Children.Add(searchBar);
			searchBar.MinimumHeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.SearchStack);

			return searchBarStackLayout;
		}

		#endregion

		/// <summary>
		/// Replaces the search results with `list` in order. The list is emptied first, so the
		/// position check never keeps an old row and each result is inserted at its index. Any
		/// remaining rows beyond the new count are trimmed.
		/// </summary>
		private void updateSearchResultList(IEnumerable<SearchListItem> list) {
			int insertIdx = 0;
			var newList = list.ToList();
			
			searchList.Clear();
			for (insertIdx = 0; insertIdx < newList.Count; insertIdx++)
			{
				if (insertIdx < 3)
				{
					Logger.Log(newList[insertIdx].Name);
				}

				if (insertIdx < searchList.Count && searchList[insertIdx].Gnr == newList[insertIdx].Gnr)
				{
					continue;
				}

				var toRemove = searchList.Where(x => x.Gnr == newList[insertIdx].Gnr).FirstOrDefault();
				if (toRemove != null)
				{
					searchList.Remove(toRemove);
				}
				searchList.Insert(insertIdx, newList[insertIdx]);
			}

			while (searchList.Count > newList.Count)
			{
				searchList.RemoveAt(newList.Count);
			}
		}

		/// <summary>
		/// Debounced search over `gemeinden`. The query is normalised, matched against
		/// `searchModifiedOrtname` and ranked, and for `Gem2Go` the top result's neighbours are
		/// added. A null `e` (from `GetGPS`) skips the unchanged-text check. The method returns
		/// early when `gemeinden` is null or a search is already waiting.
		/// </summary>
		async private void EntrySearch_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (_isSearchPreparing || (e != null && e.OldTextValue == e.NewTextValue || gemeinden == null))
			{
				_delay = _delayTimes;
				return;
			}
			_isSearchPreparing = true;
			// Empty text runs at once without the delay; otherwise the wait counts `_delay` down
			// in 50 ms steps, and any keystroke in between restarts it.
			if (!String.IsNullOrEmpty((searchEntry.Text ?? "").ToLower()))
			{
				while (_delay > 0)
				{
					_delay--;
					await Task.Delay(50);
				}
			}
			_delay = _delayTimes;
			_isSearchPreparing = false;
			var searchDummy = false;
			var searchText = (searchEntry.Text ?? "").ToLower();
			// Normalisation example: "Sankt Anna" lower-cased gives "sankt anna", then "st. anna".
			// Umlauts and ß are spelled out, so "ä" becomes "ae". The query is then in the same
			// form it is compared against.
			searchText = searchText.Replace("sankt ", "st. ");
			searchText = searchText.Replace("sankt", "st. ");
			if (App.ApplicationRunAs != App.AppRunAs.FensaRen && App.ApplicationRunAs != App.AppRunAs.FensaRenShell) {
				// Outside the SOLNOREN variants, "sank" and "san" are shortened too; because the longer
				// forms are replaced first, "sankt" never reaches these lines.
				searchText = searchText.Replace("sank", "st. ");
				searchText = searchText.Replace("san", "st. ");
			}
			searchText = searchText.Replace("st ", "st. ");
			searchText = searchText.Replace("ß", "ss");
			searchText = searchText.Replace("ä", "ae");
			searchText = searchText.Replace("ü", "ue");
			searchText = searchText.Replace("ö", "oe");
			// A "#dummy" marker is removed from the query and widens the filter to every community
			// with `Blnr` > 0, including `Blnr` 11, which is otherwise excluded.
			if (searchText.Contains("#dummy"))
			{
				searchDummy = true;
				searchText = searchText.Replace("#dummy", "");
			}
			searchText = searchText.TrimStart(' ');
			searchText = searchText.TrimEnd(' ');

			// Result cap: 25 normally, 50 in the Valvolio variant.
			int maximumItems = 25;
			if (App.ApplicationRunAs == App.AppRunAs.Valvolio)
			{
				maximumItems = 50;
			}
			Stopwatch st = new Stopwatch();
			st.Start();
            if (gpsLocation == null)
            {
                // Without GPS: up to the cap of matching communities are taken with prefix matches
                // first, then sorted by name. Because the cap applies before the name sort, a long
                // result list keeps prefix matches even if they sort late.
                updateSearchResultList((from lst in (from gmd in gemeinden
                        where gmd.searchModifiedOrtname.Contains(searchText)
                              && (searchDummy ? gmd.Blnr > 0 : gmd.Blnr != 11)
                        orderby gmd.searchModifiedOrtname.StartsWith(searchText) ? 0 : 1
                        select gmd).Take(maximumItems)
                    join f in favoriteList on lst.Gnr equals f.Gnr into favCheck
                    from fav in favCheck.DefaultIfEmpty()
                    orderby lst.Name
                    select new SearchListItem{Gnr = lst.Gnr, Name = lst.Name, IsFavorite = fav != null, FavImage = lst.FavImage, 
	                    IsPro = lst.HasApp && lst.Gnr != 2949, 
	                    HasAmtswege = (lst.HasAmtswege && !lst.HasApp) || (lst.Gnr == 2949 && lst.HasApp),
	                    HasMapfinder = lst.HasMapfinder && !lst.HasAmtswege && !lst.HasApp,
	                    SubTitle = (App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell) ? "" : AppResourceTexts.ResourceManager.GetString("txtBl" + lst.Blnr, AppResourceTexts.Culture)}).ToList());
            } else {
                updateSearchResultList((from lst in gemeinden
                       where lst.searchModifiedOrtname.ToLower().Contains(searchText)
                             && (searchDummy ? lst.Blnr > 0 : lst.Blnr != 11)
                       join f in favoriteList on lst.Gnr equals f.Gnr into favCheck
                       from fav in favCheck.DefaultIfEmpty()
                       select new { lst, fav })
                    .OrderBy(a => gpsTools.Distance2Postition(gpsLocation.lat, gpsLocation.lng, a.lst.Latitude, a.lst.Longitude))
                    .OrderBy(a => a.lst.searchModifiedOrtname.StartsWith(searchText) ? 0 : 1)
                    .Select(a => new SearchListItem {
                                                  Gnr = a.lst.Gnr, 
                                                  Name = a.lst.Name, 
                                                  IsFavorite = a.fav != null, 
                                                  FavImage = a.lst.FavImage, 
	                                              IsPro = a.lst.HasApp && a.lst.Gnr != 2949, 
		                                          HasAmtswege = (a.lst.HasAmtswege && !a.lst.HasApp) || (a.lst.Gnr == 2949 && a.lst.HasApp),
	                                              HasMapfinder = a.lst.HasMapfinder && !a.lst.HasAmtswege && !a.lst.HasApp,
						  SubTitle = ((App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell) ? string.Format(@"{0:F1}km", gpsTools.Distance2Postition(gpsLocation.lat, gpsLocation.lng, a.lst.Latitude, a.lst.Longitude)) 
							  : string.Format (@"{0}, {1:F1}km", AppResourceTexts.ResourceManager.GetString ("txtBl" + a.lst.Blnr, AppResourceTexts.Culture), gpsTools.Distance2Postition(gpsLocation.lat, gpsLocation.lng, a.lst.Latitude, a.lst.Longitude)))}
                    ).Take(maximumItems).ToList());
            }
            
			Logger.Log("Resultlist take " + st.ElapsedMilliseconds + "ms");
			st.Stop();
			if (searchList.Count > 0) {
				// `Gem2Go` only: communities whose `nachbarn` contain the top result are moved or
				// inserted at index 1, directly after it. Each later one pushes the earlier ones
				// down, so they appear in reverse order. Entries already at index 0 or 1 stay put.
				var userHomeGmd = App.ApplicationRunAs == App.AppRunAs.Gem2Go ? gemeinden.Where(x => x.nachbarn != null && x.nachbarn.Contains(searchList.FirstOrDefault().Gnr)) : null;
				if (userHomeGmd != null && userHomeGmd.Any()) {
					foreach (var item in userHomeGmd) {
						if (item.Blnr != 11) {
							var searchListItem = new SearchListItem {
								Gnr = item.Gnr,
								Name = item.Name,
								IsFavorite = favoriteList != null && favoriteList.FirstOrDefault(f => f.Gnr.Equals(item.Gnr)) != null,
								FavImage = item.FavImage,
								IsPro = item.HasApp && item.Gnr != 2949,
								HasAmtswege = (item.HasAmtswege && !item.HasApp) || (item.Gnr == 2949 && item.HasApp),
								HasMapfinder = item.HasMapfinder && !item.HasAmtswege && !item.HasApp,
								SubTitle = gpsLocation == null ? 
									(App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell) ? "" : AppResourceTexts.ResourceManager.GetString ("txtBl" + item.Blnr, AppResourceTexts.Culture)
									: ((App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell) ? String.Format(@"{0:F1}km", gpsTools.Distance2Postition(gpsLocation.lat, gpsLocation.lng, item.Latitude, item.Longitude)) 
										: string.Format (@"{0}, {1:F1}km", AppResourceTexts.ResourceManager.GetString ("txtBl" + item.Blnr, AppResourceTexts.Culture), gpsTools.Distance2Postition(gpsLocation.lat, gpsLocation.lng, item.Latitude, item.Longitude)))
							};
							var currItem = searchList.FirstOrDefault(f => f.Gnr.Equals(item.Gnr)) != null ? searchList.IndexOf(searchList.FirstOrDefault(f => f.Gnr.Equals(item.Gnr))) : -1;
							if (currItem == -1) {
								searchList.Insert(1, searchListItem);
							}
							else if (currItem > 1) {
								searchList.RemoveAt(currItem);
								searchList.Insert(1, searchListItem);
							}
						}
					}
				}
			}
			
		}

		/// <summary>
		/// Shows or hides the search panel and returns its new visibility. On opening, it asks once
		/// whether to use GPS distance, stores the answer in `DistanceConfirmAsked`, and otherwise
		/// reuses the stored answer. It then focuses the entry. The bar buttons switch between map
		/// and active search.
		/// </summary>
		public bool toggleSearch() {
			if (slSearchView != null) {
				if (slSearchView.IsVisible) {
					Device.BeginInvokeOnMainThread(() => {
						searchEntry.Unfocus();
					});
				}
				// The panel and its wrapper always change together; `EnableDisableAccessibility`
				// then moves whichever panel is hidden off-screen.
				slSearchView.IsVisible = alSlSearch.IsVisible = !slSearchView.IsVisible;
				EnableDisableAccessibility (false);
				if (slSearchView.IsVisible) {
					App.MessageBoxButtons lastUsage = (App.MessageBoxButtons)Enum.Parse(typeof(App.MessageBoxButtons), SqlDatabase.getSetting(0, userSetting.SettingType.DistanceConfirmAsked, App.MessageBoxButtons.None.ToString()));
					if (lastUsage == App.MessageBoxButtons.None) {
						SqlDatabase.getSetting(0, userSetting.SettingType.DistanceConfirmAsked, "");
						App.GetMessageBoxDialog.Invoke(AppResourceTexts.dlgTitleGps, AppResourceTexts.dlgTextGpsDistance,
							App.MessageBoxButtons.Cancel | App.MessageBoxButtons.Ok, (s, mbr) => {
								SqlDatabase.setSetting(0, userSetting.SettingType.DistanceConfirmAsked, mbr.ButtonClicked.ToString());
								GetGPS(mbr.ButtonClicked == App.MessageBoxButtons.Ok, true);
							});
					} else {
						GetGPS(lastUsage == App.MessageBoxButtons.Ok, false);
					}

					Device.BeginInvokeOnMainThread(() => {
						searchEntry.Focus();
					});
				}
				
                    OnBarButtons((MainPage.BarButtons.ButtonSearch | (slSearchView.IsVisible ? MainPage.BarButtons.ButtonSearchActive : MainPage.BarButtons.ButtonMap)), false);
				return slSearchView.IsVisible;
			}
			return false;
		}

		/// <summary>
		/// Permission callback for `GetGPS`: once access is granted it retries the lookup, showing
		/// an error if no fix is found.
		/// </summary>
		private void hasPermission(bool allowed) {
			if (allowed) {
				GetGPS(allowed, true);
			}
		}

		/// <summary>
		/// Resets the placeholder and clears the entry, which triggers a text-change search. When
		/// `useGPS` is true, it checks location permission and reads a fix on a background task,
		/// then reruns the search on the main thread with null arguments so the distance order
		/// applies. The busy indicator is cleared in `finally`, whatever the outcome.
		/// </summary>
		private void GetGPS(bool useGPS, bool showError = false) {
			setPlaceholderText();
			searchEntry.Text = "";
			if (useGPS) {
				busyLoader.setLoading (true);
				try {
					new Task(() => {
						try {
							App.AppPermission[] permissions = {App.AppPermission.Location};
							if (App.CheckPermission(permissions, true, hasPermission)) {
								gpsLocation = App.GetGpsLocation(false);
								if (gpsLocation == null) {
									Device.BeginInvokeOnMainThread(() => {
										if (showError) {
											App.GetMessageBoxDialog.Invoke(AppResourceTexts.dlgTitleError, AppResourceTexts.dlgGpsError, App.MessageBoxButtons.Ok, null);
										}
									});
								}
							}
							Device.BeginInvokeOnMainThread(() => {
								EntrySearch_TextChanged (null, null);
							});
						} catch (Exception e1) {
							Logger.Log(e1.ToString());
						} finally {
							busyLoader.setLoading (false);
						}
					}).Start();
				} catch (Exception e2) {
					Logger.Log(e2.ToString());
					busyLoader.setLoading (false);
				}
							
			}
		}

		private void setPlaceholderText() {
			searchEntry.Placeholder = AppResourceTexts.gemeindeSuche;
		}
            
		/// <summary>
		/// Back closes an open search panel and reports the press as handled; otherwise it is left
		/// to the caller.
		/// </summary>
		public override bool OnBackButtonPressed() {
			if (slSearchView != null && slSearchView.IsVisible) {
				toggleSearch ();
				return true;
			}

			return false;
		}
        
		/// <summary>
		/// Reports the number of real favourites to the server for community `gnr` on a background
		/// task, except in kiosk mode (`App.KioskGnr` not 0). Errors are only logged.
		/// </summary>
		public void SetFavoritenAnzahl(int gnr)
		{
			if (App.KioskGnr == 0)
			{
				Task.Factory.StartNew(async () =>
				{
					try
					{
						await Task.Delay(00);
						var ghc = new Gem2GoHttpConnection(gnr,
							(int) App.CurrentLanguage, null);
						var taskresult = new Gem2GoHttpConnection(ghc.Gnr,
								ghc.SprachId, null, false).setFavoritenAnzahl(GetFavoritenCount())
							.Result;
					} catch (Exception e)
					{
						Logger.Log(e.ToString());
					}
				});
			}
		}

		/// <summary>
		/// Keeps the visible panel at translation 0 and moves the hidden one left by
		/// `appContainerOutOfBounds`, so it lies outside the container. With `reset` both are first
		/// set to −1 before the final values are applied.
		/// </summary>
		public void EnableDisableAccessibility(bool reset = true)
		{
			if (reset) {
				if (allvFavoritenList != null) {
					allvFavoritenList.TranslationX = -1;
				}
				alSlSearch.TranslationX = -1;
			}
			if (alSlSearch.IsVisible) {
				if (allvFavoritenList != null) {
					allvFavoritenList.TranslationX = -LayoutSettings.appContainerOutOfBounds;
				}
				alSlSearch.TranslationX = 0;
			} else {
				if (allvFavoritenList != null) {
					allvFavoritenList.TranslationX = 0;
				}
				alSlSearch.TranslationX = -LayoutSettings.appContainerOutOfBounds;
			}
		}
		
		/// <summary>
		/// Deletes everything stored for the community: its push tags (also sending an empty push
		/// list to the server), the favourite entry, all tile lists, both configurations and the
		/// saved street entry. The server call runs on a background task and only logs failures.
		/// </summary>
		private void ClearDataBaseForGemeinde(gemeindeFavorite item) {
			int selGnr = item.Gnr;
          
			List<pushTags> ptList = SqlDatabase.gemeindePushList(selGnr);
			if (ptList != null) {
				foreach (pushTags pt in ptList) {
					SqlDatabase.gemeindePushTagDel(pt);
				}
				// The server is told about an empty push list only when the database returned a
				// push list at all.
				Task.Factory.StartNew(() => {
					try {
						var taskresult = new Gem2GoHttpConnection(selGnr,
								(int) App.CurrentLanguage, null, false).setPush(new List<pushTags>(), false)
							.Result;
					} catch (Exception e)
					{
						Logger.Log(e.ToString());
					}
				});
			}
			SqlDatabase.gemeindeFavoriteDelFavorite(item);

			List<menuItem> kList = SqlDatabase.gemeindeKachelGetList(selGnr);
			if (kList != null) {
				foreach (menuItem mi in kList) {
					SqlDatabase.gemeindeKachelDel(mi);
				}
			}
			List<menuItemBonus> miList = SqlDatabase.gemeindeKachelBonusGetList(selGnr);
			if (miList != null) {
				foreach (menuItemBonus mib in miList) {
					SqlDatabase.gemeindeKachelBonusDel(mib);
				}
			}
			List<newMenuItem> nmiList = SqlDatabase.gemeindeKachelGetListNew(selGnr);
			if (nmiList != null) {
				foreach (newMenuItem nmi in nmiList) {
					SqlDatabase.gemeindeKachelDelNew(nmi);
				}
			}
			gemeindeKonfig gemKon = SqlDatabase.gemeindeKonfigGet(selGnr);
			if (gemKon != null) {
				SqlDatabase.gemeindeKonfigDel(gemKon);
			}
			gemeindeKonfigBonus gemKonBonus = SqlDatabase.gemeindeKonfigBonusGet(selGnr);
			if (gemKonBonus != null) {
				SqlDatabase.gemeindeKonfigBonusDel(gemKonBonus);
			}
			pushStrassenSaveItem strasseItem = SqlDatabase.gemeindeStrassenItemGet(selGnr);
			if (strasseItem != null) { 
				SqlDatabase.gemeindeStrassenItemDelete(strasseItem);
			}
		}
		

	}
}
