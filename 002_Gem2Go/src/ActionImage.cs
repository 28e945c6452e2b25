/*
 * Builds a round image with an icon-font glyph centred on top of it, both auto-sized children of
 * an absolute layout, and exposes properties that forward to the glyph label or the image. The
 * image is added first, so the glyph draws above it.
 */
using Xamarin.Forms;
using static Gem2Go.LayoutSettings;

namespace Gem2Go
{
    public class ActionImage : TorreviaAbsolutelayout
    {
        CircledImage circledImage;
        FontAwesomeIconTextLabel fALabel;
        public ActionImage(LayoutImage circledImageLayout, string FAText, IconTextLabelLayout fontAwesomeLayout)
        {

            circledImage = new CircledImage();
            LayoutSettings.setLayoutImage(circledImage, circledImageLayout);

            // A proportional X and Y of 0.5 with a width and height of -1
            // (AbsoluteLayout.AutoSize) centres the child at its own measured size.
            AbsoluteLayout.SetLayoutBounds(circledImage, new Rectangle(.5, .5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(circledImage, (AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional));
            Children.Add(circledImage);
            fALabel = LayoutSettings.getFontAwesomeIconsLabel(fontAwesomeLayout);
            fALabel.Text = FAText;
            // Four glyphs get the layout's font size scaled down, e.g. a size of 20 becomes 12 for
            // the share icon; any other glyph keeps the configured size. The scaling happens only
            // here, so setting FAText later does not rescale.
            if(FAText == FontAwesome.FAMapAlt)
            {
                fALabel.CustomFontSize = fALabel.CustomFontSize * 0.8;

            }else if(FAText == FontAwesome.FAPhone)
            {
                fALabel.CustomFontSize = fALabel.CustomFontSize * 0.85;

            }
            else if (FAText == FontAwesome.FARoad)
            {
                fALabel.CustomFontSize = fALabel.CustomFontSize * 0.9;

            }
            else if (FAText == FontAwesome.FAShareAlt)
            {
                fALabel.CustomFontSize = fALabel.CustomFontSize * 0.6;

            }
            AbsoluteLayout.SetLayoutBounds(fALabel, new Rectangle(.5, .5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(fALabel, (AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional));
            // The glyph is kept out of the screen-reader tree; AltText on the image carries the
            // accessible description.
            AutomationProperties.SetIsInAccessibleTree(fALabel, false);
            Children.Add(fALabel);
        }

        public string FAText
        {

            get => fALabel.Text;
            set => fALabel.Text = value;
        }

        public Thickness FAMargin
        {
            get => fALabel.Margin;
            set => fALabel.Margin = value;

        }

        public double CustomFontSize
        {
            get => fALabel.CustomFontSize;
            set => fALabel.CustomFontSize = value;
        }

        public double CircleSize
        {
            get => circledImage.WidthRequest;
            // Width and height requests are set together so the image stays square; the getter
            // reads only the width.
            set => circledImage.WidthRequest = circledImage.HeightRequest = value;

        }

        public string AltText
        {
            get => circledImage != null ? circledImage.AltText : "";
            set { if (circledImage != null) circledImage.AltText = value; }
        }
    }
}
