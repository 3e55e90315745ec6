// Stand-in for Xamarin.Forms.Maps: a map view that keeps its pins and the region it shows.
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        public bool IsShowingUser { get; set; }
        public PinCollection Pins { get; } = new PinCollection();
        public MapSpan VisibleRegion { get; private set; }

        /// <summary>
        /// Unlike Xamarin.Forms, where MoveToRegion only asks the platform renderer to move the map
        /// and VisibleRegion is set later by that renderer, this stub sets VisibleRegion to the
        /// given span at once.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan) =>
            VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
    }

    public sealed class PinCollection : ObservableCollection<Pin>
    {
        static Pin Checked(Pin pin)
        {
            if (pin == null) throw new ArgumentNullException(nameof(pin));
            if (pin.Label == null) throw new ArgumentException("Pin must have a Label to be added to a map");
            return pin;
        }

        protected override void InsertItem(int index, Pin item) => base.InsertItem(index, Checked(item));
        protected override void SetItem(int index, Pin item) => base.SetItem(index, Checked(item));
    }

    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public class Pin
    {
        public Position Position { get; set; }
        public PinType Type { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
    }

    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            // Latitudes stop at the poles.
            Latitude = Math.Min(Math.Max(latitude, -90d), 90d);
            // Longitudes past the date line wrap around the globe.
            Longitude = longitude < -180d || longitude > 180d ? ((longitude + 180d) % 360d + 360d) % 360d - 180d : longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    /// <summary>
    /// This stub keeps only the center and radius it is given, while the Xamarin.Forms MapSpan also
    /// has a public constructor from latitude and longitude degrees and exposes LatitudeDegrees and
    /// LongitudeDegrees.
    /// </summary>
    public sealed class MapSpan
    {
        MapSpan(Position center, Distance radius) { Center = center; Radius = radius; }

        public Position Center { get; }
        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public struct Distance
    {
        const double MetersPerMile = 1609.344;

        public Distance(double meters) { Meters = meters; }

        public double Meters { get; }
        public double Kilometers => Meters / 1000d;
        public double Miles => Meters / MetersPerMile;

        public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);
        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000d);
    }
}
