// Stand-in for Syncfusion SfRotator (Syncfusion.SfRotator.XForms): shows one item through ItemTemplate and moves on every NavigationDelay ms while EnableAutoPlay.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfRotator.XForms
{
    /// <summary>
    /// Shows only the current item of ItemsSource through ItemTemplate and, while autoplaying,
    /// steps to the next one on a Device timer; DotPlacement, EnableSwiping and NavigationDirection
    /// are stored but nothing here reads them, whereas Syncfusion's rotator draws dots and takes
    /// swipes.
    /// </summary>
    public enum DotPlacement
    {
        Default
    }

    public enum NavigationDirection
    {
        Horizontal
    }

    public class SfRotator : ContentView
    {
        IEnumerable itemsSource;
        bool enableAutoPlay;
        int index;
        int run;

        public DotPlacement DotPlacement { get; set; }
        public bool EnableLooping { get; set; }
        public bool EnableSwiping { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public int NavigationDelay { get; set; }
        public NavigationDirection NavigationDirection { get; set; }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                itemsSource = value;
                index = 0;
                Render();
            }
        }

        public bool EnableAutoPlay
        {
            get { return enableAutoPlay; }
            set
            {
                enableAutoPlay = value;
                int current = ++run;
                if (enableAutoPlay && NavigationDelay > 0)
                {
                    Device.StartTimer(TimeSpan.FromMilliseconds(NavigationDelay), () => current == run && Next());
                }
            }
        }

        bool Next()
        {
            int count = itemsSource?.Cast<object>().Count() ?? 0;
            if (count < 2 || (!EnableLooping && index >= count - 1))
            {
                return false;
            }
            index = (index + 1) % count;
            Render();
            return true;
        }

        void Render()
        {
            object item = itemsSource?.Cast<object>().Skip(index).FirstOrDefault();
            if (item == null)
            {
                Content = null;
                return;
            }
            object content = ItemTemplate?.CreateContent();
            View view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item.ToString() };
            view.BindingContext = item;
            Content = view;
        }
    }
}
