namespace RentaVik.Models.HealthCloudNet
{
    /// <summary>
    /// Home drawer shortcut values; SCItemTappedCommand switches on them.
    /// </summary>
    public enum ShorcutItemEnum
    {
        MemberPage,
        ExerciseLogPage,
        ExerciseStart,
        SmartExercise,
        ExerciseInterval,
        ExerciseWattMode,
        ExerciseHrFitnessPage,
        ExerciseFitnessTest,
        MachineManagement,
        Purchase,
        HCCheckin,
        Field,
        Attendance,
        LessonList,
        SensorPage
    }
}
