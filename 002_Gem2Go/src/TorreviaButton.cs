/*
 * A themed, rounded button built from a label inside a StackLayout, wrapped in a clipped
 * PancakeView. Tapping the wrapper raises Clicked only while the inner StackLayout is enabled. For
 * accessibility, the wrapper and the label are taken out of the tree and the StackLayout is
 * exposed with the label text as its name, so a screen reader meets one element. The Text setter
 * keeps that name in sync.
 */
using System;
using Xamarin.Forms;

namespace Gem2Go
{
    public class TorreviaButton : ContentView
    {
        TextLabel lbl;
        StackLayout btn;

        public TorreviaButton(string text)
        {
            btn = new StackLayout();
            btn.Spacing = 0;
            // A direct color is set first, and the binding on the next line then supplies the
            // themed ActionBar color.
            btn.BackgroundColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorAction);
            btn.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
            btn.HorizontalOptions = LayoutOptions.FillAndExpand;
            btn.VerticalOptions = LayoutOptions.FillAndExpand;

            // Vertical padding and corner radius scale with reduzeFaktor. For example, a factor of
            // 0.8 gives 8 units each.
            btn.Padding = new Thickness(0, 10 * LayoutSettings.reduzeFaktor, 0, 10 * LayoutSettings.reduzeFaktor);

            lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelActionSubmit);
            lbl.LineBreakMode = LineBreakMode.TailTruncation;
            lbl.VerticalTextAlignment = TextAlignment.Center;

            lbl.HorizontalTextAlignment = TextAlignment.Center;
            lbl.VerticalOptions = LayoutOptions.CenterAndExpand;
            lbl.HorizontalOptions = LayoutOptions.Center;
            lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
            lbl.Text = text;
            btn.Children.Add(lbl);

            Xamarin.Forms.PancakeView.PancakeView btnView = new Xamarin.Forms.PancakeView.PancakeView();
            btnView.Border = new Xamarin.Forms.PancakeView.Border { Thickness = 0, Color = Color.Transparent };
            btnView.CornerRadius = 10 * LayoutSettings.reduzeFaktor;
            btnView.Padding = 0;
            btnView.Content = btn;
            btnView.HasShadow = false;
            // Clipping makes the StackLayout's background follow the rounded corners.
            btnView.IsClippedToBounds = true;
            TapGestureRecognizer tgr = new TapGestureRecognizer();
            // Enablement is checked on btn, not on this view or the tapped sender, so disabling
            // the StackLayout silences Clicked.
            tgr.Tapped += (s, e) =>
            {
                //https://forums.xamarin.com/discussion/117543/tapgesturerecognizer-occasionally-points-to-wrong-sender-causing-crash-on-ios
                if (btn.IsEnabled)
                {
                    Clicked?.Invoke(s, e);
                }
            };
            
            btnView.GestureRecognizers.Add(tgr);

            AutomationProperties.SetIsInAccessibleTree(btnView, false);
            AutomationProperties.SetIsInAccessibleTree(lbl, false);
            // The accessible name is copied once here. Later text changes must go through the Text
            // property so that the name follows.
            AutomationProperties.SetName(btn, lbl.Text);
            AutomationProperties.SetIsInAccessibleTree(btn, true);

            Content = btnView;
        }

        public string Text
        {
            get { return lbl.Text; }
            set
            {
                // Besides the visible text, the setter renews the accessible name and the tree
                // flags so that screen readers announce the new text.
                lbl.Text = value;
                if (btn != null)
                {
                    AutomationProperties.SetIsInAccessibleTree(lbl, false);
                    AutomationProperties.SetName(btn, lbl.Text);
                    AutomationProperties.SetIsInAccessibleTree(btn, true);
                }
            }
        }

        public delegate void TappedHandler(object sender, EventArgs e);
        public event TappedHandler Clicked;


        /// <summary>
        /// Raises Clicked under the same enabled check as the tap handler in the constructor.
        /// </summary>
        void BtnViewTapped(object s, EventArgs e)
        {
            //https://forums.xamarin.com/discussion/117543/tapgesturerecognizer-occasionally-points-to-wrong-sender-causing-crash-on-ios
            if (btn.IsEnabled)
            {
                Clicked?.Invoke(s, e);
            }
        }
    }
}
