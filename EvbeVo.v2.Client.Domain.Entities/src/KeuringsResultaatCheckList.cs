/*
 * Holds one checklist line of an inspection result as a change-notifying entity derived from
 * PdaEntity. Each private field backs one public property. Every setter first compares the
 * incoming value with the stored one and returns early if they are equal; otherwise it stores the
 * value and then calls OnPropertyChanged with the property's name. Strings are compared ordinally,
 * nullable values with Nullable.Equals, and the two object references with object.Equals. Those
 * two references are marked JsonIgnore, so JSON only carries the identifiers and scalar values.
 */
using System;
using EvbeVo.v2.Shared.Common;
using EvbeVo.v2.Shared.Common.Models;

using System.ComponentModel.DataAnnotations;

using Newtonsoft.Json;


namespace EvbeVo.v2.Client.Domain.Entities
{
	/// <summary>
	/// Tags the class with SyncType.ClientPriority through the SyncRestriction attribute; nothing
	/// in this class reads that value itself.
	/// </summary>
	[SyncRestriction(SyncType.ClientPriority)]
	public class KeuringsResultaatCheckList : PdaEntity
	{

		#region Fields

		/// <summary>
		/// Non-nullable Guid, so it reads as Guid.Empty until a value is assigned.
		/// </summary>
		private Guid _checkListId;
		/// <summary>
		/// Also non-nullable and Guid.Empty by default; it is kept separate from the
		/// InspectionResult reference, which JSON does not carry.
		/// </summary>
		private Guid _keuringsResultaatId;
		private string _vraag;
		private string _antwoord;
		/// <summary>
		/// Int16 fields hold values from -32768 to 32767; null means no value was set.
		/// </summary>
		private Int16? _sorteervolgorde;
		private string _antwoordGoedgekeurd;
		private string _conditie;
		private Decimal? _conditieWaarde;
		private string _eenheid;
		private string _protocolCode;
		private Boolean? _vraagGelezen;
		private string _antwoordIsGoed;
		private Guid? _antwoordGroepId;
		private Guid? _extraHandelingId;
		private string _actie;
		private Boolean? _optioneel;
		private Boolean? _historieverloop;
		private Boolean? _antwoordNietVerplicht;
		private Boolean? _isGroeperingsTitel;
		private Boolean? _antwoordIsInformatief;
		private Decimal? _foutMargeBovengrens;
		private Decimal? _foutMargeOndergrens;
		private Boolean? _foutMargeIsPercentage;
		private Boolean? _geenStandaardAntwoordInvullen;
		private Boolean? _isOpenAntwoord;
		private Decimal? _ingesteldeWaarde;
		private Int16? _statusId;
		private Decimal? _leegGewicht;
		private Int16? _regelId;
		private Int16? _groepId;
		private Boolean? _showOnReport;
		private Boolean? _showOnlyFormula;
		private string _formuleOndergrens;
		private string _formuleBovengrens;
		private string _formuleIngesteldeWaarde;
		private Guid? _checkListVraagId;
		private Boolean? _antwIsDate;
		private Boolean? _antwIsDecimal;
		private Boolean? _historie;
		/// <summary>
		/// Object reference backing InspectionResult; it is not serialized, so after JSON
		/// deserialization it stays null.
		/// </summary>
		private KeuringsResultaat _inspectionResult;
		/// <summary>
		/// Backs AdditionalAction; it is set independently of ExtraHandelingId and, like
		/// InspectionResult, is skipped by JSON.
		/// </summary>
		private KeuringsCheckListExtraHandelingen _additionalAction;

		#endregion

		#region Constructors
		/// <summary>
		/// Sets no fields, so a new instance has null strings, nullable values and references, and
		/// Guid.Empty in both Guid fields.
		/// </summary>
		public KeuringsResultaatCheckList()
		{
		}

		#endregion

		#region Properties

		public Guid CheckListId
		{
			get { return _checkListId; }
			set
			{
				// Guard against redundant notifications: assigning Guid.Empty to a fresh instance,
				// or the same Guid twice, raises no event.
				if (_checkListId == value) return;
				_checkListId = value;
				// Raised after the field is written, so a handler that reads CheckListId sees the
				// new value.
				OnPropertyChanged(nameof(CheckListId));
			}
		}

		public Guid KeuringsResultaatId
		{
			get { return _keuringsResultaatId; }
			set
			{
				if (_keuringsResultaatId == value) return;
				_keuringsResultaatId = value;
				OnPropertyChanged(nameof(KeuringsResultaatId));
			}
		}

		public string Vraag
		{
			get { return _vraag; }
			set
			{
				// Ordinal comparison is case-sensitive, so changing "Ja" to "ja" counts as a
				// change and notifies. Two nulls are equal, but null and an empty string are not.
				if (string.Equals(_vraag, value, StringComparison.Ordinal)) return;
				_vraag = value;
				OnPropertyChanged(nameof(Vraag));
			}
		}

		public string Antwoord
		{
			get { return _antwoord; }
			set
			{
				if (string.Equals(_antwoord, value, StringComparison.Ordinal)) return;
				_antwoord = value;
				OnPropertyChanged(nameof(Antwoord));
			}
		}

		public Int16? Sorteervolgorde
		{
			get { return _sorteervolgorde; }
			set
			{
				// Nullable.Equals treats two nulls as equal and null versus 0 as different, so
				// setting 0 on a fresh instance stores it and notifies.
				if (Nullable.Equals(_sorteervolgorde, value)) return;
				_sorteervolgorde = value;
				OnPropertyChanged(nameof(Sorteervolgorde));
			}
		}

		public string AntwoordGoedgekeurd
		{
			get { return _antwoordGoedgekeurd; }
			set
			{
				if (string.Equals(_antwoordGoedgekeurd, value, StringComparison.Ordinal)) return;
				_antwoordGoedgekeurd = value;
				OnPropertyChanged(nameof(AntwoordGoedgekeurd));
			}
		}

		public string Conditie
		{
			get { return _conditie; }
			set
			{
				if (string.Equals(_conditie, value, StringComparison.Ordinal)) return;
				_conditie = value;
				OnPropertyChanged(nameof(Conditie));
			}
		}

		public Decimal? ConditieWaarde
		{
			get { return _conditieWaarde; }
			set
			{
				// Decimal equality ignores scale: 1.0m equals 1.00m, so assigning 1.00m over 1.0m
				// returns here and keeps the old scale in the field.
				if (Nullable.Equals(_conditieWaarde, value)) return;
				_conditieWaarde = value;
				OnPropertyChanged(nameof(ConditieWaarde));
			}
		}

		public string Eenheid
		{
			get { return _eenheid; }
			set
			{
				if (string.Equals(_eenheid, value, StringComparison.Ordinal)) return;
				_eenheid = value;
				OnPropertyChanged(nameof(Eenheid));
			}
		}

		public string ProtocolCode
		{
			get { return _protocolCode; }
			set
			{
				if (string.Equals(_protocolCode, value, StringComparison.Ordinal)) return;
				_protocolCode = value;
				OnPropertyChanged(nameof(ProtocolCode));
			}
		}

		public Boolean? VraagGelezen
		{
			get { return _vraagGelezen; }
			set
			{
				// Boolean? has three states (null, false, true); moving from null to false is a
				// change and raises a notification.
				if (Nullable.Equals(_vraagGelezen, value)) return;
				_vraagGelezen = value;
				OnPropertyChanged(nameof(VraagGelezen));
			}
		}

		public string AntwoordIsGoed
		{
			get { return _antwoordIsGoed; }
			set
			{
				if (string.Equals(_antwoordIsGoed, value, StringComparison.Ordinal)) return;
				_antwoordIsGoed = value;
				OnPropertyChanged(nameof(AntwoordIsGoed));
			}
		}

		public Guid? AntwoordGroepId
		{
			get { return _antwoordGroepId; }
			set
			{
				// Two nullable Guids are compared by value, so assigning an equal Guid from
				// another source does not notify.
				if (Nullable.Equals(_antwoordGroepId, value)) return;
				_antwoordGroepId = value;
				OnPropertyChanged(nameof(AntwoordGroepId));
			}
		}

		public Guid? ExtraHandelingId
		{
			get { return _extraHandelingId; }
			set
			{
				// ExtraHandelingId is not synchronized with AdditionalAction; changing one leaves
				// the other untouched.
				if (Nullable.Equals(_extraHandelingId, value)) return;
				_extraHandelingId = value;
				OnPropertyChanged(nameof(ExtraHandelingId));
			}
		}

		public string Actie
		{
			get { return _actie; }
			set
			{
				if (string.Equals(_actie, value, StringComparison.Ordinal)) return;
				_actie = value;
				OnPropertyChanged(nameof(Actie));
			}
		}

		public Boolean? Optioneel
		{
			get { return _optioneel; }
			set
			{
				if (Nullable.Equals(_optioneel, value)) return;
				_optioneel = value;
				OnPropertyChanged(nameof(Optioneel));
			}
		}

		public Boolean? Historieverloop
		{
			get { return _historieverloop; }
			set
			{
				if (Nullable.Equals(_historieverloop, value)) return;
				_historieverloop = value;
				OnPropertyChanged(nameof(Historieverloop));
			}
		}

		public Boolean? AntwoordNietVerplicht
		{
			get { return _antwoordNietVerplicht; }
			set
			{
				if (Nullable.Equals(_antwoordNietVerplicht, value)) return;
				_antwoordNietVerplicht = value;
				OnPropertyChanged(nameof(AntwoordNietVerplicht));
			}
		}

		public Boolean? IsGroeperingsTitel
		{
			get { return _isGroeperingsTitel; }
			set
			{
				if (Nullable.Equals(_isGroeperingsTitel, value)) return;
				_isGroeperingsTitel = value;
				OnPropertyChanged(nameof(IsGroeperingsTitel));
			}
		}

		public Boolean? AntwoordIsInformatief
		{
			get { return _antwoordIsInformatief; }
			set
			{
				if (Nullable.Equals(_antwoordIsInformatief, value)) return;
				_antwoordIsInformatief = value;
				OnPropertyChanged(nameof(AntwoordIsInformatief));
			}
		}

		public Decimal? FoutMargeBovengrens
		{
			get { return _foutMargeBovengrens; }
			set
			{
				// Same scale rule as ConditieWaarde: 5m and 5.00m compare equal, so only a numeric
				// change triggers a store and notification.
				if (Nullable.Equals(_foutMargeBovengrens, value)) return;
				_foutMargeBovengrens = value;
				OnPropertyChanged(nameof(FoutMargeBovengrens));
			}
		}

		public Decimal? FoutMargeOndergrens
		{
			get { return _foutMargeOndergrens; }
			set
			{
				// FoutMargeOndergrens and FoutMargeBovengrens are stored independently; no
				// ordering between them is enforced here.
				if (Nullable.Equals(_foutMargeOndergrens, value)) return;
				_foutMargeOndergrens = value;
				OnPropertyChanged(nameof(FoutMargeOndergrens));
			}
		}

		public Boolean? FoutMargeIsPercentage
		{
			get { return _foutMargeIsPercentage; }
			set
			{
				if (Nullable.Equals(_foutMargeIsPercentage, value)) return;
				_foutMargeIsPercentage = value;
				OnPropertyChanged(nameof(FoutMargeIsPercentage));
			}
		}

		public Boolean? GeenStandaardAntwoordInvullen
		{
			get { return _geenStandaardAntwoordInvullen; }
			set
			{
				if (Nullable.Equals(_geenStandaardAntwoordInvullen, value)) return;
				_geenStandaardAntwoordInvullen = value;
				OnPropertyChanged(nameof(GeenStandaardAntwoordInvullen));
			}
		}

		public Boolean? IsOpenAntwoord
		{
			get { return _isOpenAntwoord; }
			set
			{
				if (Nullable.Equals(_isOpenAntwoord, value)) return;
				_isOpenAntwoord = value;
				OnPropertyChanged(nameof(IsOpenAntwoord));
			}
		}

		public Decimal? IngesteldeWaarde
		{
			get { return _ingesteldeWaarde; }
			set
			{
				// Like the other decimals, a value differing only in trailing zeros is treated as
				// unchanged.
				if (Nullable.Equals(_ingesteldeWaarde, value)) return;
				_ingesteldeWaarde = value;
				OnPropertyChanged(nameof(IngesteldeWaarde));
			}
		}

		public Int16? StatusId
		{
			get { return _statusId; }
			set
			{
				// StatusId, RegelId and GroepId are plain Int16? values with no range check beyond
				// the Int16 type itself.
				if (Nullable.Equals(_statusId, value)) return;
				_statusId = value;
				OnPropertyChanged(nameof(StatusId));
			}
		}

		public Decimal? LeegGewicht
		{
			get { return _leegGewicht; }
			set
			{
				if (Nullable.Equals(_leegGewicht, value)) return;
				_leegGewicht = value;
				OnPropertyChanged(nameof(LeegGewicht));
			}
		}

		public Int16? RegelId
		{
			get { return _regelId; }
			set
			{
				if (Nullable.Equals(_regelId, value)) return;
				_regelId = value;
				OnPropertyChanged(nameof(RegelId));
			}
		}

		public Int16? GroepId
		{
			get { return _groepId; }
			set
			{
				if (Nullable.Equals(_groepId, value)) return;
				_groepId = value;
				OnPropertyChanged(nameof(GroepId));
			}
		}

		public Boolean? ShowOnReport
		{
			get { return _showOnReport; }
			set
			{
				if (Nullable.Equals(_showOnReport, value)) return;
				_showOnReport = value;
				OnPropertyChanged(nameof(ShowOnReport));
			}
		}

		public Boolean? ShowOnlyFormula
		{
			get { return _showOnlyFormula; }
			set
			{
				if (Nullable.Equals(_showOnlyFormula, value)) return;
				_showOnlyFormula = value;
				OnPropertyChanged(nameof(ShowOnlyFormula));
			}
		}

		public string FormuleOndergrens
		{
			get { return _formuleOndergrens; }
			set
			{
				// The formula strings are stored as given; nothing here parses or evaluates them
				// against the decimal values.
				if (string.Equals(_formuleOndergrens, value, StringComparison.Ordinal)) return;
				_formuleOndergrens = value;
				OnPropertyChanged(nameof(FormuleOndergrens));
			}
		}

		public string FormuleBovengrens
		{
			get { return _formuleBovengrens; }
			set
			{
				if (string.Equals(_formuleBovengrens, value, StringComparison.Ordinal)) return;
				_formuleBovengrens = value;
				OnPropertyChanged(nameof(FormuleBovengrens));
			}
		}

		public string FormuleIngesteldeWaarde
		{
			get { return _formuleIngesteldeWaarde; }
			set
			{
				if (string.Equals(_formuleIngesteldeWaarde, value, StringComparison.Ordinal)) return;
				_formuleIngesteldeWaarde = value;
				OnPropertyChanged(nameof(FormuleIngesteldeWaarde));
			}
		}

		public Guid? CheckListVraagId
		{
			get { return _checkListVraagId; }
			set
			{
				// Nullable Guid compare: clearing to null from a set value notifies, and null to
				// null does not.
				if (Nullable.Equals(_checkListVraagId, value)) return;
				_checkListVraagId = value;
				OnPropertyChanged(nameof(CheckListVraagId));
			}
		}

		public Boolean? AntwIsDate
		{
			get { return _antwIsDate; }
			set
			{
				if (Nullable.Equals(_antwIsDate, value)) return;
				_antwIsDate = value;
				OnPropertyChanged(nameof(AntwIsDate));
			}
		}

		public Boolean? AntwIsDecimal
		{
			get { return _antwIsDecimal; }
			set
			{
				if (Nullable.Equals(_antwIsDecimal, value)) return;
				_antwIsDecimal = value;
				OnPropertyChanged(nameof(AntwIsDecimal));
			}
		}

		public Boolean? Historie
		{
			get { return _historie; }
			set
			{
				if (Nullable.Equals(_historie, value)) return;
				_historie = value;
				OnPropertyChanged(nameof(Historie));
			}
		}

		/// <summary>
		/// Newtonsoft.Json skips this property both when writing and when reading, so the link to
		/// the parent inspection result travels only as KeuringsResultaatId.
		/// </summary>
		[JsonIgnore]
		public virtual KeuringsResultaat InspectionResult
		{
			get { return _inspectionResult; }
			set
			{
				// The static object.Equals treats two nulls as equal and otherwise calls the
				// instance's Equals, so this is reference identity unless KeuringsResultaat
				// overrides Equals.
				if (Equals(_inspectionResult, value)) return;
				_inspectionResult = value;
				OnPropertyChanged(nameof(InspectionResult));
			}
		}

		/// <summary>
		/// Also excluded from JSON; after deserialization this reference stays null until it is
		/// assigned.
		/// </summary>
		[JsonIgnore]
		public virtual KeuringsCheckListExtraHandelingen AdditionalAction
		{
			get { return _additionalAction; }
			set
			{
				// Same comparison as InspectionResult: assigning the same instance again returns
				// without notifying.
				if (Equals(_additionalAction, value)) return;
				_additionalAction = value;
				OnPropertyChanged(nameof(AdditionalAction));
			}
		}

		#endregion
	}
}
