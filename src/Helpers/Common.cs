/*
 * Reads the device's position once, first asking for location permission if it has not been
 * granted, and reduces any failure to a zero pair.
 */
using System;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace InmateRoster.Helpers
{
    public class Common
    {
        public enum eMove
        {
            Next = 1,
            Previous = 2
        }


        public static async Task<Tuple<double, double>> GetLocation()
        {
            try
            {
                PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                if (status != PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location);
                    // The request result replaces status only if it holds an entry for Location.
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                    if (results.ContainsKey(Permission.Location))
                        status = results[Permission.Location];
                }

                if (status == PermissionStatus.Granted)
                {
                    // The fix must arrive within one second, or the call throws and the catch
                    // falls through to the zero pair.
                    var result = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(1));
                    return new Tuple<double, double>(result.Latitude, result.Longitude);
                }
            }
            catch (Exception)
            {
                //Unable to get location
            }
            // Denied permission and any exception both end here, so callers get (0, 0) and cannot
            // tell it from a real reading at that point.
            return new Tuple<double, double>(0, 0);
        }
    }
}
