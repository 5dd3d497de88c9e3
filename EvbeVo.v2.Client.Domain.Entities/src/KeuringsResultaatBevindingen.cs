/*
 * Stores one finding as a small object that reports its own changes. It holds an id, a
 * KeuringsResultaatId, a remark, a photo location and an optional photo number. Each value sits
 * behind a setter that stores it and calls the inherited NotifyPropertyChanged only when the value
 * changes.
 */
using EvbeVo.v2.Shared.Common.Models;
using System;

namespace EvbeVo.v2.Client.Domain.Entities
{
    /// <summary>
    /// Unlike KeuringsResultaat, this class has no SyncRestriction attribute, no JsonIgnore and no
    /// related-object properties, so Json.NET writes all five values.
    /// </summary>
    public class KeuringsResultaatBevindingen : PdaEntity
    {
        //Backing field
        private Guid bevindingId;
        /// <summary>
        /// A non-nullable Guid, so an unlinked finding reads Guid.Empty rather than null.
        /// </summary>
        private Guid keuringsResultaatId;
        private string opmerking;
        private string fotoLokatie;
        /// <summary>
        /// Starts as null, meaning no photo number. The guard in the setter treats null and 0 as
        /// different values, so setting 0 on a new instance notifies.
        /// </summary>
        private short? fotoNr;

        // Enitity properties
        public Guid BevindingId
        {
            get { return bevindingId; }
            set
            {
                if (bevindingId != value)
                {
                    bevindingId = value;
                    NotifyPropertyChanged(nameof(BevindingId));
                }
            }
        }
        public Guid KeuringsResultaatId
        {
            get { return keuringsResultaatId; }
            set
            {
                if (keuringsResultaatId != value)
                {
                    keuringsResultaatId = value;
                    NotifyPropertyChanged(nameof(KeuringsResultaatId));
                }
            }
        }
        public string Opmerking
        {
            get { return opmerking; }
            set
            {
                if (opmerking != value)
                {
                    opmerking = value;
                    NotifyPropertyChanged(nameof(Opmerking));
                }
            }
        }
        public string FotoLokatie
        {
            get { return fotoLokatie; }
            set
            {
                // Compared as ordinal string contents. A path that differs only in letter case or
                // slash direction counts as a change and is stored as given.
                if (fotoLokatie != value)
                {
                    fotoLokatie = value;
                    NotifyPropertyChanged(nameof(FotoLokatie));
                }
            }
        }
        public short? FotoNr
        {
            get { return fotoNr; }
            set
            {
                if (fotoNr != value)
                {
                    fotoNr = value;
                    NotifyPropertyChanged(nameof(FotoNr));
                }
            }
        }
    }
}
