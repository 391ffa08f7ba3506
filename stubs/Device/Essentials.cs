// Stand-in for Xamarin.Essentials (its served package throws NotImplementedInReferenceAssemblyException off a
// phone): only the members the app calls, answering from StandIn.DeviceState.
using System;
using System.Linq;
using System.Threading.Tasks;
using StandIn;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        static System.Reflection.AssemblyName App =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName()).FirstOrDefault(n => n.Name == "DalsaNor");

        /// <summary>
        /// These are fixed names here, while the library reads them from the installed app.
        /// </summary>
        public static string Name => "DalsaNor";
        public static string PackageName => "DalsaNor";
        public static string VersionString => App?.Version?.ToString(3);
        public static string BuildString => App?.Version?.Revision.ToString();
    }

    public enum GeolocationAccuracy
    {
        Default, Lowest, Low, Medium, High, Best
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
            DesiredAccuracy = accuracy;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
    }

    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>
        /// The request's accuracy is ignored here: the call returns the stored fix, or null, at
        /// once.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request) => GetLastKnownLocationAsync();

        public static Task<Location> GetLastKnownLocationAsync() =>
            Task.FromResult(DeviceState.Latitude == null ? null
                : new Location { Latitude = DeviceState.Latitude.Value, Longitude = DeviceState.Longitude.Value });
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class PermissionException : UnauthorizedAccessException
    {
    }

    // Nothing in this app stores a secure value, so every key reads as never set.
    public static class SecureStorage
    {
        public static Task<string> GetAsync(string key) => Task.FromResult<string>(null);
    }
}
