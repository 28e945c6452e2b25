// Stand-in for the focus handling of Android's Forms renderers: an input view takes the focus from the one that had it,
// a date picker opens the date dialog instead
using System;

namespace Xamarin.Forms.Headless
{
    /// <summary>
    /// Keeps one static focused element, clearing the old holder's IsFocused before marking the new
    /// one; focus requests on other element kinds leave Result unset.
    /// </summary>
    static class Focus
    {
        static VisualElement focused;

        public static void Requested(object sender, VisualElement.FocusRequestArgs e)
        {
            var element = (VisualElement)sender;
            if (!e.Focus)
            {
                SetFocused(element, false);
                e.Result = true;
                return;
            }
            switch (element)
            {
                case DatePicker date:
                    var dialog = new global::Android.App.DatePickerDialog(Platform.Android.FormsAppCompatActivity.Current, (s, a) => date.Date = a.Date, date.Date.Year, date.Date.Month - 1, date.Date.Day);
                    dialog.DismissEvent += (s, a) => SetFocused(date, false);
                    SetFocused(date, true);
                    dialog.Show();
                    e.Result = true;
                    break;
                case InputView _:
                    SetFocused(element, true);
                    e.Result = true;
                    break;
            }
        }

        static void SetFocused(VisualElement element, bool value)
        {
            if (value && focused != null && focused != element)
                SetFocused(focused, false);
            focused = value ? element : focused == element ? null : focused;
            ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, value);
        }
    }
}
