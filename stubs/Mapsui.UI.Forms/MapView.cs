// Stand-in for Mapsui.UI.Forms (map control for Xamarin.Forms; not served by any registry here):
// the map view. It keeps its Map, its pins (in a layer named "Pins"), the selected pin and the
// layer of the device's own position; its size is the part of the map in view. No tiles are drawn.
using System.Collections.ObjectModel;
using System.Linq;
using Mapsui.Layers;
using Mapsui.UI.Objects;
using Xamarin.Forms;

namespace Mapsui.UI.Forms
{
    public class MapView : View
    {
        public static readonly BindableProperty SelectedPinProperty =
            BindableProperty.Create(nameof(SelectedPin), typeof(Pin), typeof(MapView), default(Pin), BindingMode.TwoWay);

        readonly MemoryLayer mPinLayer = new MemoryLayer("Pins");
        Map mMap;

        public MapView()
        {
            MyLocationLayer = new MyLocationLayer(this);
            Pins = new ObservableCollection<Pin>();
            Pins.CollectionChanged += (s, e) => RefreshData();
            Map = new Map();
        }

        public Map Map
        {
            get => mMap;
            set
            {
                if (mMap == value)
                    return;
                if (mMap != null)
                {
                    mMap.Layers.Remove(MyLocationLayer);
                    mMap.Layers.Remove(mPinLayer);
                }
                mMap = value;
                if (mMap != null)
                {
                    mMap.Layers.Add(MyLocationLayer, mPinLayer);
                    if (Width > 0 && Height > 0)
                        mMap.Navigator.SetSize(Width, Height);
                }
                OnPropertyChanged();
            }
        }

        public ObservableCollection<Pin> Pins { get; }

        public Pin SelectedPin
        {
            get => (Pin)GetValue(SelectedPinProperty);
            set => SetValue(SelectedPinProperty, value);
        }

        public MyLocationLayer MyLocationLayer { get; }

        public bool UseDoubleTap { get; set; } = true;

        public MapRenderer Renderer { get; } = new MapRenderer();

        /// <summary>Takes up the pins again and redraws.</summary>
        public void Refresh()
        {
            RefreshData();
            RefreshGraphics();
        }

        /// <summary>Nothing is drawn on screen on this host: the map shows through Renderer only.</summary>
        public void RefreshGraphics()
        {
        }

        void RefreshData()
        {
            mPinLayer.Features = Pins.Select(p => (IFeature)p.Feature).ToList();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            mMap?.Navigator.SetSize(width, height);
        }
    }
}
