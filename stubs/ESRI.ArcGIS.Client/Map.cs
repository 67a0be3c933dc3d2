// Stand-in for the ArcGIS map control: a plain control that keeps its layers, its zoom and its
// centre, and draws nothing; no tiles are fetched.
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ESRI.ArcGIS.Client.Geometry;

[assembly: XmlnsDefinition("http://schemas.esri.com/arcgis/client/2009", "ESRI.ArcGIS.Client")]

namespace ESRI.ArcGIS.Client
{
    [ContentProperty("Layers")]
    public class Map : Control
    {
        private readonly LayerCollection _layers = new LayerCollection();
        private double _zoomFactor = 1;
        private Envelope _centre;

        public LayerCollection Layers
        {
            get { return _layers; }
        }

        public void Zoom(double factor)
        {
            _zoomFactor *= factor;
        }

        public void PanTo(Geometry.Geometry geometry)
        {
            _centre = geometry.Extent;
        }
    }

    public class LayerCollection : ObservableCollection<Layer>
    {
        /// <summary>
        /// The layer whose ID is <paramref name="id"/>, or null.
        /// </summary>
        public Layer this[string id]
        {
            get { return this.FirstOrDefault(l => l.ID == id); }
        }
    }

    public class Layer : DependencyObject
    {
        public string ID { get; set; }
    }

    public class ElementLayer : Layer
    {
        /// <summary>
        /// Where a child element stands on the map, in map units.
        /// </summary>
        public static readonly DependencyProperty EnvelopeProperty =
            DependencyProperty.RegisterAttached("Envelope", typeof(Envelope), typeof(ElementLayer), new PropertyMetadata(null));

        public static void SetEnvelope(UIElement element, Envelope envelope)
        {
            element.SetValue(EnvelopeProperty, envelope);
        }
    }
}
