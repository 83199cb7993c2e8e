// Stand-in for the device half of Xamarin.Essentials (FileSystem, Connectivity, Map and the types
// they take). The package's only build for this host is a reference assembly that throws, and its
// platform half is the phone; the phone stand-in reads what these print. Called members only.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>
        /// PHONE_DATA_DIR, else a folder under the user's local application data.
        /// </summary>
        public static string AppDataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("PHONE_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "InmateRoster");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        /// <summary>
        /// None when PHONE_OFFLINE is 1, else Internet.
        /// </summary>
        public static NetworkAccess NetworkAccess =>
            Environment.GetEnvironmentVariable("PHONE_OFFLINE") == "1" ? NetworkAccess.None : NetworkAccess.Internet;
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public enum NavigationMode
    {
        None,
        Default,
        Bicycling,
        Driving,
        Transit,
        Walking
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
        public NavigationMode NavigationMode { get; set; }
    }

    public static class Map
    {
        /// <summary>
        /// The phone's maps app: prints the place it is asked to show.
        /// </summary>
        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            Console.WriteLine($"[maps] {location.Latitude},{location.Longitude} {options.Name} ({options.NavigationMode})");
            return Task.CompletedTask;
        }
    }
}
