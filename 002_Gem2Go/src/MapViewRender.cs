/*
 * Extends the Xamarin.Forms.Maps Map with the data the app shows on it: pins, routes, a single
 * marker and the current span. Each of these is exposed through a property whose setter raises
 * PropertyChanged under its own name. mapViewDataPin describes one point and is serializable
 * through DataContract, and mapViewData groups pins with a route. Click and map-ready callbacks
 * are public delegate fields for other code to assign and invoke.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gem2Go
{
    /// <summary>
    /// Only members marked DataMember are serialized, so ClickActionData and ClickInfo are left
    /// out.
    /// </summary>
    [DataContract]
    public class mapViewDataPin
    {
        [DataMember]
        public PinType TypeOfPin { get; set; }
        public enum PinType
        {
            PinDefault,
            PinMyLocation
        }

        [DataMember]
        public double Latitude { get; set; }

        [DataMember]
        public double Longitude { get; set; }

        [DataMember]
        public string PinTitle { get; set; }

        [DataMember]
        public string PinDescription { get; set; }

        [DataMember]
        public string PinFoto { get; set; }

        [DataMember]
        public string PinIcon { get; set; }

        [DataMember]
        public string PinIconDesc { get; set; }

        /// <summary>
        /// HasClickAction is computed from ClickActionData, and its setter discards input so a
        /// serializer can write and read it without error. After deserialization ClickActionData is
        /// null, so it reads false even if true was stored.
        /// </summary>
        [DataMember]
        public bool HasClickAction { get => ClickActionData != null; set { } }
        public EventArgs ClickActionData { get; set; }

        public string ClickInfo { get; set; }
    }

    public class mapViewData
    {
        /// <summary>
        /// Map-Pins
        /// </summary>
        public List<mapViewDataPin> Pins { get; set; }

        /// <summary>
        /// Route
        /// </summary>
        public List<mapViewDataPin> Route { get; set; }
    }


    public class MapViewRender : Map
    {
        public delegate bool PinClickCallback(object sender, EventArgs e);
        public PinClickCallback PinClick;

        public delegate void MapClickCallback(object sender, EventArgs e);
        public MapClickCallback MapClick;

        public delegate void MapReadyCallback();
        public MapReadyCallback OnMapReady;

        public bool ShowAsStaticMap { get; set; }
        public bool IsDisposed { get; set; }
        public bool ZoomControlsEnabled { get; set; }

        private MapSpan _mapSpan;
        private List<mapViewDataPin> _pinData;
        /// <summary>
        /// Each inner list is one route, so several routes can be held at once.
        /// </summary>
        private List<List<mapViewDataPin>> _routesData;
        private mapViewDataPin _markerData;

        /// <summary>
        /// Both constructors overwrite this default of 19 with their maxZoomLevel argument.
        /// </summary>
        private float _maxZoomLevel = 19.0f;
        public bool UseMapMarker = false;

        public delegate bool tapped(object sender, EventArgs e);

        /// <summary>
        /// The setters of mapSpan, pinData, routesData and markerData notify only on reassignment.
        /// Adding or removing items in an existing list raises nothing.
        /// </summary>
        public MapSpan mapSpan
        {
            get
            {
                return _mapSpan;
            }
            set
            {
                _mapSpan = value;
                OnPropertyChanged("mapSpan");
            }
        }

        public List<mapViewDataPin> pinData
        {
            get
            {
                return _pinData;
            }
            set
            {
                _pinData = value;
                OnPropertyChanged("pinData");
            }
        }

        public List<List<mapViewDataPin>> routesData
        {
            get
            {
                return _routesData;
            }
            set
            {
                _routesData = value;
                OnPropertyChanged("routesData");
            }
        }

        public mapViewDataPin markerData
        {
            get
            {
                return _markerData;
            }
            set
            {
                _markerData = value;
                OnPropertyChanged("markerData");
            }
        }

        private bool _hasBaseMap;
        private bool _showBaseMap;

        /// <summary>
        /// Renders a Map-Object which fits the needs of this App
        /// </summary>
        /// <param name="hasBaseMap">Enables or Disables possibility to show images above map</param>
        /// <param name="maxZoomLevel">Max Zoomlevel (19f by default)</param>
        public MapViewRender(bool hasBaseMap, float maxZoomLevel)
        {
            this._hasBaseMap = hasBaseMap;
            this._maxZoomLevel = maxZoomLevel;
            // This goes through this class's MoveToRegion, so mapSpan also records the starting
            // region.
            MoveToRegion(new MapSpan(new Xamarin.Forms.Maps.Position(48.0514, 14.4243), 45.0, 45.0));
        }

        /// <summary>
        /// This hides Map.MoveToRegion rather than overriding it, so a call through a Map-typed
        /// reference skips it and leaves mapSpan unchanged. The span is stored before the base call
        /// moves the map.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan)
        {
            this.mapSpan = mapSpan;
            base.MoveToRegion(mapSpan);
        }

        /// <summary>
        /// Renders a Map-Object which fits the needs of this App
        /// </summary>
        /// <param name="hasBaseMap">Enables or Disables possibility to show images above map</param>
        /// <param name="maxZoomLevel">Max Zoomlevel (19f by default)</param>
        /// <param name="span">Displayed Area</param>
        public MapViewRender(bool hasBaseMap, float maxZoomLevel, MapSpan span):base(span)
        {

            // The span goes to the base Map constructor and is copied into mapSpan directly,
            // without going through MoveToRegion.
            this.mapSpan = span;
            this._hasBaseMap = hasBaseMap;
            this._maxZoomLevel = maxZoomLevel;
        }

        /// <summary>
        /// Enables or Disables possibility to show images above map
        /// </summary>
        public bool HasBaseMap
        {
            get
            {
                return _hasBaseMap;
            }

            set
            {
                _hasBaseMap = value;
            }
        }

        public float MaxZoomLevel
        {
            get
            {
                return _maxZoomLevel;
            }

            // HasBaseMap and MaxZoomLevel raise no PropertyChanged, unlike ShowBaseMap, so changes
            // made after construction are not announced to listeners.
            set
            {
                _maxZoomLevel = value;
            }
        }

        public bool ShowBaseMap
        {
            get
            {
                return _showBaseMap;
            }

            set
            {
                _showBaseMap = value;
                OnPropertyChanged("ShowBaseMap");
            }
        }
    }
}
