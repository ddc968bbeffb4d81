/*
 * Names exercise modes as a plain enum numbered from zero in declared order.
 */
namespace RentaVik.Consts
{
    public enum ExerciseType
    {
        QuickStart,
        SmartExercise,
        Interval,
        Power,
        ExerciseTest,
        MapMyRoute
    }
}
