namespace RentaVik.Models.Machine
{
    /// <summary>
    /// Machine kinds by the low byte of MachineModel.DeviceID: treadmill 0xD2, rower 0xE6.
    /// </summary>
    public enum DeviceID : byte
    {
        TM = 0xD2,
        BK = 0xE6
    }
}
