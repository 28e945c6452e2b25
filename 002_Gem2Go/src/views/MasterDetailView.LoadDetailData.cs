/*
 * Builds the top of a detail page and then loads its body in the background. LoadStartElements
 * adds title and subtitle labels plus a header image or photo carousel through AddHeaderBild.
 * LoadDetailData stores the connection and loader data, clears old content on reload, and runs
 * loadDetailData on a background task. Back on the main thread it treats an empty page as a
 * failure, adds a share action and updates the filter badge, then raises OnContentLoaded. The
 * header image's metadata lookup uses the stored connection. ReloadDetailData replays the last
 * load, and Animation moves an image in a self-scheduling loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Syncfusion.XForms.Shimmer;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public abstract partial class MasterDetailView : ViewContainer
    {
        /// <summary>
        /// The title is kept for tracking whenever it is non-empty, but becomes the page title only
        /// when addTitle is set. ShowHeader suppresses only the title label; a non-empty subtitle
        /// is still added. The image goes above the text block outside bonus mode and below it in
        /// bonus mode, and only the bonus call passes fotos on for a carousel.
        /// </summary>
        public void LoadStartElements(string headerImage, string headerTitle, string headerSubTitle = null, bool coloredBackground=false, bool headerSubTitleLineWrap=false, bool ShowHeader=true, bool addTitle=false, List<fotogalerieItem> fotos=null)
        {
            if (!string.IsNullOrEmpty(headerTitle))
            {
                _trackingTitle = headerTitle;
                if (addTitle)
                {
                    _pageTitle = headerTitle;
                }
            }
            StackLayout header = new StackLayout() { Spacing = 0, VerticalOptions = LayoutOptions.Center };
            // Bonus mode binds the header background to the theme, so it follows theme changes,
            // and adds top spacing. Otherwise a fixed layout color is used.
            if (Tools.IsBonusWorld) {
                header.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBackgroundEven)));
                header.Padding = new Thickness(0, (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), 0, 0);
            }else{
                header.BackgroundColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorDetailBackgroundTitle);
            }

            if (!string.IsNullOrEmpty(headerTitle) && ShowHeader)
            {
                TextLabel title;
                if (Tools.IsBonusWorld)
                {
                    title = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderTitleBonus);
                }
                else {
                    title = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderTitle);
                }
                title.Text = headerTitle;
                header.Children.Add(title);             
            }

            if (!string.IsNullOrEmpty(headerSubTitle))
            {
                TextLabel subTitle;
                if (Tools.IsBonusWorld)
                {
                    subTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderSubTitleBonus);
                }else{
                    subTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderSubTitle);
                }
                subTitle.Text = headerSubTitle;
                // Without this the subtitle keeps the line-break mode of the label returned by
                // LayoutSettings.
                if (headerSubTitleLineWrap)
                {
                    subTitle.LineBreakMode = LineBreakMode.WordWrap;
                }
                header.Children.Add(subTitle);
            }
            if(!Tools.IsBonusWorld){
                AddHeaderBild(headerImage, headerTitle);
            }
            // Adding the header only when it has children avoids an empty content block when there
            // is neither a title nor a subtitle.
            if (header.Children.Count > 0)
            {
                addContainer(ContainerType.Content, header);
            }

            if (Tools.IsBonusWorld)
            {
                AddHeaderBild(headerImage, headerTitle, fotos);
            }
        }

        /// <summary>
        /// A carousel needs at least two photos. With a single photo, or with none, the method
        /// falls back to headerImage as one static image. If headerImage is also empty, nothing is
        /// added.
        /// </summary>
        void AddHeaderBild(string headerImage, string headerTitle, List<fotogalerieItem> fotos = null) {
            if (fotos != null && fotos.Any() && fotos.Count > 1)
            {
                // The converter is passed to the slider template, so every carousel item is sized
                // to the container width and the detail image height.
                ImageSourceValueConverter isvc = new ImageSourceValueConverter();
                isvc.PreferedWidth = (int)LayoutSettings.appContainerWidth;
				isvc.PreferedHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailImage);
				isvc.UseCentering = false;

                CarouselView scImage = new CarouselView();
                // The peek inset is 80% of the left content spacing, so the next and previous
                // photos show at the edges. For example, a spacing of 20 gives an inset of 16.
                scImage.PeekAreaInsets = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) * 0.8;
                scImage.Position = 0;
                scImage.VerticalOptions = LayoutOptions.FillAndExpand;
                scImage.HorizontalOptions = LayoutOptions.FillAndExpand;
                scImage.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal) { ItemSpacing = 0, SnapPointsAlignment = SnapPointsAlignment.Center, SnapPointsType = SnapPointsType.Mandatory };
                AutomationProperties.SetIsInAccessibleTree(scImage, false);
            scImage.ItemTemplate = getFotoHeaderSliderTemplate(isvc, fotos, headerTitle);
                scImage.BindingContext = new highlightItem();
                scImage.ItemsSource = fotos;
                Grid imgGrid = new Grid() { ColumnSpacing = 0 };
                imgGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
                // The single row has a fixed height equal to the converter's preferred height,
                // which gives the carousel a fixed height inside its full-width container.
                imgGrid.RowDefinitions.Add(new RowDefinition() { Height = isvc.PreferedHeight});
                imgGrid.Padding = new Thickness(0, 0, 0, 0);
                imgGrid.Children.Add(scImage, 0, 0);
                addContainer(ContainerType.FullWidth, imgGrid, false);
            } else if (!string.IsNullOrEmpty(headerImage))
            {
                CachedImageFF imgStart = new CachedImageFF(false, true, null, null);
                imgStart.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailImage);
                imgStart.WidthRequest = LayoutSettings.appContainerWidth;

                // The shimmer is a placeholder of the same size as the image. The AfterLoading
                // handler hides it on the main thread once the image has loaded, because that
                // event may fire off the UI thread.
                SfShimmer shimmer = new SfShimmer();
                BoxView shimmerBox = new BoxView() {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The placeholder color alternates with the number of blocks already added. For
                // example, 2 blocks gives ColorBackgroundEven and 3 gives ColorBackgroundOdd.
                // LoadDetailData applies the same parity rule to the page background.
                shimmerBox.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(containerBlocks.Count%2==0?nameof(ThemeColor.ColorBackgroundEven):nameof(ThemeColor.ColorBackgroundOdd)));
                Grid shimmerGrid = new Grid()
                {
                    ColumnDefinitions = new ColumnDefinitionCollection() { new ColumnDefinition(){Width=GridLength.Star} },
                    RowDefinitions = new RowDefinitionCollection() { new RowDefinition(){Height=GridLength.Star} }
                };
                shimmerGrid.Children.Add(shimmerBox, 0, 0);
                shimmer.CustomView = shimmerGrid;
                shimmer.SetBinding(SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorWhite)));
                shimmer.SetBinding(SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(containerBlocks.Count%2==0 ?nameof(ThemeColor.ColorBackgroundEven):nameof(ThemeColor.ColorBackgroundOdd)));
                shimmer.WidthRequest = imgStart.WidthRequest;
                shimmer.HeightRequest = imgStart.HeightRequest;
                imgStart.AfterLoading += (sender, ev) => {
                    Device.BeginInvokeOnMainThread(() => {
                        shimmer.IsActive = false;
                        shimmer.IsVisible = false;
                    });
                };

                // The width and height requests are truncated to ints to build the resized image
                // URL, so the server delivers an image matching the displayed size.
                imgStart.UrlSource = ezf.getResizedImageUrl(headerImage, (int)imgStart.WidthRequest, (int)imgStart.HeightRequest, true, true);
                imgStart.Aspect = Aspect.AspectFill;

                // AltText holds the short description without the tap hint, and the fullscreen
                // view prefers it. imgStart.AltText carries the tap hint for the inline image. On
                // iOS the "image for" prefix is left out of both.
                string AltText = null;
                
                if (!string.IsNullOrEmpty(headerTitle))
                {
                    imgStart.AltText = (Device.RuntimePlatform != Device.iOS ? AppResourceTexts.sprbildfor + " " : "") + " " + headerTitle + ". " + AppResourceTexts.sprclicktoopen;
                    AltText = (Device.RuntimePlatform != Device.iOS ? AppResourceTexts.sprbildfor + " " : "") + " " + headerTitle;
                }

                AbsoluteLayout alImage = new AbsoluteLayout();
                alImage.Children.Add(shimmer);
                StackLayout alImageChild = new StackLayout();
                alImageChild.Children.Add(imgStart);
                AbsoluteLayout.SetLayoutFlags(alImageChild, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.SizeProportional);
                AbsoluteLayout.SetLayoutBounds(alImageChild, new Rectangle(0, 0, 1, 1));
                alImage.Children.Add(alImageChild);

                TextLabel lblFotoCopyRight = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFotoOverlay);
                lblFotoCopyRight.VerticalOptions = LayoutOptions.FillAndExpand;
                lblFotoCopyRight.HorizontalOptions = LayoutOptions.EndAndExpand;
                lblFotoCopyRight.IsVisible = false;
                lblFotoCopyRight.BackgroundColor = Color.Black;
                StackLayout slCopyRight = new StackLayout();
                slCopyRight.VerticalOptions = LayoutOptions.End;
                slCopyRight.Opacity = 0.5;
                slCopyRight.Children.Add(lblFotoCopyRight);
                // A proportional y of 1 anchors the overlay at the bottom edge. Together with
                // VerticalOptions End on the stack, this keeps the semi-transparent label in the
                // lower corner.
                AbsoluteLayout.SetLayoutBounds(slCopyRight, new Rectangle(0, 1, 1, 1));
                AbsoluteLayout.SetLayoutFlags(slCopyRight, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.SizeProportional);
                // In bonus mode the overlay is clipped with a rounded bottom-left corner, using
                // the same radius as the rounded image wrapper below.
                if (Tools.IsBonusWorld)
                {
                    Xamarin.Forms.PancakeView.PancakeView imageOverlay = new Xamarin.Forms.PancakeView.PancakeView()
                    {
                        Border = new Xamarin.Forms.PancakeView.Border
                        {
                            Thickness = 0,
                            Color = Color.Transparent
                        },
                        CornerRadius = new CornerRadius(0, 0, 0, 10 * LayoutSettings.reduzeFaktor),
                        Padding = 0,
                        Content = slCopyRight,
                        HasShadow = false,
                        IsClippedToBounds = true
                    };

                    AbsoluteLayout.SetLayoutBounds(imageOverlay, new Rectangle(0, 1, 1, 1));
                    AbsoluteLayout.SetLayoutFlags(imageOverlay, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.SizeProportional);

                    alImage.Children.Add(imageOverlay);
                }
                else {
                    alImage.Children.Add(slCopyRight);
                }
                // In bonus mode the image itself leaves the accessibility tree, and the rounded
                // wrapper is announced instead, named after the image's alt text as it is at this
                // point.
                if (Tools.IsBonusWorld)
                {
                    AutomationProperties.SetIsInAccessibleTree(imgStart, false);
                    Xamarin.Forms.PancakeView.PancakeView view = new Xamarin.Forms.PancakeView.PancakeView()
                    {
                        Border = new Xamarin.Forms.PancakeView.Border
                        {
                            Thickness = 0,
                            Color = Color.Transparent
                        },
                        CornerRadius = 10 * LayoutSettings.reduzeFaktor,
                        Padding = 0,
                        Content = alImage,
                        HasShadow = false,
                        IsClippedToBounds = true
                    };
                    AutomationProperties.SetName(view, imgStart.AltText);
                    AutomationProperties.SetIsInAccessibleTree(view, true);
                    StackLayout outerView = new StackLayout() { Spacing = 0 };
                    outerView.Children.Add(view);
                    addContainer(ContainerType.Content, outerView, false);
                }
                else
                {
                    addContainer(ContainerType.FullWidth, alImage, false, false);
                }
                // Photo metadata is fetched only for URLs containing "getimage", compared
                // case-insensitively. The request runs as a fire-and-forget task, so the image is
                // shown without waiting for it. It uses the connection field set by
                // LoadDetailData.
                if (headerImage.ToLower().Contains("getimage"))
                {
                    Task.Factory.StartNew(async () =>
                    {
                        var fotoInfo = await connection.getDataList<jsonFotoInfo>("fotoinfo", new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("fotourl", Uri.EscapeDataString(headerImage)) });
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if(fotoInfo!=null && fotoInfo.Any()){
                                if (lblFotoCopyRight != null && !string.IsNullOrEmpty(fotoInfo[0].copyright))
                                {
                                    lblFotoCopyRight.Text = " © ";
                                    lblFotoCopyRight.IsVisible = true;
                                }
                                if (!string.IsNullOrEmpty(fotoInfo[0].altbez))
                                {
                                    imgStart.AltText = fotoInfo[0].altbez + ". " + AppResourceTexts.sprclicktoopen;
                                    AltText = fotoInfo[0].altbez;
                                }
                            }
                            alImage.ForceLayout();
                        });
                    });
                }
                // Tapping opens the fullscreen photo view for headerImage. It passes the short
                // AltText when one is set, or otherwise the inline alt text including the tap
                // hint.
                tgrHeaderImageClick = new TapGestureRecognizer();
                tgrHeaderImageClick.Tapped += (sender, e) =>
                {
                    if (imgStart != null)
                    {
                        OnSwitchContent(sender, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.FullscreenFotoView, SourceItemData = new fotogalerieItem { Foto = headerImage, AltBez = (!string.IsNullOrEmpty(AltText)) ? AltText : imgStart.AltText } });
                    }
                };
                imgStart.GestureRecognizers.Add(tgrHeaderImageClick);
            }
        }

        /// <summary>
        /// Each carousel item gets a new JsonFotogalerieView. IsSlider is set again whenever the
        /// item's binding context changes, so recycled items stay in slider mode.
        /// </summary>
        protected DataTemplate getFotoHeaderSliderTemplate(ImageSourceValueConverter isvc, List<fotogalerieItem> fotos, string headerTitle) {
            return new DataTemplate(() => {
                JsonFotogalerieView fotoView = new JsonFotogalerieView(isvc, headerTitle, true, false);
                fotoView.BindingContextChanged += (sender, e) => {
                    fotoView.IsSlider = true;
                };
                return fotoView;
            });
        }

        /// <summary>
        /// Stores the connection and loader data for later reloads and for the header photo lookup.
        /// When the data asks for a page reload, or isRefresh is true, earlier actions, blocks,
        /// action bar and page content are cleared first, so the new load does not append to them.
        /// The non-short-circuit | gives the same result as || here.
        /// </summary>
        public void LoadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data, bool isRefresh=false)
        {
            this.connection = connection;
            Logger.Log("LoadDtailData(" + this.GetType().ToString() + ")");
            _loaderData = data;
            if (_loaderData != null && (_loaderData.PageReload|isRefresh))
            {
                if (actionItemsData != null)
                {
                    actionItemsData.Clear();
                }
                if (containerBlocks != null)
                {
                    containerBlocks.Clear();
                }
                // The filter flag and the grid and image references are reset only when the action
                // bar actually had children.
                if (slActionBar != null && slActionBar.Children.Count > 0)
                {
                    slActionBar.Children.Clear();
                    hasFilter = false;
                    grid = null;
                    actionImage = null;
                }
                stackView.Children.Clear();
            }
            pushSwitchesList = new List<PushSwitch>();

            // loadDetailData runs on a thread-pool task. An exception there is only logged and
            // leaves loaded false, and every UI follow-up is posted to the main thread.
            new Task(() => {
                Logger.Log("LoadDtailData-Thread-Start (" + this.GetType().ToString() + ")");
                bool loaded = false;
                try{
                    loadDetailData(connection, data);
                    loaded = true;
                }catch(Exception ex){
                    Logger.Log(ex.ToString());
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    Logger.Log("LoadDtailData-OnContentLoaded (" + this.GetType().ToString() + ")");
                    // An empty page counts as a failed load, except for the listed view types and
                    // types whose name starts with "Talberex", which may legitimately add nothing
                    // here.
                    if (stackView.Children != null && stackView.Children.Count <= 0)
                    {
                        if (this.GetType() != typeof(wetterDetailView)
                        && this.GetType() != typeof(veranstaltungDetailEventsView)
                        && this.GetType() != typeof(PdfDetailView)
                        && this.GetType() != typeof(nachrichtencenterView)
                        && this.GetType() != typeof(strassenSearchView)
                        && this.GetType() != typeof(vorDetailView)
                        && this.GetType() != typeof(beaconDetailView)
                        && this.GetType() != typeof(awardDetailView)
                        && this.GetType() != typeof(pcardDetailView)
                        && this.GetType() != typeof(quizDetailView)
                        && this.GetType() != typeof(htmlDetailView)
                        && this.GetType() != typeof(textDetailView)
                        && this.GetType() != typeof(qrScanBonusView)
                        && !this.GetType().Name.StartsWith("Talberex"))
                        {
                            loaded = false;
                        }
                    } else {
                        // The page background takes its parity from the last block index. For
                        // example, 3 blocks give index 2 and Even, 2 blocks give index 1 and Odd,
                        // and 0 blocks count as index 0 and Even.
                        stackView.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>((containerBlocks.Count>0?containerBlocks.Count-1:0) % 2 == 0 ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));
                    }
                    // A share action is added only after a successful load, when CanShare allows
                    // it, the detail number is positive or the view is a PdfDetailView, and
                    // App.KioskGnr is 0.
                    if (loaded && CanShare())
                    {
                        if (data.DetailOnr > 0 || GetType() == typeof(PdfDetailView))
                        {
							if (App.KioskGnr == 0)
							{
								addActionBarItem(ActionType.Share, getShareLink());
								addActionsGrid(true);
							}
                        }
                    }
                    // The badge counts active filters by walking two levels of nested Grids under
                    // slFilterContent down to FilterCombo controls. A multiselect combo adds its
                    // number of selected items. A single-select combo adds 1 only if its value
                    // parses to an int above 0. For example, 3 multiselect picks plus a single
                    // value of "5" gives 4, while a value of "0" or a non-numeric one adds
                    // nothing.
                    if (slFilterContent != null && slFilterContent.Children != null && slFilterContent.Children.Any()) {
                        int badgeCount = 0;
                        foreach (var v in slFilterContent.Children) {
                            if (v.GetType() == typeof(Grid) && ((Grid)v).Children!=null) {
                                foreach (var vCild in ((Grid)v).Children) {
                                    if (vCild.GetType() == typeof(Grid) && ((Grid)vCild).Children != null) {
                                        foreach (var cCild in ((Grid)vCild).Children)
                                        {
                                            if (cCild.GetType() == typeof(FilterCombo)) {
                                                if (((FilterCombo)cCild).IsMultiselect)
                                                {
                                                    List<int> selech = ((FilterCombo)cCild).SelectedItems;
                                                    if (selech != null)
                                                    {
                                                        badgeCount += selech.Count;
                                                    }
                                                }
                                                else
                                                {
                                                    int selItem = 0;
                                                    if (((FilterCombo)cCild).SelectedItem != null && int.TryParse(((FilterCombo)cCild).SelectedItem.Value.ToString(), out selItem) && selItem > 0)
                                                    {
                                                        badgeCount += 1;
                                                    }
                                                }
                                            }
                                            // Every radius slider found in the filter area is
                                            // reset to 100 on each load.
                                            if (cCild.GetType() == typeof(FilterUmkreisSlider)) {
                                                ((FilterUmkreisSlider)cCild).Value = 100;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (lblBadge != null) {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                lblBadge.Value = badgeCount;
                                // Counts above 9 are shown as "9+", and the badge is hidden at 0.
                                lblBadge.Text = badgeCount > 9 ? "9+" : badgeCount.ToString();
                                lblBadge.IsVisible = badgeCount > 0;
                            });
                        }
                    }
                    // Listeners are always notified, on failure too, and should check loadSuccess.
                    OnContentLoaded(new ContentLoadedEventArgs { loadSuccess = loaded, connection = connection, data = data });
                });
                // This runs right after the main-thread callback is posted, so it can be logged
                // before the OnContentLoaded message.
                Logger.Log("LoadDtailData-Thread-End (" + this.GetType().ToString() + ")");
            }).Start();
        }

        /// <summary>
        /// Each step places the image at x and y with auto size (-1) and the given rotation, waits
        /// 25 ms, then schedules the next step by calling itself. The loop continues while the
        /// image is visible, so hiding the image stops it.
        /// </summary>
        public void Animation(double x, double y, double rotateZ, bool xright, bool yright, bool rotateRight, TaggedImage img) {
            if (img != null) {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        AbsoluteLayout.SetLayoutBounds(img, new Rectangle(x, y, -1, -1));
                        img.Rotation = rotateZ;
                        await Task.Delay(25);
                        Random rdn = new Random();
                        // The image moves left by 0.0075 per step, or right by 0.005 when xright
                        // is set. It stays in place horizontally while rotateRight is true.
                        double newx = xright?x + 0.005:x - 0.0075;
                        if (rotateRight) {
                            newx = x; 
                        }
                        double newy = y;
                        // Once the image has left the left edge, at x of -0.35 or less, it
                        // re-enters at 1.35 with a random y between 0.05 and 0.95.
                        if (newx <= -0.35){
                            newx = 1.35;
                            newy = (double)rdn.Next(5, 96) / 100;
                        }
                        double rotZnew = img.Rotation;
                        // Rotation changes by 2 degrees per step, and the direction flips once the
                        // new value passes ±15. For example, from 14 turning right the next value
                        // is 16, so the following step turns left, and peaks can reach 16 or 17
                        // degrees.
                        rotZnew = rotateRight? rotZnew + 2:rotZnew - 2;
                        if (rotZnew > 15)
                        {
                            rotateRight = false;
                        }
                        else if (rotZnew < -15)
                        {
                            rotateRight = true;
                        }
                        if (img != null && img.IsVisible) {
                            Animation(newx,newy, rotZnew, xright, yright, rotateRight, img);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Log("Error in Animation " + e.ToString());
                    }
                });
            }
        }
    
        /// <summary>
        /// Replays the last load with isRefresh set, so the page is cleared and rebuilt. It relies
        /// on LoadDetailData having stored a connection and loader data first.
        /// </summary>
        public void ReloadDetailData()
        {
            LoadDetailData(connection, _loaderData, true);
        }
}
}
