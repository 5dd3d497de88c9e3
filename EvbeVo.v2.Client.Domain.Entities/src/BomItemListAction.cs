/*
 * Holds one BomItemListAction record as a change-notifying PdaEntity. Each private field backs one
 * property, and each setter writes the field and calls OnPropertyChanged with the matching
 * Properties entry only when the new value differs from the stored one. BomItemListActionId and
 * BomItemListId are required Guids, while the other links, codes and the flag are nullable, so
 * null means the value is not set.
 */
using EvbeVo.v2.Shared.Common.Models;
using System;

namespace EvbeVo.v2.Client.Domain.Entities
{

	public partial class BomItemListAction : PdaEntity
	{

		/// <summary>
		/// Record key. It is a plain Guid, so unlike the nullable fields below it can never be
		/// cleared to null.
		/// </summary>
		private System.Guid _BomItemListActionId;
		/// <summary>
		/// Links the action to its BomItemList. It is not nullable, so every action carries a list
		/// id.
		/// </summary>
		private System.Guid _BomItemListId;
		private System.Nullable<System.Guid> _VervolgActieId;
		private System.Nullable<System.Guid> _ExtraHandelingId;
		private System.Nullable<int> _TypeKeuringId;
		private System.Nullable<int> _KeuringsStatusId;
		private System.Nullable<System.Guid> _CheckListVraagId;
		/// <summary>
		/// Typed as Guid? despite its name, so it is compared and stored exactly like the other
		/// optional Guid links.
		/// </summary>
		private System.Nullable<System.Guid> _ObjectProfielItemEindDatum;
		private System.Nullable<bool> _StandaardToevoegen;
		public System.Guid BomItemListActionId
		{
			get
			{
				return _BomItemListActionId;
			}
			set
			{
				// Guid is a value type, so != compares contents. Assigning the value already held
				// leaves the field as it is and raises no notification.
				if ((_BomItemListActionId != value))
				{
					_BomItemListActionId = value;
					OnPropertyChanged(BomItemListAction.Properties.BomItemListActionId);
				}
			}
		}

		public System.Guid BomItemListId
		{
			get
			{
				return _BomItemListId;
			}
			set
			{
				if ((_BomItemListId != value))
				{
					_BomItemListId = value;
					OnPropertyChanged(BomItemListAction.Properties.BomItemListId);
				}
			}
		}

		public System.Nullable<System.Guid> VervolgActieId
		{
			get
			{
				return _VervolgActieId;
			}
			set
			{
				// Nullable Equals treats two nulls as equal and a null against a value as
				// different. So clearing a set id to null still notifies, while assigning null
				// again stays silent.
				if ((_VervolgActieId.Equals(value) != true))
				{
					_VervolgActieId = value;
					OnPropertyChanged(BomItemListAction.Properties.VervolgActieId);
				}
			}
		}

		public System.Nullable<System.Guid> ExtraHandelingId
		{
			get
			{
				return _ExtraHandelingId;
			}
			set
			{
				if ((_ExtraHandelingId.Equals(value) != true))
				{
					_ExtraHandelingId = value;
					OnPropertyChanged(BomItemListAction.Properties.ExtraHandelingId);
				}
			}
		}

		public System.Nullable<int> TypeKeuringId
		{
			get
			{
				return _TypeKeuringId;
			}
			set
			{
				// Works the same for int?: 3 then 3 is silent, 3 then 4 notifies, 3 then null
				// notifies.
				if ((_TypeKeuringId.Equals(value) != true))
				{
					_TypeKeuringId = value;
					OnPropertyChanged(BomItemListAction.Properties.TypeKeuringId);
				}
			}
		}

		public System.Nullable<int> KeuringsStatusId
		{
			get
			{
				return _KeuringsStatusId;
			}
			set
			{
				if ((_KeuringsStatusId.Equals(value) != true))
				{
					_KeuringsStatusId = value;
					OnPropertyChanged(BomItemListAction.Properties.KeuringsStatusId);
				}
			}
		}

		public System.Nullable<System.Guid> CheckListVraagId
		{
			get
			{
				return _CheckListVraagId;
			}
			set
			{
				if ((_CheckListVraagId.Equals(value) != true))
				{
					_CheckListVraagId = value;
					OnPropertyChanged(BomItemListAction.Properties.CheckListVraagId);
				}
			}
		}

		public System.Nullable<System.Guid> ObjectProfielItemEindDatum
		{
			get
			{
				return _ObjectProfielItemEindDatum;
			}
			set
			{
				if ((_ObjectProfielItemEindDatum.Equals(value) != true))
				{
					_ObjectProfielItemEindDatum = value;
					OnPropertyChanged(BomItemListAction.Properties.ObjectProfielItemEindDatum);
				}
			}
		}

		public System.Nullable<bool> StandaardToevoegen
		{
			get
			{
				return _StandaardToevoegen;
			}
			set
			{
				// Tri-state flag: any switch among true, false and null counts as a change, so
				// false to null notifies.
				if ((_StandaardToevoegen.Equals(value) != true))
				{
					_StandaardToevoegen = value;
					OnPropertyChanged(BomItemListAction.Properties.StandaardToevoegen);
				}
			}
		}
	}
}
