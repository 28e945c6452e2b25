using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Augmented-reality camera view of map pins; the platform renderer shows JsonPins and calls
    /// PinClick with the tapped pin's action.
    /// </summary>
    public class WikitudeRender : View
    {
        public delegate void PinClickCallback(object sender, EventArgs e);

        public PinClickCallback PinClick = (sender, e) => { };

        public List<mapViewDataPin> pins { get; set; }

        public string JsonPins
        {
            get { return JsonConvert.SerializeObject(pins ?? new List<mapViewDataPin>()); }
        }
    }
}
