/*
 * Splits the eight-byte feature value into two 32-bit words: bytes 0–3 for machine features and
 * bytes 4–7 for target settings. Fewer than eight bytes makes BitConverter throw.
 */
using System;

using RentaVik.BLE.FTMS.Features;

namespace RentaVik.BLE.FTMS
{
    public class FitnessMachineFeature
    {
        private readonly FitnessMachine _fitnessMachine;
        private readonly TargetSetting _targetSetting;

        public FitnessMachineFeature(byte[] data)
        {
            var data1 = BitConverter.ToInt32(data, 0);
            var data2 = BitConverter.ToInt32(data, 4);

            _fitnessMachine = new FitnessMachine(data1);
            _targetSetting = new TargetSetting(data2);
        }

        public FitnessMachine FitnessMachine => _fitnessMachine;

        public TargetSetting TargetSetting => _targetSetting;
    }
}
