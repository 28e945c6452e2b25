/*
 * Builds one gallery slide: an Image whose source is the bound context's Foto run through the
 * given converter, optionally stacked over a Label bound to Bez. Both bindings resolve against
 * whatever BindingContext the slide inherits, so the caller must supply an item with those
 * properties.
 */
using Gem2Go;
using Xamarin.Forms;

namespace gem2go.data.json
{
    // One slide of a photo slider: the bound item's Foto through the given converter, the title as its accessible name.
    public class JsonFotogalerieView : ContentView
    {
        readonly Image image;

        /// <summary>
        /// Kept only as the image's Aspect: fill crops the photo to cover the slide, fit shows the
        /// whole photo inside it.
        /// </summary>
        public bool IsSlider
        {
            get { return image.Aspect == Aspect.AspectFill; }
            set { image.Aspect = value ? Aspect.AspectFill : Aspect.AspectFit; }
        }

        public JsonFotogalerieView(ImageSourceValueConverter isvc, string title, bool isSlider, bool showBez)
        {
            image = new Image { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            image.SetBinding(Image.SourceProperty, "Foto", converter: isvc);
            AutomationProperties.SetName(image, title);
            IsSlider = isSlider;
            if (!showBez)
            {
                Content = image;
                return;
            }
            Label bez = new Label();
            bez.SetBinding(Label.TextProperty, "Bez");
            Content = new StackLayout { Spacing = 0, Children = { image, bez } };
        }
    }
}
