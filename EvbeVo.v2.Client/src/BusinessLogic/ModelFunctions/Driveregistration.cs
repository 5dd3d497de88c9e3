/*
 * Two static lookups query IDataService for one mechanic: the odometer reading at the end of their
 * latest drive, and the distinct addresses linked to today's workshift. Both log any exception
 * through the logger resolved from IoC and return a fallback, 0 or null, instead of throwing.
 */
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using Caliburn.Micro;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.BusinessLogic.ModelFunctions
{
    [Obsolete]
    public class Driveregistration
    {
        public static async Task<int> Maxodometer(IDataService dataService, Guid monteurguid)
        {
            try
            {

                var result = await dataService.GetOrderedList<DriveRegistration, DateTime>(
                    dr => dr.MechanicId == monteurguid,
                    dr => dr.DriveDate
                ).ConfigureAwait(false);

                // Ordering by DriveDate puts the latest drive last; with no registrations the null
                // reading converts to 0.
                var maxodometer = result.LastOrDefault()?.StopOdometer;
                return Convert.ToInt32(maxodometer);
            }

            catch (Exception ex)
            {

                IoC.Get<IAPKLogger>().WriteError(ex);
            }
            return 0;
        }
        public static async Task<string[]> ListAdressWorkshift(IDataService dataService, Guid monteurId)
        {
            try
            {
                // Today is matched by comparing the year, month and day of StartTime with the
                // local clock; activities without a service order yield Guid.Empty.
                var WoData = await dataService.GetList<WorkShiftActivity, Guid>(
                    x => x.MainMechanicId == monteurId && x.StartTime.Year == DateTime.Now.Year && x.StartTime.Month == DateTime.Now.Month && x.StartTime.Day == DateTime.Now.Day,
                    y => y.ServiceOrderId ?? Guid.Empty).ConfigureAwait(false);

                var soData = await dataService.GetList<ServiceOrder, Guid>(
                    x => WoData.Contains(x.ServiceOrderId),
                    y => y.RelatieId ?? Guid.Empty).ConfigureAwait(false);
                var reldata = await dataService.GetList<Relatie, string>(
                    x => soData.Contains(x.RelatieId),
                    y => string.Format("{0} {1}", y.Bezoekadres, y.Bezoekplaats)).ConfigureAwait(false);
                // The licence's own address is always appended, so a successful call returns at
                // least one entry.
                reldata.Add(dataService.Licentie.Adres + " " + dataService.Licentie.Plaats);
                return reldata.Distinct().ToArray();
            }
            catch (Exception ex)
            {

                IoC.Get<IAPKLogger>().WriteError(ex);
            }
            // Null means a query threw, unlike a successful result, which is never empty.
            return null;
        }
    }
}   
