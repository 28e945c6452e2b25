/*
 * Tells listeners of MenuItemClicked which menu entry was tapped, its group position and the
 * function of its tile.
 */
using System;
using gem2go.data;

namespace Gem2Go.Contracts.Models
{
    public class MenuItemClickedEventArgs : EventArgs
    {
        public Guid MenuGuid { get; set; }
        public int MenuGroupReihung { get; set; }
        public Gem2GoHttpConnection.Gem2GoFunktion KachelFunktion { get; set; }
    }
}
