// Stand-in for Syncfusion SfListView (Syncfusion.ListView.XForms): rows from ItemTemplate in a scrolling stack; a tap selects, a pan swipes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Syncfusion.ListView.XForms.Control;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum ScrollToPosition
    {
        End
    }

    /// <summary>
    /// Empty here, while the Syncfusion selection args carry the added and removed items, so a
    /// handler of this stub can only read SelectedItem.
    /// </summary>
    public class ItemSelectionChangedEventArgs : EventArgs
    {
    }

    public class SwipeStartedEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }

        public bool Cancel { get; set; }
    }

    public class SwipeEndedEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
    }

    public class SwipingEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }

        public double SwipeOffSet { get; internal set; }
    }

    public class SwipeView : ContentView
    {
    }

    public class SfListView : ContentView
    {
        readonly StackLayout rows = new StackLayout { Spacing = 0 };
        readonly ScrollView scroll;
        IEnumerable itemsSource;
        DataTemplate itemTemplate;
        double itemSize;
        SwipeView swipeView;
        ContentView swipedRow;
        View swipedContent;

        public SfListView()
        {
            scroll = new ScrollView { Content = rows };
            Content = scroll;
        }

        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<SwipeStartedEventArgs> SwipeStarted;
        public event EventHandler<SwipeEndedEventArgs> SwipeEnded;
        public event EventHandler<SwipingEventArgs> Swiping;

        public bool AllowSwiping { get; set; }
        public double SwipeOffset { get; set; }
        public DataTemplate RightSwipeTemplate { get; set; }
        public object SelectedItem { get; set; }

        public double ItemSize
        {
            get { return itemSize; }
            set
            {
                itemSize = value;
                Refresh();
            }
        }

        public DataTemplate ItemTemplate
        {
            get { return itemTemplate; }
            set
            {
                itemTemplate = value;
                Refresh();
            }
        }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                if (itemsSource is INotifyCollectionChanged oldSource)
                {
                    oldSource.CollectionChanged -= OnCollectionChanged;
                }
                itemsSource = value;
                if (itemsSource is INotifyCollectionChanged newSource)
                {
                    newSource.CollectionChanged += OnCollectionChanged;
                }
                Refresh();
            }
        }

        /// <summary>
        /// Both indices are ignored and every row is rebuilt, which also closes any open swipe,
        /// where SfListView refreshes only the items in the given range.
        /// </summary>
        public void RefreshListViewItem(int startIndex, int endIndex)
        {
            Refresh();
        }

        /// <summary>
        /// The position argument is ignored and the matching row is always scrolled to the end of
        /// the view, where SfListView places the item by the position it is given.
        /// </summary>
        public void ScrollTo(object item, ScrollToPosition position, bool animated)
        {
            View row = rows.Children.FirstOrDefault(r => Equals(r.BindingContext, item));
            if (row != null)
            {
                _ = scroll.ScrollToAsync(row, Xamarin.Forms.ScrollToPosition.End, animated);
            }
        }

        public void ResetSwipe(bool animated)
        {
            if (swipedRow != null)
            {
                swipedRow.Content = swipedContent;
            }
            swipedRow = null;
            swipedContent = null;
            swipeView = null;
        }

        internal VisualContainer GetVisualContainer()
        {
            var children = new List<View>();
            if (swipeView != null)
            {
                children.Add(swipeView);
            }
            children.AddRange(rows.Children);
            return new VisualContainer(children);
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        void Refresh()
        {
            ResetSwipe(false);
            rows.Children.Clear();
            if (itemsSource == null)
            {
                return;
            }
            foreach (object item in itemsSource.Cast<object>().ToList())
            {
                rows.Children.Add(CreateRow(item));
            }
        }

        View CreateRow(object item)
        {
            DataTemplate template = itemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : itemTemplate;
            object content = template?.CreateContent();
            View view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
            var row = new ContentView { Content = view, BindingContext = item };
            if (itemSize > 0)
            {
                row.HeightRequest = itemSize;
            }
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                SelectedItem = item;
                SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs());
            };
            row.GestureRecognizers.Add(tap);
            if (AllowSwiping)
            {
                var pan = new PanGestureRecognizer();
                bool cancelled = false;
                pan.PanUpdated += (s, e) =>
                {
                    if (e.StatusType == GestureStatus.Started)
                    {
                        var args = new SwipeStartedEventArgs { ItemData = item };
                        SwipeStarted?.Invoke(this, args);
                        cancelled = args.Cancel;
                        if (!cancelled)
                        {
                            ResetSwipe(false);
                            swipedRow = row;
                            swipedContent = row.Content;
                            // The swipe template replaces the whole row at once and SwipeOffset is
                            // never read, unlike SfListView, which slides the item aside to show
                            // the template next to it.
                            swipeView = new SwipeView { Content = RightSwipeTemplate?.CreateContent() as View, BindingContext = item };
                            row.Content = swipeView;
                        }
                    }
                    else if (!cancelled && e.StatusType == GestureStatus.Running)
                    {
                        Swiping?.Invoke(this, new SwipingEventArgs { ItemData = item, SwipeOffSet = e.TotalX });
                    }
                    else if (!cancelled)
                    {
                        SwipeEnded?.Invoke(this, new SwipeEndedEventArgs { ItemData = item });
                    }
                };
                row.GestureRecognizers.Add(pan);
            }
            return row;
        }
    }
}

namespace Syncfusion.ListView.XForms.Control
{
    public class VisualContainer
    {
        internal VisualContainer(IList<View> children)
        {
            Children = children;
        }

        public IList<View> Children { get; }
    }
}

namespace Syncfusion.ListView.XForms.Control.Helpers
{
    public static class SfListViewHelper
    {
        public static VisualContainer GetVisualContainer(SfListView listView)
        {
            return listView.GetVisualContainer();
        }
    }
}
