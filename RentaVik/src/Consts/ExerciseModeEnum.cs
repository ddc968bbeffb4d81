namespace RentaVik.Consts
{
    /// <summary>
    /// Home tile values, in the order of MainPageItems; MPItemTappedCMD switches on them.
    /// </summary>
    public enum ExerciseModeEnum
    {
        QuickStart,
        SmartExercise,
        Interval,
        Power,
        MapMyRoute,
        ExerciseTest
    }
}
