// Stand-in for Xamarin.Forms.Maps' Position and Geocoder (no geocoding service here): the address of a position
// is a text made from its coordinates.
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class Geocoder
    {
        public Task<IEnumerable<string>> GetAddressesForPositionAsync(Position position) =>
            Task.FromResult<IEnumerable<string>>(new[]
            {
                string.Format(CultureInfo.InvariantCulture, "Near {0:0.0000}, {1:0.0000}", position.Latitude, position.Longitude)
            });
    }
}
