// Stand-in for Xamarin.Forms.Maps: a Forms View holding its pins, map type and visible region (no tiles are drawn).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms.Maps.Internals;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);
        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        public Map()
        {
        }

        public Map(MapSpan region)
        {
            MoveToRegion(region);
        }

        public MapType MapType
        {
            get { return (MapType)GetValue(MapTypeProperty); }
            set { SetValue(MapTypeProperty, value); }
        }

        public bool IsShowingUser
        {
            get { return (bool)GetValue(IsShowingUserProperty); }
            set { SetValue(IsShowingUserProperty, value); }
        }

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public MapSpan VisibleRegion { get; private set; }

        /// <summary>
        /// VisibleRegion changes at once here; in Xamarin.Forms the request goes to the renderer,
        /// and VisibleRegion is set only after the map has moved.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
            OnPropertyChanged(nameof(VisibleRegion));
        }
    }

    public enum MapType
    {
        Street,
        Satellite
    }

    public enum PinType
    {
        Generic,
        Place
    }

    public class Pin
    {
        public string Label { get; set; }
        public string Address { get; set; }
        public PinType Type { get; set; }
        public Position Position { get; set; }
    }

    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
            Longitude = Math.Min(Math.Max(longitude, -180.0), 180.0);
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Distance FromMeters(double meters)
        {
            return new Distance(meters);
        }
    }

    public sealed class MapSpan
    {
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, GeographyUtils.MinimumRangeDegrees), 90.0);
            LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, GeographyUtils.MinimumRangeDegrees), 180.0);
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            return new MapSpan(center, 2 * GeographyUtils.ToLatitudeDegrees(radius), 2 * GeographyUtils.ToLongitudeDegrees(center, radius));
        }
    }
}

namespace Xamarin.Forms.Maps.Internals
{
    internal static class GeographyUtils
    {
        const double EarthCircumferenceMeters = 6371000 * 2 * Math.PI;
        internal const double MinimumRangeDegrees = 1.0 / 111000;

        internal static double ToLatitudeDegrees(Distance distance)
        {
            return distance.Meters / EarthCircumferenceMeters * 360;
        }

        internal static double ToLongitudeDegrees(Position position, Distance distance)
        {
            return distance.Meters / (EarthCircumferenceMeters * Math.Cos(position.Latitude * Math.PI / 180)) * 360;
        }
    }
}
