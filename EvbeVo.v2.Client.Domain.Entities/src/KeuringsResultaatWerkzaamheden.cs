/*
 * Holds one line of work text for an inspection result: its own WerkzaamhedenId, a free-text
 * description, and the KeuringsResultaatId linking it to its parent, each set through SetProperty
 * from PdaEntity.
 */
using System;
using EvbeVo.v2.Shared.Common.Models;

#nullable enable

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class KeuringsResultaatWerkzaamheden : PdaEntity
    {
        private Guid mWerkzaamhedenId;
        private string? mOmschrijving;
        private Guid mKeuringsResultaatId;
        public Guid WerkzaamhedenId { get => mWerkzaamhedenId; set => SetProperty(ref mWerkzaamhedenId, value, nameof(WerkzaamhedenId)); }
        public string? Omschrijving { get => mOmschrijving; set => SetProperty(ref mOmschrijving, value, nameof(Omschrijving)); }
        public Guid KeuringsResultaatId { get => mKeuringsResultaatId; set => SetProperty(ref mKeuringsResultaatId, value, nameof(KeuringsResultaatId)); }
    }
}
