/*
 * Builds the detail screen for one news entry. loadDetailData fetches the entry, blocking on the
 * request, and in bonus world mode may also fetch a linked gelbeseiteItem. Both fetches run on the
 * loading thread before BeginInvokeOnMainThread, so gsItemData is already set when the main-thread
 * callback reads it. The callback then adds, in order, a file action, the start image, the share
 * grid, the HTML content and a tappable company row. Campaign links instead replace the page
 * content with a web view whose link taps are routed through OnSwitchContent, and GetUnternehmen
 * builds the company row with an optional shimmering image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

using Xamarin.Forms;

using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;

using static gem2go.data.Gem2GoHttpConnection;
using Syncfusion.XForms.Shimmer;
using System.Threading.Tasks;

namespace Gem2Go.views
{
	public class newsDetailView : MasterDetailView
	{
		/// <summary>
		/// Set only when bonus world mode is on and the company request returns exactly one entry;
		/// while it is null, the company section is skipped.
		/// </summary>
		private gelbeseiteItem gsItemData = null;

		#region construktor
		public newsDetailView()
		{
		
		}
		#endregion

		/// <summary>
		/// Always true, so sharing is offered for every entry shown by this view.
		/// </summary>
		public override bool CanShare()
		{
			return true;
		}

		protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
		{
			Gem2GoFunktion funktion = data.Funktion;
			// RSS items are requested with rssdetail instead of the given function; the same local
			// later decides whether the full-article link is appended.
			if (data.SourceItem != null && data.SourceItem is newsItem && ((newsItem)data.SourceItem).IsRss == 1) funktion = Gem2GoFunktion.rssdetail;

			// Result blocks until the request finishes. Only a list with exactly one entry builds
			// anything; a null, empty or longer list leaves the view untouched.
			List<jsonNewsListItem> newslist = connection.getDataList<jsonNewsListItem>(funktion.ToString(), new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
			if (newslist != null && newslist.Count == 1)
			{
				//Prüfen ob eine Gelbe Seite mitgliefert wird (Bonuswelt)
				if (Tools.IsBonusWorld && newslist[0].gsonr > 0)
				{
					// The company is looked up by the news entry's gsonr, with the same onrgnr as
					// the news request.
					List<jsonGelbeSeiteListItem> l = connection.getDataList<jsonGelbeSeiteListItem>("bonusweltunternehmen", new KeyValuePair<string, string>("detailonr", newslist[0].gsonr.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
					if (l != null && l.Count == 1)
					{
						gsItemData = new gelbeseiteItem();
						gsItemData.loadFromJson(connection.Gnr, false, l[0]);
					}
				}

				// All view construction happens here on the main thread; the newsItem is created
				// inside the callback from the already fetched JSON.
				Device.BeginInvokeOnMainThread(() => 
				{
					newsItem itemData = new newsItem();
					itemData.loadFromJson(connection.Gnr, false, newslist[0]);

					//1 File Section
					if (!string.IsNullOrEmpty(itemData.Datei)) addActionBarItem(ActionType.File, new FileData() { FileUrl = itemData.Datei, FileSize = itemData.DateiSize, FileBez = itemData.DateiBez, FileExtension = itemData.DateiExtension }, AppResourceTexts.lblFile);

					//2 Image Section
					LoadStartElements(itemData.BildUrl, itemData.Title, null, !hasActionBarItems());

					//3 Share Actions
					addActionsGrid();

					//4 Content Section
					string html = "";
					// Three cases: no external link shows NewsText; a campaign link shows the
					// linked page itself and returns early; any other link shows the preview text
					// plus a link paragraph.
					if (string.IsNullOrEmpty(itemData.ExternalLink))
					{
						if (!string.IsNullOrEmpty(itemData.NewsText)) html = itemData.NewsText;
					}
					else if ((itemData.ExternalLink.Contains("kundenprojekte-extra.campaign-host.example/kampagne/") || itemData.ExternalLink.Contains("kundenprojekte-extra.campaign-mirror.example/kampagne/")))
					{
						// Android gets a plain WebView with a Navigating handler; other platforms
						// get a WebViewRender with an OnNavigateTo handler.
						if (Device.RuntimePlatform == Device.Android)
						{
							WebView webView = new WebView();
							webView.VerticalOptions = LayoutOptions.FillAndExpand;
							webView.HorizontalOptions = LayoutOptions.FillAndExpand;
							webView.Source = itemData.ExternalLink;
							// Assigning Content replaces the page content with the web view.
							Content = webView;

							// Only well-formed absolute URLs are handled, and apart from the
							// campaign URL itself each of them is cancelled after switching. A
							// link to another path on the campaign host opens as htmldetail; a
							// link to another host opens as a web action.
							webView.Navigating += (sender, ev) =>
							{
								if (Uri.IsWellFormedUriString(ev.Url, UriKind.Absolute))
								{
									// The campaign page itself loads in place.
									if (new Uri(ev.Url) == new Uri(itemData.ExternalLink)) return;

									if (new Uri(ev.Url).Host == new Uri(itemData.ExternalLink).Host)
									{
										OnSwitchContent(this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoFunktion.htmldetail, SourceItemData = new htmlLinkItem { Url = ev.Url } });
									}
									else if (new Uri(ev.Url).IsAbsoluteUri)
									{
										OnSwitchContent(this, new ActionLoadEventArgs { TypeOfAction = ActionType.Web, ActionValue = ev.Url });
									}
									// Every other absolute URL is cancelled, so navigation is
									// passed on to the screen switch.
									ev.Cancel = true;
								}
							};
						}
						else
						{
							Logger.Log("htmlDetailView: Load WebView");
							WebViewRender webViewRender = new WebViewRender { AllowLinkKlick = true, NoWebViewResize = true, NoBounces = true, LoadMetaData = true, IsDirectSource = true };
							webViewRender.VerticalOptions = LayoutOptions.FillAndExpand;
							webViewRender.HorizontalOptions = LayoutOptions.FillAndExpand;
							Content = webViewRender;

							// Returns false for null, for the fixed route prefix and for
							// about:blank. It returns true after switching content for the
							// campaign host or any absolute URL, and true for everything else. The
							// host comparison runs before the about:blank check.
							webViewRender.OnNavigateTo += (s, u) =>
							{
								if (u == null || (u.OriginalString != null && u.OriginalString.StartsWith("https://wegfinder.at/route/from"))) return false;

								if (u.Host == new Uri(itemData.ExternalLink).Host)
								{
									OnSwitchContent(this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoFunktion.htmldetail, SourceItemData = new htmlLinkItem { Url = u.OriginalString } });
									return true;
								}

								if (u.ToString().StartsWith("about:blank")) return false;

								if (u.IsAbsoluteUri)
								{
									OnSwitchContent(this, new ActionLoadEventArgs { TypeOfAction = ActionType.Web, ActionValue = u.OriginalString });
									return true;
								}

								return true;
							};
							// Source is set only after the handler is attached, so the handler is
							// already in place when loading starts.
							webViewRender.Source = itemData.ExternalLink;
						}

						// Tracking is repeated here because the return below skips the tracking
						// step at the end of the callback.
						if (itemData.Extrapiwikid > 0)
						{
							// Runs on a background task; any exception is logged and swallowed, so
							// a tracking failure does not affect the page.
							Task.Factory.StartNew(() =>
							{
								try
								{
									if (Tools.piwikTracker != null)
									{
										// For an RSS item this gives "v1?view=rssdetail", followed
										// by whatever getUrlParameter returns.
										string pageViewName = "v1?view=" + funktion.ToString() + getUrlParameter();
										List<string> actions = new List<string>() { itemData.Objekttypbez, itemData.Bezeichnung, itemData.Piwikortname + " Gem2Go" };
										Tools.piwikTracker.trackExtraAction(itemData.Extrapiwikid, pageViewName, actions);
									}
								}
								catch (Exception ex)
								{
									Logger.Log("Tracking not successful: " + ex.ToString());
								}
							});
						}

						// Leaves the callback, so no HTML container, company row or second
						// tracking call is added for campaign links.
						return;
					}
					else
					{
						if (!string.IsNullOrWhiteSpace(itemData.VorschauText)) html = itemData.VorschauText;
						// The link is HTML-encoded so that quotes in the URL cannot end the href
						// attribute early; it is appended after any preview text.
						html += "<p><a href='" + WebUtility.HtmlEncode(itemData.ExternalLink) + "'>" + AppResourceTexts.lblopenexternalinfo + "</a></p>";
					}

					// Only RSS entries that carry a RssLink get the full-article link.
					if (funktion == Gem2GoFunktion.rssdetail && !string.IsNullOrEmpty(itemData.RssLink)) html += "<p><a href='" + WebUtility.HtmlEncode(itemData.RssLink) + "'>" + AppResourceTexts.lblfullarticle + "</a></p>";
					// When no text and no links were collected, no content container is added.
					if (!string.IsNullOrEmpty(html))
					{
						WebViewRender wv = new WebViewRender();
						wv.HtmlBodyContent = html;

						addContainer(ContainerType.FullWidth, wv);
					}

					//5 GS Info Section
					if (Tools.IsBonusWorld && gsItemData != null)
					{
						StackLayout sll = new StackLayout();

						Grid gridUnternehmen = GetUnternehmen(gsItemData);
						TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
						tapGestureRecognizer.Tapped += (s, e) =>
						{
							// The tap opens the company detail with the already loaded gsItemData
							// as its source item.
							OnSwitchContent(s, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoFunktion.bonusweltunternehmensdetail, SourceItemData = gsItemData });
						};

						gridUnternehmen.GestureRecognizers.Add(tapGestureRecognizer);
						gridUnternehmen.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundOdd)));

						sll.Children.Add(gridUnternehmen);
						addContainer(ContainerType.FullWidth, sll, true, true);
					}

					//6 Track Added Content
					if (itemData.Extrapiwikid > 0)
					{
						Task.Factory.StartNew(() =>
						{
							try
							{
								if (Tools.piwikTracker != null)
								{
									string pageViewName = "v1?view=" + funktion.ToString() + getUrlParameter();

									List<string> actions = new List<string>() { itemData.Objekttypbez, itemData.Bezeichnung, itemData.Piwikortname + " Gem2Go" };
									Tools.piwikTracker.trackExtraAction(itemData.Extrapiwikid, pageViewName, actions);
								}
							}
							catch (Exception ex)
							{
								Logger.Log("Tracking not successful: " + ex.ToString());
							}
						});
					}
				});
			}
		}

		/// <summary>
		/// Builds a one-row grid: column 0 holds the image and is 0 wide when there is no photo;
		/// column 1 holds the vertically centred title.
		/// </summary>
		private Grid GetUnternehmen(gelbeseiteItem gsItemData)
		{
			bool ShowImage = !string.IsNullOrEmpty(gsItemData.Foto);

			Grid grid = new Grid
			{
				ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = (ShowImage ? LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing) : 0) }, new ColumnDefinition() },
				RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) } },
				Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0)
			};
			grid.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundOdd)));

			TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItemWorlds);
			View vImg = null;

			if (ShowImage)
			{
				CachedImageFF img = new CachedImageFF();
				img.Aspect = Aspect.AspectFill;
				LayoutSettings.setLayoutImage(img, LayoutSettings.LayoutImage.ListImageWithCorners);
				img.HeightRequest = img.HeightRequest - 1;

				// The shimmer has the image's size and sits under it in the same AbsoluteLayout,
				// acting as a placeholder until the image has loaded.
				SfShimmer shimmer = new SfShimmer();
				Grid customContent = new Grid
				{
					ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star } },
					RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = GridLength.Star } }
				};
				BoxView w = new BoxView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
				w.SetBinding(BoxView.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundOdd)));

				customContent.Children.Add(w, 0, 0);
				shimmer.CustomView = customContent;
				shimmer.SetBinding(SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorWhite)));
				shimmer.SetBinding(SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundOdd)));
				shimmer.WidthRequest = img.WidthRequest;
				shimmer.HeightRequest = img.HeightRequest;

				AbsoluteLayout layout = new AbsoluteLayout();
				layout.Children.Add(shimmer);
				layout.Children.Add(img);

				// Keeps the image alt text in step with the title. The handler is attached before
				// the title text is set further down, so that assignment fills the alt text. On
				// iOS the prefix is empty, giving a leading space plus the title.
				lblTitle.PropertyChanged += (sender, ev) =>
				{
					if (ev.PropertyName == Label.TextProperty.PropertyName)
					{
						img.AltText = (Device.RuntimePlatform != Device.iOS ? AppResourceTexts.sprbildfor : "") + " " + lblTitle.Text;
					}
				};

				// AfterLoading may arrive off the main thread, so hiding the shimmer is marshalled
				// back onto it.
				img.AfterLoading += (sender, ev) => { Device.BeginInvokeOnMainThread(() => { shimmer.IsActive = false; shimmer.IsVisible = false; }); };
				shimmer.IsActive = shimmer.IsVisible = ShowImage;
				// The photo is requested resized to ezf's preferred width and height.
				img.UrlSource = ezf.getResizedImageUrl(gsItemData.Foto, ezf.PreferedWidth, ezf.PreferedHeight);
				img.IsVisible = ShowImage;

				Xamarin.Forms.PancakeView.PancakeView pnView = new Xamarin.Forms.PancakeView.PancakeView
				{
					Border = new Xamarin.Forms.PancakeView.Border { Color = Color.Transparent, Thickness = 0 },
					CornerRadius = 5 * LayoutSettings.reduzeFaktor,
					Padding = 0,
					Content = layout,
					HasShadow = false,
					IsClippedToBounds = true
				};

				vImg = pnView;
			}

			if (vImg != null)
			{
				// The image is placed at x 0 and vertically centred, because only the Y value is
				// proportional (0.5).
				AbsoluteLayout.SetLayoutBounds(vImg, new Rectangle(0.0, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
				AbsoluteLayout.SetLayoutFlags(vImg, AbsoluteLayoutFlags.YProportional);
				grid.Children.Add(new AbsoluteLayout { Children = { vImg } }, 0, 0);
			}

			////TExt
			StackLayout sl = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand };
			lblTitle.Text = gsItemData.Title;
			sl.Children.Add(lblTitle);
			grid.Children.Add(sl, 1, 0);

			AddArrowToList(grid);
			return grid;
		}
	}
}
