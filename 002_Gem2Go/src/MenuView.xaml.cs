using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Gem2Go
{
    public class MenuItem: ContentView
    {
        /// <summary>
        /// image and text are not used, so the item has no content.
        /// </summary>
        public MenuItem(CachedImageFF image, TextLabel text)
        {

        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);
        }
    }
}
