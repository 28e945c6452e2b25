using System;

namespace gem2go.data
{
    public static class gpsTools
    {
        /// <summary>Great-circle distance in km.</summary>
        public static double Distance2Postition(double lat1, double lng1, double lat2, double lng2)
        {
            double rad = Math.PI / 180;
            double a = Math.Pow(Math.Sin((lat2 - lat1) * rad / 2), 2) + Math.Cos(lat1 * rad) * Math.Cos(lat2 * rad) * Math.Pow(Math.Sin((lng2 - lng1) * rad / 2), 2);
            return 6371.0 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        /// <summary>True when the points are at most umkreis km apart; umkreis -1 means no limit.</summary>
        public static bool InRange(double lat1, double lng1, double lat2, double lng2, int umkreis)
        {
            return umkreis < 0 || Distance2Postition(lat1, lng1, lat2, lng2) <= umkreis;
        }
    }

    public class gpsLocation
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
