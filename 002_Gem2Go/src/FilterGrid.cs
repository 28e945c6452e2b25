/*
 * Gives a Grid one visual state group with the states Normal and Selected. In Selected, the grid's
 * BackgroundColor is bound to the theme's ColorBackgroundEven. Normal has no setters, so moving
 * back to it lets VisualStateManager remove that background. Registering the group on the grid
 * lets whatever sets the Selected state highlight the row.
 */
using Xamarin.Forms;

namespace Gem2Go
{
    public class FilterGrid : Grid
    {
        public FilterGrid()
        {
            VisualStateGroupList visualStateGroupList = new VisualStateGroupList();
            VisualStateGroup visualStateGroup = new VisualStateGroup();

            VisualState visualStateNormal = new VisualState();
            visualStateNormal.Name = "Normal";

            VisualState visualStateSelected = new VisualState();
            visualStateSelected.Name = "Selected";
            // The value is a theme binding rather than a fixed colour, so the highlight follows
            // the colour the theme provides.
            Setter selectedSetter = new Setter()
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven")
            };
            visualStateSelected.Setters.Add(selectedSetter);

            visualStateGroup.States.Add(visualStateNormal);
            visualStateGroup.States.Add(visualStateSelected);

            visualStateGroupList.Add(visualStateGroup);

            VisualStateManager.SetVisualStateGroups(this, visualStateGroupList);
        }
    }
}
