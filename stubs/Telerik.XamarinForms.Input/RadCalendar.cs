// Stand-in for the Telerik calendar: a Xamarin.Forms view holding the selected date and raising
// SelectionChanged when it changes, and once more when its native view is built (as the phone's
// calendar reports its selection when shown). Nothing is drawn; a host selects a date with SelectDate.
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

        private bool built;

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

        /// <summary>The native view is built after the page that holds the calendar is made; it then
        /// reports the selection it shows.</summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (!built && Parent != null)
            {
                built = true;
                Device.BeginInvokeOnMainThread(() => SelectionChanged?.Invoke(this, new CalendarSelectionChangedEventArgs<object>(SelectedDate, SelectedDate)));
            }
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
