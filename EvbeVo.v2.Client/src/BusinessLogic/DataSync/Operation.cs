/*
 * Holds one operation record as nullable properties: its kind, state, target table and item id,
 * the item as a string, creation time, sequence and version.
 */
using System;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync;

public class Operation
{
    public string? id { get; set; }
    public int? kind { get; set; }
    public int? state { get; set; }
    public string? tableName { get; set; }
    public string? itemId { get; set; }
    public string? item { get; set; }
    public DateTime? createdAt { get; set; }
    public int? sequence { get; set; }
    public int? version { get; set; }
}
