/*
 * Renders a tappable three-state switch (passive, active, unactive) as a Font Awesome square icon
 * with spoken alt text, and reports taps through OnSwitchStatusChanged. The constructor wires a
 * tap recognizer, a property-changed handler that redraws the icon, colour and alt text whenever
 * IsSwitchOn changes, and an initial active look. Passive switches ignore taps and never raise the
 * event. When Item is null a tap toggles IsSwitchOn itself; otherwise IsSwitchOn is left for the
 * caller or binding to change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using gem2go.data.json;
using static gem2go.data.sql.itemBase;

namespace Gem2Go.views
{
    public class PushSwitchSwitchedEventArgs
    {
        public bool NewState { get; set; }
    }
    public class PushSwitch : ContentView
    {
        public delegate void SwitchStatusChanged(object sender, PushSwitchSwitchedEventArgs e);
        public event SwitchStatusChanged OnSwitchStatusChanged;
        public FontAwesomeIconTextLabel pushImg;
        private TaggedImage img;
        private TapGestureRecognizer tgr;
        public object Value;

        public static readonly BindableProperty IsSwitchOnProperty = BindableProperty.Create(
            propertyName: "IsSwitchOn",
            returnType: typeof(SwitchStatus),
            declaringType: typeof(PushSwitch),
            defaultValue: SwitchStatus.active,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty ItemProperty = BindableProperty.Create(
            propertyName: "Item",
            returnType: typeof(object),
            declaringType: typeof(PushSwitch),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay);

        public SwitchStatus IsSwitchOn
        {
            get { return (SwitchStatus)GetValue(IsSwitchOnProperty); }
            set { SetValue(IsSwitchOnProperty, value); }
        }
        public object Item
        {
            get { return GetValue(ItemProperty); }
            set { SetValue(ItemProperty, value); }
        }
        public object Tag { get; set; }

        public void UpdatePush()
        {
            // Passive raises nothing; otherwise listeners get two calls, first with the current
            // state and then with its opposite, so active yields true then false.
            if (IsSwitchOn != SwitchStatus.passive)
            {
                bool state = IsSwitchOn == SwitchStatus.active ? true : false;
                if (OnSwitchStatusChanged != null)
                {
                    OnSwitchStatusChanged(this, new PushSwitchSwitchedEventArgs
                    {
                        NewState = state
                    });
                    OnSwitchStatusChanged(this, new PushSwitchSwitchedEventArgs
                    {
                        NewState = !state
                    });
                }
            }
        }

        public PushSwitch(Color TextColor, string AltText = null)
        {
            if (AltText == null)
            {
                AltText = AppResourceTexts.sprpush;
            }
            tgr = new TapGestureRecognizer();

            // NewState carries the state from before any toggle. Example: with Item null and the
            // switch active, a tap sets unactive and reports NewState true.
            tgr.Tapped += (object sender, EventArgs e) => {
                if (IsSwitchOn != SwitchStatus.passive)
                {
                    bool state = IsSwitchOn == SwitchStatus.active ? true : false;
                    // With Item set, the tap only reports and IsSwitchOn stays as it was.
                    if (Item == null)
                    {
                        IsSwitchOn = IsSwitchOn == SwitchStatus.active ? SwitchStatus.unactive : SwitchStatus.active;
                    }

                    if (OnSwitchStatusChanged != null)
                    {
                        OnSwitchStatusChanged(this, new PushSwitchSwitchedEventArgs
                        {
                            NewState = state
                        });
                    }
                }
            };

            GestureRecognizers.Add(tgr);
            pushImg = new FontAwesomeIconTextLabel();

            pushImg.CustomFont = TextLabel.FontStyle.FontAwesomeRegular;
            // The icon size scales with the container height, so a height of 800 gives 800 × 0.041
            // = 32.8.
            pushImg.CustomFontSize = LayoutSettings.appContainerHeight * .041;

            img = new TaggedImage
            {
                WidthRequest = 30,
                HeightRequest = 30,
            };

            // PositionProportional puts the icon at the left edge and centres it vertically, and
            // the -1 width and height leave its size to AutoSize.
            AbsoluteLayout.SetLayoutBounds(pushImg, new Rectangle(0, .5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(pushImg, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout container = new AbsoluteLayout();
            container.Children.Add(pushImg);

            Content = container;

            // This handler is attached before IsSwitchOn is set below, so it reacts to every later
            // state change.
            PropertyChanged += (object s, System.ComponentModel.PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == IsSwitchOnProperty.PropertyName)
                {
                    // Passive and unactive both show the checked square, and only active shows the
                    // empty square.
                    pushImg.Text = IsSwitchOn == SwitchStatus.passive ? FontAwesome.FACheckSquare : IsSwitchOn == SwitchStatus.active ? FontAwesome.FASquare : FontAwesome.FACheckSquare;
                    // The theme colour is rebound only when the transparent default was passed, so
                    // a caller-given colour stays fixed in every state.
                    if (TextColor == Color.Transparent) 
                    {
                        pushImg.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(IsSwitchOn == SwitchStatus.passive ? "ColorBlack" : "ColorAction"));
                    }
                    // Passive gets no state word, so the text ends in a bare space.
                    pushImg.AltText = AltText + " " + (IsSwitchOn == SwitchStatus.passive ? "" : IsSwitchOn == SwitchStatus.active ? AppResourceTexts.spraktivieren : AppResourceTexts.sprdeaktivieren);
                }
            };

            // These lines set the active look directly, matching the active state assigned at the
            // end of the constructor.
            pushImg.Text = FontAwesome.FASquare;
            if (TextColor == Color.Transparent)
            {
                pushImg.TextColor = ThemeColor.Instance.ColorAction;
            } else
            {
                pushImg.TextColor = TextColor;
            }

            pushImg.AltText = AltText + " " + AppResourceTexts.spraktivieren;
            IsSwitchOn = SwitchStatus.active;
        }

        public PushSwitch(string AltText = null) : this(Color.Transparent, AltText)
        {
        }

        public List<PushSwitchItem> Items { get; private set; }

        /// <summary>
        /// One switch for a group of entries; it starts on when an entry's selected value is its
        /// group value.
        /// </summary>
        public PushSwitch(List<PushSwitchItem> items, string AltText = null) : this(Color.Transparent, AltText)
        {
            Items = items;
            // Object.Equals treats two nulls as equal, which is why SelectedValue is tested for
            // null first. A null list makes Any throw an ArgumentNullException.
            if (items.Any(i => i.SelectedValue != null && Equals(i.SelectedValue, i.ValueGroup)))
            {
                IsSwitchOn = SwitchStatus.unactive;
            }
        }

        /// <summary>
        /// The switch in a row, inside a stack: Children[0] is the row.
        /// </summary>
        public StackLayout GetSwitch()
        {
            // The switch is wrapped in a horizontal row so that callers can add more views beside
            // it through Children[0].
            StackLayout row = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { this } };
            return new StackLayout { Children = { row } };
        }
    }
}
