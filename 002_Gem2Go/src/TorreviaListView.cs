/*
 * A ListView that recycles cells and hides row separators. The bool overload also sets both
 * scrollbars to Always or Never.
 */
using Xamarin.Forms;

namespace Gem2Go
{
    public class TorreviaListView : ListView
    {
        public bool CanScroll;
        /// <summary>
        /// RecycleElement reuses cell instances across rows, so cell content must come from
        /// bindings.
        /// </summary>
        public TorreviaListView() : base(ListViewCachingStrategy.RecycleElement)
        {
            this.CanScroll = true;
            SeparatorColor = Color.Transparent;
            SeparatorVisibility = SeparatorVisibility.None;
        }

        public TorreviaListView(bool scrollVisibility) : this()
        {
            this.VerticalScrollBarVisibility = scrollVisibility ? ScrollBarVisibility.Always : ScrollBarVisibility.Never;
            this.HorizontalScrollBarVisibility = scrollVisibility ? ScrollBarVisibility.Always : ScrollBarVisibility.Never;
        }
    }
}
