/*
 * Builds a photo gallery detail page, with a shortened HTML description and a two-column grid of
 * tappable thumbnails. loadDetailData runs off the UI thread: it fetches the items, records each
 * in itemData and queues the tile building on the main thread. It waits only for the first queued
 * block, which also builds the description and the container, before going on. Only the tiles in
 * the first screenful get a URL at once, and ScrollView_Scrolled fills in the rest as they scroll
 * into view. It relies on itemData and fotoContainer.Children keeping the same order.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Gem2Go.Api.TalberexMobileApi;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Gem2Go.Contracts;
using Newtonsoft.Json.Linq;
using Syncfusion.XForms.Shimmer;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Shapes;

namespace Gem2Go.views
{
	public class fotogalerieDetailView : MasterDetailView
	{
		/// <summary>
		/// Filled on the loading thread in the same order as the tiles in fotoContainer, so index i
		/// refers to the same photo in both.
		/// </summary>
		List<fotogalerieItem> itemData;

		StackLayout slDescription;
		TextLabel lblDescription;
		FlexLayout fotoContainer;

		public fotogalerieDetailView() : base()
		{
			itemData = new List<fotogalerieItem>();

			scrollView.Scrolled += ScrollView_Scrolled;
		}

		public override bool CanShare()
		{
			return true;
		}

		protected override void DoSwitchContent(object sender, EventArgs e)
		{
			// Only taps open the fullscreen view, passing the tapped item and the whole list so
			// the viewer can move through the gallery.
			if (e is TappedEventArgs)
			{
				OnSwitchContent(
					sender,
					new LoadContentFotogalerieEventArgs()
					{
						Target = LoadContentEventArgs.SwitchTarget.FullscreenFotoView,
						SourceItemData = (itemBase)((TappedEventArgs)e).Parameter,
						GalerieItems = itemData,
						ShowFotoBez=true
					}
				);
			}
		}

		protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
		{
			// Blocks on .Result, so the request completes before any item is handled; a null list
			// leaves the page empty.
			List<jsonFotogalerieListItem> list = connection.getDataList<jsonFotogalerieListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;

			if (list != null)
			{
				bool firstItemProcessed = false;
				WebViewRender vebView = null;
				AutoResetEvent firstItemBlocking = null;
				foreach (jsonFotogalerieListItem item in list)
				{
					// Items missing either the thumbnail or the full photo are skipped entirely
					// and never reach itemData.
					if (!string.IsNullOrEmpty(item.thumbnail) && !string.IsNullOrEmpty(item.foto))
					{
						fotogalerieItem fotogalerieItemToAdd = new fotogalerieItem();
						fotogalerieItemToAdd.loadFromJson(connection.Gnr, false, item);
						itemData.Add(fotogalerieItemToAdd);

						// Only the first accepted item gets a wait handle, which marks the queued
						// block that must also build the shared layout.
						if (firstItemProcessed == false)
						{
							firstItemBlocking = new AutoResetEvent(false);
						}

                            //auf dem Thread ausführen, der auch die Controls erstellt
							Device.BeginInvokeOnMainThread(() =>
							{
								// Both closures capture the same firstItemBlocking variable, and
								// the loading thread sets it to null after the first block, so
								// later blocks skip this branch while fotoContainer exists.
								if (this.fotoContainer == null || firstItemBlocking != null)
								{
									this.fotoContainer = new FlexLayout
									{
										AlignItems = FlexAlignItems.Start,
										AlignContent = FlexAlignContent.Start,
										Direction = FlexDirection.Row,
										FlowDirection = FlowDirection.LeftToRight,
										JustifyContent = FlexJustify.SpaceEvenly,
										Wrap = FlexWrap.Wrap,
										HorizontalOptions = LayoutOptions.StartAndExpand
									};

									this.lblDescription = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
									this.lblDescription.LineBreakMode = LineBreakMode.WordWrap;
									this.lblDescription.HorizontalTextAlignment = TextAlignment.Start;

									TextLabel lblDescriptionMore = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
									lblDescriptionMore.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorAction)));
									lblDescriptionMore.HorizontalTextAlignment = TextAlignment.Start;

									vebView = new WebViewRender(false, false, true)
									{
										IsVisible = false,
										AllowLinkKlick = true
									};
									// Returns false only for about:blank. Every other URL returns
									// true, either after being sent elsewhere or with no action
									// for unknown schemes.
									vebView.OnNavigateTo += delegate (object s, Uri u) {

										string url = u.ToString();

										//interner Link
										if (url.StartsWith("gem2go://"))
										{
											OnSwitchContent(this, new LoadContentByUrlEventArgs()
											{
												Url = url
											});
											Logger.Log("intern Link: " + url);

											return true;
										}
										else if (url.StartsWith("http") || url.StartsWith("mailto:") || url.StartsWith("tel"))
										{
											// Links to the image handlers open the fullscreen
											// photo view with an item holding just that URL,
											// instead of an external browser.
											if (url.ToLower().Contains("getimage.ashx") || url.ToLower().Contains("getremoteimage.ashx"))
											{
												OnSwitchContent(this, new LoadContentEventArgs()
												{
													Target = LoadContentEventArgs.SwitchTarget.FullscreenFotoView,
													SourceItemData = new fotogalerieItem()
													{
														Foto = url
													}
												});
											}
											else
											{
												OnSwitchContent(this, new ActionLoadEventArgs()
												{
													TypeOfAction = ActionType.Web,
													ActionValue = url
												});
											}
											return true;
										}
										else if (url != "about:blank")
										{
											return true;
										}

										return false;
									};

									// The title and the description both come from the first item,
									// so the gallery fields are read from it alone.
									LoadStartElements(null, fotogalerieItemToAdd.GalleryBez);

									slDescription = new StackLayout();
									StackLayout wrapperView = new StackLayout() { Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0) };

									wrapperView.Children.Add(this.lblDescription);
									slDescription.Children.Add(wrapperView);
									slDescription.Children.Add(vebView);

									addContainer(ContainerType.FullWidth, this.slDescription);
									addContainer(ContainerType.FullWidth, this.fotoContainer);

									String plainTextSummaryHtml = fotogalerieItemToAdd.GalleryText;
									bool cutText = false;

									// Strips tags, decodes entities and collapses whitespace, so
									// that the label shows plain text of at most 100 characters.
									plainTextSummaryHtml = Regex.Replace(plainTextSummaryHtml, "<[^>]+>", "");
									plainTextSummaryHtml = WebUtility.HtmlDecode(plainTextSummaryHtml);
									plainTextSummaryHtml = Regex.Replace(plainTextSummaryHtml, @"[\s]+", " ");

									plainTextSummaryHtml = plainTextSummaryHtml.Substring(0, Math.Min(100, plainTextSummaryHtml.Length));
									// Exactly 100 characters counts as cut even when the text was
									// no longer. For example, with the last space at index 94 the
									// label gets the first 95 characters plus "...", and with no
									// separator it gets only "...".
									if (cutText = (plainTextSummaryHtml.Length == 100))
									{
										plainTextSummaryHtml = plainTextSummaryHtml.Substring(0, plainTextSummaryHtml.LastIndexOfAny(new char[] { ' ', '!', '.', '?', '-' }) + 1) + "...";
									}
									lblDescription.Text = plainTextSummaryHtml;
									if (cutText)
									{
										wrapperView.Children.Add(lblDescriptionMore);

										lblDescriptionMore.CustomFont = TextLabel.FontStyle.OpenSansBold;
										lblDescriptionMore.Text = AppResourceTexts.lblMehr;

										TapGestureRecognizer tgrMore = new TapGestureRecognizer()
										{
											CommandParameter = fotogalerieItemToAdd.GalleryText
										};
										// The full HTML travels as the CommandParameter. The tap
										// hides both labels and shows it in the web view instead.
										tgrMore.Tapped += (sender, e) =>
										{
											lblDescription.IsVisible = false;
											lblDescriptionMore.IsVisible = false;

											vebView.IsVisible = true;
											vebView.HtmlBodyContent = (string)((TappedEventArgs)e).Parameter;
										};

										lblDescription.GestureRecognizers.Add(tgrMore);
										lblDescriptionMore.GestureRecognizers.Add(tgrMore);
									}
								}

							TapGestureRecognizer tgr = new TapGestureRecognizer()
							{
								CommandParameter = fotogalerieItemToAdd
							};
							tgr.Tapped += (sender, e) =>
							{
								DoSwitchContent(sender, e);
							};

							AbsoluteLayout view = new AbsoluteLayout() { Padding = new Thickness(1, 1, 1, 1) };
							CachedImageFF image = new CachedImageFF();
							image.GestureRecognizers.Add(tgr);
							// Half the container width minus 2 fits two tiles per row, given the
							// 1-unit padding on each side of every tile.
							image.WidthRequest = image.HeightRequest=LayoutSettings.appContainerWidth / 2 - 2;

							SfShimmer shimmer = new SfShimmer();
							Grid customView = new Grid()
							{
								ColumnDefinitions = new ColumnDefinitionCollection
								{
									new ColumnDefinition { Width = GridLength.Star }
								},
								RowDefinitions = new RowDefinitionCollection
								{
									new RowDefinition { Height = GridLength.Star }
								}
							};

							BoxView background = new BoxView()
							{
								HorizontalOptions = LayoutOptions.FillAndExpand,
								VerticalOptions = LayoutOptions.FillAndExpand,
							};
							// The parity of containerBlocks.Count picks the same theme color for
							// the background and the shimmer base, so the placeholder matches the
							// tile.
							background.SetBinding(BoxView.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(this.containerBlocks.Count % 2 == 1 ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));
							customView.Children.Add(background, 0, 0);

							shimmer.CustomView = customView;
							shimmer.SetBinding(SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorWhite)));
							shimmer.SetBinding(SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(this.containerBlocks.Count % 2 == 1 ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));
							shimmer.WidthRequest = image.WidthRequest;
							shimmer.HeightRequest = image.HeightRequest;

							// The event may arrive off the UI thread, so hiding the shimmer is
							// marshalled back to the main thread.
							image.AfterLoading += (object sender, EventArgs ev) =>
												{
													Device.BeginInvokeOnMainThread(() => {
														shimmer.IsActive = false;
														shimmer.IsVisible = false;
													});
												};
							image.Aspect = Aspect.AspectFill;
							// The shimmer must stay child 0 and the image child 1, because
							// ScrollView_Scrolled reads the image as Children[1].
							view.Children.Add(shimmer);
							view.Children.Add(image);

							// Converts the tile size to device pixels for the resize request, e.g.
							// 198 units at density 2 gives 396.
							int width = (int)(image.WidthRequest * LayoutSettings.appDisplayDensity);

							//erspte x Bilder sofort laden, darüber laden wenn die Bilder im sichbaren Bereicht sind
							if (LayoutSettings.appContainerHeight / (LayoutSettings.appContainerWidth / 2) > fotoContainer.Children.Count / 2)
							{
								image.UrlSource = fotogalerieItemToAdd.getResizedImageUrl(fotogalerieItemToAdd.Thumbnail, width, width);
								image.AltText = fotogalerieItemToAdd.AltBez;
							}

							// Setting the order to the current child count keeps the tiles in the
							// order they were added.
							FlexLayout.SetOrder(view, this.fotoContainer.Children.Count);
							this.fotoContainer.Children.Add(view);

							//nach dem ersten Eintrag, das laden der Bilder für diese View starten; danach die Lösung funktioniert wie eine Warteschlange
							if (firstItemBlocking != null)
								firstItemBlocking.Set();
						});

						//das laden des ersten Bildes muss finished sein, sonst gibt es Fehler beim layout
						if (firstItemProcessed == false && firstItemBlocking != null)
						{
							// The loading thread waits here until the main thread has built the
							// layout and the first tile, then clears the handle so later items are
							// not blocked.
							firstItemBlocking.WaitOne();
							firstItemBlocking = null;

							firstItemProcessed = true;
						}
					}
				}
			}
		}

		private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
		{
			if (fotoContainer == null)
				return;
			// The bottom edge of the viewport, measured in the scroll content. For example,
			// ScrollY 600, container top 200 and height 800 give 1600.
			int bottom = (int)(e.ScrollY + fotoContainer.Bounds.Top + LayoutSettings.appContainerHeight);
			int size = (int)((LayoutSettings.appContainerWidth / 2 - 2) * LayoutSettings.appDisplayDensity);

			// The number of tile rows down to that edge. With a container width of 400, 1600 / 200
			// gives 8 rows, so indices 0 to 15 are checked.
			int letzteVisible = (int)Math.Ceiling(bottom / (LayoutSettings.appContainerWidth / 2));

			for (int i = 0; i < letzteVisible * 2; i++)
			{
				if (i < this.fotoContainer.Children.Count)
				{
					// Only tiles still without a URL are filled. These use the full photo resized
					// to the tile size, not the thumbnail that the eager path uses.
					if (string.IsNullOrEmpty(((CachedImageFF)((AbsoluteLayout)this.fotoContainer.Children[i]).Children[1]).UrlSource) == true)
					{
						((CachedImageFF)((AbsoluteLayout)this.fotoContainer.Children[i]).Children[1]).UrlSource = this.itemData[i].getResizedImageUrl(this.itemData[i].Foto, size, size);
					}
				}
			}
		}

		/// <summary>
		/// Carries the item list to the fullscreen view together with the display flags.
		/// </summary>
		public class LoadContentFotogalerieEventArgs : LoadContentEventArgs
		{
			public	List<fotogalerieItem> GalerieItems { set; get; }
			public bool IsIdleTimerSlideshow { set; get; }
			public	bool ShowFotoBez { set; get; }
		}
	}
}
