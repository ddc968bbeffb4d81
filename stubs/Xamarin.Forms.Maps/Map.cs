// Stand-in for Xamarin.Forms.Maps: a Xamarin.Forms view holding pins, map elements and the region it
// was moved to. No tiles, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// Keeps map state and draws nothing: Position clamps latitude to -90..90 and longitude to
    /// -180..180, MapSpan clamps its spans to 0..90 and 0..180, pins and map elements sit in
    /// observable lists, and MoveToRegion stores the region and raises its change at once.
    /// </summary>
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90), 90);
            Longitude = Math.Min(Math.Max(longitude, -180), 180);
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public class MapSpan
    {
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, 0), 90);
            LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, 0), 180);
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }
    }

    public class Pin : Element
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin));

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(Position), typeof(Pin), default(Position));

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public Position Position
        {
            get => (Position)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }
    }

    public abstract class MapElement : Element
    {
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(MapElement), Color.Black);

        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(MapElement), 5f);

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }

        public float StrokeWidth
        {
            get => (float)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }
    }

    public class Polyline : MapElement
    {
        public IList<Position> Geopath { get; } = new ObservableCollection<Position>();
    }

    public class Map : View
    {
        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public IList<MapElement> MapElements { get; } = new ObservableCollection<MapElement>();

        /// <summary>The region last moved to; null until the first MoveToRegion.</summary>
        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
            OnPropertyChanged(nameof(VisibleRegion));
        }
    }
}
