/*
 * Shared fields of the models that ConvertToA4 frames; each model sends these first, with Second
 * sent as whole minutes.
 */
namespace LanteVio.Cores.Inerfaces
{
    public interface ISportSetData
    {
        byte Start { get; }
        byte Message { get; set; }
        byte ClientID { get; set; }
        byte MeterID { get; set; }
        short Second { get; set; }
        byte HiDistance { get; set; }
        byte LowDistance { get; set; }
        byte HiCalories { get; set; }
        byte LowCalories { get; set; }
        byte HiPulse { get; set; }
        byte LowPulse { get; set; }
    }
}
