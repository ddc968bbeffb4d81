/*
 * Holds the bindable state for one machine's intensity display. It carries a name and device
 * number, a status string that picks a green or red colour, and two value groups. Each group has a
 * text, four integers, and a minimum and maximum bound. Every setter goes through Prism's
 * SetProperty, which raises PropertyChanged only when the new value differs, so bound views
 * refresh one property at a time. Value2Visible is a separate flag that controls the second group.
 */
using Prism.Mvvm;
using RentaVik.Resources;
using Xamarin.Forms;

namespace RentaVik.Models.Machine
{
    public class IntensityItem : BindableBase
    {
        private string _machineName;
        private int _deviceID;
        private string _status;
        private Color _statusColor;
        private string _value1T;
        private int _value1D;
        private int _value1L;
        private int _value1M;
        private int _value1H;
        private string _value2T;
        private int _value2D;
        private int _value2L;
        private int _value2M;
        private int _value2H;
        private bool _value2Visible;
        /// <summary>
        /// These are the bounds for the first and second value groups. The setters here do not
        /// compare the Value properties against them.
        /// </summary>
        private int _maxvalue1;
        private int _minvalue1;
        private int _maxvalue2;
        private int _minvalue2;

        public string MachineName
        {
            get { return _machineName; }
            set { SetProperty(ref _machineName, value); }
        }
        public int DeviceID
        {
            get { return _deviceID; }
            set { SetProperty(ref _deviceID, value); }
        }
        /// <summary>
        /// Reading Status also sets StatusColor, so the colour is only correct after Status has
        /// been read at least once. Reading it before any value is set returns null and shows red,
        /// because _status starts out null.
        /// </summary>
        public string Status
        {
            get
            {
                // string.Equals compares ordinally and is case-sensitive, so any other text,
                // including a different casing of the expected one, yields red.
                if (string.Equals(_status, AppResources.IntensityStatusTrue))
                {
                    // The colour is assigned through the StatusColor setter, so a read of Status
                    // raises PropertyChanged for StatusColor whenever the colour flips.
                    StatusColor = Color.Green;
                }
                else
                {
                    StatusColor = Color.Red;
                }
                return _status;
            }
            // The setter raises PropertyChanged for Status, which makes a bound view read the
            // getter again and so refresh StatusColor.
            set { SetProperty(ref _status, value); }
        }
        public Color StatusColor
        {
            get { return _statusColor; }
            set { SetProperty(ref _statusColor, value); }
        }
        public string Value1T
        {
            get { return _value1T; }
            set { SetProperty(ref _value1T, value); }
        }
        public int Value1D
        {
            get { return _value1D; }
            set { SetProperty(ref _value1D, value); }
        }
        public int Value1L
        {
            get { return _value1L; }
            set { SetProperty(ref _value1L, value); }
        }
        public int Value1M
        {
            get { return _value1M; }
            set { SetProperty(ref _value1M, value); }
        }
        public int Value1H
        {
            get { return _value1H; }
            set { SetProperty(ref _value1H, value); }
        }
        public string Value2T
        {
            get { return _value2T; }
            set { SetProperty(ref _value2T, value); }
        }
        public int Value2D
        {
            get { return _value2D; }
            set { SetProperty(ref _value2D, value); }
        }
        public int Value2L
        {
            get { return _value2L; }
            set { SetProperty(ref _value2L, value); }
        }
        public int Value2M
        {
            get { return _value2M; }
            set { SetProperty(ref _value2M, value); }
        }
        public int Value2H
        {
            get { return _value2H; }
            set { SetProperty(ref _value2H, value); }
        }
        public bool Value2Visible
        {
            get { return _value2Visible; }
            set { SetProperty(ref _value2Visible, value); }
        }
        public int MaxValue1
        {
            get { return _maxvalue1; }
            set { SetProperty(ref _maxvalue1, value); }
        }
        public int MinValue1
        {
            get { return _minvalue1; }
            set { SetProperty(ref _minvalue1, value); }
        }
        public int MaxValue2
        {
            get { return _maxvalue2; }
            set { SetProperty(ref _maxvalue2, value); }
        }
        public int MinValue2
        {
            get { return _minvalue2; }
            set { SetProperty(ref _minvalue2, value); }
        }
    }
}
