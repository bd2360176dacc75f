/*
 * Extends the map control so that its pins and camera position can be driven by bindable
 * properties. Assigning a new PinSource list rebuilds the map's pins, and setting MoveToPosition
 * moves the camera to that point. The constructor and ClosePin both return the camera to the same
 * default wide view. SelectPin and ClosePin only raise events for listeners to handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelnoZa.Models;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace TelnoZa.Views.Controls
{
    public class ExtendedMap : Map
    {
        /// <summary>
        /// Changes to the items inside the same list do not reach the map, because the callback
        /// runs only when a different value is assigned.
        /// </summary>
        public static BindableProperty PinSourceProperty =
            BindableProperty.Create("PinSource", typeof(List<MapModel>), typeof(ExtendedMap), null,
                BindingMode.OneWay, propertyChanged: OnPinSourcePropertyChanged);

        public List<MapModel> PinSource
        {
            get { return (List<MapModel>) GetValue(PinSourceProperty); }
            set { SetValue(PinSourceProperty, value); }
        }

        /// <summary>
        /// The default value is the same centre the constructor uses, so leaving this unset keeps
        /// the default view.
        /// </summary>
        public static BindableProperty MoveToPositionProperty =
            BindableProperty.Create("MoveToPosition", typeof(Position), typeof(ExtendedMap),
                new Position(49.0275, 31.483), BindingMode.OneWay, propertyChanged: OnLocationChanged);

        public Position MoveToPosition
        {
            get { return (Position) GetValue(MoveToPositionProperty); }
            set { SetValue(MoveToPositionProperty, value); }
        }

        public ExtendedMap()
        {
            // Starts on the default centre with a 620 km radius, which is a much wider view than
            // the 150 km zoom used for MoveToPosition.
            MoveToRegion(MapSpan.FromCenterAndRadius(new Position(49.0275, 31.483), Distance.FromKilometers(620)));
        }

        public event EventHandler<PinSelectedEventArgs> PinSelected;
        public event EventHandler<PinSelectedEventArgs> PinDeselected;

        private static void OnPinSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if(!(bindable is ExtendedMap map)) return;

            // The old pins are cleared before the null or empty check, so assigning null or an
            // empty list removes every pin.
            map.Pins.Clear();
            if (!(newValue is List<MapModel> pins) || !pins.Any()) return;
            // Each MapModel is added to Pins as it is, so MapModel has to be usable as a Pin.
            pins.ForEach(map.Pins.Add);
        }
        
        private static void OnLocationChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if(!(bindable is ExtendedMap map)) return;
            var position = (Position)newValue;
            // A position of exactly (0, 0) counts as "no position" and leaves the camera where it
            // is.
            if (position.Latitude == 0 && position.Longitude == 0) return;
            map.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromKilometers(150)));
        }

        public void SelectPin(MapModel pin)
        {
            PinSelected.Invoke(this, new PinSelectedEventArgs(pin));
        }

        public void ClosePin(MapModel pin)
        {
            PinDeselected.Invoke(this, new PinSelectedEventArgs(pin));
            // After the event is raised, the camera returns to the default 620 km view.
            MoveToRegion(MapSpan.FromCenterAndRadius(new Position(49.0275, 31.483), Distance.FromKilometers(620)));
        }
    }

    public class PinSelectedEventArgs : EventArgs
    {
        public MapModel Pin { get; set; }

        public PinSelectedEventArgs(MapModel p)
        {
            Pin = p;
        }
    }
}
