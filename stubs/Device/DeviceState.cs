// Stand-in for the phone itself: the state the device APIs below read. The host's `gps` and `photo`
// commands and the tests set it; a new device has no GPS fix and no picture in its camera.
namespace StandIn
{
    public static class DeviceState
    {
        public static double? Latitude { get; private set; }
        public static double? Longitude { get; private set; }

        public static byte[] Photo { get; set; }

        public static void SetFix(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public static void ClearFix()
        {
            Latitude = null;
            Longitude = null;
        }
    }
}
