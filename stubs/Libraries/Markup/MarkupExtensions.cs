// Stand-in for Xamarin.Forms.Markup (C# markup, removed from Xamarin.Forms 5): the chained grid, resource and binding helpers the app calls.
namespace Xamarin.Forms.Markup
{
    public static class MarkupExtensions
    {
        public static TView Row<TView>(this TView view, int row) where TView : View
        {
            Grid.SetRow(view, row);
            return view;
        }

        public static TView Column<TView>(this TView view, int column) where TView : View
        {
            Grid.SetColumn(view, column);
            return view;
        }

        public static TView ColumnSpan<TView>(this TView view, int span) where TView : View
        {
            Grid.SetColumnSpan(view, span);
            return view;
        }

        public static TElement DynamicResource<TElement>(this TElement element, BindableProperty property, string key) where TElement : Element
        {
            element.SetDynamicResource(property, key);
            return element;
        }

        public static TBindable Bind<TBindable>(this TBindable bindable, BindableProperty targetProperty, string path, string stringFormat = null) where TBindable : BindableObject
        {
            bindable.SetBinding(targetProperty, new Binding(path, stringFormat: stringFormat));
            return bindable;
        }
    }
}
