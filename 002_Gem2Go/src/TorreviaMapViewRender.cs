using System;

namespace Gem2Go
{
    /// <summary>
    /// Adds nothing to MapViewRender; the separate type lets a different renderer be registered for
    /// it.
    /// </summary>
    public class TorreviaMapViewRender : MapViewRender
    {
        /// <summary>
        /// Renders a Map-Object which fits the needs of this App
        /// </summary>
        /// <param name="hasBaseMap">Enables or Disables possibility to show images above map</param>
        /// <param name="maxZoomLevel">Max Zoomlevel (19f by default)</param>
        public TorreviaMapViewRender(bool hasBaseMap, float maxZoomLevel) : base(hasBaseMap, maxZoomLevel)
        {
        }
        /// <summary>
         /// Renders a Map-Object which fits the needs of this App
         /// </summary>
         /// <param name="hasBaseMap">Enables or Disables possibility to show images above map</param>
         /// <param name="maxZoomLevel">Max Zoomlevel (19f by default)</param>
         /// <param name="span">Displayed Area</param>
        public TorreviaMapViewRender(bool hasBaseMap, float maxZoomLevel, Xamarin.Forms.Maps.MapSpan span):base(hasBaseMap, maxZoomLevel, span)
        {
            
        }

    }
}
