/*
 * Shared base of the local and online tables. It holds the serializer taken from the client and
 * turns entities into JObjects whose id sits under the lowercase key, with a casing chosen by
 * entity type.
 */
namespace EvbeVo.v2.Client.Domain.Services.MobileService.Table
{
    using EvbeVo.v2.Shared.Common.Models;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    public abstract class PdaMobileServiceTable<T>
        where T : IPdaEntity
    {
        private const string cIdKeyName = "id";

        private readonly JsonSerializer mSerializer;

        public PdaMobileServiceTable(JsonSerializer serializer)
        {
            mSerializer = serializer ?? throw new ArgumentException(nameof(serializer));
        }

        protected JObject ConvertToJObject(T entity)
        {
            var jobj = JObject.FromObject(entity, mSerializer);

            // Azure Mobile Services require that our 'Id' property is serialized to 'id'.
            if (!jobj.ContainsKey(cIdKeyName))
            {
                // When the serializer wrote the key as Id, its value moves to id; for example
                // {"Id":"ab-1"} becomes {"id":"ab-1"} before recasing.
                var existingId = jobj["Id"];
                jobj.Remove("Id");
                jobj.Add(cIdKeyName, existingId);
            }

            // Ids of ICustomIdPdaEntity types are lowercased and all others are uppercased, so
            // "ab12-cd" becomes "AB12-CD" for a plain entity.
            if (entity is ICustomIdPdaEntity)
            {
                jobj[cIdKeyName] = jobj[cIdKeyName].ToString().ToLowerInvariant();
            }
            else
            {
                jobj[cIdKeyName] = jobj[cIdKeyName].ToString().ToUpperInvariant();
            }

            return jobj;
        }
    }
}
