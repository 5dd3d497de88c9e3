using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvbeVo.v2.Shared.Common.Models
{
    /// <summary>
    /// Entity whose key lives in EFId; through the interface the Id reads lowercase, while EFId is
    /// stored uppercase.
    /// </summary>
    public abstract class CustomIdPdaEntity : PdaEntity, ICustomIdPdaEntity, IPdaEntity
    {
        public new DateTimeOffset? CreatedAt { get; set; }

        public new DateTimeOffset? UpdatedAt { get; set; }

        public new bool? Deleted { get; set; }

        // Override the setter of the Id property of the base class to move the value to the EFId property.
        string IPdaEntity.Id
        {
            get { return EFId?.ToLower(); }
            set
            {
                // Returns without writing when the value matches this entity's Id; otherwise EFId
                // takes the value uppercased, and null is kept as null.
                if (Id == value) return;

                EFId = value?.ToUpper();
            }
        }

        public new byte[] Version { get; set; }

        public string EFId { get; set; }
    }
}
