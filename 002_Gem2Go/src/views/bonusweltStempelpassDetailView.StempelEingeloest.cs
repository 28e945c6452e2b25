/*
 * Builds the bottom info sheet that confirms a redeemed stamp pass and hands it to OnSwitchContent
 * for display. ShowStempelEingeloest stacks rounded PancakeView cards into one StackLayout: a
 * header with the stamp count, the item's name, and a check card with the validity window and a
 * live countdown. A shop card is added when the item has a first GelbeSeiteList entry, and a
 * cancel card always comes last. The shop card's tap calls BranchSelected and the cancel card's
 * tap calls BranchNoSelected. Each of these raises a further OnSwitchContent request, using the
 * itemData field shared by this partial class.
 */
using gem2go.data;
using gem2go.data.sql;
using System;
using System.Linq;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public partial class bonusweltStempelpassDetailView : MasterDetailView
    {
        #region Stempelpass
        /// <summary>
        /// Creates a new layout tree on every call and sends it in a single OnSwitchContent call at
        /// the end, so nothing is shown until the whole sheet is built.
        /// </summary>
        public void ShowStempelEingeloest()
        {
            // The sheet uses the green status and the stamp icon, and AutoHide is false so it is
            // not set to hide on its own.
            var loadBottomInfoSheetEventArgs = new LoadBottomInfoSheetEventArgs
            {
                FAMeldungIcon = FontAwesome.FAStamp,
                EStatus = LoadBottomInfoSheetEventArgs.Status.Green,
                AutoHide = false
            };
            loadBottomInfoSheetEventArgs.Meldung = AppResourceTexts.lblBonusStempelpassEingeloestDialog.ToUpper();

            // Every card below is added to this stack in order, 10 units apart, so the order of
            // the Children.Add calls is the order on screen.
            var mainLayout = new StackLayout()
            {
                Spacing = 10
            };

            // The star column takes all width left over after the auto-sized icon column, so long
            // header text wraps or shrinks next to the icon rather than pushing it off.
            var headerGrid = new Grid()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(1.0, GridUnitType.Star)
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1.0, GridUnitType.Auto)
                    }
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition
                    {
                        Height = new GridLength(1.0, GridUnitType.Auto)
                    }
                },
                Padding = new Thickness(
                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)
                    )
            };

            // The background is bound to ThemeColor.Instance rather than set once, so it follows
            // the theme's ColorBonusActionGreen value.
            headerGrid.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusActionGreen"));

            var headerMeldung = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelActionInfoSheetMeldung, null, false);
            // Fills the format placeholders of lblBonusStempelEingeloest with
            // itemData.AnzahlStempel and then uppercases the whole result, including the inserted
            // number text.
            headerMeldung.Text = String.Format(AppResourceTexts.lblBonusStempelEingeloest, itemData.AnzahlStempel).ToUpper();
            headerMeldung.VerticalTextAlignment = TextAlignment.Center;
            headerMeldung.HorizontalTextAlignment = TextAlignment.Start;
            // The label is hidden from accessibility because the surrounding sheet receives the
            // same text as its name below, so a screen reader announces the card once.
            AutomationProperties.SetIsInAccessibleTree(headerMeldung, false);

            headerGrid.Children.Add(headerMeldung, 0, 0);

            // Second grid column: a check-circle glyph drawn with the FontAwesome regular font and
            // bound to the theme's White color.
            var headerIcon = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed, null, false);
            headerIcon.VerticalTextAlignment = TextAlignment.Center;
            headerIcon.CustomFont = TextLabel.FontStyle.FontAwesomeRegular;
            headerIcon.Text = FontAwesome.FACheckCircle;
            headerIcon.SetBinding(Xamarin.Forms.Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("White"));
            AutomationProperties.SetIsInAccessibleTree(headerIcon, false);

            headerGrid.Children.Add(headerIcon, 1, 0);

            // Card wrapper with a 1-unit white border drawn outside the edge. The corner radius
            // scales with reduzeFaktor; for example, a factor of 0.8 gives a radius of 8.
            var headerSheet = new Xamarin.Forms.PancakeView.PancakeView()
            {
                VerticalOptions = LayoutOptions.Center,
                Border = new Xamarin.Forms.PancakeView.Border
                {
                    Thickness = 1,
                    Color = Color.White,
                    DrawingStyle = Xamarin.Forms.PancakeView.BorderDrawingStyle.Outside
                },
                CornerRadius = 10 * LayoutSettings.reduzeFaktor,
                Padding = 0,
                Content = headerGrid,
                HasShadow = false,
                IsClippedToBounds = false
            };
            // Must run after headerMeldung.Text is set, because SetName takes the text value at
            // this moment and does not track later changes.
            AutomationProperties.SetName(headerSheet, headerMeldung.Text);
            AutomationProperties.SetIsInAccessibleTree(headerSheet, true);

            mainLayout.Children.Add(headerSheet);

            // Second card, with the same padding and green background as the header, showing the
            // item's name centered.
            var contentLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(
                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)
                    )
            };

            contentLayout.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusActionGreen"));

            var headerContent = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelActionInfoSheetMeldung, null, false);
            headerContent.Text = itemData.Bezeichnung;
            headerContent.VerticalTextAlignment = TextAlignment.Center;
            headerContent.HorizontalTextAlignment = TextAlignment.Center;
            AutomationProperties.SetIsInAccessibleTree(headerContent, false);

            contentLayout.Children.Add(headerContent);

            var contentSheet = new Xamarin.Forms.PancakeView.PancakeView()
            {
                VerticalOptions = LayoutOptions.Center,
                Border = new Xamarin.Forms.PancakeView.Border
                {
                    Thickness = 1,
                    Color = Color.White,
                    DrawingStyle = Xamarin.Forms.PancakeView.BorderDrawingStyle.Outside
                },
                CornerRadius = 10 * LayoutSettings.reduzeFaktor,
                Padding = 0,
                Content = contentLayout,
                HasShadow = false,
                IsClippedToBounds = false
            };
            // The accessible name is copied from itemData.Bezeichnung as it stands at this point.
            // The inner label is kept out of the tree.
            AutomationProperties.SetName(contentSheet, headerContent.Text);
            AutomationProperties.SetIsInAccessibleTree(contentSheet, true);

            mainLayout.Children.Add(contentSheet);

            // Third card, holding the optional validity line, the lblBonusGueltigFuer caption and
            // the countdown.
            var checkLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(
                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)
                    )
            };

            checkLayout.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusActionGreen"));

            // Looks up the stored redemption record for this item by itemData.Gnr. The validity
            // line is built only from this record.
            var bonusTicketEingeloestItem = SqlDatabase.ticketEingeloestGet(itemData.Gnr);
            // With no record, or with RedeemTicks of zero or less, the validity line is skipped
            // and the card starts with the caption.
            if (bonusTicketEingeloestItem != null && bonusTicketEingeloestItem.RedeemTicks > 0)
            {
                var lblCheckTickettime = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelActionInfoSheetMeldung, null, false);
                lblCheckTickettime.VerticalTextAlignment = TextAlignment.Center;
                lblCheckTickettime.HorizontalTextAlignment = TextAlignment.Center;
                // The placeholders receive today's date, the redemption time and that time plus
                // 300 seconds. For example, ticks for 14:03 give "14:03" and "14:08". new
                // DateTime(ticks) applies no time-zone conversion, so the ticks are shown as
                // stored.
                lblCheckTickettime.Text = String.Format(AppResourceTexts.lblBonusStempelpassGuelitgDatum, DateTime.Now.Date.ToString("dd.MM.yyyy"), new DateTime(bonusTicketEingeloestItem.RedeemTicks).ToString("HH:mm"), new DateTime(bonusTicketEingeloestItem.RedeemTicks).AddSeconds(300).ToString("HH:mm"));
                checkLayout.Children.Add(lblCheckTickettime);
            }

            // Smaller caption above the countdown, uppercased from the resource text.
            var lblEinloeseStanzeAble = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelActionInfoSheetMeldungSmall, null, false);
            lblEinloeseStanzeAble.Text = AppResourceTexts.lblBonusGueltigFuer.ToUpper();
            lblEinloeseStanzeAble.VerticalTextAlignment = TextAlignment.Center;
            lblEinloeseStanzeAble.HorizontalTextAlignment = TextAlignment.Center;
            checkLayout.Children.Add(lblEinloeseStanzeAble);

            lblStempelpassTime = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelActionInfoSheetMeldungBig, null, false);
            // The countdown label is bound to the shared TorreviaStatusBar.bonusTicketItem, not to
            // itemData. It shows whatever that object reports through TimeLeftString. The label is
            // kept in the lblStempelpassTime field, so each call replaces the reference from the
            // previous sheet.
            lblStempelpassTime.BindingContext = TorreviaStatusBar.bonusTicketItem;
            // The label refreshes only when the bound object signals a change of TimeLeftString.
            // The path is given as a string, so renaming that property breaks the binding
            // silently.
            lblStempelpassTime.SetBinding(Label.TextProperty, "TimeLeftString");
            lblStempelpassTime.VerticalTextAlignment = TextAlignment.Center;
            lblStempelpassTime.HorizontalTextAlignment = TextAlignment.Center;
            checkLayout.Children.Add(lblStempelpassTime);

            // This card gets no accessible name and its labels keep their default accessibility
            // settings, unlike the header and content cards.
            var checkSheet = new Xamarin.Forms.PancakeView.PancakeView()
            {
                VerticalOptions = LayoutOptions.Center,
                Border = new Xamarin.Forms.PancakeView.Border
                {
                    Thickness = 1,
                    Color = Color.White,
                    DrawingStyle = Xamarin.Forms.PancakeView.BorderDrawingStyle.Outside
                },
                CornerRadius = 10 * LayoutSettings.reduzeFaktor,
                Padding = 0,
                Content = checkLayout,
                HasShadow = false,
                IsClippedToBounds = false
            };

            mainLayout.Children.Add(checkSheet);

            // The shop card is built only when the list exists and its first element is not null.
            // An empty list, a null list or a null first entry skips this whole block, and with it
            // BranchSelected.
            if (itemData.GelbeSeiteList != null && itemData.GelbeSeiteList.FirstOrDefault() != null)
            {
                var gsItem = itemData.GelbeSeiteList.FirstOrDefault();
                // hasFoto decides both the width of the image column and whether any image view is
                // created. The URL itself is built later from gsItem.Image.
                var hasFoto = !string.IsNullOrEmpty(gsItem.Foto);

                // Hint label placed above the shop card, directly in mainLayout.
                var shopHinweis = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelActionInfoSheetMeldung, null, false);
                shopHinweis.Text = AppResourceTexts.lblBonusStempelpassEinloesenShopHinweis.ToUpper();
                mainLayout.Children.Add(shopHinweis);

                // White inner layout, so the shop card stands out against the green cards above
                // it.
                var bonusticketUseShopLayout = new Xamarin.Forms.StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                bonusticketUseShopLayout.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("White"));

                // Horizontal padding here is half the usual content spacing. Without a photo the
                // first column gets width 0, so the text column starts at the left edge.
                var headerGridUse = new Xamarin.Forms.Grid
                {
                    VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand,
                    HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                    ColumnDefinitions = new Xamarin.Forms.ColumnDefinitionCollection { new Xamarin.Forms.ColumnDefinition { Width = (hasFoto ? LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImage) : 0) }, new Xamarin.Forms.ColumnDefinition { Width = Xamarin.Forms.GridLength.Star } },
                    RowDefinitions = new Xamarin.Forms.RowDefinitionCollection { new Xamarin.Forms.RowDefinition { Height = Xamarin.Forms.GridLength.Auto } },
                    Padding = new Xamarin.Forms.Thickness(
                        LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2,
                        LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                        LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2,
                        LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot))
                };

                // Created before the photo branch so the AltText handler below can capture it. Its
                // text is only assigned later, which is what triggers that handler.
                var lblUnternehmen = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItemWorlds, null, false);
                if (hasFoto)
                {
                    var img = new Gem2Go.CachedImageFF(false, true, null, null);
                    img.Aspect = Aspect.AspectFill;
                    LayoutSettings.setLayoutImage(img, LayoutSettings.LayoutImage.ListImageWithCorners);
                    // Reduces the height set by setLayoutImage by one unit. The shimmer copies the
                    // size afterwards, so this must happen first for both to match.
                    img.HeightRequest = img.HeightRequest - 1;

                    // White filler that gives the shimmer placeholder its area.
                    var shimmerBox = new Xamarin.Forms.BoxView { HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand, VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand };
                    shimmerBox.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("White"));

                    var shimmer = new Syncfusion.XForms.Shimmer.SfShimmer
                    {
                        CustomView = new Xamarin.Forms.Grid
                        {
                            ColumnDefinitions = new Xamarin.Forms.ColumnDefinitionCollection { new Xamarin.Forms.ColumnDefinition { Width = Xamarin.Forms.GridLength.Star } },
                            RowDefinitions = new Xamarin.Forms.RowDefinitionCollection { new Xamarin.Forms.RowDefinition { Height = Xamarin.Forms.GridLength.Star } },
                            Children = {
                                { shimmerBox, 0, 0 }
                            }
                        }
                    };

                    // Both the wave and the base color are bound to White, so the placeholder
                    // blends into the white card background.
                    shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("White"));
                    shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("White"));
                    shimmer.WidthRequest = img.WidthRequest;
                    shimmer.HeightRequest = img.HeightRequest;

                    // In an AbsoluteLayout later children are drawn on top, so the image covers
                    // the shimmer once it has loaded.
                    var stack = new Xamarin.Forms.AbsoluteLayout { Children = { shimmer, img } };

                    // Subscribed before lblUnternehmen.Text is assigned, so the assignment below
                    // sets img.AltText. If the order were reversed, AltText would stay unset. On
                    // iOS no prefix is added.
                    lblUnternehmen.PropertyChanged += (sender, ev) =>
                    {
                        if (ev.PropertyName == Label.TextProperty.PropertyName)
                        {
                            img.AltText = String.Concat(Device.RuntimePlatform != "iOS" ? (AppResourceTexts.sprbildfor + " ") : "", " ", lblUnternehmen.Text);
                        }
                    };

                    // AfterLoading may be raised off the UI thread, so the shimmer is stopped and
                    // hidden on the main thread.
                    img.AfterLoading += (sender, ev) =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            shimmer.IsActive = false;
                            shimmer.IsVisible = false;
                        });
                    };

                    // The shimmer is started before the URL is assigned, so the placeholder is
                    // active while the image loads.
                    shimmer.IsActive = true;
                    // Requests a resized image using ezf's preferred width and height.
                    img.UrlSource = gsItem.getResizedImageUrl(gsItem.Image, ezf.PreferedWidth, ezf.PreferedHeight, true, true);
                    img.IsVisible = true;
                    shimmer.IsVisible = true;

                    // Clips the image and shimmer to 5-unit rounded corners, scaled by
                    // reduzeFaktor.
                    var stackSheet = new Xamarin.Forms.PancakeView.PancakeView
                    {
                        Border = new Xamarin.Forms.PancakeView.Border { Thickness = 0, Color = Color.Transparent },
                        CornerRadius = 5 * LayoutSettings.reduzeFaktor,
                        Padding = 0,
                        Content = stack,
                        HasShadow = false,
                        IsClippedToBounds = true
                    };
                    // x is 0 in absolute units and y is proportional at 0.5, so the image is
                    // centered vertically. Width and height of -1 leave the size to the content.
                    AbsoluteLayout.SetLayoutBounds(stackSheet, new Rectangle(0f, 0.5, -1f, -1f));
                    AbsoluteLayout.SetLayoutFlags(stackSheet, AbsoluteLayoutFlags.YProportional);

                    // The extra AbsoluteLayout is needed so the layout bounds and flags set on
                    // stackSheet take effect.
                    headerGridUse.Children.Add(new Xamarin.Forms.AbsoluteLayout { Children = { stackSheet } }, 0, 0);
                }

                // Setting the text here fires the PropertyChanged handler above when a photo is
                // present.
                lblUnternehmen.Text = gsItem.Bez.ToUpper();
                lblUnternehmen.LineBreakMode = LineBreakMode.TailTruncation;
                lblUnternehmen.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusActionGreen"));

                var stInfos = new Xamarin.Forms.StackLayout { Spacing = 3, VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand, HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand };
                stInfos.Children.Add(lblUnternehmen);
                // The distance line is added only when itemData.DistanceAvailable is true.
                // Otherwise the name is the only line in the stack.
                if (itemData.DistanceAvailable)
                {
                    var entryDist = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem, null, false);
                    entryDist.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusActionGreen"));
                    entryDist.Text = itemData.Distance;
                    stInfos.Children.Add(entryDist);
                }
                // The name and distance go into the star column, which fills the space between the
                // image and the arrow.
                headerGridUse.Children.Add(stInfos, 1, 0);

                // A third column is added after construction. With the two columns above it, the
                // count becomes 3, so the arrow lands in index 2.
                headerGridUse.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = Xamarin.Forms.GridLength.Auto });
                var headerArrow = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularListIconLarge, null);
                headerArrow.Text = FontAwesome.FAChevronRight;
                headerArrow.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorListArrow"));
                headerArrow.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusActionGreen"));
                headerArrow.VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
                headerArrow.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                headerArrow.VerticalTextAlignment = TextAlignment.Center;
                // Left padding only, scaled by reduzeFaktor, to keep the chevron off the text.
                headerArrow.Padding = new Thickness(5 * LayoutSettings.reduzeFaktor, 0, 0, 0);
                Xamarin.Forms.AutomationProperties.SetIsInAccessibleTree(headerArrow, false);
                headerGridUse.Children.Add(headerArrow, headerGridUse.ColumnDefinitions.Count - 1, 0);

                bonusticketUseShopLayout.Children.Add(headerGridUse);

                // Tapping anywhere on this card runs BranchSelected. This recognizer is attached
                // only when the shop block runs.
                var bonusticketUseShopSheet = new Xamarin.Forms.PancakeView.PancakeView
                {
                    VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                    Border = new Xamarin.Forms.PancakeView.Border { Thickness = 0, Color = Color.Transparent },
                    CornerRadius = 10 * LayoutSettings.reduzeFaktor,
                    Padding = 0,
                    Content = bonusticketUseShopLayout,
                    HasShadow = false,
                    IsClippedToBounds = true,
                    GestureRecognizers = { new TapGestureRecognizer { Command = new Xamarin.Forms.Command(BranchSelected) } }
                };

                mainLayout.Children.Add(bonusticketUseShopSheet);
            }

            // The cancel card is added in every case, with or without a shop entry, as the last
            // item of the sheet.
            var gsViewAllTapped = new TapGestureRecognizer { Command = new Command(BranchNoSelected) };
            // Uses the full content spacing on all sides and a white background, like the shop
            // card.
            var stCancel = new Xamarin.Forms.StackLayout { Spacing = 0, VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand, HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand, Padding = new Xamarin.Forms.Thickness(
                       LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                       LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                       LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                       LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)
                       ) };
            stCancel.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("White"));

            // Star column for the cancel text and auto column for the chevron, the same pattern as
            // the header grid.
            var gsViewAll = new Xamarin.Forms.Grid
            {
                VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                ColumnDefinitions = new Xamarin.Forms.ColumnDefinitionCollection { new Xamarin.Forms.ColumnDefinition { Width = Xamarin.Forms.GridLength.Star }, new Xamarin.Forms.ColumnDefinition { Width = Xamarin.Forms.GridLength.Auto } },
                RowDefinitions = new Xamarin.Forms.RowDefinitionCollection { new Xamarin.Forms.RowDefinition { Height = Xamarin.Forms.GridLength.Auto } }
            };

            // Text comes from lblBonusCancelStempelpass, uppercased and colored with the theme's
            // action green.
            var lblgsViewAll = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed, null, false);
            lblgsViewAll.Text = AppResourceTexts.lblBonusCancelStempelpass.ToUpper();
            lblgsViewAll.VerticalTextAlignment = TextAlignment.Center;
            lblgsViewAll.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusActionGreen"));
            Xamarin.Forms.AutomationProperties.SetIsInAccessibleTree(lblgsViewAll, false);
            gsViewAll.Children.Add(lblgsViewAll, 0, 0);

            var lblgsViewAllArrow = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed, null, false);
            // Chevron uses the solid FontAwesome font, while the header icon uses the regular one.
            lblgsViewAllArrow.CustomFont = TextLabel.FontStyle.FontAwesomeSolid;
            lblgsViewAllArrow.Text = FontAwesome.FAChevronRight;
            lblgsViewAllArrow.VerticalTextAlignment = TextAlignment.Center;
            lblgsViewAllArrow.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusActionGreen"));
            Xamarin.Forms.AutomationProperties.SetIsInAccessibleTree(lblgsViewAllArrow, false);
            gsViewAll.Children.Add(lblgsViewAllArrow, 1, 0);
            stCancel.Children.Add(gsViewAll);

            var gsViewAllSheet = new Xamarin.Forms.PancakeView.PancakeView
            {
                VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                Border = new Xamarin.Forms.PancakeView.Border { Thickness = 1, Color = Color.White, DrawingStyle = Xamarin.Forms.PancakeView.BorderDrawingStyle.Outside },
                CornerRadius = 10 * LayoutSettings.reduzeFaktor,
                Padding = 0,
                Content = stCancel,
                HasShadow = false,
                IsClippedToBounds = false
            };
            // Set after the label text is assigned, so the card is announced once with the cancel
            // text.
            AutomationProperties.SetName(gsViewAllSheet, lblgsViewAll.Text);
            AutomationProperties.SetIsInAccessibleTree(gsViewAllSheet, true);
            gsViewAllSheet.GestureRecognizers.Add(gsViewAllTapped);
            mainLayout.Children.Add(gsViewAllSheet);

            // The complete stack becomes the sheet content only now, after every card has been
            // added.
            loadBottomInfoSheetEventArgs.Content = mainLayout;

            OnSwitchContent(this, loadBottomInfoSheetEventArgs);
        }

        /// <summary>
        /// Requests the generic view with the gelbeSeiten function for the first GelbeSeiteList
        /// entry. It reads itemData at tap time, so it relies on the list still holding the entry
        /// that was present when the card was built.
        /// </summary>
        private void BranchSelected()
        {
            OnSwitchContent(this, new LoadContentEventArgs
            {
                Target = LoadContentEventArgs.SwitchTarget.GenericView,
                TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.gelbeSeiten,
                SourceItemData = itemData.GelbeSeiteList.FirstOrDefault()
            });
        }

        /// <summary>
        /// Sends a fresh LoadBottomInfoSheetEventArgs with no message, content or status set.
        /// Whatever follows is decided by how OnSwitchContent handles such default arguments.
        /// </summary>
        private void BranchNoSelected()
        {
            OnSwitchContent(this, new LoadBottomInfoSheetEventArgs());
        }
        #endregion
    }
}
