/*
 * Holds one location record that can hang under a parent location and own child locations. Each
 * stored property passes its own name to the inherited SendPropertyChanged when it changes. Every
 * setter compares the new value with the current one and returns early on equality, so assigning
 * an unchanged value never sends a notification. HasSubLocations is computed from
 * ForceSubLocations and from the Actief flags of the children. The setters of both of those inputs
 * also notify for HasSubLocations, so anything watching it can re-read the derived value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using EvbeVo.v2.Shared.Common.Models;
using Newtonsoft.Json;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class KeuringsObjectLokatie : PdaEntity
    {
        #region Fields
        private Guid _lokatieId;
        private Guid _relatieId;
        private Guid? _parentId;
        private string _omschrijving;
        private string _tagId;
        private Guid? _contactpersoonId;
        private bool? _actief;
        private bool _forceSubLocations;
        private KeuringsObjectLokatie _parent;
        private ICollection<KeuringsObjectLokatie> _subLocations;
        /// <summary>
        /// Starts as "#FFFFFF". The property is NotMapped and JsonIgnore, so this value lives only
        /// on this instance and is neither stored nor serialized.
        /// </summary>
        private string _backGroundColor = "#FFFFFF";
        #endregion

        #region Constructor
        public KeuringsObjectLokatie()
        {
            // A new instance gets an empty set rather than null, so HasSubLocations returns false
            // until an active or unset child is added or ForceSubLocations is set. The null branch
            // there only applies when null is assigned later.
            SubLocations = new HashSet<KeuringsObjectLokatie>();
        }
        #endregion

        #region Mapped Properties
        public Guid LokatieId
        {
            get => _lokatieId;
            set
            {
                if (_lokatieId == value) return;
                _lokatieId = value;
                SendPropertyChanged(nameof(LokatieId));
            }
        }

        public Guid RelatieId
        {
            get => _relatieId;
            set
            {
                if (_relatieId == value) return;
                _relatieId = value;
                SendPropertyChanged(nameof(RelatieId));
            }
        }

        public Guid? ParentId
        {
            get => _parentId;
            set
            {
                if (_parentId == value) return;
                _parentId = value;
                SendPropertyChanged(nameof(ParentId));
            }
        }

        public string Omschrijving
        {
            get => _omschrijving;
            set
            {
                if (_omschrijving == value) return;
                _omschrijving = value;
                SendPropertyChanged(nameof(Omschrijving));
            }
        }

        public string TagId
        {
            get => _tagId;
            set
            {
                if (_tagId == value) return;
                _tagId = value;
                SendPropertyChanged(nameof(TagId));
            }
        }

        public Guid? ContactpersoonId
        {
            get => _contactpersoonId;
            set
            {
                if (_contactpersoonId == value) return;
                _contactpersoonId = value;
                SendPropertyChanged(nameof(ContactpersoonId));
            }
        }

        public bool? Actief
        {
            get => _actief;
            set
            {
                if (_actief == value) return;
                _actief = value;
                SendPropertyChanged(nameof(Actief));
            }
        }

        /// <summary>
        /// NotMapped keeps this computed value out of the Entity Framework mapping, and JsonIgnore
        /// keeps it out of Newtonsoft serialization. It has no setter and is recomputed on every
        /// read.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public bool HasSubLocations
        {
            get
            {
                if (ForceSubLocations)
                    return true;
                // A null collection counts as having children. Otherwise a child counts when
                // Actief is true or unset, and only an explicit false excludes it. Example:
                // children with Actief false and null give true, while two children with false, or
                // an empty set, give false.
                return SubLocations == null ||
                       SubLocations.Any(l => l.Actief.HasValue && l.Actief.Value || !l.Actief.HasValue);
            }
        }

        [NotMapped]
        [JsonIgnore]
        public bool ForceSubLocations
        {
            get => _forceSubLocations;
            set
            {
                if (_forceSubLocations == value) return;
                _forceSubLocations = value;
                // HasSubLocations checks this flag before anything else, so its notification is
                // sent together with this one.
                SendPropertyChanged(nameof(HasSubLocations));
                SendPropertyChanged(nameof(ForceSubLocations));
            }
        }

        /// <summary>
        /// Only ParentId carries the parent link in JSON. This navigation and SubLocations are
        /// skipped by the serializer but remain mapped.
        /// </summary>
        [JsonIgnore]
        public virtual KeuringsObjectLokatie Parent
        {
            get => _parent;
            set
            {
                // object.Equals returns true when both sides are null and otherwise defers to the
                // instance's Equals, so a null on either side does not throw here.
                if (object.Equals(_parent, value)) return;
                _parent = value;
                SendPropertyChanged(nameof(Parent));
            }
        }

        [JsonIgnore]
        public virtual ICollection<KeuringsObjectLokatie> SubLocations
        {
            get => _subLocations;
            set
            {
                if (object.Equals(_subLocations, value)) return;
                _subLocations = value;
                // Assigning a different collection can change what HasSubLocations returns, so it
                // is notified first. Only this setter sends these notifications; Add or Remove on
                // the collection itself does not pass through it.
                SendPropertyChanged(nameof(HasSubLocations));
                SendPropertyChanged(nameof(SubLocations));
            }
        }

        [NotMapped]
        [JsonIgnore]
        public string BackGroundColor
        {
            get => _backGroundColor;
            set
            {
                if (_backGroundColor == value) return;
                _backGroundColor = value;
                SendPropertyChanged(nameof(BackGroundColor));
            }
        }

        #endregion
    }
}
