using System.Collections.Generic;
using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Filter buttons laid out in wrapping rows; a date button's picker follows it as a spacer.
    /// </summary>
    public class FilterButtonsView : FlexLayout
    {
        public List<TerminFilter.FilterButton> filterButtons = new List<TerminFilter.FilterButton>();
        public List<View> spacers = new List<View>();

        public FilterButtonsView()
        {
            Wrap = FlexWrap.Wrap;
            Direction = FlexDirection.Row;
            JustifyContent = FlexJustify.Start;
            AlignItems = FlexAlignItems.Center;
        }

        public void AddButton(TerminFilter.FilterButton button)
        {
            filterButtons.Add(button);
            Children.Add(button);
        }

        public void AddSpacer(View spacer)
        {
            spacers.Add(spacer);
            Children.Add(spacer);
        }
    }
}
