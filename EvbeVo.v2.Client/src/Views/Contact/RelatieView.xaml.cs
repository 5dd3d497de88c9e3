/*
 * Shows a relation's location as a marker on a map inside a Xamarin.Forms view. The constructor
 * sets up two tile layers, a scale bar and a point layer built over the shared geoPoints list.
 * When the binding context becomes a RelatieViewModel with a current relation, the view subscribes
 * to that relation's property changes and plots its latitude and longitude. Later latitude or
 * longitude changes replot it the same way. Each plot replaces the feature carrying the relation's
 * name, pushes the list to the point layer and refreshes the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Localization;
using Mapsui.Extensions;
using Mapsui.Projections;
using Mapsui.UI.Forms;
using Xamarin.Forms;
using Mapsui.Tiling.Layers;

namespace EvbeVo.v2.Client.Views.Contact
{
    public partial class RelatieView : ContentView
    {
        /// <summary>
        /// Supplies the point layer whose Features are reassigned from geoPoints after each update.
        /// </summary>
        MapViewFeatureProvider _mapViewFeatureProvider = new MapViewFeatureProvider();
        /// <summary>
        /// Marker list handed to the point layer at construction and assigned to it again after
        /// every change.
        /// </summary>
        public List<Mapsui.IFeature> geoPoints = new List<Mapsui.IFeature>();

        public RelatieView()
        {
            InitializeComponent();
            // mapView
            mapView.PropertyChanged += (s, es) => { };

            #region Mapview

            // Bing aerial imagery is added first, and OpenStreetMap is added after it in the layer
            // list.
            mapView.Map.Layers.Add(new[]
            {
                new TileLayer(BruTile.Predefined.KnownTileSources.Create(BruTile.Predefined.KnownTileSource.BingAerial, null, null))
                {
                    Name = "Bing Aerial"
                }
            });

           mapView.Map.Layers.Add(new[]
            {
                new TileLayer(BruTile.Predefined.KnownTileSources.Create(BruTile.Predefined.KnownTileSource.OpenStreetMap, null, null))
                {
                    Name = "OSM"
                }
            });

           mapView.Map.Widgets.Add(new Mapsui.Widgets.ScaleBar.ScaleBarWidget(mapView.Map));

           // Added last, after the tile layers, and built with the map extent as it stands when
           // the constructor runs.
           mapView.Map.Layers.Add(_mapViewFeatureProvider.CreateSvgLayer(mapView.Map.Extent, geoPoints));

            #endregion
        }


        void RelatieView_OnBindingContextChanged(object sender, EventArgs e)
        {
            var obj = BindingContext as ViewModels.Contact.RelatieViewModel;
            // Nothing is plotted until both a view model and its current relation exist.
            if (obj?.CurrentRelatie != null)
            {
                obj.CurrentRelatie.PropertyChanged += CurrentRelatieOnPropertyChanged;
                if (obj.CurrentRelatie.Latitude != null)
                {
                    if (obj.CurrentRelatie.Longitude != null)
                    {
                        // Position takes latitude first. ToMapsui and FromLonLat turn it into
                        // spherical Mercator metres, so latitude 0, longitude 0 maps to (0, 0).
                        var position = new Position(Convert.ToDouble(obj.CurrentRelatie.Latitude), Convert.ToDouble(obj.CurrentRelatie.Longitude));

                        var geoPoint = SphericalMercator.FromLonLat(position.ToMapsui());

                        // Keeps one marker per relation: a feature whose Fields contain the
                        // relation's name is removed before the new one is appended. Only the
                        // first match is removed.
                        if (geoPoints.Any(x => x.Fields.Contains(obj.CurrentRelatie.Naam)))
                        {
                            geoPoints.Remove(geoPoints.FirstOrDefault(x => x.Fields.Contains(obj.CurrentRelatie.Naam)));
                        }

                        geoPoints.AddRange(MapViewFeatureProvider.CreateSvgFeature(geoPoint, obj.CurrentRelatie.RelatieId, obj.CurrentRelatie.Naam));
                        // The list is pushed only when the layer already has a feature collection.
                        if (_mapViewFeatureProvider?.PointLayer?.Features != null)
                        {
                            _mapViewFeatureProvider.PointLayer.Features = geoPoints;
                        }
                        // Redraws the map so the new marker position shows.
                        mapView.Refresh();
                    }
                }
            }
        }

        private void CurrentRelatieOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes to any other property leave the map untouched.
            if (e.PropertyName == "Longitude" || e.PropertyName == "Latitude")
            {
                var obj = BindingContext as ViewModels.Contact.RelatieViewModel;
                if (obj != null)
                {
                    if (obj.CurrentRelatie.Latitude != null)
                    {
                        if (obj.CurrentRelatie.Longitude != null)
                        {
                            var position = new Position(Convert.ToDouble(obj.CurrentRelatie.Latitude), Convert.ToDouble(obj.CurrentRelatie.Longitude));

                            var geoPoint = SphericalMercator.FromLonLat(position.ToMapsui());

                            // Uses the same replace-and-append step as the binding-context
                            // handler.
                            if (geoPoints.Any(x => x.Fields.Contains(obj.CurrentRelatie.Naam)))
                            {
                                geoPoints.Remove(geoPoints.FirstOrDefault(x => x.Fields.Contains(obj.CurrentRelatie.Naam)));
                            }

                            geoPoints.AddRange(MapViewFeatureProvider.CreateSvgFeature(geoPoint, obj.CurrentRelatie.RelatieId, obj.CurrentRelatie.Naam));
                            if (_mapViewFeatureProvider?.PointLayer?.Features != null)
                            {
                                _mapViewFeatureProvider.PointLayer.Features = geoPoints;
                            }
                            mapView.Refresh();
                        }
                    }
                }
            }
        }
    }
}
