/*
 * Sets the shape shared by device entities, which can be ordered, report property changes and
 * render themselves as JSON objects.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json.Linq;
using System.ComponentModel.DataAnnotations;

namespace EvbeVo.v2.Shared.Common.Models
{
    public interface IPdaEntity: IComparable, INotifyPropertyChanged
    {        
       
        [Required]
        [StringLength(36)]
        string Id { get; set; }
       
        [Required]
        byte[] Version { get; set; }
      
        DateTimeOffset? CreatedAt { get; set; }
       
        DateTimeOffset? UpdatedAt { get; set; }


        /// <summary>
        /// Unlike ITableData, Deleted is nullable here, so null is a third state besides true and
        /// false.
        /// </summary>
        bool? Deleted { get; set; }

        JObject ToJObject(Newtonsoft.Json.JsonSerializer serializer = null);
    }
}
