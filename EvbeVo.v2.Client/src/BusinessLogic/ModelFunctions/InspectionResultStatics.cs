/*
 * Derives checklist inspection statuses and display icons. CalculateFormula fills an item's lower
 * bound, upper bound and set value from bracketed formulas. ComputeValue splits each formula at
 * the brackets, GetValueFromId replaces AW, GM, GP or IW references with values from the
 * ChecklistItem whose RegelId matches the digits, and a DataTable evaluates the result, after
 * which the numeric answer is checked against the bounds. BepaalKeurinsgCheckListItemStatus judges
 * a single answer by condition or by expected answer, and GetInspectionStatus folds item statuses
 * into one result. ColorToDisplay maps a status to a color and icon text, and both status methods
 * write AntwoordIsGoed and StatusId on the item they receive.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using EvbeVo.v2.Client.BusinessLogic.Datamodels;
using EvbeVo.v2.Client.Domain.Entities;
using static EvbeVo.v2.Shared.Common.Constantes;

namespace EvbeVo.v2.Client.BusinessLogic.ModelFunctions
{
	public	static class  InspectionResultStatics
	{
	    /// <summary>
	    /// Several statuses share one look: Ok, GoodAfterMeasures and PartialDefect all give lime
	    /// green with the same icon text, and OffEquipment and NotSupported give blue. NotChecked
	    /// and any value not listed fall through to black.
	    /// </summary>
	    public static (System.Drawing.Color iconColor, string iconText) ColorToDisplay(KeuringsStatus statusId)
        {
            System.Drawing.Color IconColor;
            string IconText;

            switch (statusId)
            {
                case KeuringsStatus.Ok:
                case KeuringsStatus.GoodAfterMeasures:
                case KeuringsStatus.PartialDefect:
                    IconColor = System.Drawing.Color.LimeGreen;
                    IconText = "\uf00c";
                    break;
                case KeuringsStatus.Defect:
                    IconColor = System.Drawing.Color.Red;
                    IconText = "\uf00d";
                    break;
                case KeuringsStatus.Unknown:
                    IconColor = System.Drawing.Color.Yellow;
                    IconText = "\uf111";
                    break;
	            case KeuringsStatus.OffEquipment:
	            case KeuringsStatus.NotSupported:
                    IconColor = System.Drawing.Color.Blue;
                    IconText = "\uf067";
                    break;
	            case KeuringsStatus.NotChecked:
	            default:
                    IconColor = System.Drawing.Color.Black;
                    IconText = "\uf128";
                    break;
            }

            return (iconColor: IconColor, iconText: IconText);
        }

        /// <summary>
        /// Returns Defect as soon as one item that is neither optional nor a grouping title has a
        /// StatusId other than Ok. An empty list, or one holding only optional items and titles,
        /// gives Ok.
        /// </summary>
        public static KeuringsStatus GetInspectionStatus(IEnumerable<KeuringsResultaatCheckList> currentChecklist)
        {
            if (currentChecklist.Any(checklistItem =>
                checklistItem.StatusId != Convert.ToInt16(KeuringsStatus.Ok)
                && checklistItem.Optioneel == false
                && checklistItem.IsGroeperingsTitel == false))
            {
                return KeuringsStatus.Defect; //Geen goedkeuring
            }
            else
            {
                return KeuringsStatus.Ok; //Goedkeuring
            }
        }


        /// <summary>
        /// Check if vraag are a formula and that should be computed.
        /// </summary>
        /// <param name="formula"></param>
        /// <returns></returns>
        private static bool FormulaExist(string formula)
        {
            if (string.IsNullOrEmpty(formula))
            {
                return false;
            }

            // Both brackets only have to occur somewhere in the text, in any order, so "]x[" also
            // counts as a formula while "[AW01" does not.
            return (formula.IndexOf('[') >= 0 && formula.IndexOf(']') >= 0);
        }

        /// <summary>
        /// True when at least one of the three formula fields holds a bracketed formula;
        /// CalculateFormula then checks and computes each field on its own.
        /// </summary>
        public static bool FormulaInQuestion(KeuringsResultaatCheckList chkItem)
        {
            return FormulaExist(chkItem.FormuleOndergrens) || FormulaExist(chkItem.FormuleBovengrens) ||
                   FormulaExist(chkItem.FormuleIngesteldeWaarde);
        }

        /// <summary>
        /// Calculate the formula for each KeuringsResultaatCheckListItem
        /// </summary>
        /// <param name="item"></param>
        public static void CalculateFormula(KeuringsResultaatCheckList item, IEnumerable<ChecklistItem> ChecklistItems)
        {
            try
            {
                // Nothing is computed until an answer is given, so a blank or whitespace answer
                // leaves the bounds and status as they were; a null item also ends here.
                if (string.IsNullOrWhiteSpace(item?.Antwoord))
                {
                    return;
                }

                //check
                Guid CheckListFormulaGuid = item.CheckListVraagId ?? Guid.Empty;

                // Voor Foutmarge ondergrens
                string formule = item.FormuleOndergrens;

                // A bound is only overwritten when its field holds a formula, so a bound without a
                // formula keeps its stored value; ComputeValue yields 0 when evaluation fails.
                if (FormulaExist(formule))
                    item.FoutMargeOndergrens = Convert.ToDecimal(ComputeValue(formule, CheckListFormulaGuid, ChecklistItems));

                // Voor Foutmarge bovengrens
                formule = item.FormuleBovengrens;

                if (FormulaExist(item.FormuleBovengrens))
                    item.FoutMargeBovengrens = Convert.ToDecimal(ComputeValue(formule, CheckListFormulaGuid, ChecklistItems));

                // Voor Ingestelde waarde
                formule = item.FormuleIngesteldeWaarde;
                if (FormulaExist(item.FormuleIngesteldeWaarde))
                    item.IngesteldeWaarde = Convert.ToDecimal(ComputeValue(formule, CheckListFormulaGuid, ChecklistItems));

                // The approved-answer text is built from the bounds with two decimals and a point,
                // e.g. bounds 1.5 and 3 give "1.50 - 3.00". A missing bound leaves its side empty,
                // as in " - 3.00".
                string fmOndergrens = string.Empty;
                if (item.FoutMargeOndergrens.HasValue)
                    fmOndergrens = item.FoutMargeOndergrens.Value.ToString("F2", CultureInfo.InvariantCulture);

                string fmBovengrens = string.Empty;
                if (item.FoutMargeBovengrens.HasValue)
                    fmBovengrens = item.FoutMargeBovengrens.Value.ToString("F2", CultureInfo.InvariantCulture);

                item.AntwoordGoedgekeurd = fmOndergrens + " - " + fmBovengrens;

                // The answer is brought to the current culture's decimal separator before parsing.
                // With "," as separator, "2.75" becomes "2,75" and parses as 2.75; with "." as
                // separator, "2,75" becomes "2.75".
                bool isGetal = Decimal.TryParse(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == "." ? item.Antwoord.Replace(',', '.') : item.Antwoord.Replace('.', ','), out Decimal antwoord);

                // A null bound or an answer that is no number makes the comparison false, so the
                // item becomes Defect. Any other exception in this method is swallowed, and the
                // item keeps whatever values were already set.
                if (isGetal && (antwoord >= item.FoutMargeOndergrens) && (antwoord <= item.FoutMargeBovengrens))
                {
                    item.AntwoordIsGoed = KEURINGSRESULTAAT_STATUS_GOED;
                    item.StatusId = (int)KeuringsStatus.Ok;
                }
                else
                {
                    item.AntwoordIsGoed = KEURINGSRESULTAAT_STATUS_FOUT;
                    item.StatusId = (int)KeuringsStatus.Defect;
                }

                // Change notifications are raised only when no exception occurred, after all four
                // properties hold their new values.
                item.InvokePropertChanged(nameof(item.Antwoord));
                item.InvokePropertChanged(nameof(item.AntwoordIsGoed));
                item.InvokePropertChanged(nameof(item.AntwoordGoedgekeurd));
                item.InvokePropertChanged(nameof(item.StatusId));
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Builds an arithmetic expression and evaluates it with DataTable.Compute. Example:
        /// "[AW01]*2" splits into "", "AW01" and "*2". The empty piece and the operator piece pass
        /// through GetValueFromId unchanged, and AW01 becomes the answer of the item with RegelId
        /// 1, say "3.5", giving "3.5*2", which evaluates to 7. Any exception leaves the starting
        /// value 0, and an empty result is also turned into 0.
        /// </summary>
        private static object ComputeValue(string formula, Guid CheckListFormulaGuid, IEnumerable<ChecklistItem> ChecklistItems)
        {
            object value = 0;
            string flm = "";

            try
            {
                flm = formula.Split(new char[] { '[', ']' }).Aggregate(flm, (current, s1) => current + GetValueFromId(s1, CheckListFormulaGuid, out ChecklistItem listItem, ChecklistItems));

                //Needed for Compute!
                using (var table = new System.Data.DataTable())
                {
                    // With a comma culture, every point in the expression, including points taken
                    // from stored values, is turned into a comma before evaluation.
                    if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                        flm = flm.Replace('.', ',');

                    value = table.Compute(flm, "");

                    if (string.IsNullOrEmpty(value.ToString()))
                        value = 0;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return value;
        }

        private static string GetValueFromId(string id, Guid CheckListFormulaGuid, out ChecklistItem listItem, IEnumerable<ChecklistItem> ChecklistItems)
        {
            string result = id;
            ChecklistItem itemFound = null;
            listItem = null;

            if (!id.StartsWith("AW") && !id.StartsWith("GM") && !id.StartsWith("GP") && !id.StartsWith("IW"))
                return result;

            // Zoals in [AW01] -> dit geeft 01 terug
            string value = Regex.Match(id, @"\d+").Value;
            if ((!string.IsNullOrEmpty(value)))
            {
                // Only the first item with a matching RegelId is used. The formula's question id
                // is recorded once in that item's RelatedChecklistItems, so evaluating the formula
                // again adds no duplicate.
                foreach (ChecklistItem ChecklistItem in ChecklistItems)
                {
                    if (ChecklistItem.Item.RegelId == Convert.ToInt16(value))
                    {
                        itemFound = ChecklistItem;
                        listItem = ChecklistItem;

                        if (itemFound.RelatedChecklistItems.Contains(CheckListFormulaGuid))
                            break;

                        itemFound.RelatedChecklistItems.Add(CheckListFormulaGuid);
                        break;
                    }
                }

                if (itemFound == null)
                    return string.Empty;
            }
            else
                return result;


            if (id.StartsWith("AW"))
                result = itemFound.Item.Antwoord;
            else if (id.StartsWith("GM"))
                result = itemFound.Item.FoutMargeOndergrens.ToString();
            else if (id.StartsWith("GP"))
                result = itemFound.Item.FoutMargeBovengrens.ToString();
            else if (id.StartsWith("IW"))
                result = itemFound.Item.IngesteldeWaarde.ToString();

            return result;
        }

        /// <summary>
        /// Judges one answered question and stores the outcome in AntwoordIsGoed and StatusId,
        /// returning the stored text in most cases.
        /// </summary>
        public static string BepaalKeurinsgCheckListItemStatus(KeuringsResultaatCheckList vraag)
        {
            bool goedgekeurd;

            /* IF vraag.optioneel THEN beschouw deze vraag als voldaan! */
            if (vraag.Optioneel == true)
            {
                // Optional questions are approved whatever their answer, before any other check
                // runs.
                vraag.AntwoordIsGoed = KEURINGSRESULTAAT_STATUS_GOED;
                vraag.StatusId = (int) KeuringsStatus.Ok;
                return vraag.AntwoordIsGoed;
            }

            // For formula-only questions, the status already on the item is kept and its current
            // AntwoordIsGoed is returned without looking at the answer.
            if (vraag.ShowOnlyFormula.HasValue && vraag.ShowOnlyFormula.Value)
                return vraag.AntwoordIsGoed;

            // Without an answer group, the answer is numeric and is judged against Conditie and
            // ConditieWaarde.
            if (!vraag.AntwoordGroepId.HasValue)
            {
                // An empty answer marks the item Defect, while an answer that is not a number
                // marks it Unknown. Both store "syntax fout" on the item but return the fail
                // constant rather than the stored text. A null answer skips this first test and
                // ends as Unknown.
                if (vraag.Antwoord == string.Empty)
                {
                    vraag.AntwoordIsGoed = "syntax fout";
                    vraag.StatusId = (int) KeuringsStatus.Defect;
                    return KEURINGSRESULTAAT_STATUS_FOUT;
                }

                // The comma replacement is written back into the item, so an answer of "1,5" is
                // stored as "1.5" and parsed with the invariant culture.
                vraag.Antwoord = vraag.Antwoord?.Replace(",", ".");
                if (!Decimal.TryParse(vraag.Antwoord, NumberStyles.Number, CultureInfo.InvariantCulture, out var decAntwoord))
                {
                    vraag.AntwoordIsGoed = "syntax fout";
                    vraag.StatusId = (int) KeuringsStatus.Unknown;
                    return KEURINGSRESULTAAT_STATUS_FOUT;
                }

                // Example: Conditie ">=" with ConditieWaarde 10 approves 10 and 12.5 but not 9.9.
                // Any Conditie other than the four listed is never approved.
                switch (vraag.Conditie)
                {
                    case "=":
                        goedgekeurd = vraag.ConditieWaarde == decAntwoord;
                        break;
                    case ">=":
                        goedgekeurd = decAntwoord >= vraag.ConditieWaarde;
                        break;
                    case "<=":
                        goedgekeurd = decAntwoord <= vraag.ConditieWaarde;
                        break;
                    case "<>":
                        goedgekeurd = vraag.ConditieWaarde != decAntwoord;
                        break;
		            default:
			            goedgekeurd = false;
			            break;
                }
            }
            else
            {
                // With an answer group, the answer must be non-empty and equal AntwoordGoedgekeurd
                // as an exact, case-sensitive string.
                goedgekeurd = vraag.Antwoord != string.Empty &&
                              ((!vraag.ExtraHandelingId.HasValue && vraag.Optioneel == true) ||
                               (vraag.Antwoord == vraag.AntwoordGoedgekeurd));
            }

            // Every path that reaches here ends in Ok or Defect; Unknown comes only from an
            // unparseable numeric answer.
            if (goedgekeurd)
            {
                vraag.AntwoordIsGoed = KEURINGSRESULTAAT_STATUS_GOED;
                vraag.StatusId = (int) KeuringsStatus.Ok;
            }
            else
            {
                vraag.AntwoordIsGoed = KEURINGSRESULTAAT_STATUS_FOUT;
                vraag.StatusId = (int) KeuringsStatus.Defect;
            }

            return vraag.AntwoordIsGoed;
        }
    }
}
