/*
 * Flag values with one bit each, so modes combine with bitwise OR, for example Interval | Power is
 * 6.
 */
using System;

namespace RentaVik.Consts
{
    [Flags]
    public enum IntroEnum
    {
        SmartExercise = 1,
        Interval = 2,
        Power = 4,
        MapMyRoute = 8,
        ExerciseTest = 16
    }
}
