using LanteVio.Cores.Inerfaces;

namespace LanteVio.Cores.Models
{
    /// <summary>
    /// Defines the <see cref="RowerSportSetDataModel" />.
    /// </summary>
    public class RowerSportSetDataModel : ISportSetData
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
        /// The ToString.
        /// </summary>
        /// <returns>The <see cref="string"/>.</returns>
        public override string ToString()
        {
            // Second is sent in whole minutes, so 90 seconds goes out as 1. The rower frame has no
            // watt or unit bytes, so it has 11 bytes before the checksum.
            return new byte[] { Start, Message, ClientID, MeterID, (byte)(Second / 60), HiDistance, LowDistance, HiCalories, LowCalories, HiPulse, LowPulse }.ToCheckSumString();
        }

        /// <summary>
        /// The ToByteArray.
        /// </summary>
        /// <returns>The <see cref="byte[]"/>.</returns>
        public byte[] ToByteArray()
        {
            // The layout is 11 bytes plus the checksum. The order is the wire order and must match
            // ISportSetData's field sequence.
            return (new byte[] { Start, Message, ClientID, MeterID, (byte)(Second / 60), HiDistance, LowDistance, HiCalories, LowCalories, HiPulse, LowPulse }).ToByteArrayWithCheckSum();
        }
    }
}
