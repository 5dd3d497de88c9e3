/*
 * Records the device position on the server for a serviceman. After checking for internet access
 * it takes the last known location and asks for a fresh fix when that one is missing, imprecise or
 * old. It then inserts a GpsLog row through the inherited Create. The bool result tells whether a
 * row was sent.
 */
namespace EvbeVo.v2.Client.Domain.Services.Remote
{
    using EvbeVo.v2.Client.Domain.Entities;
    using EvbeVo.v2.Client.Domain.Services.Remote.Interfaces;
    using EvbeVo.v2.Client.Interfaces.MobileService;
    using System;
    using System.Threading.Tasks;
    using Xamarin.Essentials;

    /// <summary>
    /// RemoteGpsLogService.
    /// </summary>
    public class RemoteGpsLogService : GenericRemoteDataService<GpsLog>, IRemoteGpsLogService
    {
        public RemoteGpsLogService(IPdaRemotzenbeRixServiceClient mobileServiceClient) : base(mobileServiceClient)
        {
        }

        public async Task<bool> UpdateGpsLog(Guid currentServicemanId, string DeviceID)
        {
            try
            {
                // Yields first, so the caller gets a pending task back before any of the checks
                // below run.
                await Task.Yield();
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    return false;
                }

                var location = await Geolocation.GetLastKnownLocationAsync();
                // A last fix is kept only if it exists, has an accuracy of at most 100 metres and
                // is at most 10 minutes old; one taken 12 minutes ago triggers a new request.
                if (location == null || location.Accuracy > 100 || DateTimeOffset.Now.Subtract(location.Timestamp).TotalMinutes > 10)
                {
                    // No recent or accurate enough known location, request a new one.
                    location = await Geolocation.GetLocationAsync(new GeolocationRequest(Xamarin.Essentials.GeolocationAccuracy.Default, TimeSpan.FromSeconds(3)));
                }

                // When no location is available even after the new request, nothing is logged and
                // the method returns false.
                if (location != null)
                {
                    var newLat = location.Latitude;
                    var newLon = location.Longitude;

                    var gpsLog = new GpsLog()
                    {
                        Lat = Convert.ToDecimal(newLat),
                        Lon = Convert.ToDecimal(newLon),
                        DeviceId = DeviceID,
                        UserId = currentServicemanId,
                        LogDate = DateTime.Now,
                        Id = Guid.NewGuid(),
                    };

                    // Returns true only after the server insert has finished; if the insert
                    // throws, the catch below turns that into false.
                    await Create(gpsLog);
                    return true;
                }
            }
            catch (Exception)
            {
            }

            // Reached when there is no fix and after any caught exception, so callers only ever
            // see true or false, never an exception.
            return false;
        }
    }
}
