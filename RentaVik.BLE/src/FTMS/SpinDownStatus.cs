namespace RentaVik.BLE.FTMS
{
    /// <summary>
    /// 4.11.          Spin Down Control Point
    /// Table 4.22: Supported Spin Down Status Field
    /// </summary>
    public enum SpinDownStatus
    {
        SpinningStart = 0x01,
        Success = 0x02,
        Error = 0x03,
        StopPedaling = 0x04,
    }
}
