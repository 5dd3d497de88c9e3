/*
 * Holds one point record: integer X and Y, two Guid keys, and two object references that
 * Newtonsoft.Json leaves out of serialized output. The keys and the references are set through
 * separate properties with no code linking them, so setting AnnotationMap does not change
 * AnnotationMapId and setting AnnotationMapId does not change AnnotationMap. Every setter compares
 * before writing and notifies only on a change.
 */
using EvbeVo.v2.Shared.Common.Models;
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class Annotations : PdaEntity
    {
        private Guid _AnnotationId;
        private int _X;
        private int _Y;
        private Guid _AnnotationMapId;
        private Guid _KeuringsobjectId;
        private AnnotationMaps _AnnotationMap;
        private KeuringsObject _KeuringsObject;

        public Guid AnnotationId
        {
            get => _AnnotationId;
            set
            {
                if (_AnnotationId == value)
                {
                    return;
                }

                _AnnotationId = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// X and Y are plain ints with no range check, so negative values are stored as given.
        /// </summary>
        public int X
        {
            get => _X;
            set
            {
                if (_X == value)
                {
                    return;
                }

                _X = value;
                NotifyPropertyChanged();
            }
        }

        public int Y
        {
            get => _Y;
            set
            {
                if (_Y == value)
                {
                    return;
                }

                _Y = value;
                NotifyPropertyChanged();
            }
        }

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
        public Guid KeuringsobjectId
        {
            get => _KeuringsobjectId;
            set
            {
                if (_KeuringsobjectId == value)
                {
                    return;
                }

                _KeuringsobjectId = value;
                NotifyPropertyChanged();
            }
        }

        [JsonIgnore]
        public virtual AnnotationMaps AnnotationMap
        {
            get => _AnnotationMap;
            set
            {
                // Equals(object, object) treats the same instance or two nulls as equal and
                // otherwise defers to the stored object's Equals. Whether a different but equal
                // object counts as a change therefore depends on that type.
                if (Equals(_AnnotationMap, value))
                {
                    return;
                }

                _AnnotationMap = value;
                NotifyPropertyChanged();
            }
        }

        [JsonIgnore]
        public virtual KeuringsObject KeuringsObject
        {
            get => _KeuringsObject;
            set
            {
                // Uses the same comparison as AnnotationMap, so clearing a reference that is
                // already null raises nothing.
                if (Equals(_KeuringsObject, value))
                {
                    return;
                }

                _KeuringsObject = value;
                NotifyPropertyChanged();
            }
        }
    }
}
