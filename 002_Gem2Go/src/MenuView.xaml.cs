using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Gem2Go
{
    public class MenuItem: ContentView
    {
        /// <summary>
        /// image and text are not used, and the local layout is never attached, so the item has no
        /// content.
        /// </summary>
        public MenuItem(CachedImageFF image, TextLabel text)
        {
            AbsoluteLayout al = new AbsoluteLayout();

        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);
        }
    }
}
