/*
 * Builds the footer action bar of a master list view one cell at a time, and opens the filter
 * panel that several of those cells trigger. addActionGridItem turns an ActionBarItem into an icon
 * cell and chooses its glyph and theme colour from the action type and Tools.IsBonusWorld. It
 * appends the cell as a new auto-width grid column and attaches a tap handler that switches
 * content, toggles list and map, swaps bonus wallet lists or opens the provider popup. Icons that
 * tap handlers recolour later are kept in instance fields rather than locals, and actionBarItems
 * counts the cells added. ShowFilter moves the header, list and footer off to the left, brings in
 * slFilter and then reloads its multiselect dropdowns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Essentials;

using MvvmHelpers;

using Gem2Go.Contracts;
using gem2go.data;
using gem2go.data.sql;
using Newtonsoft.Json;

namespace Gem2Go.views
{
	public abstract partial class MasterListView : ViewContainer
	{


		#region Application actions (support user interaction)

		/// <summary>
		/// Returns false and adds nothing for an action type it does not handle; otherwise it adds
		/// one cell, or two for ListAndMap, and returns true. The switch only chooses label text,
		/// icon glyph and command parameter, while sizing, colour and placement happen in the
		/// shared code after it. Each cell's TextLabel is never added to the layout; it only
		/// supplies the icon's AltText.
		/// </summary>
		bool addActionGridItem(Grid actionGrid, ActionBarItem data)
		{
			TextLabel lblTmp;
			FontAwesomeIconTextLabel imgFontTmp = null;
			StackLayout slFilterTitle = null;
			CachedImageFF imgTmp = null;
			ImageSourceValueConverter isvc = new ImageSourceValueConverter();
			// One recognizer per cell. Its CommandParameter doubles as storage that the tap
			// handlers read back at tap time, so the value set in the switch must match the cast
			// in the matching handler.
			TapGestureRecognizer tgr = new TapGestureRecognizer();
			switch (data.actionType)
			{
				case ActionType.ListAndMap:
					// Expands into two cells by recursing once as List and then as Map. Each
					// recursive call finishes before actionType is changed again, so the first
					// call sees List and the second sees Map. This call adds no column of its own
					// and does not raise actionBarItems itself.
					ActionBarItem abiCopyForList = data;
					abiCopyForList.actionType = ActionType.List;
					addActionGridItem(actionGrid, abiCopyForList);
					ActionBarItem abiCopyForMap = data;
					abiCopyForMap.actionType = ActionType.Map;
					addActionGridItem(actionGrid, abiCopyForMap);
					return true;
				case ActionType.List:
					// Stored, but the List tap handler never reads it; that handler only calls
					// toggleListAndMap.
					tgr.CommandParameter = data.actionData;
					lblTmp = new TextLabel { Text = AppResourceTexts.lblShowList };
					// The bonus world uses the regular FontAwesome style and everywhere else uses
					// the solid one; the same split recurs for the map, filter, info and info sign
					// icons. The icon goes into the imgListIcon field rather than a local.
					if (Tools.IsBonusWorld)
					{
						imgListIcon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
					}
					else
					{
						imgListIcon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
					}
					imgListIcon.Text = FontAwesome.FAListUl;
					break;
				case ActionType.Map:
					tgr.CommandParameter = data.actionData;
					lblTmp = new TextLabel { Text = AppResourceTexts.sprshowmap };
					if (Tools.IsBonusWorld)
					{
						imgMapIcon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
					}
					else
					{
						imgMapIcon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
					}
					imgMapIcon.Text = FontAwesome.FAMap;
					break;
				case ActionType.Filter:
					// Filter and Reminder both build a horizontal title row and put their icon
					// into imgFontFilter, which sends them into the slFilterTitle branch of the
					// icon chain below.
					slFilterTitle = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal };
					lblTmp = new TextLabel { Text = data.actionText ?? AppResourceTexts.lblFilter };
					if (Tools.IsBonusWorld)
					{
						imgFontFilter = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
					}
					else
					{
						imgFontFilter = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
					}
					imgFontFilter.Text = FontAwesome.FAFilter;
					slFilterTitle.Children.Add(imgFontFilter);
					LayoutSettings.setLayoutImage(new CircledImage(), LayoutSettings.LayoutImage.BadgeIcon);
					// The badge is created hidden and is added to the title row only outside the
					// bonus world, so in the bonus world the field holds a badge that is never
					// displayed.
					lblBadge = new BadgeLabel();
					lblBadge.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
					lblBadge.CustomFont = TextLabel.FontStyle.OpenSansBold;
					lblBadge.HorizontalTextAlignment = TextAlignment.Center;
					lblBadge.VerticalTextAlignment = TextAlignment.Start;
					// The font size scales with the container width against a base of 640: a width
					// of 640 gives 21 * 0.875 = 18.375, and a width of 320 gives 9.1875.
					lblBadge.CustomFontSize = ((LayoutSettings.appContainerWidth / 640) * 21) * 0.875;

					// A negative top margin of size / 2.5 lifts the badge up next to the filter
					// icon, for example -7.35 for a size of 18.375.
					lblBadge.Margin = new Thickness(5, (lblBadge.CustomFontSize / 2.5) * -1, 0, 0);
					lblBadge.IsVisible = false;
					if (!Tools.IsBonusWorld)
					{
						slFilterTitle.Children.Add(lblBadge);
					}
					break;
				case ActionType.Reminder:
					// Reminder reuses the filter title row and imgFontFilter, always in the
					// regular style, and its tap opens the same filter panel as Filter.
					slFilterTitle = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal };
					lblTmp = new TextLabel { Text = data.actionText ?? AppResourceTexts.lblPushVerwalten };
					imgFontFilter = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
					imgFontFilter.Text = FontAwesome.FAAlarmClock;
					slFilterTitle.Children.Add(imgFontFilter);
					break;
				case ActionType.Provider:
					// Provider and InfoSign store an ActionLoadEventArgs that wraps actionData,
					// and their shared tap handler casts the parameter back to that type.
					tgr.CommandParameter = new MasterDetailView.ActionLoadEventArgs { TypeOfAction = MasterDetailView.ActionType.Provider, ActionValue = data.actionData };
					lblTmp = new TextLabel { Text = "Copyright" };
					imgFontTmp = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
					imgFontTmp.Text = FontAwesome.FACopyright;
					break;
				case ActionType.Info:
					// The Info tap handler casts CommandParameter to string, so for Info the
					// actionData must be a string or null.
					tgr.CommandParameter = data.actionData;
					lblTmp = new TextLabel { Text = AppResourceTexts.lblWeitereInformationen };
					if (Tools.IsBonusWorld)
					{
						imgFontTmp = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
					}
					else
					{
						imgFontTmp = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
					}
					imgFontTmp.Text = FontAwesome.FAInfo;
					break;
				case ActionType.InfoSign:
					tgr.CommandParameter = new MasterDetailView.ActionLoadEventArgs { TypeOfAction = MasterDetailView.ActionType.Provider, ActionValue = data.actionData };
					lblTmp = new TextLabel { Text = AppResourceTexts.lblWeitereInformationen };
					if (Tools.IsBonusWorld)
					{
						imgFontTmp = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
					}
					else
					{
						imgFontTmp = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
					}
					imgFontTmp.Text = FontAwesome.FAInfo;
					break;
				case ActionType.GutscheinScannen:
					// GutscheinScannen, BonusWeltInfo and BonusAbo use the regular style whatever
					// Tools.IsBonusWorld says.
					lblTmp = new TextLabel { Text = data.actionText ?? AppResourceTexts.lblScanQrCode };
                    imgFontTmp = LayoutSettings.getFontAwesomeIconsLabel(
                        LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
					imgFontTmp.Text = FontAwesome.FABarcodeRead;
					break;
				case ActionType.BonusWeltInfo:
					lblTmp = new TextLabel { Text = data.actionText ?? AppResourceTexts.lblWeitereInformationen };
					imgFontTmp = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
					imgFontTmp.Text = FontAwesome.FAInfoSquare;
					break;
				case ActionType.BonusWalletBelegList:
					lblTmp = new TextLabel { Text = data.actionText ?? AppResourceTexts.lblBonusRechnungen };
                    // The wallet receipt and coupon icons are fully styled here rather than in the
                    // shared code below. They are kept in fields because each one's tap handler
                    // recolours both. The receipt icon starts in the active highlight colour and
                    // the coupon icon in the inactive one.
                    imgFontBonusRechnung = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                    imgFontBonusRechnung.Text = FontAwesome.FAList;
                    imgFontBonusRechnung.CustomFontSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 2.0;
                    imgFontBonusRechnung.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorHighlightFilterAction"));
					imgFontBonusRechnung.VerticalOptions = LayoutOptions.Center;
					if (lblTmp != null)
					{
						imgFontBonusRechnung.AltText = lblTmp.Text;
					}
					break;
				case ActionType.BonusWalletCouponList:
					lblTmp = new TextLabel { Text = data.actionText ?? AppResourceTexts.lblBonusDetailCoupons };
                    imgFontBonusCoupon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                    imgFontBonusCoupon.Text = FontAwesome.FATicket;
                    imgFontBonusCoupon.CustomFontSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 2.0;
                    imgFontBonusCoupon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorHighlightFilterInaktiv"));
					imgFontBonusCoupon.VerticalOptions = LayoutOptions.Center;
					if (lblTmp != null)
					{
						imgFontBonusCoupon.AltText = lblTmp.Text;
					}
					break;
				case ActionType.BonusAbo:
					lblTmp = new TextLabel { Text = data.actionText ?? AppResourceTexts.nachrichtendienstBenachrichtigungen };
					imgFontTmp = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
					imgFontTmp.Text = FontAwesome.FABell;
					break;
				// Any other action type leaves the grid and actionBarItems untouched.
				default:
					return false;
			}
			// Raised before layout, so a ListAndMap item raises the count by two through its
			// recursive calls.
			actionBarItems++;
			int actionBarItemsCount = 6;
			if (Tools.IsBonusWorld)
			{
				actionBarItemsCount = 5;
			}
			// The width left over after actionBarItemsCount icon slots, each two thirds of the bar
			// height, is split evenly as left and right padding. With a width of 360, a bar height
			// of 60 and six slots: 360 - 6 * 40 = 120, spread over twelve sides, gives 10 per
			// side. In the bonus world, five slots give 360 - 200 = 160, which is 16 per side. The
			// padding follows this fixed slot count, not the number of cells actually added.
			double paddingItem = LayoutSettings.appContainerWidth - (actionBarItemsCount * (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 1.5));
			paddingItem = paddingItem / (actionBarItemsCount * 2);
			StackLayout actionElement = new StackLayout
			 {
                 VerticalOptions = LayoutOptions.CenterAndExpand,
				 HorizontalOptions = LayoutOptions.Center,
				 Spacing = 0,
				 Padding = new Thickness(paddingItem, 0, paddingItem, 0)
			 };
			// Icon chain: at most one branch adds an icon to the cell, tested in this order. The
			// filter-style row is checked before imgFontTmp, and the list and map branches are
			// reached only when no earlier icon was set.
			if (slFilterTitle != null)
			{
				imgFontFilter.CustomFontSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 2.0;
				if (Tools.IsBonusWorld)
				{
					imgFontFilter.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorHighlightFilterInaktiv"));
				}
				else
				{
					imgFontFilter.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
				}
				imgFontFilter.VerticalOptions = LayoutOptions.Center;
				if (lblTmp != null)
				{
					imgFontFilter.AltText = lblTmp.Text;
				}
				actionElement.Children.Add(slFilterTitle);
			}
			else if (imgFontTmp != null)
			{
				// Generic icons are half the bar height. In the bonus world they take the inactive
				// highlight colour; elsewhere they take the action bar text colour.
				imgFontTmp.CustomFontSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 2.0;
				if (Tools.IsBonusWorld)
				{
					imgFontTmp.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorHighlightFilterInaktiv"));
				}
				else
				{
					imgFontTmp.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
				}
				imgFontTmp.VerticalOptions = LayoutOptions.Center;
				if (lblTmp != null)
				{
					imgFontTmp.AltText = lblTmp.Text;
				}
				actionElement.Children.Add(imgFontTmp);
			}
            else if (data.actionType == ActionType.BonusWalletCouponList && imgFontBonusCoupon != null)
            {
                // Already sized and coloured in the switch, so it is only added here.
                actionElement.Children.Add(imgFontBonusCoupon);
            }
            else if (data.actionType == ActionType.BonusWalletBelegList && imgFontBonusRechnung != null)
            {
                actionElement.Children.Add(imgFontBonusRechnung);
            }
			else if (imgTmp != null)
			{
				if (lblTmp != null)
				{
					imgTmp.AltText = lblTmp.Text;
				}
				actionElement.Children.Add(imgTmp);
			}
			else if (data.actionType == ActionType.List && imgListIcon != null)
			{
				// The list and map icons sit in an AbsoluteLayout, with the glyph centred and a
				// small circle indicator pinned to the bottom centre.
				AbsoluteLayout alTmpList = new AbsoluteLayout();
				imgListIcon.CustomFontSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 2.0;
				if (Tools.IsBonusWorld)
				{
					imgListIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorHighlightFilterAction"));
				}
				else
				{
					imgListIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
				}
				imgListIcon.VerticalOptions = LayoutOptions.Center;
				if (lblTmp != null)
				{
					imgListIcon.AltText = lblTmp.Text;
				}
				// The cell starts hidden and outside the accessibility tree, and nothing in this
				// method makes it visible again.
				actionElement.IsVisible = false;

				AutomationProperties.SetIsInAccessibleTree(imgListIcon, false);
				AutomationProperties.SetIsInAccessibleTree(actionElement, false);

				AbsoluteLayout.SetLayoutBounds(imgListIcon, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
				AbsoluteLayout.SetLayoutFlags(imgListIcon, AbsoluteLayoutFlags.PositionProportional);
				// The indicator is an eighth of the bar height and starts visible under the list
				// icon, while the map indicator below starts hidden.
				FontAwesomeIconTextLabel actionIndicator = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
				actionIndicator.IsVisible = true;
				actionIndicator.Text = FontAwesome.FACircle;
				actionIndicator.CustomFontSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 8;
				if (Tools.IsBonusWorld)
				{
					actionIndicator.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorHighlightFilterAction"));
				}
				else
				{
					actionIndicator.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
				}
				actionIndicator.VerticalOptions = LayoutOptions.Center;
				AbsoluteLayout.SetLayoutBounds(actionIndicator, new Rectangle(0.5, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
				AbsoluteLayout.SetLayoutFlags(actionIndicator, AbsoluteLayoutFlags.PositionProportional);

				AutomationProperties.SetIsInAccessibleTree(actionIndicator, false);

				alTmpList.Children.Add(imgListIcon);
				alTmpList.Children.Add(actionIndicator);
				// The wrapper fills its parent proportionally and asks for a height of bar / 1.25,
				// for example 48 for a bar height of 60.
				AbsoluteLayout.SetLayoutBounds(alTmpList, new Rectangle(0, 0, 1, 1));
				AbsoluteLayout.SetLayoutFlags(alTmpList, AbsoluteLayoutFlags.All);
				alTmpList.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 1.25;
				actionElement.Children.Add(alTmpList);
			}
			else if (data.actionType == ActionType.Map && imgMapIcon != null)
			{
				AbsoluteLayout alTmpMap = new AbsoluteLayout();
				imgMapIcon.CustomFontSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 2.0;
				if (Tools.IsBonusWorld)
				{
					// In the bonus world the map icon starts with the inactive colour, while the
					// list icon starts with the active one.
					imgMapIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorHighlightFilterInaktiv"));
				}
				else
				{
					imgMapIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
				}
				imgMapIcon.VerticalOptions = LayoutOptions.Center;
				if (lblTmp != null)
				{
					imgMapIcon.AltText = lblTmp.Text;
				}
				actionElement.IsVisible = false;

				AutomationProperties.SetIsInAccessibleTree(imgMapIcon, false);
				AutomationProperties.SetIsInAccessibleTree(actionElement, false);

				AbsoluteLayout.SetLayoutBounds(imgMapIcon, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
				AbsoluteLayout.SetLayoutFlags(imgMapIcon, AbsoluteLayoutFlags.PositionProportional);
				FontAwesomeIconTextLabel actionIndicator = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
				// Starts hidden, the opposite of the list indicator.
				actionIndicator.IsVisible = false;
				actionIndicator.Text = FontAwesome.FACircle;
				actionIndicator.CustomFontSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 8;
				if (Tools.IsBonusWorld)
				{
					actionIndicator.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorHighlightFilterInaktiv"));
				}
				else
				{
					actionIndicator.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
				}
				actionIndicator.VerticalOptions = LayoutOptions.Center;
				AbsoluteLayout.SetLayoutBounds(actionIndicator, new Rectangle(0.5, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
				AbsoluteLayout.SetLayoutFlags(actionIndicator, AbsoluteLayoutFlags.PositionProportional);

				AutomationProperties.SetIsInAccessibleTree(actionIndicator, false);

				alTmpMap.Children.Add(imgMapIcon);
				alTmpMap.Children.Add(actionIndicator);
				AbsoluteLayout.SetLayoutBounds(alTmpMap, new Rectangle(0, 0, 1, 1));
				AbsoluteLayout.SetLayoutFlags(alTmpMap, AbsoluteLayoutFlags.All);
				alTmpMap.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 1.25;
				actionElement.Children.Add(alTmpMap);
			}
			// Each handled action type gets its own Tapped lambda. The lambdas capture tgr, so
			// they read CommandParameter when the tap happens, not when the cell is built.
			if (data.actionType == ActionType.Info)
			{
				tgr.Tapped += (sender, e) =>
				{
					// Opens the generic view for the INFO function, passing the stored string as a
					// textItem and the current tile position from _loaderData.
					OnSwitchContent(sender, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.INFO, KachelPosition = _loaderData.KachelPosition, SourceItemData = new textItem { Text = (string)tgr.CommandParameter } });
				};
			}
			else if (data.actionType == ActionType.Filter)
			{
				tgr.Tapped += (sender, e) =>
				{
					ShowFilter();
				};
			}
			else if (data.actionType == ActionType.Reminder)
			{
				tgr.Tapped += (sender, e) =>
				{
					ShowFilter();
				};
			}
			else if (data.actionType == ActionType.Provider || data.actionType == ActionType.InfoSign)
			{
				tgr.Tapped += (sender, e) =>
				{
					var actionLoadEventArgs = (MasterDetailView.ActionLoadEventArgs)tgr.CommandParameter;
					// The popup is built on the first tap and cached in alProviderPopUp, which
					// every Provider and InfoSign cell shares. Later taps reuse it with the
					// arguments it was first built from.
					if (alProviderPopUp == null)
					{
						alProviderPopUp = CreateProviderPopupPanel(AppResourceTexts.dlgTitleNote, actionLoadEventArgs);
					}
					// The layout changes are posted to the main thread. The popup is added to
					// alRootLayout only if it is not already a child, so repeated taps never add
					// it twice; it is then moved back on screen by resetting TranslationX and
					// shown.
					Device.BeginInvokeOnMainThread(
							() =>
							{
								if (alRootLayout.Children.IndexOf(alProviderPopUp) < 0)
								{
									alRootLayout.Children.Add(alProviderPopUp);
								}
								alProviderPopUp.TranslationX = 0;
								alProviderPopUp.IsVisible = true;
							});
				};
			}
			else if (data.actionType == ActionType.List)
			{
				tgr.Tapped += (sender, e) =>
				{
					toggleListAndMap(ActionType.List);
				};
			}
			else if (data.actionType == ActionType.Map)
			{
				tgr.Tapped += (sender, e) =>
				{
					toggleListAndMap(ActionType.Map);
				};
			}
			else if (data.actionType == ActionType.GutscheinScannen)
			{
				tgr.Tapped += (sender, e) =>
				{
					OnSwitchContent(this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.ConfigKomponente, SourceItemData = new menuItem() });
				};
			}
			else if (data.actionType == ActionType.BonusWeltInfo)
			{
				tgr.Tapped += (sender, e) =>
				{
					// Picks a number from the concrete view type, where the first match wins, and
					// sends it as the faqItem's onr string. It is 1, 4, 5 or 10 for the four bonus
					// world list views and 0 for any other view.
					int paymentTextVariable = 0;
					if (this is bonusweltUnternehmenListView)
					{
						paymentTextVariable = 1;
					}
					else if (this is bonusweltCouponListView)
					{
						paymentTextVariable = 4;
					}
					else if (this is bonusweltGuthabenListView)
					{
						paymentTextVariable = 5;
					}
					else if (this is bonusweltStempelpassListView)
					{
						paymentTextVariable = 10;
					}
					OnSwitchContent(sender, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.BonusWeltInfo, KachelPosition = _loaderData.KachelPosition, SourceItemData = new faqItem { onr = paymentTextVariable.ToString() } });
				};
			}
			else if (data.actionType == ActionType.BonusWalletBelegList)
			{
				tgr.Tapped += (sender, e) =>
				{
                    // Refreshes the list, swaps the highlight so the receipt icon is active and
                    // the coupon icon inactive, then asks for the receipt list. The null checks
                    // allow a bar that has only one of the two wallet cells. The coupon handler
                    // below does the mirror image.
                    ListRefresh();
					if (imgFontBonusCoupon != null)
					{
						imgFontBonusCoupon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorHighlightFilterInaktiv"));
					}
					if (imgFontBonusRechnung != null)
					{
						imgFontBonusRechnung.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorHighlightFilterAction"));
					}
                    OnSwitchList(sender, new ListSwitchEventArgs { eListType = MasterListView.ListSwitchEventArgs.ListType.RechnungList });
                };
			}
			else if (data.actionType == ActionType.BonusWalletCouponList)
			{
				tgr.Tapped += (sender, e) =>
				{
                    ListRefresh();
					if (imgFontBonusCoupon != null)
					{
						imgFontBonusCoupon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorHighlightFilterAction"));
					}
					if (imgFontBonusRechnung != null)
					{
						imgFontBonusRechnung.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorHighlightFilterInaktiv"));
					}
                    OnSwitchList(sender, new ListSwitchEventArgs { eListType = MasterListView.ListSwitchEventArgs.ListType.CouponList });
                };
			}
			else if (data.actionType == ActionType.BonusAbo)
			{
				// Built when the cell is created, so for BonusAbo the actionData must be an
				// itemBase or null; the handler passes this stored object unchanged on every tap.
				tgr.CommandParameter = new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.BonusLadeFilterAbo, SourceItemData = (itemBase)data.actionData };
				tgr.Tapped += (sender, e) =>
				{
					OnSwitchContent(sender, (EventArgs)tgr.CommandParameter);
				};
			}
			// Adds one auto-width column per cell and places the cell at a column index equal to
			// the new column count, so each call lands to the right of the previous one.
			actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			actionGrid.Children.Add(actionElement, actionGrid.ColumnDefinitions.Count, 0);
			// The recognizer is attached to the whole cell, so taps on its padding count as well.
			actionElement.GestureRecognizers.Add(tgr);
			return true;
		}

		/// <summary>
		/// Called from Filter and Reminder taps, or directly with the flag set. The flag only ever
		/// sets InitShowFilter to true here and never clears it.
		/// </summary>
		public void ShowFilter(bool InitShowFilter = false)
		{
			if (InitShowFilter)
			{
				this.InitShowFilter = true;
			}
			// Without animation, the panel is placed at its final Y at once. With animation, it is
			// made visible first and then slides to Y 0 over 250 ms. In both cases the header,
			// list and footer jump left by appContainerOutOfBounds immediately.
			if (!App.IsAnimationEnabled())
			{
				slFilter.TranslationY = 0;
				slFilter.IsVisible = true;
				slHeaderAndList.TranslationX = -LayoutSettings.appContainerOutOfBounds;
				slFooterAction.TranslationX = -LayoutSettings.appContainerOutOfBounds;
			}
			else
			{
				slFilter.IsVisible = true;
				slHeaderAndList.TranslationX = -LayoutSettings.appContainerOutOfBounds;
				slFooterAction.TranslationX = -LayoutSettings.appContainerOutOfBounds;
				// The continuation is empty, and the method does not wait for the slide to finish.
				slFilter.TranslateTo(0, 0, 250).ContinueWith((t) =>
				{
				});
			}
			// Runs right after the layout changes, before any animation has completed.
			ReloadMultiselectDD();
		}

		#endregion Application actions (support user interaction)
	}
}
