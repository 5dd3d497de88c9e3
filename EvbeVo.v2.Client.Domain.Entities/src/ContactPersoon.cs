/*
 * Holds one ContactPersoon record as a change-notifying PdaEntity. Guid, string and bool? fields
 * back properties whose setters store a new value and call OnPropertyChanged only when it differs,
 * comparing text ordinally. The read-only FullName is computed on each read from Roepnaam,
 * Tussenvoegsels and Achternaam, so those three setters also announce FullName to keep anything
 * bound to it current. DisplayNaam is stored on its own and is not derived from the name parts.
 */
using EvbeVo.v2.Shared.Common.Models;
using System;

namespace EvbeVo.v2.Client.Domain.Entities
{

	public partial class ContactPersoon : PdaEntity
	{

		/// <summary>
		/// Record key. RelatieId links the person to a relation, and both are required Guids that
		/// cannot be null.
		/// </summary>
		private Guid _ContactpersoonId;
		private Guid _RelatieId;
		private string _Aanhef;
		private string _Voorletters;
		private string _Roepnaam;
		private string _Tussenvoegsels;
		private string _Achternaam;
		private string _Email;
		private string _Telefoon;
		private string _Fax;
		private string _Mobiel;
		private string _Afdeling;
		private string _Opmerking;
		/// <summary>
		/// Standaard and the Document_ flags are tri-state: null is distinct from false, and
		/// switching between them notifies.
		/// </summary>
		private bool? _Standaard;
		private string _ExtPakketId;
		private bool? _Document_servicebon;
		private bool? _Document_looplijst;
		private bool? _Document_factuur;
		private bool? _Document_offerte;
		private bool? _Document_contract;
		private bool? _Document_keuringsResultaat;
		private string _Cp_nummer;
		/// <summary>
		/// Stored independently, so changing any name part leaves it as it was.
		/// </summary>
		private string _DisplayNaam;
		public Guid ContactpersoonId
		{
			get
			{
				return _ContactpersoonId;
			}
			set
			{
				if ((_ContactpersoonId != value))
				{
					_ContactpersoonId = value;
					OnPropertyChanged(ContactPersoon.Properties.ContactpersoonId);
				}
			}
		}

		public Guid RelatieId
		{
			get
			{
				return _RelatieId;
			}
			set
			{
				if ((_RelatieId != value))
				{
					_RelatieId = value;
					OnPropertyChanged(ContactPersoon.Properties.RelatieId);
				}
			}
		}

		public string Aanhef
		{
			get
			{
				return _Aanhef;
			}
			set
			{
				// Ordinal comparison checks char by char, case-sensitive and without culture
				// rules. So "a" to "A" notifies, null to null is silent, and null to an empty
				// string counts as a change.
				if ((string.Equals(_Aanhef, value, StringComparison.Ordinal) != true))
				{
					_Aanhef = value;
					OnPropertyChanged(ContactPersoon.Properties.Aanhef);
				}
			}
		}

		public string Voorletters
		{
			get
			{
				return _Voorletters;
			}
			set
			{
				if ((string.Equals(_Voorletters, value, StringComparison.Ordinal) != true))
				{
					_Voorletters = value;
					OnPropertyChanged(ContactPersoon.Properties.Voorletters);
				}
			}
		}

		public string Roepnaam
		{
			get
			{
				return _Roepnaam;
			}
			set
			{
				if ((string.Equals(_Roepnaam, value, StringComparison.Ordinal) != true))
				{
					_Roepnaam = value;
					// FullName has no field or setter of its own, so a change here is also
					// announced for FullName, before Roepnaam itself.
					OnPropertyChanged(ContactPersoon.Properties.FullName);
					OnPropertyChanged(ContactPersoon.Properties.Roepnaam);
				}
			}
		}

		public string Tussenvoegsels
		{
			get
			{
				return _Tussenvoegsels;
			}
			set
			{
				if ((string.Equals(_Tussenvoegsels, value, StringComparison.Ordinal) != true))
				{
					_Tussenvoegsels = value;
					// Tussenvoegsels also decides which FullName branch runs, so its changes must
					// notify FullName too.
					OnPropertyChanged(ContactPersoon.Properties.FullName);
					OnPropertyChanged(ContactPersoon.Properties.Tussenvoegsels);
				}
			}
		}

		public string Achternaam
		{
			get
			{
				return _Achternaam;
			}
			set
			{
				if ((string.Equals(_Achternaam, value, StringComparison.Ordinal) != true))
				{
					_Achternaam = value;
					// Raises the same FullName notification as the other two name parts, so all
					// three inputs of FullName are covered.
					OnPropertyChanged(ContactPersoon.Properties.FullName);
					OnPropertyChanged(ContactPersoon.Properties.Achternaam);
				}
			}
		}

		public string Email
		{
			get
			{
				return _Email;
			}
			set
			{
				if ((string.Equals(_Email, value, StringComparison.Ordinal) != true))
				{
					_Email = value;
					OnPropertyChanged(ContactPersoon.Properties.Email);
				}
			}
		}

		public string Telefoon
		{
			get
			{
				return _Telefoon;
			}
			set
			{
				if ((string.Equals(_Telefoon, value, StringComparison.Ordinal) != true))
				{
					_Telefoon = value;
					OnPropertyChanged(ContactPersoon.Properties.Telefoon);
				}
			}
		}

		public string Fax
		{
			get
			{
				return _Fax;
			}
			set
			{
				if ((string.Equals(_Fax, value, StringComparison.Ordinal) != true))
				{
					_Fax = value;
					OnPropertyChanged(ContactPersoon.Properties.Fax);
				}
			}
		}

		public string Mobiel
		{
			get
			{
				return _Mobiel;
			}
			set
			{
				if ((string.Equals(_Mobiel, value, StringComparison.Ordinal) != true))
				{
					_Mobiel = value;
					OnPropertyChanged(ContactPersoon.Properties.Mobiel);
				}
			}
		}

		public string Afdeling
		{
			get
			{
				return _Afdeling;
			}
			set
			{
				if ((string.Equals(_Afdeling, value, StringComparison.Ordinal) != true))
				{
					_Afdeling = value;
					OnPropertyChanged(ContactPersoon.Properties.Afdeling);
				}
			}
		}

		public string Opmerking
		{
			get
			{
				return _Opmerking;
			}
			set
			{
				if ((string.Equals(_Opmerking, value, StringComparison.Ordinal) != true))
				{
					_Opmerking = value;
					OnPropertyChanged(ContactPersoon.Properties.Opmerking);
				}
			}
		}

		public bool? Standaard
		{
			get
			{
				return _Standaard;
			}
			set
			{
				// Nullable Equals counts null against true or false as a change, and null against
				// null as equal.
				if ((_Standaard.Equals(value) != true))
				{
					_Standaard = value;
					OnPropertyChanged(ContactPersoon.Properties.Standaard);
				}
			}
		}

		public string ExtPakketId
		{
			get
			{
				return _ExtPakketId;
			}
			set
			{
				if ((string.Equals(_ExtPakketId, value, StringComparison.Ordinal) != true))
				{
					_ExtPakketId = value;
					OnPropertyChanged(ContactPersoon.Properties.ExtPakketId);
				}
			}
		}

		public bool? Document_servicebon
		{
			get
			{
				return _Document_servicebon;
			}
			set
			{
				if ((_Document_servicebon.Equals(value) != true))
				{
					_Document_servicebon = value;
					OnPropertyChanged(ContactPersoon.Properties.Document_servicebon);
				}
			}
		}

		public bool? Document_looplijst
		{
			get
			{
				return _Document_looplijst;
			}
			set
			{
				if ((_Document_looplijst.Equals(value) != true))
				{
					_Document_looplijst = value;
					OnPropertyChanged(ContactPersoon.Properties.Document_looplijst);
				}
			}
		}

		public bool? Document_factuur
		{
			get
			{
				return _Document_factuur;
			}
			set
			{
				if ((_Document_factuur.Equals(value) != true))
				{
					_Document_factuur = value;
					OnPropertyChanged(ContactPersoon.Properties.Document_factuur);
				}
			}
		}

		public bool? Document_offerte
		{
			get
			{
				return _Document_offerte;
			}
			set
			{
				if ((_Document_offerte.Equals(value) != true))
				{
					_Document_offerte = value;
					OnPropertyChanged(ContactPersoon.Properties.Document_offerte);
				}
			}
		}

		public bool? Document_contract
		{
			get
			{
				return _Document_contract;
			}
			set
			{
				if ((_Document_contract.Equals(value) != true))
				{
					_Document_contract = value;
					OnPropertyChanged(ContactPersoon.Properties.Document_contract);
				}
			}
		}

		public bool? Document_keuringsResultaat
		{
			get
			{
				return _Document_keuringsResultaat;
			}
			set
			{
				if ((_Document_keuringsResultaat.Equals(value) != true))
				{
					_Document_keuringsResultaat = value;
					OnPropertyChanged(ContactPersoon.Properties.Document_keuringsResultaat);
				}
			}
		}

		public string Cp_nummer
		{
			get
			{
				return _Cp_nummer;
			}
			set
			{
				// Compared ordinally like the other text fields, so only an exact char-for-char
				// match suppresses the notification.
				if ((string.Equals(_Cp_nummer, value, StringComparison.Ordinal) != true))
				{
					_Cp_nummer = value;
					OnPropertyChanged(ContactPersoon.Properties.Cp_nummer);
				}
			}
		}

		public string DisplayNaam
		{
			get
			{
				return _DisplayNaam;
			}
			set
			{
				if ((string.Equals(_DisplayNaam, value, StringComparison.Ordinal) != true))
				{
					_DisplayNaam = value;
					OnPropertyChanged(ContactPersoon.Properties.DisplayNaam);
				}
			}
		}

		/// <summary>
		/// Computed on every read and never cached. Only the three name setters notify changes to
		/// it.
		/// </summary>
		public string FullName
		{
			get
			{
				// A null or empty Tussenvoegsels takes the two-part form. A whitespace-only value
				// is not empty, so it takes the three-part form; Trim then leaves an empty middle
				// with two spaces, so "X", "  ", "Y" gives "X  Y".
				if (string.IsNullOrEmpty(this.Tussenvoegsels))
				{
					// ?. yields null for a missing part, and string concatenation treats null as
					// empty, so no exception is thrown. For example, a null Roepnaam with
					// Achternaam "Y" gives " Y".
					return this.Roepnaam?.Trim() + " " + this.Achternaam?.Trim();
				}
				// Each part is trimmed, but the separating spaces always stay: " X", "van", "Y "
				// gives "X van Y".
				return this.Roepnaam?.Trim() + " " + this.Tussenvoegsels?.Trim() + " " + this.Achternaam?.Trim();
			}
		}
	}
}
