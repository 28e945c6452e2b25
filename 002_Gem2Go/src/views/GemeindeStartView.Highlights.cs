/*
 * Fills the start view's weather strip, places the top and regular highlight carousels, and turns
 * list items of several content types into one common highlight record. Refresh awaits weather
 * data from the connection and then builds the labels on the main thread. The two Show methods
 * bind shared item lists to their carousels and, after a short delay, jump to a requested
 * position. The static converters and filters produce and test the jsonHighlight objects behind
 * those lists, and the event helpers hide shimmer placeholders, set accessibility names and
 * forward menu taps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using gem2go.data;
using gem2go.data.sql;
using gem2go.data.json;
using Gem2Go.Contracts.Models;
using Gem2Go.Contracts.Views;
using Syncfusion.XForms.Shimmer;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public partial class GemeindeStartView : ViewContainer, IGemeindeStartView
    {
        /// <summary>
        /// Works only in the default world and does nothing otherwise. Only the first weather entry
        /// is shown, and each call adds its labels and a tap recognizer to slInfoData.
        /// </summary>
        async private Task Refresh(Gem2GoHttpConnection connection, Layout<View> slInfoData, EventHandler tappedWetter)
        {

            if (Tools.eWorlds == Tools.Worlds.Default)
            {
                List<jsonWetterInfo> wetterInfo = await connection.getDataList<jsonWetterInfo>("wetterstartseite");
                // The awaited call may resume off the UI thread, so all view changes are posted to
                // the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A null or empty result hides the strip instead of leaving it blank.
                    if (wetterInfo != null && wetterInfo.Any())
                    {
                        var tapped = new TapGestureRecognizer();
                        
                        var temp = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartWetter);
                        // For example, tempminc 3 and tempmaxc 12 produce the text "3°C / 12°C".
                        temp.Text = wetterInfo[0].tempminc + "°C / " + wetterInfo[0].tempmaxc + "°C";
                        temp.HorizontalOptions = LayoutOptions.CenterAndExpand;
                        temp.VerticalOptions = LayoutOptions.CenterAndExpand;
                        slInfoData.Children.Add(temp);

                        // The icon label is added only when a glyph is supplied; wettername
                        // becomes its AltText for screen readers.
                        if (!String.IsNullOrEmpty(wetterInfo[0].fontChar))
                        {
                            var icon = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartWetter);
                            icon.CustomFont = TextLabel.FontStyle.FontAwesomeRegular;
                            icon.Text = wetterInfo[0].fontChar;
                            icon.AltText = wetterInfo[0].wettername;
                            icon.HorizontalOptions = LayoutOptions.CenterAndExpand;
                            icon.VerticalOptions = LayoutOptions.CenterAndExpand;
                            // The left margin of 10 keeps the icon apart from the temperature
                            // label added before it.
                            icon.Margin = new Thickness(10, 0, 0, 0);
                            slInfoData.Children.Add(icon);
                        }

                        // A tap anywhere on the strip runs the caller's handler.
                        tapped.Tapped += tappedWetter;
                        slInfoData.GestureRecognizers.Add(tapped);
                        slInfoData.IsVisible = true;
                    }
                    else
                    {
                        slInfoData.IsVisible = false;
                    }

                    // The strip's children and visibility have just changed, so the title area is
                    // laid out again.
                    slWappenTitle.ForceLayout();


                });
            }
        }

        /// <summary>
        /// Binds the top carousel and, if needed, moves it to index. Index 0 is skipped because a
        /// freshly bound carousel already starts there, and an index outside the list is ignored.
        /// With 3 items, index 2 jumps to the third item but index 3 does nothing.
        /// </summary>
        void ShowHighlightsTop(int index)
        {
            carouselTop.ItemsSource = highlightItemsTop;
            if (highlightItemsTop.Count > index && index != 0) //bandaid - prevent async issues with cells
            {
                Task.Factory.StartNew(async () =>
                {
                    // The wait runs in a background task so the caller is not blocked, and the
                    // position is then set on the main thread.
                    await Task.Delay(250);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Animation is switched off only for this jump, so the carousel lands on
                        // the item without scrolling through the others, and is then switched back
                        // on.
                        carouselTop.IsScrollAnimated = false;
                        carouselTop.Position = index;
                        carouselTop.IsScrollAnimated = true;
                    });
                });
            }
        }

        /// <summary>
        /// Does the same as ShowHighlightsTop for the regular carousel, and also collapses the
        /// carousel row when there are no items.
        /// </summary>
        void ShowHighlights(int index)
        {
            carousel.ItemsSource = highlightItems;
            if (highlightItems.Count > index && index != 0) //bandaid - prevent async issues with cells
            {
                Task.Factory.StartNew(async () =>
                {
                    await Task.Delay(250);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        carousel.IsScrollAnimated = false;
                        carousel.Position = index;
                        carousel.IsScrollAnimated = true;
                    });
                });
            }

            // With no highlights, row 1 gets no height and the header with its carousel is
            // removed. Row 0 then takes all of innerHeight in kiosk landscape, and two thirds
            // otherwise; an innerHeight of 900 gives 594.
            if (highlightItems.Count <= 0)
            {
                alStartImage.RowDefinitions[1].Height = 0;
                if (slHeaderAndCarousel != null)
                    alStartImage.Children.Remove(slHeaderAndCarousel);

                if (LayoutSettings.isKioskLandscape)
                    alStartImage.RowDefinitions[0].Height = (int)(innerHeight * 1d);
                else
                    alStartImage.RowDefinitions[0].Height = (int)(innerHeight * 0.66);
            }
        }

        #region Highlight items
        /// <summary>
        /// Of all the converters, only the news one copies showDate, externallink, icon and isrss
        /// from its source. Its date is converted to local time.
        /// </summary>
        static jsonHighlight HighlightFromNews(jsonNewsListItem s, Gem2GoHttpConnection.Gem2GoFunktion kachelFunktion)
        {
            return new jsonHighlight()
            {
                onr = s.onr,
                onrgnr = s.onrgnr,
                bez = s.bez,
                showDate = s.showdate,
                datum = s.datum.ToLocalTime(),
                externallink = s.externallink,
                foto = s.foto,
                icon = s.icon,
                isrss = s.isrss,
                objektlink = s.objektlink,
                objekttyp = s.objekttyp,
                KachelFunktion = kachelFunktion,
            };
        }

        /// <summary>
        /// The start date is taken as it is, without conversion to local time. The link and icon
        /// are null and isrss is 0.
        /// </summary>
        static jsonHighlight HighlightFromVeranstaltung(jsonVeranstaltungListItem s, Gem2GoHttpConnection.Gem2GoFunktion kachelFunktion)
        {
            return new jsonHighlight()
            {
                onr = s.onr,
                onrgnr = s.onrgnr,
                bez = s.bez,
                datum = s.dtBeginnDate,
                externallink = null,
                foto = s.foto,
                icon = null,
                isrss = 0,
                objektlink = s.objektlink,
                objekttyp = s.objekttyp,
                KachelFunktion = kachelFunktion,
            };
        }

        /// <summary>
        /// Same as the event converter, except that datum is converted to local time.
        /// </summary>
        static jsonHighlight HighlightFromZeitung(jsonZeitungListItem s, Gem2GoHttpConnection.Gem2GoFunktion kachelFunktion)
        {
            return new jsonHighlight()
            {
                onr = s.onr,
                onrgnr = s.onrgnr,
                bez = s.bez,
                datum = s.datum.ToLocalTime(),
                externallink = null,
                foto = s.foto,
                icon = null,
                isrss = 0,
                objektlink = s.objektlink,
                objekttyp = s.objekttyp,
                KachelFunktion = kachelFunktion,
            };
        }

        /// <summary>
        /// Like the event converter, it uses dtBeginnDate unconverted.
        /// </summary>
        static jsonHighlight HighlightFromPresseinfo(jsonPresseinfoListItem s, Gem2GoHttpConnection.Gem2GoFunktion kachelFunktion)
        {
            return new jsonHighlight()
            {
                onr = s.onr,
                onrgnr = s.onrgnr,
                bez = s.bez,
                datum = s.dtBeginnDate,
                externallink = null,
                foto = s.foto,
                icon = null,
                isrss = 0,
                objektlink = s.objektlink,
                objekttyp = s.objekttyp,
                KachelFunktion = kachelFunktion,
            };
        }

        /// <summary>
        /// Also copies the attached file's fields and the text, which the other converters leave
        /// unset.
        /// </summary>
        static jsonHighlight HighlightFromAmtstafel(jsonAmtstafelListItem s, Gem2GoHttpConnection.Gem2GoFunktion kachelFunktion)
        {
            return new jsonHighlight()
            {
                onr = s.onr,
                onrgnr = s.onrgnr,
                bez = s.bez,
                datum = s.datum.ToLocalTime(),
                externallink = null,
                foto = s.foto,
                icon = null,
                isrss = 0,
                objektlink = s.objektlink,
                objekttyp = s.objekttyp,
                datei = s.datei,
                dateibez = s.dateibez,
                dateisize = s.dateisize,
                dateiextension = s.dateiextension,
                KachelFunktion = kachelFunktion,
                text = s.text
            };
        }

        /// <summary>
        /// isFavorit is true when any favourite matches both onrAsInt and onrGnrAsInt. A null list
        /// gives false.
        /// </summary>
        static jsonHighlight HighlightFromBonusCoupon(jsonBonusCouponlist s, Gem2GoHttpConnection.Gem2GoFunktion kachelFunktion, List<favoritObjektItem> favObj)
        {
            return new jsonHighlight()
            {
                onr = s.onr,
                onrgnr = s.onrgnr,
                bez = s.bez,
                datum = s.gueltigAb.ToLocalTime(),
                externallink = null,
                foto = s.foto,
                icon = null,
                isrss = 0,
                objektlink = s.objektlink,
                objekttyp = s.objekttyp,
                KachelFunktion = kachelFunktion,
                isFavorit = favObj != null && favObj.Any(f => f.onrAsInt == s.onrAsInt && f.onrGnrAsInt == s.onrGnrAsInt),
            };
        }

        /// <summary>
        /// This overload sets no isFavorit, so the field keeps its default.
        /// </summary>
        static jsonHighlight HighlightFromBonusCoupon(jsonBonusCouponlist s, Gem2GoHttpConnection.Gem2GoFunktion kachelFunktion)
        {
            return new jsonHighlight()
            {
                onr = s.onr,
                onrgnr = s.onrgnr,
                bez = s.bez,
                datum = s.gueltigAb.ToLocalTime(),
                externallink = null,
                foto = s.foto,
                icon = null,
                isrss = 0,
                objektlink = s.objektlink,
                objekttyp = s.objekttyp,
                KachelFunktion = kachelFunktion,
            };
        }

        /// <summary>
        /// Favourite matching works the same as in the coupon overload that takes favourites.
        /// </summary>
        static jsonHighlight HighlightFromBonusStempelpass(jsonBonusStempelpasslist s, Gem2GoHttpConnection.Gem2GoFunktion kachelFunktion, List<favoritObjektItem> favObj)
        {
            return new jsonHighlight()
            {
                onr = s.onr,
                onrgnr = s.onrgnr,
                bez = s.bez,
                datum = s.gueltigAb.ToLocalTime(),
                externallink = null,
                foto = s.foto,
                icon = null,
                isrss = 0,
                objektlink = s.objektlink,
                objekttyp = s.objekttyp,
                KachelFunktion = kachelFunktion,
                isFavorit = favObj != null && favObj.Any(f => f.onrAsInt == s.onrAsInt && f.onrGnrAsInt == s.onrGnrAsInt),
            };
        }

        /// <summary>
        /// Requires a set date, meaning one that is not MinValue, and at least one non-empty photo
        /// or icon. An item with a date but neither image fails.
        /// </summary>
        static bool HasDateAndImage(jsonHighlight w)
        {
            return w.datum != DateTime.MinValue && (!String.IsNullOrEmpty(w.foto) || !String.IsNullOrEmpty(w.icon));
        }

        /// <summary>
        /// True when the item names a file. Null and empty strings both count as no file.
        /// </summary>
        static bool HasDatei(jsonZeitungListItem w)
        {
            return !string.IsNullOrEmpty(w.datei);
        }

        /// <summary>
        /// An item with no end date, stored as MinValue, stays valid indefinitely. Otherwise the
        /// end date must lie after the current UTC time, so an end date one minute ago makes the
        /// item invalid.
        /// </summary>
        static bool IsAmtstafelGueltig(jsonAmtstafelListItem w)
        {
            return w.datumbis == DateTime.MinValue || (w.datumbis != DateTime.MinValue && w.datumbis > DateTime.UtcNow);
        }

        /// <summary>
        /// Two items count as the same only when both onr and onrgnr are equal.
        /// </summary>
        static bool IsSameHighlight(highlightItem a, jsonHighlight highlight)
        {
            return a.onr.Equals(highlight.onr) && a.onrgnr.Equals(highlight.onrgnr);
        }
        #endregion

        #region SfShimmer - Shimmer Effect TopHighlight
        /// <summary>
        /// The shimmer is passed in as an extra argument, so the handler is attached by a wrapping
        /// lambda. Stopping and hiding the shimmer lets the loaded content show through.
        /// </summary>
        void ShimmerLoaded(object sender, EventArgs ev, SfShimmer shimmer)
        {

            Device.BeginInvokeOnMainThread(() =>
            {
                shimmer.IsActive = false;
                shimmer.IsVisible = false;
            });
        }

        /// <summary>
        /// Reacts only to Text changes, so the accessible name follows the title. On iOS the name
        /// goes on the image, on other platforms on the whole row.
        /// </summary>
        void ItemsViewPropertyChanged(object sender, PropertyChangedEventArgs ev, Grid itemRow, TextLabel lblTitle, CachedImageFF imgStart)
        {
            if(ev.PropertyName == Label.TextProperty.PropertyName)
            {
                if(Device.RuntimePlatform != Device.iOS)
                {
                    AutomationProperties.SetIsInAccessibleTree(itemRow, true);
                    AutomationProperties.SetName(itemRow, lblTitle.Text);
                }
                else
                {
                    AutomationProperties.SetIsInAccessibleTree(imgStart, true);
                    AutomationProperties.SetName(imgStart, lblTitle.Text);
                }
            }
        }
        #endregion
        #region SfShimmer - Shimmer Effect Highlight
        /// <summary>
        /// Same as ShimmerLoaded, but for the shimmer of the regular highlight carousel.
        /// </summary>
        void ShimmerRefreshed(object sender, EventArgs ev, SfShimmer shimmer)
        {

            Device.BeginInvokeOnMainThread(() =>
            {
                shimmer.IsActive = false;
                shimmer.IsVisible = false;
            });
        }

        /// <summary>
        /// Mirrors ItemsViewPropertyChanged for the regular carousel's cells.
        /// </summary>
        void ItemsViewPropertiesChanged(object sender, PropertyChangedEventArgs ev, Grid itemRow, TextLabel lblTitle, CachedImageFF imgStart)
        {
            if (ev.PropertyName == Label.TextProperty.PropertyName)
            {
                if (Device.RuntimePlatform != Device.iOS)
                {
                    AutomationProperties.SetIsInAccessibleTree(itemRow, true);
                    AutomationProperties.SetName(itemRow, lblTitle.Text);
                }
                else
                {
                    AutomationProperties.SetIsInAccessibleTree(imgStart, true);
                    AutomationProperties.SetName(imgStart, lblTitle.Text);
                }
            }
        }
        #endregion
        /// <summary>
        /// Wraps the tile's GUID, group order and function in event args and raises
        /// MenuItemClicked.
        /// </summary>
        void MenuItemClick(object sender, EventArgs e, menuItem item)
        {
            MenuItemClicked(sender, new MenuItemClickedEventArgs { MenuGuid = item.KachelGid, MenuGroupReihung = item.GruppeReihung, KachelFunktion = item.KachelFunktion });
        }

        /// <summary>
        /// Sends exactly the same payload as MenuItemClick, so handlers cannot tell a crest tap
        /// apart from a menu tap.
        /// </summary>
        void MenuItemWappenClicked(object sender, EventArgs e, menuItem item)
        {
            MenuItemClicked(sender, new MenuItemClickedEventArgs { MenuGuid = item.KachelGid, MenuGroupReihung = item.GruppeReihung, KachelFunktion = item.KachelFunktion });
        }
    }


}
