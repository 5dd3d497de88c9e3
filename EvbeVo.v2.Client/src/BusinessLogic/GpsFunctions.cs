/*
 * Sends one GPS record for the current engineer and device to the server through the data service.
 * It returns true only when a location was found and the save call finished without an exception.
 * The class is marked Obsolete.
 */
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Interfaces;
using static EvbeVo.v2.Shared.Common.Constantes;
using Caliburn.Micro;
using System;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace EvbeVo.v2.Client.BusinessLogic
{
    [Obsolete]
    public class GpsFunctions
    {
        public static async Task<bool> UpdateGpsLog(IDataService dataService, string DeviceID)
        {
            try
            {
                // Task.Yield makes the rest of the method run asynchronously, so the caller
                // regains control before the connectivity check.
                await Task.Yield();
                // Without internet access it returns false before any location lookup.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    return false;
                }

                var location = await Geolocation.GetLastKnownLocationAsync();
                // The cached fix is reused unless it is missing, less precise than 100, or more
                // than 10 minutes old. For example, a fix taken 12 minutes ago triggers a fresh
                // request, which waits at most 3 seconds.
                if (location == null || location.Accuracy > 100 || DateTimeOffset.Now.Subtract(location.Timestamp).TotalMinutes > 10)
                {
                    location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Default, TimeSpan.FromSeconds(3)));
                }

                if (location != null)
                {
                    double lat = location.Latitude;
                    double lng = location.Longitude;

                    // The coordinates are stored as decimals, and the user id comes from
                    // DataService.CurrentEngineer.
                    var gpsLog = new GpsLog()
                    {
                        Lat = Convert.ToDecimal(lat),
                        Lon = Convert.ToDecimal(lng),
                        DeviceId = DeviceID,
                        UserId = dataService.CurrentEngineer.MedewerkerId,
                        LogDate = DateTime.Now,
                        Id = Guid.NewGuid()
                    };

                    await dataService.SaveToServer(gpsLog);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                // Any exception, including one from the location APIs or the save, is reported to
                // the caller only as false.
                return false;
            }
        }
    }
}
