/*
 * Shows a menu group as a heading over a three-column grid of tiles, one menuItemView per menu
 * item. Every tile shares the group's single tap recognizer, and a tap raises OnMenuItemClicked
 * with the tile's Guid and the group's order value. Tiles are filled in row by row as AddMenuItem
 * is called, and colours fall back from the item to the community configuration to the group
 * colour.
 */
using Gem2Go.Contracts.Models;
using gem2go.data.sql;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public partial class menuGroupView : ContentView
    {
        public delegate void MenuItemClicked(object sender, MenuItemClickedEventArgs e);
        public enum GroupMode
        {
            TopUsed = 0,
            Normal = 1,
        }

        /// <summary>
        /// One recognizer is shared by all tiles, so the tapped tile is told apart only by the
        /// sender.
        /// </summary>
        private TapGestureRecognizer gestureRecognizer;
        private Grid menuItems;
        public event MenuItemClicked OnMenuItemClicked;

        public int MenuGroupReihung { get; private set; }

        readonly gemeindeKonfig instanceConfig;
        readonly Color fgColor;
        public menuGroupView(gemeindeKonfig instanceConfig, string groupName, int groupReihung, string groupColor, GroupMode mode)
        {
            this.instanceConfig = instanceConfig;
            this.fgColor = instanceConfig.getColor(groupColor);

            var groupHead = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelMenuGroup);

            // Only Normal mode binds the white theme background; TopUsed keeps the default
            // background.
            if (mode != GroupMode.TopUsed)
            {
                if (mode == GroupMode.Normal)
                {
                    SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorWhite)));
                }
            }

            // A null name leaves the heading label with whatever text the layout settings gave it.
            if (groupName != null)
            {
                groupHead.Text = groupName.ToUpper();
            }
            var abs = new AbsoluteLayout()
            {
                Padding = new Thickness(0, 0, 0, 5),
            };

            abs.Children.Add(groupHead);

            menuItems = new Grid()
            {
                ColumnDefinitions =
                {
                        new ColumnDefinition(),
                        new ColumnDefinition(),
                        new ColumnDefinition()
                },
                RowSpacing = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.MenuGroupBot)
            };

            var horizontalStack = new StackLayout()
            {
                Padding = new Thickness(
                       LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                       LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.MenuGroupTop),
                       LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                       LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.MenuGroupBot)
                    ),
                Spacing = 15,
            };

            horizontalStack.Children.Add(abs);
            horizontalStack.Children.Add(menuItems);

            MenuGroupReihung = groupReihung;
            Content = horizontalStack;

            // The recognizer exists only after construction, so AddMenuItem may be called only on
            // a finished instance.
            gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += MenuItem_Tapped;
        }

        private void MenuItem_Tapped(object sender, EventArgs e)
        {
            // The cast holds because the recognizer is attached only to menuItemView tiles in
            // AddMenuItem.
            var menuItem = (menuItemView)sender;
            // Without a subscriber the tap is ignored.
            if (OnMenuItemClicked != null)
            {
                OnMenuItemClicked(sender, new MenuItemClickedEventArgs() { MenuGuid = menuItem.MenuGuid, MenuGroupReihung = MenuGroupReihung });
            }
        }

        public void AddMenuItem(gem2go.data.sql.menuItem menuItem)
        {
            var viw = new menuItemView(instanceConfig, menuItem, this.fgColor);
            viw.GestureRecognizers.Add(this.gestureRecognizer);
            // The current child count picks the cell in row-major order: with three tiles present
            // the fourth goes to column 0, row 1.
            menuItems.Children.Add(viw, menuItems.Children.Count % 3, menuItems.Children.Count / 3);
        }

        public void ClearMenuItems()
        {
            // After clearing, the next added tile starts again at column 0, row 0.
            menuItems.Children.Clear();
        }

        /// <summary>
        /// Gibt die "KachelGid" der in der MenuGruppe enthaltenen MenuItems
        /// </summary>
        /// <returns>Liste der KachelGids</returns>
        public List<Guid> GetMenuItems()
        {
            // Guids come back in grid child order, which is the order the tiles were added.
            return menuItems.Children.Select(mi => ((menuItemView)mi).MenuGuid).ToList();
        }

        public class menuItemView : ContentView
        {
            public Guid MenuGuid { get; set; }
            public menuItemView(gemeindeKonfig gmdConfig, menuItem menuItem, Color textColor)
            {
                // Transparent is treated as unset, so the community's background colour is used
                // instead.
                var menuFgColor = menuItem.getColor(menuItem.BackgroundColor);
                if (menuFgColor == Color.Transparent)
                {
                    menuFgColor = gmdConfig.GetBackgroundColor;
                }

                var menuBdColor = menuItem.getColor(menuItem.BorderColor);
                if (menuBdColor == Color.Transparent)
                {
                    menuBdColor = gmdConfig.GetBorderColor;
                }
                // The item's icon URL becomes the image, and its text doubles as the image's
                // alternative text.
                var mi = new MenuImage(menuItem.IconImage, menuBdColor, menuFgColor, menuItem.Text);
                var txt = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelMenuItem);
                // Text colour falls back three times: the item's colour, then the community's menu
                // text colour, then the colour the group passed in.
                var txtclr = menuItem.getColor(menuItem.MenuTextColor);
                if (txtclr == Color.Transparent)
                {
                    txtclr = gmdConfig.getColor(gmdConfig.MenuTextColor);
                }
                if (txtclr == Color.Transparent)
                {
                    txtclr = textColor;
                }
                txt.TextColor = txtclr;
                txt.Text = menuItem.Text;

                // This Guid is what tap events and GetMenuItems report for the tile.
                this.MenuGuid = menuItem.KachelGid;

                var verticalStack = new StackLayout();
                verticalStack.Children.Add(mi);
                verticalStack.Children.Add(txt);
                this.Content = verticalStack;
            }
        }
    }
}
