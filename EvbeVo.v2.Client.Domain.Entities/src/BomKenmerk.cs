/*
 * Holds one BomKenmerk record as a change-notifying PdaEntity. Each private field backs a property
 * whose setter stores the value and calls OnPropertyChanged with the matching Properties entry
 * only when it differs from the stored one. BomKenmerkId and BomProfileId are required Guids, and
 * the classification links are nullable Guids. The remaining attributes are nullable shorts, where
 * null stands for an attribute that is not set.
 */
using EvbeVo.v2.Shared.Common.Models;
using System;

namespace EvbeVo.v2.Client.Domain.Entities
{

	public partial class BomKenmerk : PdaEntity
	{

		/// <summary>
		/// Record key. It is a non-nullable Guid, so it always holds some value, even before it is
		/// assigned.
		/// </summary>
		private System.Guid _BomKenmerkId;
		/// <summary>
		/// Ties the record to its profile. Like the key, it cannot be null.
		/// </summary>
		private System.Guid _BomProfileId;
		/// <summary>
		/// CategorieId through SubNiveau2 are optional Guid links, each cleared by assigning null.
		/// </summary>
		private System.Nullable<System.Guid> _CategorieId;
		private System.Nullable<System.Guid> _SoortId;
		private System.Nullable<System.Guid> _MerkId;
		private System.Nullable<System.Guid> _TypeId;
		private System.Nullable<System.Guid> _SubNiveau1;
		private System.Nullable<System.Guid> _SubNiveau2;
		/// <summary>
		/// Inhoud through KenmerkId03 are nullable shorts, so any stored value lies between -32768
		/// and 32767. An int must be cast explicitly before it can be assigned.
		/// </summary>
		private Nullable<short> _Inhoud;
		private Nullable<short> _Eenheid;
		private Nullable<short> _TypeAccuId;
		private Nullable<short> _TypeLampId;
		private Nullable<short> _KenmerkId01;
		private Nullable<short> _KenmerkId02;
		private Nullable<short> _KenmerkId03;
		public System.Guid BomKenmerkId
		{
			get
			{
				return _BomKenmerkId;
			}
			set
			{
				// A plain != on Guid compares by value, so writing the same Guid twice leaves the
				// field untouched and skips the notification.
				if ((_BomKenmerkId != value))
				{
					_BomKenmerkId = value;
					OnPropertyChanged(BomKenmerk.Properties.BomKenmerkId);
				}
			}
		}

		public System.Guid BomProfileId
		{
			get
			{
				return _BomProfileId;
			}
			set
			{
				if ((_BomProfileId != value))
				{
					_BomProfileId = value;
					OnPropertyChanged(BomKenmerk.Properties.BomProfileId);
				}
			}
		}

		public System.Nullable<System.Guid> CategorieId
		{
			get
			{
				return _CategorieId;
			}
			set
			{
				// Nullable Equals returns true when both sides are null or both hold the same
				// Guid. Only a real change, including setting or clearing null, reaches
				// OnPropertyChanged.
				if ((_CategorieId.Equals(value) != true))
				{
					_CategorieId = value;
					OnPropertyChanged(BomKenmerk.Properties.CategorieId);
				}
			}
		}

		public System.Nullable<System.Guid> SoortId
		{
			get
			{
				return _SoortId;
			}
			set
			{
				if ((_SoortId.Equals(value) != true))
				{
					_SoortId = value;
					OnPropertyChanged(BomKenmerk.Properties.SoortId);
				}
			}
		}

		public System.Nullable<System.Guid> MerkId
		{
			get
			{
				return _MerkId;
			}
			set
			{
				if ((_MerkId.Equals(value) != true))
				{
					_MerkId = value;
					OnPropertyChanged(BomKenmerk.Properties.MerkId);
				}
			}
		}

		public System.Nullable<System.Guid> TypeId
		{
			get
			{
				return _TypeId;
			}
			set
			{
				if ((_TypeId.Equals(value) != true))
				{
					_TypeId = value;
					OnPropertyChanged(BomKenmerk.Properties.TypeId);
				}
			}
		}

		public System.Nullable<System.Guid> SubNiveau1
		{
			get
			{
				return _SubNiveau1;
			}
			set
			{
				if ((_SubNiveau1.Equals(value) != true))
				{
					_SubNiveau1 = value;
					OnPropertyChanged(BomKenmerk.Properties.SubNiveau1);
				}
			}
		}

		public System.Nullable<System.Guid> SubNiveau2
		{
			get
			{
				return _SubNiveau2;
			}
			set
			{
				if ((_SubNiveau2.Equals(value) != true))
				{
					_SubNiveau2 = value;
					OnPropertyChanged(BomKenmerk.Properties.SubNiveau2);
				}
			}
		}

		public Nullable<short> Inhoud
		{
			get
			{
				return _Inhoud;
			}
			set
			{
				// The same comparison for short?: 5 then 5 is silent, 5 then null notifies, and
				// null then null is silent.
				if ((_Inhoud.Equals(value) != true))
				{
					_Inhoud = value;
					OnPropertyChanged(BomKenmerk.Properties.Inhoud);
				}
			}
		}

		public Nullable<short> Eenheid
		{
			get
			{
				return _Eenheid;
			}
			set
			{
				if ((_Eenheid.Equals(value) != true))
				{
					_Eenheid = value;
					OnPropertyChanged(BomKenmerk.Properties.Eenheid);
				}
			}
		}

		public Nullable<short> TypeAccuId
		{
			get
			{
				return _TypeAccuId;
			}
			set
			{
				if ((_TypeAccuId.Equals(value) != true))
				{
					_TypeAccuId = value;
					OnPropertyChanged(BomKenmerk.Properties.TypeAccuId);
				}
			}
		}

		public Nullable<short> TypeLampId
		{
			get
			{
				return _TypeLampId;
			}
			set
			{
				if ((_TypeLampId.Equals(value) != true))
				{
					_TypeLampId = value;
					OnPropertyChanged(BomKenmerk.Properties.TypeLampId);
				}
			}
		}

		public Nullable<short> KenmerkId01
		{
			get
			{
				return _KenmerkId01;
			}
			set
			{
				// The numbered attributes behave alike: each is notified under its own Properties
				// entry and does not affect the others.
				if ((_KenmerkId01.Equals(value) != true))
				{
					_KenmerkId01 = value;
					OnPropertyChanged(BomKenmerk.Properties.KenmerkId01);
				}
			}
		}

		public Nullable<short> KenmerkId02
		{
			get
			{
				return _KenmerkId02;
			}
			set
			{
				if ((_KenmerkId02.Equals(value) != true))
				{
					_KenmerkId02 = value;
					OnPropertyChanged(BomKenmerk.Properties.KenmerkId02);
				}
			}
		}

		public Nullable<short> KenmerkId03
		{
			get
			{
				return _KenmerkId03;
			}
			set
			{
				if ((_KenmerkId03.Equals(value) != true))
				{
					_KenmerkId03 = value;
					OnPropertyChanged(BomKenmerk.Properties.KenmerkId03);
				}
			}
		}
	}
}
