// Stand-ins for Plugin.Connectivity, Plugin.DeviceInfo, Plugin.Geolocator and Plugin.Media: only the members the
// app calls. The network is this machine's; the GPS fix and the camera's picture come from StandIn.DeviceState.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Plugin.Media.Abstractions;
using StandIn;

namespace Plugin.Connectivity
{
    public class CrossConnectivity
    {
        public static CrossConnectivity Current { get; } = new CrossConnectivity();

        public bool IsConnected => System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
    }
}

namespace Plugin.DeviceInfo
{
    public class CrossDeviceInfo
    {
        public static CrossDeviceInfo Current { get; } = new CrossDeviceInfo();

        /// <summary>
        /// This gives the machine's name, while the plugin gives an identifier of the phone.
        /// </summary>
        public string Id => Environment.MachineName;
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}

namespace Plugin.Geolocator
{
    public class CrossGeolocator
    {
        public static CrossGeolocator Current { get; } = new CrossGeolocator();

        /// <summary>
        /// Stored but never read here, while the plugin uses it as the accuracy asked of the GPS.
        /// </summary>
        public double DesiredAccuracy { get; set; }

        public Task<Position> GetLastKnownLocationAsync() =>
            Task.FromResult(DeviceState.Latitude == null ? null
                : new Position { Latitude = DeviceState.Latitude.Value, Longitude = DeviceState.Longitude.Value });

        // Without a fix the real plugin times out; so does this one.
        public async Task<Position> GetPositionAsync(TimeSpan? timeout, CancellationToken? token, bool includeHeading)
        {
            // The timeout, token and heading flag are ignored, so the fix or the failure comes at
            // once.
            return await GetLastKnownLocationAsync() ?? throw new TaskCanceledException("No GPS fix");
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small, Medium, Large, Full, Custom
    }

    public enum CameraDevice
    {
        Rear, Front
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public int CompressionQuality { get; set; }
        public int CustomPhotoSize { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public CameraDevice DefaultCamera { get; set; }
    }

    public class MediaFile
    {
        readonly byte[] _data;

        public MediaFile(byte[] data)
        {
            _data = data;
        }

        public Stream GetStream() => new MemoryStream(_data, false);
    }
}

namespace Plugin.Media
{
    public class CrossMedia
    {
        public static CrossMedia Current { get; } = new CrossMedia();

        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        // The picture the camera holds; none is what a cancelled capture gives.
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) =>
            Task.FromResult(DeviceState.Photo == null ? null : new MediaFile(DeviceState.Photo));
    }
}
