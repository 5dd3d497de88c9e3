namespace EvbeVo.v2.Client.Interfaces.MobileService
{
    using Newtonsoft.Json.Linq;
    using System.Collections.Generic;

    /// <summary>
    /// The local SQLite store behind the sync client.
    /// </summary>
    public interface IPdaMobileServiceSQLiteStore
    {
        IList<JObject> ExecuteQuery(string sql);
    }
}
