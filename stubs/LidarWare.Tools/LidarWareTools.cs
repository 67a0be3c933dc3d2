// Stand-in for the LidarWare.Tools library: the item states, a geographic location with its
// WGS-84 to GCJ-02 offset (real math), the map choices and a map tile layer that fetches no tiles.
using System;

namespace LidarWare.Tools
{
    public enum ItemStatu
    {
        IDLE,
        INVALID,
        INITIALIZING,
        WORKING,
        Normal,
        Recording,
        Disabled
    }

    public class GeoLocation
    {
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public double Altitude { get; set; }
    }

    /// <summary>
    /// Shifts a GPS (WGS-84) location into the offset coordinates (GCJ-02) that Chinese map tiles
    /// use, by the published formula.
    /// </summary>
    public static class GPSToMars
    {
        private const double A = 6378245.0;
        private const double EE = 0.00669342162296594323;

        public static GeoLocation ToMars(GeoLocation gps)
        {
            double dLat = TransformLatitude(gps.Longitude - 105.0, gps.Latitude - 35.0);
            double dLon = TransformLongitude(gps.Longitude - 105.0, gps.Latitude - 35.0);
            double radLat = gps.Latitude / 180.0 * Math.PI;
            double magic = Math.Sin(radLat);
            magic = 1 - EE * magic * magic;
            double sqrtMagic = Math.Sqrt(magic);
            dLat = (dLat * 180.0) / ((A * (1 - EE)) / (magic * sqrtMagic) * Math.PI);
            dLon = (dLon * 180.0) / (A / sqrtMagic * Math.Cos(radLat) * Math.PI);
            return new GeoLocation
            {
                Longitude = gps.Longitude + dLon,
                Latitude = gps.Latitude + dLat,
                Altitude = gps.Altitude,
            };
        }

        private static double TransformLatitude(double x, double y)
        {
            double ret = -100.0 + 2.0 * x + 3.0 * y + 0.2 * y * y + 0.1 * x * y + 0.2 * Math.Sqrt(Math.Abs(x));
            ret += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(y * Math.PI) + 40.0 * Math.Sin(y / 3.0 * Math.PI)) * 2.0 / 3.0;
            ret += (160.0 * Math.Sin(y / 12.0 * Math.PI) + 320 * Math.Sin(y * Math.PI / 30.0)) * 2.0 / 3.0;
            return ret;
        }

        private static double TransformLongitude(double x, double y)
        {
            double ret = 300.0 + x + 2.0 * y + 0.1 * x * x + 0.1 * x * y + 0.1 * Math.Sqrt(Math.Abs(x));
            ret += (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(x * Math.PI) + 40.0 * Math.Sin(x / 3.0 * Math.PI)) * 2.0 / 3.0;
            ret += (150.0 * Math.Sin(x / 12.0 * Math.PI) + 300.0 * Math.Sin(x / 30.0 * Math.PI)) * 2.0 / 3.0;
            return ret;
        }
    }

    public enum MapSource
    {
        BingMap,
        TianDi,
        OpenStreet
    }

    public enum MapStyle
    {
        Road,
        Satellite,
        Terrain
    }

    /// <summary>
    /// A map layer that names its tile source and style; no tiles are fetched.
    /// </summary>
    public class MapTileLayer : ESRI.ArcGIS.Client.Layer
    {
        public MapStyle MapStyle { get; set; }
        public MapSource MapSource { get; set; }
    }
}

namespace LidarWare.Tools.IO
{
    public static class Helper
    {
        /// <summary>
        /// Sets every element of <paramref name="array"/> to 0.
        /// </summary>
        public static void ZeroMe<T>(T[] array) where T : struct
        {
            Array.Clear(array, 0, array.Length);
        }
    }
}
