/*
 * An AbsoluteLayout that adds only a settable LayoutPadding thickness.
 */
using Xamarin.Forms;

namespace Gem2Go
{
    public class KioskAbsolutelayout : AbsoluteLayout
    {

        public Thickness LayoutPadding { get; set; }
        public KioskAbsolutelayout()
        {
        }
    }
}
