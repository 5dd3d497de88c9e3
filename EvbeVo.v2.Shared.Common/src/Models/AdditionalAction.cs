/*
 * Describes an action due on an object at UitvoerenOp, with an optional Uitgevoerd date, a
 * Repeterend flag and an EhFrequentie compared against month counts. On first read, Verschil
 * derives a signed distance from the current clock to UitvoerenOp and caches it. Assigning
 * Verschil replaces that cache.
 */
using System;

namespace EvbeVo.v2.Shared.Common.Models
{
    public class AdditionalAction
    {
        /// <summary>
        /// Null until Verschil is first read or set. After that the getter returns it as is, so
        /// later clock changes are not seen.
        /// </summary>
        private int? _verschil;
        public bool Repeterend { get; set; }
        public int Bouwjaar { get; set; }
        public Guid? CheckListId { get; set; }
        public int ObjectFrequentie { get; set; }
        public int EhFrequentie { get; set; }

        public int? Verschil
        {
            get
            {
                if (_verschil != null)
                    return _verschil;
                int difference;
                // An executed, non-repeating action yields 0 or -1. Every other case measures from
                // now to UitvoerenOp.
                if (Uitgevoerd != null)
                {
                    if (Repeterend)
                    {
                        // Month count when EhFrequentie is below 12. UitvoerenOp in month 9 and
                        // now in month 5 of the same year gives 4. With EhFrequentie 3, that
                        // result becomes -1.
                        if (EhFrequentie < 12)
                        {
                            difference = MonthDifference(UitvoerenOp, DateTime.Now);
                            if (difference > EhFrequentie)
                                difference = -1;
                        }
                        else
                        {
                            // Only the years are subtracted, so a December-to-January gap counts
                            // as 1.
                            difference = UitvoerenOp.Year - DateTime.Now.Year;
                        }
                    }
                    else
                    {
                        // Compares date parts only, so execution on or after the planned day gives
                        // 0.
                        if (Uitgevoerd.Value.Date >= UitvoerenOp.Date)
                            difference = 0;
                        else
                            difference = -1;
                    }
                }
                else
                {
                    if (EhFrequentie < 12)
                    {
                        difference = MonthDifference(UitvoerenOp, DateTime.Now);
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

        public bool MultiFrequency { get; set; }

        public DateTime UitvoerenOp { get; set; }
        public int UitvoerenOpYear => UitvoerenOp.Year;
        public int UitvoerenOpMonth => UitvoerenOp.Month;
        public DateTime? Uitgevoerd { get; set; }
        public string Omschrijving { get; set; }

        public Guid EhId { get; set; }

        public Guid KeuringsObjectId { get; set; }

        /// <summary>
        /// Counts calendar-month steps and ignores days. The result is negative when lValue is
        /// earlier.
        /// </summary>
        private static int MonthDifference(DateTime lValue, DateTime rValue)
        {
            return (lValue.Month - rValue.Month) + 12 * (lValue.Year - rValue.Year);
        }
    }
}
