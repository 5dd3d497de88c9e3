/*
 * Serializable holder for article numbers, a nullable status and a follow-up id. The list starts
 * empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace EvbeVo.v2.Shared.Common.Models
{
    [Serializable]
    public class InspectionHashModel
    {
        public List<string> ArticleNumbers { get; set; } = new List<string>();
        public short? InspectionStatus { get; set; }
        public Guid? InspectionFollowUp { get; set; }
    }
}
