/*
 * Two lock tables, one keyed by string and one by Guid. Neither is initialized here.
 */
using System;
using System.Collections.Generic;

namespace EvbeVo.v2.Shared.Common.Models
{
    public class ModificationLocks
    {
        public Dictionary<string, bool> StamtabelKeuringsObjectkenmerkLocks { get; set; }
        public Dictionary<Guid, bool> AppointmentStateLocks { get; set; }
    }
}
