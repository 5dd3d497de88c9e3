/*
 * Holds one record with a collection of Annotations attached, as a PdaEntity with change-notifying
 * properties. The constructor gives every instance an empty HashSet, so the collection is never
 * null at the start. Newtonsoft.Json skips that collection when serializing, so only the scalar
 * fields appear in JSON. Each setter returns early on an equal value and otherwise stores and
 * notifies.
 */
using EvbeVo.v2.Shared.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace EvbeVo.v2.Client.Domain.Entities
{

    public class AnnotationMaps : PdaEntity
    {
        private Guid _AnnotationMapId;
        private string _ImagePath;
        private string _Description;
        private Guid _RelatieId;
        private Guid? _LocatieId;
        private ICollection<Annotations> _Annotations;

        /// <summary>
        /// Assigning through the property rather than the field means NotifyPropertyChanged already
        /// runs during construction, since the null field differs from the new set.
        /// </summary>
        public AnnotationMaps() => Annotations = new HashSet<Annotations>();

        public Guid AnnotationMapId
        {
            get => _AnnotationMapId;
            set
            {
                if (_AnnotationMapId == value)
                {
                    return;
                }

                _AnnotationMapId = value;
                NotifyPropertyChanged();
            }
        }
        public string ImagePath
        {
            get => _ImagePath;
            set
            {
                if (_ImagePath == value)
                {
                    return;
                }

                _ImagePath = value;
                NotifyPropertyChanged();
            }
        }

        public string Description
        {
            get => _Description;
            set
            {
                if (_Description == value)
                {
                    return;
                }

                _Description = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// RelatieId is a non-nullable Guid while LocatieId is nullable, so only LocatieId can hold
        /// null.
        /// </summary>
        public Guid RelatieId
        {
            get => _RelatieId;
            set
            {
                if (_RelatieId == value)
                {
                    return;
                }

                _RelatieId = value;
                NotifyPropertyChanged();
            }
        }
        public Guid? LocatieId
        {
            get => _LocatieId;
            set
            {
                if (_LocatieId == value)
                {
                    return;
                }

                _LocatieId = value;
                NotifyPropertyChanged();
            }
        }

        [JsonIgnore]
        public virtual ICollection<Annotations> Annotations
        {
            get => _Annotations;
            set
            {
                // Static object.Equals returns true for the same instance or two nulls and
                // otherwise calls the current collection's Equals. For a HashSet, which compares
                // by reference, a new set with identical items still counts as a change. Adding
                // items to the existing collection never passes through this setter, so it raises
                // nothing here.
                if (Equals(_Annotations, value))
                {
                    return;
                }

                _Annotations = value;
                NotifyPropertyChanged();
            }
        }
    }
}
