/*
 * Subclasses Syncfusion's SfListView without changes; the bool overload just chains to the
 * parameterless constructor.
 */
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace Gem2Go
{
    public class TorreviaSfListView : SfListView
    {
        public TorreviaSfListView()
        {
           
        }

        public TorreviaSfListView(bool scrollVisibility) : this()
        {
           
        }
    }
}
