using LanteVio.Cores.Inerfaces;

namespace LanteVio.Cores.Models
{
    /// <summary>
    /// Defines the <see cref="TreadmillSportSetDataModel" />.
    /// </summary>
    public class TreadmillSportSetDataModel : ISportSetData
    {
        /// <summary>
        /// Gets the Start.
        /// </summary>
        public byte Start => 0xF0;

        /// <summary>
        /// Gets or sets the Message.
        /// </summary>
        public byte Message { get; set; }

        /// <summary>
        /// Gets or sets the ClientID.
        /// </summary>
        public byte ClientID { get; set; }

        /// <summary>
        /// Gets or sets the MeterID.
        /// </summary>
        public byte MeterID { get; set; }

        /// <summary>
        /// Gets or sets the Second.
        /// </summary>
        public short Second { get; set; }

        /// <summary>
        /// Gets or sets the HiDistance.
        /// </summary>
        public byte HiDistance { get; set; }

        /// <summary>
        /// Gets or sets the LowDistance.
        /// </summary>
        public byte LowDistance { get; set; }

        /// <summary>
        /// Gets or sets the HiCalories.
        /// </summary>
        public byte HiCalories { get; set; }

        /// <summary>
        /// Gets or sets the LowCalories.
        /// </summary>
        public byte LowCalories { get; set; }

        /// <summary>
        /// Gets or sets the HiPulse.
        /// </summary>
        public byte HiPulse { get; set; }

        /// <summary>
        /// Gets or sets the LowPulse.
        /// </summary>
        public byte LowPulse { get; set; }

        /// <summary>
        /// Gets or sets the HiSpeed.
        /// </summary>
        public byte HiSpeed { get; set; }

        /// <summary>
        /// Gets or sets the LowSpeed.
        /// </summary>
        public byte LowSpeed { get; set; }

        /// <summary>
        /// Gets or sets the Incline.
        /// </summary>
        public byte Incline { get; set; }

        /// <summary>
        /// 目前沒用，單位1為英制
        /// </summary>
        public byte Unit => 0;

        /// <summary>
        /// The ToString.
        /// </summary>
        /// <returns>The <see cref="string"/>.</returns>
        public override string ToString()
        {
            // Second is sent in whole minutes, so 150 seconds goes out as 2. The treadmill frame
            // adds speed, incline and unit, giving 15 bytes before the checksum.
            return new byte[] { Start, Message, ClientID, MeterID, (byte)(Second / 60), HiDistance, LowDistance, HiCalories, LowCalories, HiPulse, LowPulse, HiSpeed, LowSpeed, Incline, Unit }.ToCheckSumString();
        }

        /// <summary>
        /// The ToByteArray.
        /// </summary>
        /// <returns>The <see cref="byte[]"/>.</returns>
        public byte[] ToByteArray()
        {
            // The layout is 15 bytes plus the checksum. Speed, incline and unit come last, in this
            // order.
            return (new byte[] { Start, Message, ClientID, MeterID, (byte)(Second / 60), HiDistance, LowDistance, HiCalories, LowCalories, HiPulse, LowPulse, HiSpeed, LowSpeed, Incline, Unit }).ToByteArrayWithCheckSum();
        }
    }
}
