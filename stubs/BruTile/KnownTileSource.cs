// Stand-in for BruTile (map tile sources; not served by any registry here).
namespace BruTile.Predefined
{
    public enum KnownTileSource
    {
        OpenStreetMap,
        OpenCycleMap,
        OpenCycleMapTransport,
        BingAerial,
        BingHybrid,
        BingRoads,
        EsriWorldTopo,
        EsriWorldPhysical,
        EsriWorldShadedRelief,
        EsriWorldReferenceOverlay,
        EsriWorldTransportation,
        EsriWorldBoundariesAndPlaces,
        EsriWorldDarkGrayBase,
        HereNormal,
        HereSatellite,
        HereHybrid,
        HereTerrain,
    }
}
