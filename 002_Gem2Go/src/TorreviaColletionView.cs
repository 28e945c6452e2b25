using System;
using Xamarin.Forms;

namespace Gem2Go
{
    public class TorreviaColletionView : CollectionView
    {
        public bool usedForFilter;
        public bool setRowHeight;
        public bool isMenu;
        public int RowHeight;
        public int scrollPositionY;

        public TorreviaColletionView(bool setRowHeight)
        {
            this.scrollPositionY = 0;
            this.setRowHeight = setRowHeight;
            SelectionMode = SelectionMode.Single;
            this.Scrolled += TorreviaColletionView_Scrolled;
        }

        private void TorreviaColletionView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // Despite its name, this stores the index of the first visible item, not a pixel
            // offset.
            this.scrollPositionY = e.FirstVisibleItemIndex;
        }

        public TorreviaColletionView() : this(true)
        {
        }

        /// <summary>
        /// Hides the base IsVisible, so the extra behaviour only runs when the setter is called
        /// through a TorreviaColletionView typed reference.
        /// </summary>
        new public bool IsVisible
        {
            set
            {
                //~then the whole filter will be hidden, especially useful in the menu otherwise
                //~you would have the input caret blinking with keyboard shortcuts like tab key
                if (this.usedForFilter)
                {
                    if (value)
                    {
                        // Accessibility is restored and the view moved back before it is made
                        // visible, so it never appears while still shifted off screen.
                        SetAccessibility(this, true);
                        this.TranslationX = 0;
                    }
                }
                base.IsVisible = value;
                if (this.usedForFilter && !value)
                {
                    SetAccessibility(this, false);
                    // Hidden filters are also moved off screen by appContainerOutOfBounds, so
                    // focus traversal cannot reach them.
                    this.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                }
            }
            get { return base.IsVisible; }
        }

        /// <summary>
        /// Walks up the parents to the first exact AbsoluteLayout and toggles RemoveAccessibility
        /// on its direct TorreviaStacklayout children. If there is no such ancestor, nothing
        /// changes.
        /// </summary>
        public void SetAccessibility(Element v, bool removeAccessibility)
        {
            if (v.Parent != null)
            {
                if (v.Parent.GetType() == typeof(AbsoluteLayout))
                {
                    foreach (var s in (v.Parent as AbsoluteLayout).Children)
                    {
                        // Exact type comparison, so subclasses of TorreviaStacklayout are skipped.
                        if (s.GetType() == typeof(TorreviaStacklayout))
                        {
                            (s as TorreviaStacklayout).RemoveAccessibility = removeAccessibility;
                        }
                    }
                }
                else
                {
                    this.SetAccessibility(v.Parent, removeAccessibility);
                }
            }
        }
    }
}
