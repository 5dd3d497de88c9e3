/*
 * Declares the same identity, version and timestamp members as IPdaEntity, without comparison,
 * change notification or JSON conversion.
 */
using System;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace EvbeVo.v2.Shared.Common.Models
{
    public interface ITableData
    {
        [Required]
        [StringLength(36)]
        string Id { get; set; }

        [Required]
        byte[] Version { get; set; }
        
        DateTimeOffset? CreatedAt { get; set; }
        
        DateTimeOffset? UpdatedAt { get; set; }
       
        /// <summary>
        /// Deleted is a plain bool here and defaults to false.
        /// </summary>
        bool Deleted { get; set; }
    }
}
