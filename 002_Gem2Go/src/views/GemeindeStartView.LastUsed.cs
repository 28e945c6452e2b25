/*
 * Builds the rows of a recently used menu grid on the start view and refreshes the view's
 * carousels once data has arrived. AddLastUsed assembles one tappable row per menu item: a
 * horizontal stack with a text label plus a centred overlay holding an image and an icon glyph,
 * with colours bound to theme keys chosen by the red flag. A tap anywhere on the row raises
 * MenuItemClicked with the item's identifiers. StopTasks halts and empties the picture carousel,
 * initDataGotFromGemeinde simply runs the carousel refresh, and getOnMapClickData yields one pin
 * at the configured position.
 */
using FFImageLoading.Forms;
using Gem2Go.Contracts;
using Gem2Go.Contracts.Views;
using gem2go.data.sql;
using MvvmHelpers;
using Newtonsoft.Json;
using Syncfusion.Licensing;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Aspect = Xamarin.Forms.Aspect;


namespace Gem2Go.views
{
    public partial class GemeindeStartView : ViewContainer, IGemeindeStartView
    {

        /// <summary>
        /// Adds one row to gLastUsed at cell (col, row); red = true switches the background, label
        /// and glyph to the action-bar colours, otherwise the row uses the even background and the
        /// detail text colour.
        /// </summary>
        void AddLastUsed(Grid gLastUsed, gem2go.data.sql.menuItem item, ImageSourceValueConverter imageSrcConverter, int col, int row, bool red = false)
        {

            StackLayout slLastUsed = new StackLayout()
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal

            };
            slLastUsed.HeightRequest = origLastUsedHeight;
            // Top and bottom padding are 5 * reduzeFaktor each, 10 * reduzeFaktor together, which
            // is the amount subtracted from the row height when the label font is capped below.
            slLastUsed.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 5 * LayoutSettings.reduzeFaktor, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 5 * LayoutSettings.reduzeFaktor);

            if (red == false)
            {
                slLastUsed.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
            }
            else
            {
                slLastUsed.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
            }

            // The row itself carries the item text as its accessible name, while the label and
            // both icons are taken out of the tree or have their alt text cleared further down.
            AutomationProperties.SetIsInAccessibleTree(slLastUsed, true);
            AutomationProperties.SetName(slLastUsed, item.Text);

            StackLayout slControls = new StackLayout()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Spacing = 0,
            };

            TextLabel lblText = LayoutSettings.getLayoutLabel(
                LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
            if (red == true)
            {
                lblText.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
            }
            lblText.LineBreakMode = LineBreakMode.TailTruncation;
            lblText.Text = item.Text;
            // Caps the font at the row height minus the vertical padding, and only when that
            // remainder is positive: height 50 with reduzeFaktor 1 leaves 40, so a font of 44
            // becomes 40 and a font of 30 stays; a height at or below 10 * reduzeFaktor leaves the
            // font untouched.
            if (((slLastUsed.HeightRequest - 10 * LayoutSettings.reduzeFaktor) > 0) && (lblText.CustomFontSize > (slLastUsed.HeightRequest - (10 * LayoutSettings.reduzeFaktor))))
            {
                lblText.CustomFontSize = slLastUsed.HeightRequest - (10 * LayoutSettings.reduzeFaktor);
            }
            AutomationProperties.SetIsInAccessibleTree(lblText, false);

            slControls.Children.Add(lblText);

            TapGestureRecognizer tgrText = new TapGestureRecognizer();
            // The handler captures item, so each row reports its own KachelGid, GruppeReihung and
            // KachelFunktion; it is attached to slLastUsed, making the whole row the tap target.
            tgrText.Tapped += (sender, e) =>
            {
                MenuItemClicked(sender, new Contracts.Models.MenuItemClickedEventArgs()
                { MenuGuid = item.KachelGid, MenuGroupReihung = item.GruppeReihung, KachelFunktion = item.KachelFunktion });
            };
            slLastUsed.GestureRecognizers.Add(tgrText);
            slLastUsed.Children.Add(slControls);

            AbsoluteLayout alMaster = new AbsoluteLayout();

            // Image and glyph are both centred in the same AbsoluteLayout; item.HasIconImage and
            // item.HasFontAwesomeIcon decide which of them is visible.
            CachedImageFF imgIcon = new CachedImageFF(false, true)
            {
                WidthRequest = imageSrcConverter.PreferedWidth,
                HeightRequest = imageSrcConverter.PreferedHeight,
                BackgroundColor = this.gmdConfig.GetBackgroundColor,
                Aspect = Aspect.Fill
            };
            // A URL is requested only when item.Image is set, sized to the converter's preferred
            // width and height.
            if (item.Image != null)
            {
                imgIcon.UrlSource = item.getResizedImageUrl(item.Image, imageSrcConverter.PreferedWidth, imageSrcConverter.PreferedHeight, true, true);
            }
            imgIcon.IsVisible = item.HasIconImage;
            AbsoluteLayout.SetLayoutBounds(imgIcon, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(imgIcon, AbsoluteLayoutFlags.PositionProportional);
            alMaster.Children.Add(imgIcon);

            FontAwesomeIconTextLabel fontAwesomelblIcon = LayoutSettings.getFontAwesomeIconsLabel(
                LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidListIcon);
            // The glyph's font size equals the preferred image height, so the icon fills about the
            // same box as an image would.
            fontAwesomelblIcon.CustomFontSize = imageSrcConverter.PreferedHeight;

            if (red == false)
            {
                fontAwesomelblIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            }
            else
            {
                fontAwesomelblIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
            }
            fontAwesomelblIcon.Text = item.FontChar;
            fontAwesomelblIcon.IsVisible = item.HasFontAwesomeIcon;

            AbsoluteLayout.SetLayoutBounds(fontAwesomelblIcon, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(fontAwesomelblIcon, AbsoluteLayoutFlags.PositionProportional);
            alMaster.Children.Add(fontAwesomelblIcon);

            fontAwesomelblIcon.AltText = null;
            imgIcon.AltText = null;

            slLastUsed.Children.Add(alMaster);

            gLastUsed.Children.Add(slLastUsed, col, row);
        }
        public void StopTasks()
        {
            if (startseitenBildCarousel != null)
            {

                startseitenBildCarousel.EnableAutoPlay = false;
                // Autoplay is turned off before the items are replaced by an empty list, which
                // clears the photos shown.
                startseitenBildCarousel.ItemsSource = new List<gem2go.data.sql.fotoinfoItem>();
            }
        }

        public override mapViewData getOnMapClickData()
        {
            mapViewData mapViewData = new mapViewData();
            mapViewData.Pins = new List<mapViewDataPin>();
            // Exactly one pin is produced, taken from gmdConfig, which is used here without a null
            // check.
            mapViewData.Pins.Add(new mapViewDataPin() { PinTitle = this.gmdConfig.Title, Latitude = this.gmdConfig.Latitude, Longitude = this.gmdConfig.Longitude });


            return mapViewData;
        }
   
        private void initDataGotFromVeranstaltungsService()
        {
            // The main carousel is refreshed only when alCarousel exists, carousel already has a
            // source and highlightItems is non-empty; assigning an empty list first makes
            // ItemsSource change even when the same list instance is set again.
            if (alCarousel != null && carousel.ItemsSource != null && highlightItems != null && highlightItems.Count > 0)
            {
                carousel.ItemsSource = new List<gem2go.data.sql.highlightItem>();
                carousel.ItemsSource = highlightItems;
            }
            if (carouselTop != null)
            {
                carouselTop.ItemsSource = new List<gem2go.data.sql.highlightItem>();
                // highlightItemsTop is assigned without a null or empty check, unlike the main
                // carousel.
                carouselTop.ItemsSource = highlightItemsTop;
            }

            if (startseitenBildCarousel != null)
            {
                if (gmdConfig != null && gmdConfig.StartseitenBilderList != null && gmdConfig.StartseitenBilderList.Any())
                {
                    // Autoplay stays off while the source is swapped and is switched back on only
                    // after the configured pictures are in place; with no pictures the carousel is
                    // left as it was.
                    startseitenBildCarousel.EnableAutoPlay = false;
                    startseitenBildCarousel.ItemsSource = new List<gem2go.data.sql.fotoinfoItem>();
                    startseitenBildCarousel.ItemsSource = gmdConfig.StartseitenBilderList;
                    startseitenBildCarousel.EnableAutoPlay = true;
                }
            }

        }
        private void initDataGotFromGemeinde()
        {

            initDataGotFromVeranstaltungsService();

        }

    }
}
