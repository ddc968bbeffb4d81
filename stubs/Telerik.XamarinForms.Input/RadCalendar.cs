// Stand-in for the Telerik calendar: a Xamarin.Forms view holding the selected date and raising
// SelectionChanged when it changes. Nothing is drawn; a host selects a date with SelectDate.
using System;
using Telerik.XamarinForms.Input.Calendar;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class RadCalendar : View
    {
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(RadCalendar), null,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((RadCalendar)b).SelectionChanged?.Invoke(b, new CalendarSelectionChangedEventArgs<object>(o, n)));

        private CalendarVisualStyle visualStyle;

        public event EventHandler<CalendarSelectionChangedEventArgs<object>> SelectionChanged;

        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public void ApplyVisualStyle(CalendarVisualStyle style)
        {
            visualStyle = style;
        }

        /// <summary>A tap on a day cell.</summary>
        public void SelectDate(DateTime date)
        {
            SelectedDate = date.Date;
        }
    }
}

namespace Telerik.XamarinForms.Input.Calendar
{
    public class CalendarVisualStyle
    {
        public static CalendarVisualStyle CreateForMaterial()
        {
            return new CalendarVisualStyle();
        }
    }

    public class CalendarSelectionChangedEventArgs<T> : Telerik.XamarinForms.Common.ValueChangedEventArgs<T>
    {
        public CalendarSelectionChangedEventArgs(T oldValue, T newValue) : base(oldValue, newValue)
        {
        }
    }
}
