/*
 * Names the kinds of device the app tells apart; members take values zero to seven.
 */
namespace RentaVik.Consts
{
    public enum DeviceType
    {
        Machine,
        MachineAdd,
        HeartRate,
        Treadmill,
        CrossTrainer,
        Rower,
        IndoorBike,
        Speed_Cadence_Sensor
    }
}
