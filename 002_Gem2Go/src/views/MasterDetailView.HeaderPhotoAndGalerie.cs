using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Svg.Forms;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Gem2Go.Contracts;
using MvvmHelpers;
using Newtonsoft.Json;
using Syncfusion.XForms.Chat;
using Syncfusion.XForms.Shimmer;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using ZXing.Net.Mobile.Forms;

namespace Gem2Go.views
{
	#region Grid_Header_Photo

	public abstract partial class MasterDetailView : ViewContainer

	{

#if false // other version of LayoutSettings/App/CachedImageFF (LayoutDistance, LayoutOrientation, ItemCachedImageType), unreferenced
		#region header photo

		protected Grid getHeaderPhoto(string headerImage, CachedImageFF.ItemCachedImageType itemCachedImageType)
		{
			var backBoxAspect = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.detailKachelHeroImageHeight);

			if (itemCachedImageType == CachedImageFF.ItemCachedImageType.original)
			{
				// Original images use a wide 0.25 ratio only on a tablet in landscape, and the
				// configured 1:1 value everywhere else.
				backBoxAspect = (App.displayOrientation == LayoutSettings.LayoutOrientation.LandscapeLeft || App.displayOrientation == LayoutSettings.LayoutOrientation.LandscapeRight) && App.FormFactor == App.DeviceFormFactor.Tablett
					? 0.25
					: LayoutSettings.layoutOriginalImageAspect1To1OnMobile;
			}


			// the main grid with its columns and rows
			Grid headerPhoto = new Grid
			{
				ColumnDefinitions = {new ColumnDefinition {Width = GridLength.Star}},
				RowDefinitions =
				{
					new RowDefinition
					{
						Height = new GridLength(backBoxAspect, GridUnitType.Star)
					}
				}
			};

			CachedImageFF imgStart = new CachedImageFF
			{
				HeightRequest = 0,
				WidthRequest = 0
			};
			AutomationProperties.SetIsInAccessibleTree(imgStart, false);
			// Originals are fitted to avoid cropping; other types fill and may be cropped.
			var imgAspect = itemCachedImageType == CachedImageFF.ItemCachedImageType.original ? Aspect.AspectFit : Aspect.AspectFill;

			var shimmer = new SfShimmer();

			var grid = new Grid() { ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } }, RowDefinitions = { new RowDefinition { Height = GridLength.Star } } };
			var box = new BoxView() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
			box.SetBinding(BoxView.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorLightGray"));
			grid.Children.Add(box);
			shimmer.CustomView = grid;
			shimmer.SetBinding(SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
			shimmer.SetBinding(SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorLightGray"));

			// The shimmer takes the image's requested size, which is 0x0 here, so both rely on the
			// surrounding layout for their size.
			shimmer.WidthRequest = imgStart.WidthRequest;
			shimmer.HeightRequest = imgStart.HeightRequest;

			string AltText = null;
			AbsoluteLayout alImage = new AbsoluteLayout();
			alImage.Children.Add(shimmer);
			StackLayout stl = new StackLayout();
			stl.Children.Add(imgStart);
			AbsoluteLayout.SetLayoutFlags(stl, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(stl, new Rectangle(0, 0, 1, 1));
			alImage.Children.Add(stl);
			TextLabel lblFotoCopyRight = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFotoOverlay);

			lblFotoCopyRight.VerticalOptions = LayoutOptions.FillAndExpand;
			lblFotoCopyRight.HorizontalOptions = LayoutOptions.EndAndExpand;
			lblFotoCopyRight.IsVisible = false;
			lblFotoCopyRight.BackgroundColor = Color.Black;

			var layoutCopyright = new StackLayout();
			layoutCopyright.VerticalOptions = LayoutOptions.End;
			layoutCopyright.Opacity = 0.5;
			layoutCopyright.Children.Add(lblFotoCopyRight);
			AbsoluteLayout.SetLayoutBounds(layoutCopyright, new Rectangle(0, 1, 1, 1));
			AbsoluteLayout.SetLayoutFlags(layoutCopyright, AbsoluteLayoutFlags.All);

			var frameCopyright = new PancakeView
			{
				Border = new Border { Thickness = 0, Color = Color.Transparent },
				CornerRadius = new CornerRadius(0, 0, 0, (10.0 * LayoutSettings.reduzeFaktor)),
				Padding = 0,
				Content = layoutCopyright,
				HasShadow = false,
				IsClippedToBounds = true
			};


			AbsoluteLayout.SetLayoutBounds(frameCopyright, new Rectangle(0, 1, 1, 1));
			AbsoluteLayout.SetLayoutFlags(frameCopyright, AbsoluteLayoutFlags.All);
			alImage.Children.Add(frameCopyright);

			var frameImage = new PancakeView
			{
				Border = new Border { Thickness = 0, Color = Color.Transparent },
				CornerRadius = (10.0 * LayoutSettings.reduzeFaktor),
				Padding = 0,
				Content = alImage,
				HasShadow = false,
				IsClippedToBounds = true
			};
			// Inner views are hidden from screen readers so that only headerPhoto, enabled at the
			// end, is announced as a single element.
			AutomationProperties.SetIsInAccessibleTree(frameImage, false);


			var layout = new StackLayout() { Spacing = 0 };
			layout.Children.Add(frameImage);
			AutomationProperties.SetIsInAccessibleTree(layout, false);
			imgStart.Aspect = imgAspect;
			// The shimmer sits underneath the image in the same AbsoluteLayout; it is turned off
			// once loading finishes, and its handler may run off the UI thread.
			imgStart.AfterLoading += delegate (object sender, EventArgs ev)
			{
				// the image has been loaded, hide the shimmer

				Device.BeginInvokeOnMainThread(() =>
				{
					shimmer.IsActive = false;
					shimmer.IsVisible = false;
				});
			};

			if (!string.IsNullOrEmpty(headerImage) && headerImage.ToLower().Contains("getimage"))
			{
				Task.Factory.StartNew(async () =>
				{
					var fotoInfo = await connection.getDataList<jsonFotoInfo>("fotoinfo",
						new System.Collections.Generic.KeyValuePair<string, string>("fotourl", System.Uri.EscapeDataString(headerImage)));

					// The fetch runs on a background task, so UI updates must go back to the main
					// thread.
					Device.BeginInvokeOnMainThread(() =>
					{
						// An empty or failed result leaves the label hidden and the alt text
						// unset, but the layout is still refreshed.
						if (fotoInfo != null && fotoInfo.Any())
						{

							if (lblFotoCopyRight != null &&
								!string.IsNullOrEmpty(fotoInfo[0].copyright))
							{
								lblFotoCopyRight.Text = " © ";
								lblFotoCopyRight.IsVisible = true;
							}

							if (!string.IsNullOrEmpty(fotoInfo[0].altbez))
							{
								imgStart.AltText = fotoInfo[0].altbez + ". " + AppResourceTexts.sprclicktoopen;
								// Captured by the tap handler below; it stays null until this
								// callback runs, so an early tap falls back to imgStart.AltText.
								AltText = fotoInfo[0].altbez;
							}
						}
						alImage.ForceLayout();
					});
				});
			}
			imgStart.SetBinding(CachedImageFF.CacheUrlSource, "Foto");
			headerPhoto.Children.Add(layout, 0, 0);


			TapGestureRecognizer tap = new TapGestureRecognizer();
			tap.Tapped += (sender, ev) =>
			{
				if (imgStart != null)
				{
					OnSwitchContent(sender, new LoadContentEventArgs
					{
						Target = LoadContentEventArgs.SwitchTarget.FullscreenFotoView,
						SourceItemData = new fotogalerieItem { Foto = headerImage, AltBez = !string.IsNullOrEmpty(AltText) ? AltText : imgStart.AltText }
					});
				}
			};
			headerPhoto.GestureRecognizers.Add(tap);
			headerPhoto.SetBinding(TapGestureRecognizer.CommandParameterProperty,
				new Binding("Item"));


			AutomationProperties.SetIsInAccessibleTree(headerPhoto, true);
			return headerPhoto;
		}
		#endregion
		#region galerieBilder

		/// <summary>
		/// Builds a horizontally scrolling grid of at most two lines of five thumbnails; width and
		/// height are passed to the converter that sizes the images.
		/// </summary>
		protected StackLayout getGalerie(string headerTitle, List<fotogalerieItem> fotos, int width = 0, int height = 0)
		{
			// PreferedWidth and PreferedHeight from this converter size every column, row and
			// image.
			var isvc = new ImageSourceValueConverter(width, height, true);
			var rowSpacing = LayoutSettings.getLayoutDistance(LayoutSettings.LayoutDistance.GridElementHorizontalSmallSpacing);
			var grid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition {Width = new GridLength(isvc.PreferedWidth)},
					new ColumnDefinition {Width = new GridLength(rowSpacing)},
					new ColumnDefinition {Width = new GridLength(isvc.PreferedWidth)},
					new ColumnDefinition {Width = new GridLength(rowSpacing)},
					new ColumnDefinition {Width = new GridLength(isvc.PreferedWidth)},
					new ColumnDefinition {Width = new GridLength(rowSpacing)},
					new ColumnDefinition {Width = new GridLength(isvc.PreferedWidth)},
					new ColumnDefinition {Width = new GridLength(rowSpacing)},
					new ColumnDefinition {Width = new GridLength(isvc.PreferedWidth)},
					new ColumnDefinition {Width = new GridLength(rowSpacing)}

				}
			};
			AutomationProperties.SetIsInAccessibleTree(grid, false);
			//die anzahl der row ermitteln, max 2 zeilen 

			int anzrow = 1 + (fotos.Count / 5);
			if (anzrow >2)
			{
				anzrow = 2;
			}

			for (int i = 0; i < anzrow; i++)
			{
				grid.RowDefinitions.Add(new RowDefinition
				{
					Height = isvc.PreferedHeight
				});
			}
			// With two lines, a third spacer row is added whose height depends on idiom and
			// orientation.
			if (anzrow == 2)
			{
				grid.RowDefinitions.Add(new RowDefinition
				{
					Height = Device.Idiom == TargetIdiom.Tablet ? new GridLength(10) :(App.displayOrientation == LayoutSettings.LayoutOrientation.LandscapeLeft || App.displayOrientation == LayoutSettings.LayoutOrientation.LandscapeRight)
					? new GridLength(20) :(LayoutSettings.getLayoutDistance(LayoutSettings.LayoutDistance.GridElementHorizontalBigSpacing))
				});
			}

			int rownr = 0;
			int colnr = 0;


			foreach (fotogalerieItem thisFoto in fotos)
			{

				if (colnr == 0)
				{
					rownr = rownr + 1;
				}

				colnr = colnr + 1;


				var itemRow = new Grid
				{
					ColumnDefinitions =
					{
						new ColumnDefinition {Width = GridLength.Star}
					},
					RowDefinitions =
					{
						new RowDefinition
						{
							Height = GridLength.Star
						}
					}
				};
			
				itemRow.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) * 0.2, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) * 0.2, 0);



				CachedImageFF img = new CachedImageFF();
				img.HeightRequest = isvc.PreferedHeight;
				img.WidthRequest = isvc.PreferedWidth;
				img.Aspect = Aspect.AspectFit;
				AutomationProperties.SetIsInAccessibleTree(img, false);

				var shimmer = new SfShimmer();

				var shimmerGrid = new Grid() { ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } }, RowDefinitions = { new RowDefinition { Height = GridLength.Star } } };
				var box = new BoxView() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
				// The even or odd colour depends on the total photo count, not on the item's
				// position, so all placeholders in one gallery share a colour.
				box.SetBinding(BoxView.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(fotos.Count % 2 == 0 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
				shimmerGrid.Children.Add(box);
				shimmer.CustomView = shimmerGrid;
				shimmer.SetBinding(SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
				shimmer.SetBinding(SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(fotos.Count % 2 == 0 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));



				shimmer.WidthRequest = img.WidthRequest;
				shimmer.HeightRequest = img.HeightRequest;
				string AltText = null;
				AbsoluteLayout alImage = new AbsoluteLayout();
				alImage.Children.Add(shimmer);
				StackLayout stl = new StackLayout();
				stl.Children.Add(img);
				AbsoluteLayout.SetLayoutFlags(stl, AbsoluteLayoutFlags.All);
				AbsoluteLayout.SetLayoutBounds(stl, new Rectangle(0, 0, 1, 1));
				alImage.Children.Add(stl);
				TextLabel lblFotoCopyRight = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFotoOverlay);

				lblFotoCopyRight.VerticalOptions = LayoutOptions.FillAndExpand;
				lblFotoCopyRight.HorizontalOptions = LayoutOptions.EndAndExpand;
				lblFotoCopyRight.IsVisible = false;
				lblFotoCopyRight.BackgroundColor = Color.Black;

				var layoutCopyright = new StackLayout();
				layoutCopyright.VerticalOptions = LayoutOptions.End;
				layoutCopyright.Opacity = 0.5;
				layoutCopyright.Children.Add(lblFotoCopyRight);
				AbsoluteLayout.SetLayoutBounds(layoutCopyright, new Rectangle(0, 1, 1, 1));
				AbsoluteLayout.SetLayoutFlags(layoutCopyright, AbsoluteLayoutFlags.All);

				var frameCopyright = new PancakeView
				{
					Border = new Border {Thickness = 0, Color = Color.Transparent},
					CornerRadius = new CornerRadius(0, 0, 0, (10.0 * LayoutSettings.reduzeFaktor)),
					Padding = 0,
					Content = layoutCopyright,
					HasShadow = false,
					IsClippedToBounds = true
				};

				AbsoluteLayout.SetLayoutBounds(frameCopyright, new Rectangle(0, 1, 1, 1));
				AbsoluteLayout.SetLayoutFlags(frameCopyright, AbsoluteLayoutFlags.All);
				alImage.Children.Add(frameCopyright);

				var frameImage = new PancakeView
				{
					Border = new Border { Thickness = 0, Color = Color.Transparent },
					CornerRadius = (10.0 * LayoutSettings.reduzeFaktor),
					Padding = 0,
					Content = alImage,
					HasShadow = false,
					IsClippedToBounds = true
				};
				AutomationProperties.SetIsInAccessibleTree(frameImage, false);


				img.AfterLoading += delegate (object sender, EventArgs ev)
				{
					// the image has been loaded, hide the shimmer

					Device.BeginInvokeOnMainThread(() =>
					{
						shimmer.IsActive = false;
						shimmer.IsVisible = false;
					});

					// Photo info is requested only for image URLs containing "getimage", in any
					// case, and only after the image has loaded, so it uses the resolved
					// UrlSource.
					if (!string.IsNullOrEmpty(img.UrlSource) && img.UrlSource.ToLower().Contains("getimage"))
					{
						Task.Factory.StartNew(async () =>
						{
							// The URL is escaped because it travels as a single query value.
							var fotoInfo = await connection.getDataList<jsonFotoInfo>("fotoinfo",
								new System.Collections.Generic.KeyValuePair<string, string>("fotourl",
									System.Uri.EscapeDataString(img.UrlSource)));

							// The request runs on a background task, so label, name and layout
							// changes are marshalled back to the UI thread.
							Device.BeginInvokeOnMainThread(() =>
							{
								if (fotoInfo != null && fotoInfo.Any())
								{
									if (lblFotoCopyRight != null &&
										!string.IsNullOrEmpty(fotoInfo[0].copyright))
									{
										lblFotoCopyRight.Text = " © ";
										lblFotoCopyRight.IsVisible = true;
									}

									if (!string.IsNullOrEmpty(fotoInfo[0].altbez))
									{
										// The name goes on itemRow, the element kept in the
										// accessibility tree, rather than on the image, which is
										// excluded.
										AutomationProperties.SetName(itemRow,
											fotoInfo[0].altbez + ". " + AppResourceTexts.sprclicktoopen);
										// AltText is kept per item, but the gallery tap handler
										// doesn't read it; the tapped item comes from the binding
										// parameter.
										AltText = fotoInfo[0].altbez;
									}
								}

								alImage.ForceLayout();
							});
						});
					}
				};

				// This is the screen-reader name used until the photo info arrives; the info
				// handler below replaces it with the server description when one exists.
				AutomationProperties.SetName(itemRow, (Device.RuntimePlatform != "iOS" ? (AppResourceTexts.sprbildfor + " ") : "") + " " + headerTitle + ". " + AppResourceTexts.sprclicktoopen);

				var layout = new StackLayout() {Spacing = 0};
				AutomationProperties.SetIsInAccessibleTree(layout, false);
				layout.Children.Add(frameImage);

				img.SetBinding(CachedImageFF.CacheUrlSource, "Foto", converter: isvc);
				itemRow.Children.Add(layout, 0, 0);

				TapGestureRecognizer tap = new TapGestureRecognizer();
				tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Item");
				tap.Tapped += (sender, ev) =>
				{
					if (img != null)
					{
						// The whole photo list is passed along so the full-screen view can page
						// through the gallery starting at the tapped item.
						OnSwitchContent(sender, new LoadBigPhotoGalerieEventArgs
						{
							Target = LoadContentEventArgs.SwitchTarget.FullscreenFotoView,
							SourceItemData = (itemBase)((Xamarin.Forms.TappedEventArgs)ev).Parameter,
							GalerieItems = fotos,
							ShowFotoBez = true,
							isBigPhoto = true
						});
					}
				};
				itemRow.GestureRecognizers.Add(tap);
				AutomationProperties.SetIsInAccessibleTree(itemRow, true);
				// Within each line of five, every item sits two grid units after the previous one,
				// so the spacer definitions stay between photos; rownr and colnr are 1-based,
				// hence the minus one.
				grid.Children.Add(itemRow, 2 * (colnr - 1), rownr - 1);
				// With two lines, the first line's items span both photo rows.
				if (anzrow == 2 && rownr == 1)
				{
					Grid.SetRowSpan(itemRow, 2);
				}

				// Five photos per line; resetting colnr makes the next item start a new line.
				if (colnr == 5)
				{
					colnr = 0;
				}
			}

			// Width of rownr photo slots plus one slot-sized gap between each; for example three
			// lines give five slot widths. It is applied only when narrower than the display, so
			// short galleries don't stretch the scroller.
			var w = isvc.PreferedWidth * rownr + isvc.PreferedWidth * (rownr-1);

			var slidercontainer = new StackLayout()
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					grid
				},
				Orientation = StackOrientation.Horizontal
			};
			AutomationProperties.SetIsInAccessibleTree(slidercontainer, true);

			if (w < App.DisplaySize.Width)
			{
				slidercontainer.WidthRequest = w;
			}


			var bigslidercontainer = new ScrollView
			{

				HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
				Orientation = ScrollOrientation.Horizontal,
				Margin = new Thickness(0, LayoutSettings.getLayoutDistance(LayoutSettings.LayoutDistance.GridElementSmallSpacing), 0, 0),
				Content = slidercontainer
			};
			AutomationProperties.SetIsInAccessibleTree(bigslidercontainer, true);

			var layoutimages = new StackLayout()
			{
				Padding = new Thickness(LayoutSettings.getLayoutDistance(LayoutSettings.LayoutDistance.GridSectionLeft), 0, LayoutSettings.getLayoutDistance(LayoutSettings.LayoutDistance.GridSectionRight), 0),
				Children =
				{
					bigslidercontainer
				}
			};
			AutomationProperties.SetIsInAccessibleTree(layoutimages, false);
			

			return layoutimages;
		}

		#endregion
#endif
	}

	#endregion

}
