// Stand-in for Xamarin.Forms.Expander (dropped in Xamarin.Forms 5): shows its Header, and its Content while expanded; a tap on the header toggles it.
using System;

namespace Xamarin.Forms
{
    public class Expander : StackLayout
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), null, propertyChanged: OnHeaderChanged);
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), null, propertyChanged: (b, o, n) => ((Expander)b).Arrange());
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((Expander)b).Arrange());

        readonly TapGestureRecognizer headerTap = new TapGestureRecognizer();

        public Expander()
        {
            Spacing = 0;
            headerTap.Tapped += (s, e) =>
            {
                IsExpanded = !IsExpanded;
                Tapped?.Invoke(this, EventArgs.Empty);
            };
        }

        public event EventHandler Tapped;

        public View Header
        {
            get { return (View)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public void ForceUpdateSize()
        {
            InvalidateMeasure();
        }

        static void OnHeaderChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var expander = (Expander)bindable;
            ((View)oldValue)?.GestureRecognizers.Remove(expander.headerTap);
            ((View)newValue)?.GestureRecognizers.Add(expander.headerTap);
            expander.Arrange();
        }

        /// <summary>
        /// Content is added or removed at once, without the expand and collapse animation of the
        /// Xamarin.Forms Expander.
        /// </summary>
        void Arrange()
        {
            Children.Clear();
            if (Header != null)
                Children.Add(Header);
            if (IsExpanded && Content != null)
                Children.Add(Content);
        }
    }
}
