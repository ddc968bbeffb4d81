using Newtonsoft.Json;
using Prism.Mvvm;

namespace RentaVik.Models
{
	/// <summary>
	/// Temp, Hum and Oxy are nullable so a sensor that does not report a reading is distinguished
	/// from a reading of zero.
	/// </summary>
	public class SensorInfo : BindableBase
	{
		/// <summary>
		/// sensor ID
		/// </summary>
		[JsonProperty(PropertyName = "id")]
		public string Id { get; set; }

		/// <summary>
		/// Sensor name
		/// </summary>
		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }

        /// <summary>
        /// short caps the count at 32767; a larger JSON value fails deserialization.
        /// </summary>
        private short _people;
        /// <summary>
        /// Number of people
        /// </summary>
        [JsonProperty(PropertyName = "people")]
		public short People
        {
            // Note that IsTempVisible, IsHumVisible and IsOxyVisible raise a change notification
            // when the readings change, so bound visibility updates without rebinding.
            get { return _people; }
            set { SetProperty(ref _people, value); }
        }

        /// <summary>
        /// A JSON null or missing "temp" leaves this null, which hides the temperature display.
        /// </summary>
        private float? _temp;
        /// <summary>
        /// Temperature
        /// </summary>
        [JsonProperty(PropertyName = "temp")]
		public float? Temp
        {
            get { return _temp; }
            set { if (SetProperty(ref _temp, value)) RaisePropertyChanged(nameof(IsTempVisible)); }
        }

        /// <summary>
        /// Humidity is a whole number; fractional JSON values may fail to convert to short.
        /// </summary>
        private short? _hum;
        /// <summary>
        /// Humidity
        /// </summary>
        [JsonProperty(PropertyName = "hum")]
		public short? Hum
        {
            get { return _hum; }
            set { if (SetProperty(ref _hum, value)) RaisePropertyChanged(nameof(IsHumVisible)); }
        }

        /// <summary>
        /// Null means no oxygen reading and hides it through IsOxyVisible.
        /// </summary>
        private float? _oxy;
        /// <summary>
        /// Oxygen
        /// </summary>
        [JsonProperty(PropertyName = "oxy")]
		public float? Oxy
        {
            get { return _oxy; }
            set { if (SetProperty(ref _oxy, value)) RaisePropertyChanged(nameof(IsOxyVisible)); }
        }

		/// <summary>
		/// A display flag for tempreture value
		/// </summary>
		[JsonIgnore]
		public bool IsTempVisible => Temp != null;

		/// <summary>
		/// A display for humidity value
		/// </summary>
		[JsonIgnore]
		public bool IsHumVisible => Hum != null;

		/// <summary>
		/// A display flag for oxygen value
		/// </summary>
		[JsonIgnore]
		public bool IsOxyVisible => Oxy != null;
	}
}
