/*
 * Works out when an additional action on an inspection object is next due and how far off that is.
 * The constructor stores its inputs and sets ExecuteOn from the build year, the last execution
 * date and the action frequency in months, reading the clock at construction. Difference then
 * compares ExecuteOn with the clock on first read and caches the result.
 */
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Extensions.Helper;
using Newtonsoft.Json;
using System;

namespace EvbeVo.v2.Client.Domain.Services.Helpers {
    public class AdditionalActionsFromObject {

        /// <summary>
        /// Cache behind Difference; null means not yet computed, so assigning null through the
        /// setter forces a recount on the next read.
        /// </summary>
        int? mDifference;

        public AdditionalActionsFromObject(DateTime? executionDate, int objectFrequency, int additionalActionFrequency, bool reoccuring, string description, Guid additionalActionId, KeuringsObject inspectionObject, Guid? checkListId, int buildYear) {
            ExecutionDate = executionDate;
            ObjectFrequency = objectFrequency;
            AdditionalActionFrequency = additionalActionFrequency;
            Reoccuring = reoccuring;
            Description = description;
            AdditionalActionId = additionalActionId;
            InspectionObject = inspectionObject;
            CheckListId = checkListId;
            BuildYear = buildYear;

            // A one-off action falls due frequency months after 1 January of the build year, e.g.
            // build year 2010 with frequency 24 gives 1 January 2012, whatever the execution date.
            if (!Reoccuring) {
                ExecuteOn = new DateTime(buildYear, 1, 1).AddMonths(AdditionalActionFrequency);
                return;
            }

            if (Reoccuring) {

                if (ExecutionDate != null) {
                    // When MonthDifference between now and the last execution exceeds the
                    // frequency, ExecuteOn jumps by whole periods: 30 months with frequency 12
                    // gives count 2 by integer division, ExecuteOn 24 months after the execution,
                    // and MultiFrequency true.
                    if (AdditionalActionFrequency > 0 && EvbeVo.v2.Client.Extensions.Helper.Extensions.MonthDifference(DateTime.Now, (DateTime)ExecutionDate) > AdditionalActionFrequency) {
                        var count = EvbeVo.v2.Client.Extensions.Helper.Extensions.MonthDifference(DateTime.Now, (DateTime)ExecutionDate) / AdditionalActionFrequency;
                        ExecuteOn = ((DateTime)ExecutionDate).AddMonths(count * AdditionalActionFrequency);

                        if (count > 1) {
                            MultiFrequency = true;
                        }
                    } else {
                        // Otherwise the due date is one period after the last execution; a
                        // frequency of 0 leaves ExecuteOn on the execution date itself.
                        ExecuteOn = ((DateTime)ExecutionDate).AddMonths(AdditionalActionFrequency);
                    }
                    return;
                }

                // Never executed: the same stepping counts from 1 January of the build year
                // instead.
                if (AdditionalActionFrequency > 0 && EvbeVo.v2.Client.Extensions.Helper.Extensions.MonthDifference(DateTime.Now, new DateTime(BuildYear, 1, 1)) > AdditionalActionFrequency) {
                    var count = EvbeVo.v2.Client.Extensions.Helper.Extensions.MonthDifference(DateTime.Now, new DateTime(BuildYear, 1, 1)) / AdditionalActionFrequency;
                    ExecuteOn = new DateTime(BuildYear, 1, 1).AddMonths(count * AdditionalActionFrequency);

                    if (count > 1) {
                        MultiFrequency = true;
                    }
                } else {
                    ExecuteOn = new DateTime(BuildYear, 1, 1).AddMonths(AdditionalActionFrequency);
                }
            }
        }

        /// <summary>
        /// Leaves ExecuteOn at DateTime's default until set, and Difference reads it as is.
        /// </summary>
        public AdditionalActionsFromObject() { }

        public bool Reoccuring { get; set; }

        public int BuildYear { get; set; }

        public Guid? CheckListId { get; set; }

        public int ObjectFrequency { get; set; }

        public int AdditionalActionFrequency { get; set; }

        public int? Difference {
            get {
                if (mDifference != null) {
                    return mDifference;
                }

                int newValue;
                if (ExecutionDate != null) {
                    if (Reoccuring) {
                        // With no execution date, or a reoccurring action, frequencies under 12
                        // give a month distance from ExecuteOn to now, turned into -1 when it
                        // exceeds the frequency; yearly or longer frequencies give ExecuteOn.Year
                        // minus the current year, e.g. 2026 against 2024 gives 2.
                        if (AdditionalActionFrequency < 12) {
                            newValue = EvbeVo.v2.Client.Extensions.Helper.Extensions.MonthDifference(ExecuteOn, DateTime.Now);
                            if (newValue > AdditionalActionFrequency) {
                                newValue = -1;
                            }
                        } else {
                            newValue = ExecuteOn.Year - DateTime.Now.Year;
                        }
                    } else {
                        // A one-off action with an execution date reports 0 when executed on or
                        // after its due day and -1 when executed before it, comparing dates
                        // without time.
                        if (((DateTime)ExecutionDate).Date >= ExecuteOn.Date) {
                            newValue = 0;
                        } else {
                            newValue = -1;
                        }
                    }
                } else {
                    if (AdditionalActionFrequency < 12) {
                        newValue = EvbeVo.v2.Client.Extensions.Helper.Extensions.MonthDifference(ExecuteOn, DateTime.Now);
                        if (newValue > AdditionalActionFrequency) {
                            newValue = -1;
                        }
                    } else {
                        newValue = ExecuteOn.Year - DateTime.Now.Year;
                    }
                }

                mDifference = newValue;
                return mDifference;
            }
            set { mDifference = value; }
        }

        public bool MultiFrequency { get; set; }

        public DateTime ExecuteOn { get; set; }

        public int ExecuteOnYear {
            get { return ExecuteOn.Year; }
        }

        public int ExecuteOnMonth {
            get { return ExecuteOn.Month; }
        }

        public DateTime? ExecutionDate { get; set; }

        public string Description { get; set; }

        public Guid AdditionalActionId { get; set; }

        public KeuringsObject InspectionObject { get; set; }
    }
}
