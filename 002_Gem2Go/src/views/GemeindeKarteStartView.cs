/*
 * Builds a start screen whose scrollable two-row grid shows an NFC registration panel on top and a
 * horizontal strip of recently used menu tiles below. LoadData must run first: it stores the
 * connection, configuration and item list, builds the grid and starts NFC polling. OnSizeAllocated
 * later resizes the grid rows on width changes and rebuilds the strip through BuildMostUsed, which
 * reads the grid's first row height and the shared innerHeight. NFC runs in a background loop that
 * checks once a second, attaching or detaching the CrossNFC handlers as NFC is switched on or off,
 * until IsNfcScanning is set to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using gem2go.data;
using gem2go.data.sql;
using Gem2Go.Contracts.Models;
using Gem2Go.Contracts.Views;
using MvvmHelpers;
using Plugin.NFC;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using static Gem2Go.LoadContentEventArgs;

namespace Gem2Go.views
{
	/// <summary>
	/// The visible content is not built in the constructor but by LoadData, which replaces Content
	/// each time it runs.
	/// </summary>
	public class GemeindeKarteStartView : ViewContainer, IGemeindeStartView
	{
		/// <summary>
		/// Usable height shared by LoadData, OnSizeAllocated and BuildMostUsed: the container
		/// height minus two top/bottom bar heights and two 2.5% gaps, minus the scaled bottom safe
		/// area.
		/// </summary>
		private double innerHeight;
		private gemeindeKonfig gmdConfig;
		/// <summary>
		/// Kept so that a later width change can rebuild the strip without the caller passing the
		/// list again; it is null until LoadData runs.
		/// </summary>
		private List<menuItem> lastUsed;

		private Gem2GoHttpConnection connection;
		/// <summary>
		/// True while the NFC handlers are attached and StartListening has been called; it stops
		/// the loop from attaching the handlers twice and limits StopListening to a started
		/// session.
		/// </summary>
		private bool isNfcListening;
		/// <summary>
		/// Backing field for IsNfcScanning; the polling loop in InitNfc runs only while this is
		/// true.
		/// </summary>
		private bool _isNfcScanning;

		private TorreviaAbsolutelayout alRootLayout;
		private StackLayout slTop;
		/// <summary>
		/// Two-row grid: row 0 holds the NFC panel and row 1 holds slTop with the recently used
		/// strip.
		/// </summary>
		private Grid alStartImage;
		/// <summary>
		/// Created lazily by BuildMostUsed and placed in grid row 1; LoadData clears it and sets it
		/// to null so a new grid gets a new one.
		/// </summary>
		private StackLayout slMainLastUsed;
		private RowDefinition thirdRow;
		private TextLabel lblTitle;
		private double origLastUsedHeight;

		/// <summary>
		/// Stays null until NFCLoginScreen runs, which is why SetNfcText checks it before writing.
		/// </summary>
		private TextLabel tlNfcText;

		List<menuItem> instanceMenuItems = new List<menuItem>();

		public event EventHandler<MenuItemClickedEventArgs> MenuItemClicked;

		public event EventHandler AreaItemClicked;

		/// <summary>
		/// Last width handled by OnSizeAllocated; it starts at the container width, so an
		/// allocation of exactly that width triggers no rebuild.
		/// </summary>
		double curWidth = LayoutSettings.appContainerWidth;


		protected override void LayoutChildren(double x, double y, double width, double height)
		{ base.LayoutChildren(x, y, width, height); }

        /// <summary>
        /// Acts only when the width really changes. On iOS only the column width is updated. On
        /// other platforms innerHeight and both row heights are recomputed before the strip is
        /// rebuilt.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
		{
			if (Device.RuntimePlatform== "iOS")
			{
				base.OnSizeAllocated(width, height);
				// Non-positive widths and repeats of the current width are ignored.
				if (width > 0 && width != curWidth)
				{
					curWidth = width;
					if (alStartImage != null )
					{
						double breite = LayoutSettings.appContainerWidthCurrentWithFaktor;
						alStartImage.ColumnDefinitions[0].Width = breite;
					}
					// Before LoadData, lastUsed is still null, so this call returns without
					// building anything.
					BuildMostUsed(lastUsed);
				}
			}
			else
			{
				base.OnSizeAllocated(width, height);
				if (width > 0 && width != curWidth)
				{
					curWidth = width;
					if (alStartImage != null)
					{
						double breite;

						breite = LayoutSettings.appContainerWidthCurrentWithFaktor;

						// Example: height 800, bar height 60 and appContainerHeight 800 give 800 -
						// 120 - 40 = 640. Android uses the factor-adjusted current height, other
						// platforms the plain container height.
						innerHeight = (Device.RuntimePlatform == "Android" ? LayoutSettings.appContainerHeightCurrentWithFaktor : LayoutSettings.appContainerHeight)
							  - (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation) * 2)
							  - (2 * (LayoutSettings.appContainerHeight * 0.025));

						// Both branches subtract the same amount, so any bottom safe area above
						// zero reduces innerHeight by reduzeFaktor times that inset.
						if (Device.RuntimePlatform == "iOS" && Tools.safeArea.Bottom > 0)
						{
							innerHeight = innerHeight - (LayoutSettings.reduzeFaktor * Tools.safeArea.Bottom);
						}
						else
						{
							if (Tools.safeArea.Bottom > 0)
							{
								innerHeight = innerHeight - (LayoutSettings.reduzeFaktor * Tools.safeArea.Bottom);
							}
						}

						// Three quarters of innerHeight, for example 640 gives 480; row 1 takes
						// what remains as Star.
						int firstRowHeight = (int)(innerHeight * 0.75);

						alStartImage.RowSpacing = LayoutSettings.appContainerHeight * 0.025;
						alStartImage.RowDefinitions[0].Height = firstRowHeight;
						alStartImage.ColumnDefinitions[0].Width = breite;

						alStartImage.RowDefinitions[1].Height = GridLength.Star;
						// BuildMostUsed reads the new row 0 height, so it has to run after the row
						// definitions are updated.
						BuildMostUsed(lastUsed);
					}
				}
			}
		}


		/// <summary>
		/// Only passes the map and search button flags to OnBarButtons; no child views exist until
		/// LoadData runs.
		/// </summary>
		public GemeindeKarteStartView() 
		{
			OnBarButtons(MainPage.BarButtons.ButtonMap | MainPage.BarButtons.ButtonSearch, false);
		}

		/// <summary>
		/// Tap handler that expects the tapped highlightItem as the gesture parameter. Items with
		/// onrAsInt of zero or below are ignored. File items open as a file action and all other
		/// items open the generic view for their KachelFunktion.
		/// </summary>
		protected void DoSwitchContent(object sender, EventArgs e)
		{
			var arg = e as TappedEventArgs;
			if (arg != null)
			{
				var item = (highlightItem)arg.Parameter;
				if (item.onrAsInt > 0)
				{
					if (item.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.Datei)
					{
						OnSwitchContent(sender, new MasterDetailView.ActionLoadEventArgs
						{
							TypeOfAction = MasterDetailView.ActionType.File,
							ActionValue = new MasterDetailView.FileData { FileUrl = item.Datei, FileSize = item.DateiSize, FileBez = item.DateiBez, FileExtension = item.DateiExtension, Item = item }
						});
					}
					else
					{
						OnSwitchContent(sender, new LoadContentEventArgs { Target = SwitchTarget.GenericView, TargetFunktion = item.KachelFunktion, SourceItemData = item });
					}
				}
			}
		}


		/// <summary>
		/// Builds the whole screen from scratch and starts NFC polling. It must run before
		/// BuildMostUsed or OnSizeAllocated can affect the layout, because both read alStartImage.
		/// </summary>
		public void LoadData(Gem2GoHttpConnection connection, gemeindeKonfig gmdConfig, List<menuItem> instanceMenuItems, List<menuItem> lastUsed, bool ShowEntdecken)
		{
			this.connection = connection;
			this.gmdConfig = gmdConfig;
			this.lastUsed = lastUsed;

			// Dropping the old strip container forces BuildMostUsed to create a new one inside the
			// new grid instead of adding to a container that belongs to the previous grid.
			if (this.slTop != null)
			{
				this.slTop.Children.Clear();
				this.slTop = null;
			}

			lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderTitle);

			double breite = LayoutSettings.appContainerWidthCurrentWithFaktor;
		
			innerHeight = (Device.RuntimePlatform == "Android" ? LayoutSettings.appContainerHeightCurrentWithFaktor : LayoutSettings.appContainerHeight)
				- (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation) * 2)
				- (2 * (LayoutSettings.appContainerHeight * 0.025));

		
			if (Device.RuntimePlatform == "iOS" && Tools.safeArea.Bottom > 0)
			{
				innerHeight = innerHeight - (LayoutSettings.reduzeFaktor * Tools.safeArea.Bottom);
			}
			else
			{
				if(Tools.safeArea.Bottom>0)
				{
					innerHeight = innerHeight - (LayoutSettings.reduzeFaktor * Tools.safeArea.Bottom);
				}
			}
		
			// The first row gets 80% of innerHeight here, for example 640 gives 512; the strip
			// gets the rest.
			int firstRowHeight = (int)(innerHeight * 0.8);

			

			alStartImage = new Grid { RowSpacing = LayoutSettings.appContainerHeight * 0.025, ColumnSpacing = 0 };
			alStartImage.ColumnDefinitions.Add(new ColumnDefinition { Width = breite});
			alStartImage.RowDefinitions.Add(new RowDefinition { Height = firstRowHeight});
			// Star height lets the second row take whatever height the first row leaves.
			thirdRow = new RowDefinition { Height = GridLength.Star };
			alStartImage.RowDefinitions.Add(thirdRow);


			AbsoluteLayout childLayout = new AbsoluteLayout();
			AbsoluteLayout.SetLayoutBounds(childLayout, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(childLayout, AbsoluteLayoutFlags.SizeProportional);
			childLayout.Children.Add(NFCLoginScreen());


			alStartImage.Children.Add(childLayout, 0, 0);

			// The root absolute layout holds one stack that fills it, and the stack holds a
			// vertical ScrollView around the grid, so the grid can scroll when its rows are taller
			// than the screen.
			alRootLayout = new TorreviaAbsolutelayout();
			TorreviaStacklayout slMainLayout = new TorreviaStacklayout() { Spacing = 0 };
			ScrollView scrollStart = new ScrollView()
			{
				Content = this.alStartImage,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			AbsoluteLayout.SetLayoutBounds(slMainLayout, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(slMainLayout, AbsoluteLayoutFlags.All);
			alRootLayout.Children.Add(slMainLayout);
			slMainLayout.Children.Add(scrollStart);

			// Runs after alStartImage exists, because BuildMostUsed adds slTop to the grid and
			// reads its first row height.
			BuildMostUsed(lastUsed);

			this.Content = (alRootLayout);
			this.IsClippedToBounds = true;
			// Polling starts as soon as the screen is built; tapping the NFC icon calls this
			// again.
			InitNfc();
		}

		/// <summary>
		/// Builds the NFC panel: instruction text, an empty status label that SetNfcText fills
		/// later, and an NFC icon whose tap restarts InitNfc.
		/// </summary>
		private StackLayout NFCLoginScreen()
		{
			StackLayout stackNfcLogin = new StackLayout
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Spacing = LayoutSettings.reduzeFaktor * 6,
				Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
											LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
											LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
											LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot))
			};

			TextLabel lblHeaderText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
			lblHeaderText.Text =  "Um sich zu registrieren bitte Ihre Gemeindekarte an den NFC Leser Ihres Smartphones halten";

			tlNfcText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
			tlNfcText.Text = "";

			FontAwesomeIconTextLabel icon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidNFCIcon);
			icon.Text = FontAwesome.FASignalStream;
			icon.AltText = "NFC";
			icon.HorizontalTextAlignment = TextAlignment.Center;

			TapGestureRecognizer tap = new TapGestureRecognizer();
			// InitNfc first sets IsNfcScanning to false, which detaches any handlers that are
			// attached, and then starts polling again.
			tap.Tapped += (s,e) => { InitNfc(); };
			icon.GestureRecognizers.Add(tap);

			stackNfcLogin.Children.Add(lblHeaderText);
			stackNfcLogin.Children.Add(tlNfcText);
			stackNfcLogin.Children.Add(icon);

			AbsoluteLayout.SetLayoutBounds(stackNfcLogin, new Rectangle(0, 0.5, 1, 1));
			AbsoluteLayout.SetLayoutFlags(stackNfcLogin, AbsoluteLayoutFlags.SizeProportional);

			return stackNfcLogin;
		}

		public void OnMenuItemClicked(MenuItemClickedEventArgs menuItemClickedEventArgs)
		{
			// Raises the event with this view as the sender; nothing happens when no handler is
			// subscribed.
			MenuItemClicked?.Invoke(this, menuItemClickedEventArgs);
		}


		/// <summary>
		/// Does nothing for a null or empty list. Otherwise it reuses or creates slTop and makes
		/// the strip as tall as innerHeight minus the grid's first row. It then adds one rounded
		/// tile per item to a horizontal ScrollView, so items that do not fit on the screen can be
		/// scrolled to.
		/// </summary>
		public void BuildMostUsed(List<menuItem> lastUsed)
		{
			if (lastUsed != null && lastUsed.Any())
			{
				this.lastUsed = lastUsed;

				if (this.slTop != null)
				{
					this.slTop.Children.Clear();
				}
				else
				{
					this.slTop = new StackLayout { Orientation = StackOrientation.Vertical, Padding = 0, Spacing = 0 };
					this.slTop.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
					AbsoluteLayout.SetLayoutBounds(this.slTop, new Rectangle(0, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
					AbsoluteLayout.SetLayoutFlags(this.slTop, AbsoluteLayoutFlags.PositionProportional);
					this.alStartImage.Children.Add(this.slTop, 0, 1);
				}

				double firstRowHeight = this.alStartImage.RowDefinitions[0].Height.Value;

				// Example: innerHeight 640 with a first row of 512 gives a strip 128 high.
				origLastUsedHeight = (int)(innerHeight - firstRowHeight);

				this.slMainLastUsed = new StackLayout { Spacing = 0 };
				this.slMainLastUsed.Padding = new Thickness(LayoutSettings.appContainerHeight * 0.025, 0, LayoutSettings.appContainerHeight * 0.025, LayoutSettings.appContainerHeight * 0.025);
				this.slMainLastUsed.HeightRequest = origLastUsedHeight;

				ImageSourceValueConverter imgSrcConverter = new ImageSourceValueConverter();
				// With a strip of 128 and reduzeFaktor 1 this gives (42.67 - 10) / 2, truncated to
				// 16.
				imgSrcConverter.PreferedWidth = (int)((((this.slMainLastUsed.HeightRequest / 3) - (1 * LayoutSettings.reduzeFaktor) - (9 * LayoutSettings.reduzeFaktor)) / 2)); // aber hier wird die hoehe nur nur zur haelfte benoetigt, da das andere die Schrift ist.
				imgSrcConverter.PreferedHeight = (int)((((this.slMainLastUsed.HeightRequest / 3) - (1 * LayoutSettings.reduzeFaktor) - (9 * LayoutSettings.reduzeFaktor)) / 2));


				var scrollLastUsedCount = new ScrollView { Orientation = ScrollOrientation.Horizontal, VerticalOptions = LayoutOptions.CenterAndExpand };
				this.slMainLastUsed.Padding = new Thickness(0, 0, 0, 0);
				this.slMainLastUsed.Children.Add(scrollLastUsedCount);

				StackLayout lastUsedSl = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, HeightRequest = this.slMainLastUsed.HeightRequest, Padding = new Thickness(LayoutSettings.appContainerHeight * 0.025, 0, LayoutSettings.appContainerHeight * 0.025, LayoutSettings.appContainerHeight * 0.025) };
				scrollLastUsedCount.Content = lastUsedSl;

				foreach (menuItem item in lastUsed)
				{
					var lastUsedItem = new StackLayout { Spacing = 0 };
					lastUsedItem.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
					// A third of the usable width, so about three tiles fit on screen. Example:
					// width 360, side paddings of 20 each, the default StackLayout spacing of 6
					// and reduzeFaktor 1 give (360 - 40 - 12 - 1) / 3 ≈ 102.3.
					lastUsedItem.WidthRequest = (((LayoutSettings.appContainerWidthCurrentWithFaktor) - (lastUsedSl.Padding.Left + lastUsedSl.Padding.Right) - 2 * lastUsedSl.Spacing - (1 * LayoutSettings.reduzeFaktor)) / 3);
					AutomationProperties.SetIsInAccessibleTree(lastUsedItem, true);
					// The tile is exposed to screen readers under the item text, while its label
					// and icons are removed from the accessibility tree so the text is announced
					// only once.
					AutomationProperties.SetName(lastUsedItem, item.Text);
					lastUsedItem.HeightRequest = this.slMainLastUsed.HeightRequest;
					lastUsedItem.VerticalOptions = LayoutOptions.FillAndExpand;
					lastUsedItem.HorizontalOptions = LayoutOptions.FillAndExpand;
					StackLayout slLabelImage = new StackLayout { Spacing = this.slMainLastUsed.HeightRequest * 0.05 };
					slLabelImage.VerticalOptions = LayoutOptions.CenterAndExpand;
					TextLabel msgLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
					msgLabel.Padding = new Thickness(2 * LayoutSettings.reduzeFaktor, 0, 2 * LayoutSettings.reduzeFaktor, 0);
					msgLabel.LineBreakMode = LineBreakMode.TailTruncation;
					msgLabel.CustomFontSize = msgLabel.CustomFontSize * 0.8;
					msgLabel.Text = item.Text;
					msgLabel.HorizontalTextAlignment = TextAlignment.Center;
					AutomationProperties.SetIsInAccessibleTree(msgLabel, false);
					var tap = new TapGestureRecognizer();
					// The foreach variable is a new variable in each pass, so each tile reports
					// its own item's KachelGid, GruppeReihung and KachelFunktion.
					tap.Tapped += (sender, e) => {
						MenuItemClicked.Invoke(sender, new MenuItemClickedEventArgs { MenuGuid = item.KachelGid, MenuGroupReihung = item.GruppeReihung, KachelFunktion = item.KachelFunktion });
					};
					lastUsedItem.GestureRecognizers.Add(tap);

					AbsoluteLayout ly = new AbsoluteLayout();
					CachedImageFF img = new CachedImageFF(false, true);
					// The icon size is a third of the strip height, for example 128 / 3 ≈ 42.7,
					// and the image URL asks for a (int)w square, which is 42.
					double w = this.slMainLastUsed.HeightRequest / 3;
					img.WidthRequest = w;
					img.HeightRequest = w;
					img.BackgroundColor = gmdConfig.GetBackgroundColor;
					img.Aspect = Aspect.Fill;
					// Image and font icon sit centred in the same absolute layout, and their
					// visibility depends on HasIconImage and HasFontAwesomeIcon.
					if (item.Image != null)
					{
						img.UrlSource = item.getResizedImageUrl(item.Image, (int)w, (int)w, true, true);
					}
					img.IsVisible = item.HasIconImage;
					AbsoluteLayout.SetLayoutBounds(img, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
					AbsoluteLayout.SetLayoutFlags(img, AbsoluteLayoutFlags.PositionProportional);
					ly.Children.Add(img);

					FontAwesomeIconTextLabel icon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidListIcon);

					icon.CustomFontSize = w;
					icon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
					icon.Text = item.FontChar;
					icon.IsVisible = item.HasFontAwesomeIcon;
					AbsoluteLayout.SetLayoutBounds(icon, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
					AbsoluteLayout.SetLayoutFlags(icon, AbsoluteLayoutFlags.PositionProportional);
					ly.Children.Add(icon);


					icon.AltText = null;
					img.AltText = null;

					ly.VerticalOptions = LayoutOptions.Center;
					slLabelImage.Children.Add(ly);
					slLabelImage.Children.Add(msgLabel);
					lastUsedItem.Children.Add(slLabelImage);

					// PancakeView gives each tile rounded corners scaled by reduzeFaktor and clips
					// the tile content to them.
					PancakeView frm = new PancakeView();
					AutomationProperties.SetIsInAccessibleTree(frm, false);
					frm.Border = new Border { Thickness = 0, Color = Color.Transparent };
					frm.CornerRadius = 10 * LayoutSettings.reduzeFaktor;
					frm.Padding = 0;
					frm.Content = lastUsedItem;
					frm.HasShadow = false;
					frm.IsClippedToBounds = true;
					lastUsedSl.Children.Add(frm);
				}

				slMainLastUsed.Children.Add(scrollLastUsedCount);
				slMainLastUsed.VerticalOptions = LayoutOptions.CenterAndExpand;
				// slTop is already in grid row 1, so adding the strip here makes it visible.
				slTop.Children.Add(slMainLastUsed);
			}
		}


		/// <summary>
		/// Stops the tasks.
		/// </summary>
		public void StopTasks()
		{
			// Goes through the IsNfcScanning setter, so the polling loop ends at its next check
			// and any active listening is stopped.
			IsNfcScanning = false;
		}


		/// <summary>
		/// Gets or sets a value indicating whether this instance is nfc scanning.
		/// </summary>
		/// <value><c>true</c> if this instance is nfc scanning; otherwise, <c>false</c>.</value>
		public bool IsNfcScanning
		{
			get { return _isNfcScanning; }
			// Setting false stops the loop and detaches the handlers when listening is active.
			// Setting true only sets the flag, because attaching happens inside the loop in
			// InitNfc.
			set
			{
				_isNfcScanning = value;
				if (!value)
				{
					if (isNfcListening == true)
					{
						if(Device.RuntimePlatform== "iOS")
						{
							// Detaches the iOS-only handler that InitNfc attaches only on iOS.
							CrossNFC.Current.OniOSReadingSessionCancelled -= Current_OniOSReadingSessionCancelled;
						}
						
						CrossNFC.Current.OnMessageReceived -= Current_OnMessageReceived;
						CrossNFC.Current.StopListening();
						isNfcListening = false;
						gem2go.data.Logger.Log.Invoke("[NFC] - Stopped Listening");
					}
				}
			}
		}


		/// <summary>
		/// Called from the background polling loop, so the label update is sent to the main thread;
		/// it does nothing before the NFC panel exists.
		/// </summary>
		public void SetNfcText(bool aktiv)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				if (tlNfcText != null)
				{
					if (aktiv == true)
					{
						tlNfcText.Text = "NFC aktiv";
						tlNfcText.TextColor = ThemeColor.Instance.ColorGreen;
					}
					else
					{
						tlNfcText.Text = "Bitte NFC aktiveren";
						tlNfcText.TextColor = ThemeColor.Instance.ColorRed;
					}

				}
			});
		}

		/// <summary>
		/// When NFC is supported and available, it polls on a thread-pool task once a second. It
		/// attaches and starts listening once NFC is enabled, and stops and detaches when NFC is
		/// disabled. Otherwise it only shows the current status once. An exception ends the loop
		/// and is logged.
		/// </summary>
		private void InitNfc()
		{
			Tools.SetNFCLanguage();
			if (CrossNFC.IsSupported && CrossNFC.Current.IsAvailable)
			{
				Utils.SafeFireAndForget(Task.Run(async () =>
				{
					// Setting IsNfcScanning to false first detaches the handlers of an earlier start
					// and stops its listening, so the first pass subscribes once and starts fresh.
					IsNfcScanning = false;
					IsNfcScanning = true;

					try
					{
						// 1 Sekunde warten mit Start und Endlos abfragen BIS deaktiviert
						while (IsNfcScanning)
						{
							if (CrossNFC.Current.IsEnabled)
							{
								if (!isNfcListening)
								{
									if (Device.RuntimePlatform == "iOS")
									{
										CrossNFC.Current.OniOSReadingSessionCancelled += Current_OniOSReadingSessionCancelled;
									}
									CrossNFC.Current.OnMessageReceived += Current_OnMessageReceived;
									CrossNFC.Current.StartListening();
									isNfcListening = true;
									gem2go.data.Logger.Log.Invoke("[NFC] - Start Listening");
								}
								else
								{
									// Already listening: the loop waits and skips the status
									// update, so the label keeps the text it was last given.
									await Task.Delay(1000);
									continue;
								}
							}
							else
							{
								if (isNfcListening)
								{
									if (Device.RuntimePlatform == "iOS")
									{
										CrossNFC.Current.OniOSReadingSessionCancelled -= Current_OniOSReadingSessionCancelled;
									}
									CrossNFC.Current.OnMessageReceived -= Current_OnMessageReceived;
									CrossNFC.Current.StopListening();
									isNfcListening = false;
									gem2go.data.Logger.Log.Invoke("[NFC] - Stopped Listening");
								}
							}

							// Reached on the pass that starts listening and on every pass while
							// NFC is disabled.
							SetNfcText(CrossNFC.Current.IsEnabled);
							await Task.Delay(1000);
						}
					}
					catch (Exception e)
					{
						gem2go.data.Logger.Log.Invoke(e.Message);
					}
				}), ex => { gem2go.data.Logger.Log.Invoke(ex.Message); });
			}
			else
				SetNfcText(CrossNFC.Current.IsEnabled);
		}


		/// <summary>
		/// Handle scanned tag
		/// </summary>
		/// <param name="tagInfo">Tag info.</param>
		private void Current_OnMessageReceived(ITagInfo tagInfo)
		{
			// Tags that are null or have no records are logged and ignored.
			if (tagInfo == null || tagInfo.Records == null || !tagInfo.Records.Any())
			{
				gem2go.data.Logger.Log.Invoke("No tag found");
				return;
			}

			// Only the first record's message is shown, and the dialog is opened on the main
			// thread.
			var msg = tagInfo.Records[0].Message;
			Device.BeginInvokeOnMainThread(() => { App.GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, msg, App.MessageBoxButtons.Ok, null); });
			gem2go.data.Logger.Log.Invoke("Message: " + msg);
		}


		/// <summary>
		/// A cancelled iOS reading session stops polling; it starts again only when the NFC icon is
		/// tapped or LoadData runs again.
		/// </summary>
		private void Current_OniOSReadingSessionCancelled(object sender, EventArgs e)
		{
			StopTasks();
		}
	}
}
