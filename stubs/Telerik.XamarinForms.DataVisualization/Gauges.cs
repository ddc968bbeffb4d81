// Stand-in for the Telerik radial gauge: a Xamarin.Forms view holding its axis, indicators and
// ranges, which share its BindingContext so their bindings resolve. Nothing is drawn.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telerik.XamarinForms.DataVisualization;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataVisualization.Gauges
{
    public class RadRadialGauge : View
    {
        private GaugeRangesDefinition ranges;

        public RadRadialGauge()
        {
            Indicators = BoundChildren.Collection<GaugeShapeIndicator>(this);
        }

        public GaugeLinearAxis Axis { get; set; }

        public IList<GaugeShapeIndicator> Indicators { get; }

        public GaugeRangesDefinition Ranges
        {
            get => ranges;
            set => ranges = BoundChildren.Adopt(this, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BoundChildren.Share(this, Indicators);
            BoundChildren.Adopt(this, ranges);
        }
    }

    public class GaugeLinearAxis
    {
        public double Minimum { get; set; }

        public double Maximum { get; set; }

        public double Step { get; set; }
    }

    public class GaugeShapeIndicator : BindableObject
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(GaugeShapeIndicator), 0d);

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
    }

    [ContentProperty(nameof(Ranges))]
    public class GaugeRangesDefinition : BindableObject
    {
        public GaugeRangesDefinition()
        {
            Ranges = BoundChildren.Collection<GaugeRange>(this);
        }

        public IList<GaugeRange> Ranges { get; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BoundChildren.Share(this, Ranges);
        }
    }

    public class GaugeRange : BindableObject
    {
        public static readonly BindableProperty FromProperty = BindableProperty.Create(nameof(From), typeof(double), typeof(GaugeRange), 0d);

        public static readonly BindableProperty ToProperty = BindableProperty.Create(nameof(To), typeof(double), typeof(GaugeRange), 0d);

        public Color Color { get; set; }

        public double From
        {
            get => (double)GetValue(FromProperty);
            set => SetValue(FromProperty, value);
        }

        public double To
        {
            get => (double)GetValue(ToProperty);
            set => SetValue(ToProperty, value);
        }
    }
}
