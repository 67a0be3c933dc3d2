// Stand-in for the ArcGIS geometry types and the Web Mercator projection (real math).
using System;

namespace ESRI.ArcGIS.Client.Geometry
{
    public abstract class Geometry
    {
        public abstract Envelope Extent { get; }
    }

    public class MapPoint : Geometry
    {
        public MapPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        internal double X { get; private set; }
        internal double Y { get; private set; }

        /// <summary>
        /// A point's extent is the zero-size envelope at the point.
        /// </summary>
        public override Envelope Extent
        {
            get { return new Envelope(X, Y, X, Y); }
        }
    }

    public class Envelope : Geometry
    {
        internal Envelope(double xMin, double yMin, double xMax, double yMax)
        {
            XMin = xMin;
            YMin = yMin;
            XMax = xMax;
            YMax = yMax;
        }

        internal double XMin { get; private set; }
        internal double YMin { get; private set; }
        internal double XMax { get; private set; }
        internal double YMax { get; private set; }

        public override Envelope Extent
        {
            get { return this; }
        }
    }
}

namespace ESRI.ArcGIS.Client.Projection
{
    using ESRI.ArcGIS.Client.Geometry;

    public class WebMercator
    {
        private const double EarthRadius = 6378137;

        /// <summary>
        /// Longitude and latitude in degrees to Web Mercator metres.
        /// </summary>
        public Geometry FromGeographic(Geometry geographic)
        {
            var point = (MapPoint)geographic;
            double lon = point.X * Math.PI / 180;
            double lat = point.Y * Math.PI / 180;
            return new MapPoint(EarthRadius * lon, EarthRadius * Math.Log(Math.Tan(Math.PI / 4 + lat / 2)));
        }
    }
}
