namespace RentaVik.Consts
{
    /// <summary>
    /// Navigation parameter keys; the receiving view models read these same strings.
    /// </summary>
    public static class NaviKey
    {
        public const string ExerciseType = "ExerciseType";
        public const string MachineModel = "MachineModel";
        public const string Schedules = "Schedules";
        public const string ParamId = "ParamId";
        public const string TargetRPM = "TargetRPM";
        public const string TargetStroke = "TargetStroke";
    }
}
