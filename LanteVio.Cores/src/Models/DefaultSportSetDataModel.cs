using LanteVio.Cores.Inerfaces;

namespace LanteVio.Cores.Models
{
    /// <summary>
    /// Defines the <see cref="DefaultSportSetDataModel" />.
    /// </summary>
    public class DefaultSportSetDataModel : ISportSetData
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
        /// Gets or sets the HiWatt.
        /// </summary>
        public byte HiWatt { get; set; }

        /// <summary>
        /// Gets or sets the LowWatt.
        /// </summary>
        public byte LowWatt { get; set; }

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
            // Second is sent in whole minutes, so 119 seconds goes out as 1. The method returns
            // hex text of the frame with its checksum, and it mutates only the temporary array.
            return new byte[] { Start, Message, ClientID, MeterID, (byte)(Second / 60), HiDistance, LowDistance, HiCalories, LowCalories, HiPulse, LowPulse, HiWatt, LowWatt, Unit }.ToCheckSumString();
        }

        /// <summary>
        /// The ToByteArray.
        /// </summary>
        /// <returns>The <see cref="byte[]"/>.</returns>
        public byte[] ToByteArray()
        {
            // The layout is 14 bytes plus the checksum. The order here is the wire order, so
            // reordering it breaks the device's parsing.
            return (new byte[] { Start, Message, ClientID, MeterID, (byte)(Second / 60), HiDistance, LowDistance, HiCalories, LowCalories, HiPulse, LowPulse, HiWatt, LowWatt, Unit }).ToByteArrayWithCheckSum();
        }
    }
}
