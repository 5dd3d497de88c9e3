/*
 * Holds one record as a PdaEntity: a Guid key, a second Guid, four strings and an integer width
 * and height. Each property raises NotifyPropertyChanged only when the assigned value differs from
 * the stored one. The Guid and int fields are non-nullable, so a new instance starts with
 * Guid.Empty and 0 instead of null, while the strings start as null.
 */
using EvbeVo.v2.Shared.Common.Models;
using System;
using System.Runtime.CompilerServices;

namespace EvbeVo.v2.Client.Domain.Entities
{

    public class AnnotationIcons : PdaEntity
    {
        private Guid _AnnotationIconId;
        private string _Name;
        private string _Color;
        private string _BackGroundColor;
        /// <summary>
        /// Stored as a plain string that nothing here parses or checks. The equality test compares
        /// the whole text when the lengths match.
        /// </summary>
        private string _SVGImageValue;
        private int _Width;
        private int _Height;
        private Guid _KenmerkId;

        public Guid AnnotationIconId
        {
            get => _AnnotationIconId;
            set
            {
                if (_AnnotationIconId == value)
                {
                    return;
                }

                _AnnotationIconId = value;
                NotifyPropertyChanged();
            }
        }

        public string Name
        {
            get => _Name;
            set
            {
                if (_Name == value)
                {
                    return;
                }

                _Name = value;
                NotifyPropertyChanged();
            }
        }

        public string Color
        {
            get => _Color;
            set
            {
                if (_Color == value)
                {
                    return;
                }

                _Color = value;
                NotifyPropertyChanged();
            }
        }

        public string BackGroundColor
        {
            get => _BackGroundColor;
            set
            {
                if (_BackGroundColor == value)
                {
                    return;
                }

                _BackGroundColor = value;
                NotifyPropertyChanged();
            }
        }

        public string SVGImageValue
        {
            get => _SVGImageValue;
            set
            {
                if (_SVGImageValue == value)
                {
                    return;
                }

                _SVGImageValue = value;
                NotifyPropertyChanged();
            }
        }

        public int Width
        {
            get => _Width;
            set
            {
                // Width and Height accept any int, including 0 and negative values, and no check
                // ties one to the other.
                if (_Width == value)
                {
                    return;
                }

                _Width = value;
                NotifyPropertyChanged();
            }
        }

        public int Height
        {
            get => _Height;
            set
            {
                if (_Height == value)
                {
                    return;
                }

                _Height = value;
                NotifyPropertyChanged();
            }
        }

        public Guid KenmerkId
        {
            get => _KenmerkId;
            set
            {
                // Non-nullable, so "not set" cannot be told apart from Guid.Empty; assigning
                // Guid.Empty to a new instance raises nothing because the field already holds it.
                if (_KenmerkId == value)
                {
                    return;
                }

                _KenmerkId = value;
                NotifyPropertyChanged();
            }
        }
    }
}
