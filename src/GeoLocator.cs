/*
 * Positions the control on an ESRI map by turning its Location into a Web Mercator envelope and
 * attaching it through ElementLayer. A change to either Location or UseMarsProjection reruns the
 * same computation, so the marker moves when the coordinates change or when the conversion mode is
 * toggled. When UseMarsProjection is true, which is the default, the coordinates pass through
 * GPSToMars.ToMars before projection; otherwise they are projected as given.
 */
using System.Windows.Controls;
using System.Windows;
using LidarWare.Tools;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Projection;
using ESRI.ArcGIS.Client.Geometry;

namespace WindRemoter
{
   public class GeoLocator:Control
    {
       public static readonly DependencyProperty LocationProperty =
           DependencyProperty.Register("Location",
           typeof(GeoLocation),
           typeof(GeoLocator),
           new FrameworkPropertyMetadata(null,OnLocationPropertyChanged));
       public GeoLocation Location
       {
           get { return (GeoLocation)GetValue(LocationProperty); }
           set { SetValue(LocationProperty, value); }
       }

        private static void OnLocationPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
       {
           ((GeoLocator)sender).OnLocationChanged();
        }

        public static readonly DependencyProperty UseMarsProjectionProperty =
            DependencyProperty.Register("UseMarsProjection",
            typeof(bool),
            typeof(GeoLocator),
            new FrameworkPropertyMetadata(true,OnUseMarsProjectionPropertyChanged));
        public bool UseMarsProjection
        {
            get { return (bool)GetValue(UseMarsProjectionProperty); }
            set { SetValue(UseMarsProjectionProperty, value); }
        }

        private static void OnUseMarsProjectionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((GeoLocator)sender).OnLocationChanged();
        }

       /// <summary>
       /// One projector per control; FromGeographic maps longitude and latitude in degrees to Web
       /// Mercator coordinates in metres.
       /// </summary>
       WebMercator prj = new WebMercator();
       private void OnLocationChanged()
       {
           // A null Location leaves the last envelope in place rather than clearing it.
           if (Location != null)
           {
               Geometry mapPoint = null;
               if (UseMarsProjection)
               {
                   GeoLocation lct = GPSToMars.ToMars(Location);
                   mapPoint = prj.FromGeographic(new MapPoint(lct.Longitude, lct.Latitude));
               }
               else
                   mapPoint = prj.FromGeographic(new MapPoint(Location.Longitude,Location.Latitude));

               // A point's extent is an envelope with equal minimum and maximum corners, which
               // ElementLayer uses to place this control at that spot.
               ElementLayer.SetEnvelope(this,  mapPoint.Extent);
           }
       }

       /// <summary>
       /// Makes the theme style keyed on GeoLocator supply the control's template.
       /// </summary>
       static GeoLocator()
       {
           FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GeoLocator),
                new FrameworkPropertyMetadata(typeof(GeoLocator)));
       }
    }
}
