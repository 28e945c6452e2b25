/*
 * A settings-list entry that keeps its title, icon glyph, image and font style in private fields
 * and hands them to the base class through the get overrides. Two computed flags let a view show
 * either the icon glyph or the plain image. loadJsonData returns false, so this entry is never
 * filled from JSON data.
 */
using System;
using Plugin.NFC;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

using ListView = Xamarin.Forms.ListView;
using TextAlignment = Xamarin.Forms.TextAlignment;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Sharpnado.Shadows;

namespace Gem2Go.views
{
    public class SettingsListItem : itemBase
    {

        public string Title
        {
            get { return _name; }
            set { _name = value; }
        }
        public string FontAweSomeImage
        {
            get { return _FontAweSomeImage; }
            set { _FontAweSomeImage = value; }
        }
        /// <summary>
        /// True when an icon glyph string is set; NotFontAweSomeImageVisible is its exact inverse,
        /// so a view can switch between the glyph and the image.
        /// </summary>
        public bool FontAweSomeImageVisible
        {
            get { return !string.IsNullOrEmpty(_FontAweSomeImage); }
        }
        public bool NotFontAweSomeImageVisible
        {
            get { return string.IsNullOrEmpty(_FontAweSomeImage); }
        }
        public TextLabel.FontStyle CustomFont
        {
            get { return _CustomFont; }
            set { _CustomFont = value; }
        }
        public string Image
        {
            get { return _image; }
            set { _image = value; }
        }
        /// <summary>
        /// Always red, whatever the state of the item.
        /// </summary>
        public Color Farbe
        {
            get
            {
                return Color.Red;
            }
        }


        public EventArgs ea { get; set; }
        public static BindableProperty ColorProperty = BindableProperty.Create("Farbe", typeof(string), typeof(SettingsListItem), "");

        protected override string getTitle()
        {
            return _name;
        }

        protected override string getSubTitle()
        {
            return null;
        }

        /// <summary>
        /// The base image hook gets the icon glyph string, not the Image value.
        /// </summary>
        protected override string getImage()
        {
            return _FontAweSomeImage;
        }

        /// <summary>
        /// Returning false tells the caller that this item cannot be loaded from JSON.
        /// </summary>
        protected override bool loadJsonData(bool jsonIsList, jsonDataItem source)
        {
            return false;
        }

        private string _name;
        private string _FontAweSomeImage;
        private string _image;
        /// <summary>
        /// Items with no font assigned use the light icon style.
        /// </summary>
        private TextLabel.FontStyle _CustomFont = TextLabel.FontStyle.FontAwesomeLight;
    }
}
