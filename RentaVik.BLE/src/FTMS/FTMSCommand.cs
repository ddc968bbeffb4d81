/*
 * Fixed two-byte commands: an opcode byte, then a flag byte. Each read builds a new array, so a
 * caller may change it freely. FTMSEx.SetSpinDown produces the same bytes.
 */
namespace RentaVik.BLE.FTMS
{
    public static class FTMSCommand
    {
        public static byte[] SpinDownStart
        {
            get
            {
                //0x13　19
                //01 flag = start
                return new byte[] { 0x13, 0x01 };
            }
        }

        public static byte[] SpinDownIgnore
        {
            get
            {
                //0x13 19
                //02 flag = Ignore 停止
                return new byte[] { 0x13, 0x02 };
            }
        }
    }
}
