using System;
using System.Collections.Generic;
using System.Linq;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Extensions.Helper;
using Caliburn.Micro;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;
using EvbeVo.v2.Client.Domain.Services.Helpers;

namespace EvbeVo.v2.Client.BusinessLogic.ModelFunctions
{
    [Obsolete]
	public struct ExtraHandelingVanObject
	{

		private int? _verschil;
		public bool Repeterend				{ get; set; }
		public int Bouwjaar					{ get; set; }
		public Guid? CheckListId			{ get; set; }
		public int ObjectFrequentie			{ get; set; }
		public int EhFrequentie				{ get; set; }

		/// <summary>
		/// extrahandeling is ingevuld i.c.m. keuring
		/// </summary>
		public int? Verschil
		{
            // The result is cached in _verschil on first read and returned on every later read, so
            // changing Uitgevoerd, UitvoerenOp or EhFrequentie afterwards does not change it
            // unless Verschil is set again. Because this is a struct, the cache lives only in the
            // copy whose getter ran.
            get
            {
				//stap 1, als 'verschil' bepaald is kan je deze gemakkelijk opvragen.
				if (_verschil.HasValue)
					return _verschil;

				int? difference;

				//stap 2, als de extrahandeling is verricht (Uitgevoerd != null) dan kan je de twee datums van elkaar aftrekken
				//- op dit manier weet je met hoeveel maanden het scheelt.
				if (Uitgevoerd != null)
				{
					//stap 3, checken of het om een terugkerende extrahandeling gaat of om een niet terugkerende Extrahandeling.
					//eerste situatie -> terugkede.
					if(Repeterend)
					{
						//stap 3a, checken of de extrahandeling is een maandelijkse extrahandeling
						//- verschil in ej8 als we naar het verschil in maanden willen bij een maandelijkse extrahandeling en het verschil
						//- groter is dan de maandelijkse freqentie -> vervalt
						if (EhFrequentie < 12)
						{
							// Monthly task: the months between UitvoerenOp and now, collapsed to
							// -1 once the gap exceeds the frequency. With EhFrequentie 3, a gap of
							// 5 months gives -1.
							difference = UitvoerenOp.MonthDifference(DateTime.Now);
							if (difference > EhFrequentie)
								difference = -1;
						}
						//stap 3b, anders een jaarlijkse extrahandeling
						//- voor jaarlijkse terugkerende extrahandelingen -> reken het verschil uit in Kalender jaren en niet in maanden.
				
						else
						{
							// Yearly task: counted in calendar years only, so any date in December
							// and one in the following January differ by 1.
							difference = UitvoerenOp.Year - DateTime.Now.Year;
						}
					}
					else
					{
						//stap 4, horende bij de voorlaatste foutmarge '+ doorschuiven' checken als de uitgevoerdatum, uitgeform naar datetime die gelijk is aan het moment
						//- dat het object verricht is, hetzelfde is als de datum dat het object uitgevoerd moet worden, blijf de functie niet verder doorlopen.
						//- anders kan je niet vanuit keuring naar pogingen terug naar de extrahandeling gaan, want deze loopt door de verkeerde route. Ej8-1d1.
						if (Uitgevoerd.Value.Date >= UitvoerenOp.Date)
						{
							// Done on or after the due date counts as 0. Without this the flow
							// from keuring back through pogingen to the extrahandeling takes the
							// wrong route.
							difference = 0;
							
						}	
						//stap 5, anders ga verder met -1 om te laten zien dat er moet worden doorgeschuived in voorlaatste foutmarge 'doorschuiven'
						else
						{
							// -1 signals that the task must be carried over ('doorschuiven').
							difference = -1;
						}
					}
				}
				else
				//stap 6, dit doet zich voor als de extrahandelingen niet verricht zijn (Uitgevoerd == null) de datum uitvoerenOp is de datum dat 
				//- je verwacht de extrahandeling uitgevoerd te hebben, bijvoorbeeld in 2025. En ieder jaar wordt deze datum geupdate.
				{
					//stap 6a, hetzelfde als in stap 3a, maar dan niet voor maandelijkse door jaarlijkse terugkerede EH's, doe ik 'verschil' in kalenderjaren
					//- en niet in maanden.
					if (EhFrequentie < 12)
					{
						// This is the same rule as the performed-and-repeating branch above,
						// applied when the task has not been performed yet.
						difference = UitvoerenOp.MonthDifference(DateTime.Now);
						if (difference > EhFrequentie)
							difference = -1;
					}
					else
					{
						difference = UitvoerenOp.Year - DateTime.Now.Year;
					}
				}

				_verschil = difference;

				return _verschil;
			}
			set { _verschil = value; }
		}
		public bool MultiFrequency			{ get; set; }
		public DateTime UitvoerenOp { get; set; }

		public int UitvoerenOpYear => UitvoerenOp.Year;

		public int UitvoerenOpMonth => UitvoerenOp.Month;
		public DateTime? Uitgevoerd			{ get; set; }
		public string Omschrijving			{ get; set; }
		public Guid EhId					{ get; set; }
		public Guid KeuringsObjectId		{ get; set; }

		/// <summary>
		/// Haalt de ExtraHandelingen op voor de huidige keuring
		/// </summary>
		/// <param name="dataService"></param>
		/// <param name="keuringsObjectId"></param>
		/// <returns></returns>
		public static List<ExtraHandelingVanObject> List(IDataService dataService, Guid keuringsObjectId)
		{

			// Both ids are formatted straight into the SQL text. The subquery keeps, per
			// extrahandeling, the latest keuringsdatum whose answer matched the approved answer.
			// Debiteur-specific frequency and repeat flags override the checklist defaults when
			// present.
			return dataService
				.ExecuteQuery(
					string.Format(
						@"
SELECT
datetime(uitvoerdatum, 'unixepoch') as uitgevoerdIn
, IFNULL(keuringsCheckListExtraHandelingenDebiteur.ehFrequentie, frequentie) as EHfrequentie
, keuringsFrequentie as ObjectFrequentie
, IFNULL(keuringsCheckListExtraHandelingenDebiteur.ehHerhalend, keuringsCheckListExtraHandelingen.repeterend) as repeterend
, {0} as omschrijving
, keuringsCheckListExtraHandelingen.Id as extraHandelingId
, keuringsObject.Bouwjaar as Bouwjaar
, keuringsObject.KeuringsObjectId as KeuringsObjectId
FROM  keuringsObject 
LEFT OUTER JOIN keuringsCheckListExtraHandelingenPerSoortCategorie  ON
		  keuringsObject.categorieid = keuringsCheckListExtraHandelingenPerSoortCategorie.categorieId AND
		  keuringsObject.soortid = keuringsCheckListExtraHandelingenPerSoortCategorie.soortId
LEFT OUTER JOIN keuringsCheckListExtraHandelingen ON
      keuringsCheckListExtraHandelingen.id = keuringsCheckListExtraHandelingenPerSoortCategorie.extraHandelingId
      AND keuringsCheckListExtraHandelingen.Id IS NOT NULL
LEFT OUTER JOIN Relatie ON keuringsobject.relatieId = Relatie.relatieId
LEFT OUTER JOIN keuringsCheckListExtraHandelingenDebiteur ON 
	keuringsCheckListExtraHandelingen.id = keuringsCheckListExtraHandelingenDebiteur.ehId
	AND (Relatie.relatieId = keuringsCheckListExtraHandelingenDebiteur.ehDebiteurId 
		OR Relatie.hoofdRelatieId = keuringsCheckListExtraHandelingenDebiteur.ehDebiteurId)
LEFT OUTER JOIN
        (
            SELECT MAX(keuringsdatum) as uitvoerdatum,
             keuringsResultaatCheckList.extraHandelingId,
             keuringsResultaat.keuringsObjectId
            FROM keuringsResultaat
			LEFT OUTER JOIN keuringsResultaatCheckList
				ON 
					keuringsResultaatCheckList.extraHandelingId IS NOT NULL 
					AND (keuringsResultaatCheckList.antwoordGoedgekeurd = keuringsResultaatCheckList.antwoord)
					AND keuringsResultaat.keuringsResultaatId = keuringsResultaatCheckList.keuringsResultaatId 
			WHERE keuringsObjectId = '{1}'
            GROUP BY keuringsResultaatCheckList.extraHandelingId, keuringsResultaat.keuringsObjectId
		) T2 ON keuringsCheckListExtraHandelingen.Id = T2.extraHandelingId AND T2.keuringsObjectId = keuringsObject.keuringsObjectId
WHERE 
	keuringsObject.keuringsObjectId = '{2}'
    AND keuringsCheckListExtraHandelingen.Id IS NOT NULL
", !EvbeVo.v2.Client.Domain.Services.Helpers.Globals.UseThirdLanguage ? "keuringsCheckListExtraHandelingen.omschrijving" : "IFNULL(keuringsCheckListExtraHandelingen.thirdLanguageDescription, keuringsCheckListExtraHandelingen.omschrijving)"
, keuringsObjectId, keuringsObjectId))
                .Select(eh => new ExtraHandelingVanObject
                {
					Uitgevoerd = eh?.Value<DateTime?>("uitgevoerdIn"),
					ObjectFrequentie = eh?.Value<int?>("ObjectFrequentie") ?? 0,
					EhFrequentie = eh?.Value<int?>("EHfrequentie") ?? 0,
					Repeterend = eh?.Value<bool?>("repeterend") ?? false,
                    Omschrijving = eh?.Value<string>("omschrijving"),
                    EhId = Guid.TryParse(eh?.Value<string>("extraHandelingId"), out Guid outputEhId) ? outputEhId : Guid.Empty,
					KeuringsObjectId = Guid.TryParse(eh?.Value<string>("KeuringsObjectId"), out Guid outputKeuringsObjectId) ? outputKeuringsObjectId : Guid.Empty,
					CheckListId = null,
					Bouwjaar = eh?.Value<int?>("Bouwjaar") ?? 1970,
				})
                .Select(eh =>
				{
					// A non-repeating task falls due once: EhFrequentie months after 1 January of
					// the Bouwjaar. A missing Bouwjaar falls back to 1970.
					if (eh.Repeterend == false)
					{
						eh.UitvoerenOp = new DateTime(eh.Bouwjaar, 1, 1).AddMonths(eh.EhFrequentie);
						return eh;

					}

					if (eh.Repeterend)
					{
						if (eh.Uitgevoerd != null)
						{
							// If more than one period has passed since the last execution, the due
							// date is moved forward by whole periods; EhFrequentie 0 skips this.
							if (eh.EhFrequentie > 0 && DateTime.Now.MonthDifference(eh.Uitgevoerd.Value) > eh.EhFrequentie)
							{
								// Integer division gives the number of whole periods. For example,
								// 14 months elapsed with frequency 6 gives multi 2, so the due
								// date is Uitgevoerd + 12 months.
								var multi = DateTime.Now.MonthDifference(eh.Uitgevoerd.Value) / eh.EhFrequentie;
								eh.UitvoerenOp = eh.Uitgevoerd.Value.AddMonths(multi * eh.EhFrequentie);
								// MultiFrequency marks that at least two periods were skipped.
								if (multi > 1)
									eh.MultiFrequency = true;
							}
							else
								eh.UitvoerenOp = eh.Uitgevoerd.Value.AddMonths(eh.EhFrequentie);

							return eh;
						}
					}

					// A repeating task that was never performed counts its periods from 1 January
					// of the Bouwjaar instead of from an execution date.
					if (eh.EhFrequentie > 0 && DateTime.Now.MonthDifference(new DateTime(eh.Bouwjaar, 1, 1)) > eh.EhFrequentie)
					{
						var multi = DateTime.Now.MonthDifference(new DateTime(eh.Bouwjaar, 1, 1)) / eh.EhFrequentie;
						eh.UitvoerenOp = new DateTime(eh.Bouwjaar, 1, 1).AddMonths(multi * eh.EhFrequentie);
						if (multi > 1)
							eh.MultiFrequency = true;
					}
					else
						eh.UitvoerenOp = new DateTime(eh.Bouwjaar, 1, 1).AddMonths(eh.EhFrequentie);

					return eh;
				})
				.OrderBy(o => o.UitvoerenOp)
				.ToList();
		}
    }
}
