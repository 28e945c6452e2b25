/*
 * Scanner view subclass that adds nothing to its ZXing.Net.Mobile base.
 */
using Gem2Go.views;
using Xamarin.Forms;
using ZXing.Mobile;

namespace Gem2Go
{
    public class TorreviaZXingScannerView : ZXing.Net.Mobile.Forms.ZXingScannerView
    {

        public TorreviaZXingScannerView() : base()
        {
        }
    }
}
