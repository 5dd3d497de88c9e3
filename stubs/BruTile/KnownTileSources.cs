// Stand-in for BruTile (map tile sources; not served by any registry here): the predefined tile
// sources. No tiles are fetched on this host; a source holds which known source it is.
namespace BruTile
{
    public interface ITileSource
    {
        string Name { get; }
    }

    public class HttpTileSource : ITileSource
    {
        public HttpTileSource(Predefined.KnownTileSource kind, string apiKey, string userAgent)
        {
            Kind = kind;
            ApiKey = apiKey;
            UserAgent = userAgent;
        }

        public Predefined.KnownTileSource Kind { get; }

        public string ApiKey { get; }

        public string UserAgent { get; }

        public string Name => Kind.ToString();
    }
}

namespace BruTile.Predefined
{
    public static class KnownTileSources
    {
        // The cache argument is accepted as the callers pass it (null): tiles are not fetched here.
        public static HttpTileSource Create(KnownTileSource source = KnownTileSource.OpenStreetMap, string apiKey = null,
            object persistentCache = null, string userAgent = null)
        {
            return new HttpTileSource(source, apiKey, userAgent);
        }
    }
}
