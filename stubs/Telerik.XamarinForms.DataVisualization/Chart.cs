// Stand-in for the Telerik cartesian chart: a Xamarin.Forms view holding its palette, axes and series
// (series and axes share its BindingContext so their bindings resolve). Nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using Telerik.XamarinForms.DataVisualization;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Chart
{
    [ContentProperty(nameof(Series))]
    public class RadCartesianChart : View
    {
        private CartesianAxis horizontalAxis;
        private CartesianAxis verticalAxis;

        public RadCartesianChart()
        {
            Series = BoundChildren.Collection<CartesianSeries>(this);
        }

        public ChartPalette Palette { get; set; }

        public CartesianAxis HorizontalAxis
        {
            get => horizontalAxis;
            set => horizontalAxis = BoundChildren.Adopt(this, value);
        }

        public CartesianAxis VerticalAxis
        {
            get => verticalAxis;
            set => verticalAxis = BoundChildren.Adopt(this, value);
        }

        public IList<CartesianSeries> Series { get; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BoundChildren.Share(this, Series);
            BoundChildren.Share(this, new[] { horizontalAxis, verticalAxis });
        }
    }

    /// <summary>Colours handed to the series in order.</summary>
    public class ChartPalette
    {
        public IList<PaletteEntry> Entries { get; } = new List<PaletteEntry>();
    }

    public class PaletteEntry
    {
        public PaletteEntry(Color fillColor, Color strokeColor)
        {
            FillColor = fillColor;
            StrokeColor = strokeColor;
        }

        public Color FillColor { get; }

        public Color StrokeColor { get; }
    }

    public abstract class CartesianAxis : BindableObject
    {
    }

    public class CategoricalAxis : CartesianAxis
    {
        public static readonly BindableProperty MajorTickIntervalProperty = BindableProperty.Create(nameof(MajorTickInterval), typeof(int), typeof(CategoricalAxis), 1);

        public int MajorTickInterval
        {
            get => (int)GetValue(MajorTickIntervalProperty);
            set => SetValue(MajorTickIntervalProperty, value);
        }
    }

    public class NumericalAxis : CartesianAxis
    {
        public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double), typeof(NumericalAxis), 0d);

        public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double), typeof(NumericalAxis), 0d);

        public static readonly BindableProperty MajorStepProperty = BindableProperty.Create(nameof(MajorStep), typeof(double), typeof(NumericalAxis), 0d);

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public double MajorStep
        {
            get => (double)GetValue(MajorStepProperty);
            set => SetValue(MajorStepProperty, value);
        }
    }

    /// <summary>Names the item property a series reads a value or category from.</summary>
    public class PropertyNameDataPointBinding
    {
        public string PropertyName { get; set; }
    }

    public abstract class CartesianSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CartesianSeries));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public PropertyNameDataPointBinding CategoryBinding { get; set; }

        public PropertyNameDataPointBinding ValueBinding { get; set; }

        /// <summary>Stack: each point is drawn on top of the series before it.</summary>
        public ChartSeriesCombineMode CombineMode { get; set; }
    }

    /// <summary>
    /// Telerik's ChartSeriesCombineMode also has Cluster and Stack100; this stub keeps only None
    /// and Stack, and draws neither.
    /// </summary>
    public enum ChartSeriesCombineMode
    {
        None,
        Stack
    }

    public class LineSeries : CartesianSeries
    {
    }

    public class AreaSeries : CartesianSeries
    {
    }

    public class BarSeries : CartesianSeries
    {
    }
}
