// Stand-in for Xamarin.Forms.Maps: a map view holding pins and the region asked for; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms.Maps
{
    public struct Position : IEquatable<Position>
    {
        /// <summary>
        /// Longitude is kept as given in this stub, while Xamarin.Forms also clamps it to between
        /// -180 and 180.
        /// </summary>
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public bool Equals(Position other) => Latitude == other.Latitude && Longitude == other.Longitude;
        public override bool Equals(object obj) => obj is Position p && Equals(p);
        public override int GetHashCode() => HashCode.Combine(Latitude, Longitude);
        public static bool operator ==(Position a, Position b) => a.Equals(b);
        public static bool operator !=(Position a, Position b) => !a.Equals(b);
    }

    public struct Distance
    {
        public Distance(double meters) => Meters = meters;

        public double Meters { get; }
        public double Kilometers => Meters / 1000;

        public static Distance FromMeters(double meters) => new Distance(meters);
        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
    }

    public sealed class MapSpan
    {
        const double EarthCircumferenceKm = 40075.0;

        /// <summary>
        /// The degrees are stored unchanged here. Xamarin.Forms clamps latitude degrees to at most
        /// 90 and longitude degrees to at most 180.
        /// </summary>
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }
        public Distance Radius => Distance.FromKilometers(LatitudeDegrees / 360 * EarthCircumferenceKm / 2);

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            var degrees = 2 * radius.Kilometers / EarthCircumferenceKm * 360;
            return new MapSpan(center, degrees, degrees / Math.Max(Math.Cos(center.Latitude * Math.PI / 180), 0.0001));
        }
    }

    public class Pin : Element
    {
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(Position), typeof(Pin), default(Position));
        public static readonly BindableProperty AddressProperty = BindableProperty.Create(nameof(Address), typeof(string), typeof(Pin), null);
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin), null);

        public Position Position { get => (Position)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public string Address { get => (string)GetValue(AddressProperty); set => SetValue(AddressProperty, value); }
        public string Label { get => (string)GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
    }

    public class Map : View, IEnumerable<Pin>
    {
        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        readonly ObservableCollection<Pin> _pins = new ObservableCollection<Pin>();

        public Map()
        {
            _pins.CollectionChanged += (s, e) =>
            {
                foreach (var p in (e.OldItems ?? new Pin[0]).Cast<Pin>()) RemoveLogicalChild(p);
                foreach (var p in (e.NewItems ?? new Pin[0]).Cast<Pin>()) AddLogicalChild(p);
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset) ClearLogicalChildren();
            };
        }

        public Map(MapSpan region) : this() => MoveToRegion(region);

        public bool IsShowingUser { get => (bool)GetValue(IsShowingUserProperty); set => SetValue(IsShowingUserProperty, value); }
        public IList<Pin> Pins => _pins;
        public MapSpan VisibleRegion { get; private set; }
        public MapSpan LastMoveToRegion { get; private set; }

        /// <summary>
        /// VisibleRegion follows the request at once in this stub. In Xamarin.Forms the request
        /// goes to the renderer, and VisibleRegion changes only when the platform map reports its
        /// new region.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan)
        {
            LastMoveToRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
            VisibleRegion = mapSpan;
            OnPropertyChanged(nameof(VisibleRegion));
        }

        public IEnumerator<Pin> GetEnumerator() => _pins.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
