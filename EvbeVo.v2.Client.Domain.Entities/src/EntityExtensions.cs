using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace EvbeVo.v2.Client.Domain.Entities
{
    /// <summary>
    /// The change hash of an inspection result (KeuringsResultaat.ChangeHash): the fields that
    /// decide which bill-of-material parts are added (status, inspection type, follow-up action)
    /// and the replaced parts, so a stored hash that still matches means nothing to add again.
    /// </summary>
    public static class EntityExtensions
    {
        /// <summary>
        /// Over the parts loaded on the result.
        /// </summary>
        public static string CreateHash(this KeuringsResultaat inspectionResult) =>
            CreateHash(inspectionResult, inspectionResult.KeuringsResultaatVervangenOnderdelen?.ToArray() ?? Array.Empty<KeuringsResultaatVervangenOnderdeel>());

        public static string CreateHash(this KeuringsResultaat inspectionResult, KeuringsResultaatVervangenOnderdeel[] replacedParts)
        {
            var text = new StringBuilder()
                .Append(inspectionResult.StatusId).Append('|')
                .Append(inspectionResult.KeuringsTypeId).Append('|')
                .Append(inspectionResult.VervolgAktieId);

            // Sorted, so the order the parts were loaded in does not change the hash.
            foreach (var part in replacedParts.Select(p => $"{p.ArtikelId}:{p.Aantal}").OrderBy(p => p, StringComparer.Ordinal))
            {
                text.Append('|').Append(part);
            }

            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text.ToString())));
        }
    }
}
