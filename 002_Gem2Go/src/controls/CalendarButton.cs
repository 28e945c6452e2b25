using Xamarin.Forms;
using Gem2Go.views;

namespace Gem2Go
{
    /// <summary>
    /// Button that saves the event it carries to the device calendar.
    /// </summary>
    public class CalendarButton : Button
    {
        public MasterDetailView.ActionLoadEventArgs action;

        public CalendarButton(MasterDetailView.ActionLoadEventArgs action)
        {
            this.action = action;
        }
    }
}
