/*
 * Enumerations for the machine states, sport modes, start commands and machine kinds that
 * FitnessEx writes into outgoing frames and reads back from replies.
 */
namespace LanteVio.Cores.Enums
{
    /// <summary>
    /// Defines the <see cref="FitnessCountdownStatus" />.
    /// </summary>
    public enum FitnessCountdownStatus
    {
        None,
        Countdown,
        Warmup,
        General,
    }

    public enum FitnessSportMode
    {
        Other,
        Cardio,
        Watt,
        TV,
        /// <summary>
        /// Rower and treadmill modes sit 32 or 16 above the raw mode byte, as B3ToFitnessSportMode
        /// builds them.
        /// </summary>
        RowerHRC = 33,
        RowerTV = 34,

        /// <summary>
        /// Shares value 1 with Cardio, so the two compare equal.
        /// </summary>
        TreadmillProgram = 1,
        TreadmillCardio = 18,
        TreadmillRoute = 19,
    }

    public enum FitnessStartCommand
    {
        Start = 1,
        Stop = 2,
        Reset = 3,
        Pause = 4,

    }

    public enum FitnessStartStatus
    {
        Stop = 0,
        Start = 1,
        TreadmillNone = 16,
        TreadmillStop = 17,
        TreadmillStart = 18,
        TreadmillPause = 19,
    }

    public enum FitnessTypes
    {
        Fitness = 0x10,
        Treadmill = 0xD2,
        Elliptical = 0x20,
        Recumbent = 0x40,
        Bike = 0x00,
        Rower = 0xE6,
    }
}
