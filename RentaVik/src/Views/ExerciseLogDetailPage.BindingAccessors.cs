/*
 * Gives typed read, write and path-listing access to the detail page's view model for workout
 * statistics, test flags, heart-rate chart settings and VO2Max figures. Each bound value gets a
 * getter, often a setter, and functions that return each object along its path. Getters return a
 * (value, bool) pair whose bool is true only when every object on the path was non-null. Setters
 * drop the value when the path is broken. The path functions return the root view model and, for
 * two-step paths, the middle object (WorkoutModel, HeadData or VO2MaxList), so listeners can be
 * attached at each level.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Prism.Commands;
using Xamarin.Forms;
using RentaVik.Models.ExerciseLog;
using RentaVik.ViewModels;

namespace RentaVik.Views
{
    public partial class ExerciseLogDetailPage:ContentPage
    {
        /// <summary>
        /// Stores d in WorkoutModel.SpeedAverage. If the view model or its WorkoutModel is null,
        /// nothing is written and no error is raised, so the value is lost. Each setter below that
        /// goes through WorkoutModel follows the same two-step check.
        /// </summary>
        private static void SetSpeedAverage(ExerciseLogDetailPageViewModel b, int d)
        {
            // Copies b into a local once, so the null test and the later dereference use the same
            // reference.
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                WorkoutModel workout = left.WorkoutModel;
                if (workout != null)
                {
                    workout.SpeedAverage = d;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the first object on the path to SpeedAverage. A listener here sees WorkoutModel
        /// being replaced, because a new model changes the value even when SpeedAverage itself is
        /// unchanged.
        /// </summary>
        private static object SpeedAverageRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// Returns the second object on the path, where SpeedAverage changes are raised. Unlike the
        /// getter and setter, this does not check b, so b must be non-null or a
        /// NullReferenceException follows.
        /// </summary>
        private static object SpeedAverageWorkoutModel(ExerciseLogDetailPageViewModel b)
        {
            return b.WorkoutModel;
        }

        /// <summary>
        /// Reads WorkoutModel.SpeedMax. The bool separates a real zero from a missing model: a
        /// SpeedMax of 0 gives (0, true), while a null WorkoutModel gives (0, false).
        /// </summary>
        private static ValueTuple<int, bool> GetSpeedMax(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                WorkoutModel workout = left.WorkoutModel;
                if (workout != null)
                {
                    return new ValueTuple<int, bool>(workout.SpeedMax, true);
                }
            }
            // default(ValueTuple<int, bool>) is (0, false), the "path not resolved" result shared
            // by every int getter here.
            return default(ValueTuple<int, bool>);
        }

        /// <summary>
        /// Writes SpeedMax only when both the view model and WorkoutModel exist, otherwise it does
        /// nothing.
        /// </summary>
        private static void SetSpeedMax(ExerciseLogDetailPageViewModel b, int d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                WorkoutModel workout = left.WorkoutModel;
                if (workout != null)
                {
                    workout.SpeedMax = d;
                    return;
                }
            }
        }

        /// <summary>
        /// Root of the SpeedMax path, returned unchanged as an object.
        /// </summary>
        private static object SpeedMaxRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// Middle object of the SpeedMax path. Like the other WorkoutModel path functions, it
        /// requires a non-null b.
        /// </summary>
        private static object SpeedMaxWorkoutModel(ExerciseLogDetailPageViewModel b)
        {
            return b.WorkoutModel;
        }

        /// <summary>
        /// Reads WorkoutModel.WattAverage with the same null checks as the speed getters. For
        /// example, a model with WattAverage 150 yields (150, true).
        /// </summary>
        private static ValueTuple<int, bool> GetWattAverage(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                WorkoutModel workout = left.WorkoutModel;
                if (workout != null)
                {
                    return new ValueTuple<int, bool>(workout.WattAverage, true);
                }
            }
            return default(ValueTuple<int, bool>);
        }

        /// <summary>
        /// Writes WattAverage through WorkoutModel, or discards d when either link is null.
        /// </summary>
        private static void SetWattAverage(ExerciseLogDetailPageViewModel b, int d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                WorkoutModel workout = left.WorkoutModel;
                if (workout != null)
                {
                    workout.WattAverage = d;
                    return;
                }
            }
        }

        /// <summary>
        /// Root object for the WattAverage path.
        /// </summary>
        private static object WattAverageRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// Returns WorkoutModel as the intermediate object for WattAverage.
        /// </summary>
        private static object WattAverageWorkoutModel(ExerciseLogDetailPageViewModel b)
        {
            return b.WorkoutModel;
        }

        /// <summary>
        /// Reads WattMax. A null view model short-circuits straight to (0, false) without touching
        /// WorkoutModel.
        /// </summary>
        private static ValueTuple<int, bool> GetWattMax(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                WorkoutModel workout = left.WorkoutModel;
                if (workout != null)
                {
                    return new ValueTuple<int, bool>(workout.WattMax, true);
                }
            }
            return default(ValueTuple<int, bool>);
        }

        /// <summary>
        /// Writes WattMax, and does nothing when the path cannot be followed.
        /// </summary>
        private static void SetWattMax(ExerciseLogDetailPageViewModel b, int d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                WorkoutModel workout = left.WorkoutModel;
                if (workout != null)
                {
                    workout.WattMax = d;
                    return;
                }
            }
        }

        /// <summary>
        /// Root object for the WattMax path.
        /// </summary>
        private static object WattMaxRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// Intermediate WorkoutModel for WattMax.
        /// </summary>
        private static object WattMaxWorkoutModel(ExerciseLogDetailPageViewModel b)
        {
            return b.WorkoutModel;
        }

        /// <summary>
        /// Reads the average heart rate from WorkoutModel.HrAverage and pairs it with true once
        /// both links are present.
        /// </summary>
        private static ValueTuple<int, bool> GetHrAverage(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                WorkoutModel workout = left.WorkoutModel;
                if (workout != null)
                {
                    return new ValueTuple<int, bool>(workout.HrAverage, true);
                }
            }
            return default(ValueTuple<int, bool>);
        }

        /// <summary>
        /// Writes HrAverage through WorkoutModel. A broken path silently ignores the value.
        /// </summary>
        private static void SetHrAverage(ExerciseLogDetailPageViewModel b, int d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                WorkoutModel workout = left.WorkoutModel;
                if (workout != null)
                {
                    workout.HrAverage = d;
                    return;
                }
            }
        }

        /// <summary>
        /// Root object for the HrAverage path.
        /// </summary>
        private static object HrAverageRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// Intermediate WorkoutModel for HrAverage.
        /// </summary>
        private static object HrAverageWorkoutModel(ExerciseLogDetailPageViewModel b)
        {
            return b.WorkoutModel;
        }

        /// <summary>
        /// Reads HrMax. A missing WorkoutModel returns (0, false) rather than throwing.
        /// </summary>
        private static ValueTuple<int, bool> GetHrMax(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                WorkoutModel workout = left.WorkoutModel;
                if (workout != null)
                {
                    return new ValueTuple<int, bool>(workout.HrMax, true);
                }
            }
            return default(ValueTuple<int, bool>);
        }

        /// <summary>
        /// Writes HrMax under the same two-level null checks as the other WorkoutModel setters.
        /// </summary>
        private static void SetHrMax(ExerciseLogDetailPageViewModel b, int d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                WorkoutModel workout = left.WorkoutModel;
                if (workout != null)
                {
                    workout.HrMax = d;
                    return;
                }
            }
        }

        /// <summary>
        /// Root object for the HrMax path.
        /// </summary>
        private static object HrMaxRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// Intermediate WorkoutModel for HrMax.
        /// </summary>
        private static object HrMaxWorkoutModel(ExerciseLogDetailPageViewModel b)
        {
            return b.WorkoutModel;
        }

        /// <summary>
        /// Reads RPMAverage from WorkoutModel, returning (value, true) when resolved.
        /// </summary>
        private static ValueTuple<int, bool> GetRPMAverage(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                WorkoutModel workout = left.WorkoutModel;
                if (workout != null)
                {
                    return new ValueTuple<int, bool>(workout.RPMAverage, true);
                }
            }
            return default(ValueTuple<int, bool>);
        }

        /// <summary>
        /// Writes RPMAverage, and drops d if the view model or WorkoutModel is null.
        /// </summary>
        private static void SetRPMAverage(ExerciseLogDetailPageViewModel b, int d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                WorkoutModel workout = left.WorkoutModel;
                if (workout != null)
                {
                    workout.RPMAverage = d;
                    return;
                }
            }
        }

        /// <summary>
        /// Root object for the RPMAverage path.
        /// </summary>
        private static object RPMAverageRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// Intermediate WorkoutModel for RPMAverage.
        /// </summary>
        private static object RPMAverageWorkoutModel(ExerciseLogDetailPageViewModel b)
        {
            return b.WorkoutModel;
        }

        /// <summary>
        /// Reads RPMMax, using the same success and failure shape as the other int statistics.
        /// </summary>
        private static ValueTuple<int, bool> GetRPMMax(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                WorkoutModel workout = left.WorkoutModel;
                if (workout != null)
                {
                    return new ValueTuple<int, bool>(workout.RPMMax, true);
                }
            }
            return default(ValueTuple<int, bool>);
        }

        /// <summary>
        /// Writes RPMMax when the path resolves.
        /// </summary>
        private static void SetRPMMax(ExerciseLogDetailPageViewModel b, int d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                WorkoutModel workout = left.WorkoutModel;
                if (workout != null)
                {
                    workout.RPMMax = d;
                    return;
                }
            }
        }

        /// <summary>
        /// Root object for the RPMMax path.
        /// </summary>
        private static object RPMMaxRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// Intermediate WorkoutModel for RPMMax.
        /// </summary>
        private static object RPMMaxWorkoutModel(ExerciseLogDetailPageViewModel b)
        {
            return b.WorkoutModel;
        }

        /// <summary>
        /// Reads LoadsAverage from WorkoutModel.
        /// </summary>
        private static ValueTuple<int, bool> GetLoadsAverage(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                WorkoutModel workout = left.WorkoutModel;
                if (workout != null)
                {
                    return new ValueTuple<int, bool>(workout.LoadsAverage, true);
                }
            }
            return default(ValueTuple<int, bool>);
        }

        /// <summary>
        /// Writes LoadsAverage, or does nothing on a null link.
        /// </summary>
        private static void SetLoadsAverage(ExerciseLogDetailPageViewModel b, int d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                WorkoutModel workout = left.WorkoutModel;
                if (workout != null)
                {
                    workout.LoadsAverage = d;
                    return;
                }
            }
        }

        /// <summary>
        /// Root object for the LoadsAverage path.
        /// </summary>
        private static object LoadsAverageRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// Intermediate WorkoutModel for LoadsAverage.
        /// </summary>
        private static object LoadsAverageWorkoutModel(ExerciseLogDetailPageViewModel b)
        {
            return b.WorkoutModel;
        }

        /// <summary>
        /// Reads LoadsMax, the last WorkoutModel statistic in this file.
        /// </summary>
        private static ValueTuple<int, bool> GetLoadsMax(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                WorkoutModel workout = left.WorkoutModel;
                if (workout != null)
                {
                    return new ValueTuple<int, bool>(workout.LoadsMax, true);
                }
            }
            return default(ValueTuple<int, bool>);
        }

        /// <summary>
        /// Writes LoadsMax when both the view model and WorkoutModel exist.
        /// </summary>
        private static void SetLoadsMax(ExerciseLogDetailPageViewModel b, int d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                WorkoutModel workout = left.WorkoutModel;
                if (workout != null)
                {
                    workout.LoadsMax = d;
                    return;
                }
            }
        }

        /// <summary>
        /// Root object for the LoadsMax path.
        /// </summary>
        private static object LoadsMaxRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// Intermediate WorkoutModel for LoadsMax.
        /// </summary>
        private static object LoadsMaxWorkoutModel(ExerciseLogDetailPageViewModel b)
        {
            return b.WorkoutModel;
        }

        /// <summary>
        /// Follows HeadData rather than WorkoutModel to read IsExerciseTest. A stored false yields
        /// (false, true), while a null HeadData yields (false, false), so only the second field
        /// shows whether the flag was actually read.
        /// </summary>
        private static ValueTuple<bool, bool> GetIsExerciseTest(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                ExerciseLogItem head = left.HeadData;
                if (head != null)
                {
                    return new ValueTuple<bool, bool>(head.IsExerciseTest, true);
                }
            }
            // Default for a bool pair is (false, false).
            return default(ValueTuple<bool, bool>);
        }

        /// <summary>
        /// Writes IsExerciseTest on HeadData, and skips the write when the view model or HeadData
        /// is null.
        /// </summary>
        private static void SetIsExerciseTest(ExerciseLogDetailPageViewModel b, bool d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                ExerciseLogItem head = left.HeadData;
                if (head != null)
                {
                    head.IsExerciseTest = d;
                    return;
                }
            }
        }

        /// <summary>
        /// Root of the HeadData path. A listener here sees HeadData being swapped for another item.
        /// </summary>
        private static object IsExerciseTestRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// Returns HeadData, the object that owns IsExerciseTest. It requires a non-null b.
        /// </summary>
        private static object IsExerciseTestHeadData(ExerciseLogDetailPageViewModel b)
        {
            return b.HeadData;
        }

        /// <summary>
        /// One-step path, so only the view model is checked. A null HRTimeData still counts as
        /// resolved and returns (null, true). The collection reference itself is returned, not a
        /// copy.
        /// </summary>
        private static ValueTuple<ObservableCollection<CategoricalData>, bool> GetHRTimeData(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                return new ValueTuple<ObservableCollection<CategoricalData>, bool>(left.HRTimeData, true);
            }
            return default(ValueTuple<ObservableCollection<CategoricalData>, bool>);
        }

        /// <summary>
        /// Replaces the whole HRTimeData collection on the view model rather than editing its
        /// items.
        /// </summary>
        private static void SetHRTimeData(ExerciseLogDetailPageViewModel b, ObservableCollection<CategoricalData> d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                left.HRTimeData = d;
                return;
            }
        }

        /// <summary>
        /// Only a root function exists here, because the value sits directly on the view model and
        /// there is no intermediate object to watch.
        /// </summary>
        private static object HRTimeDataRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// Reads TickInterval straight from the view model. Only a null view model gives (0,
        /// false).
        /// </summary>
        private static ValueTuple<int, bool> GetTickInterval(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                return new ValueTuple<int, bool>(left.TickInterval, true);
            }
            return default(ValueTuple<int, bool>);
        }

        /// <summary>
        /// Assigns TickInterval on the view model, and ignores the call when b is null.
        /// </summary>
        private static void SetTickInterval(ExerciseLogDetailPageViewModel b, int d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                left.TickInterval = d;
                return;
            }
        }

        /// <summary>
        /// Root object for TickInterval.
        /// </summary>
        private static object TickIntervalRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// Reads YAxisMaximum directly from the view model, with the same one-level check as
        /// TickInterval.
        /// </summary>
        private static ValueTuple<int, bool> GetYAxisMaximum(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                return new ValueTuple<int, bool>(left.YAxisMaximum, true);
            }
            return default(ValueTuple<int, bool>);
        }

        /// <summary>
        /// Sets YAxisMaximum, and does nothing for a null view model.
        /// </summary>
        private static void SetYAxisMaximum(ExerciseLogDetailPageViewModel b, int d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                left.YAxisMaximum = d;
                return;
            }
        }

        /// <summary>
        /// Root object for YAxisMaximum.
        /// </summary>
        private static object YAxisMaximumRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// Reads the IsHWChartShow flag from the view model. A stored false still returns (false,
        /// true).
        /// </summary>
        private static ValueTuple<bool, bool> GetIsHWChartShow(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                return new ValueTuple<bool, bool>(left.IsHWChartShow, true);
            }
            return default(ValueTuple<bool, bool>);
        }

        /// <summary>
        /// Sets IsHWChartShow when the view model exists.
        /// </summary>
        private static void SetIsHWChartShow(ExerciseLogDetailPageViewModel b, bool d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                left.IsHWChartShow = d;
                return;
            }
        }

        /// <summary>
        /// Root object for IsHWChartShow.
        /// </summary>
        private static object IsHWChartShowRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// Returns the ShowHWChartCmd command. No matching setter exists in this file, so this path
        /// is read-only, and a null command still reports true.
        /// </summary>
        private static ValueTuple<DelegateCommand, bool> GetShowHWChartCmd(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                return new ValueTuple<DelegateCommand, bool>(left.ShowHWChartCmd, true);
            }
            return default(ValueTuple<DelegateCommand, bool>);
        }

        /// <summary>
        /// Root object for the ShowHWChartCmd path.
        /// </summary>
        private static object ShowHWChartCmdRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// Reads the same HeadData.IsExerciseTest as GetIsExerciseTest, line for line. Two separate
        /// bindings can therefore watch one flag, and a write through either pair changes what both
        /// read.
        /// </summary>
        private static ValueTuple<bool, bool> GetIsExerciseTestSecond(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                ExerciseLogItem head = left.HeadData;
                if (head != null)
                {
                    return new ValueTuple<bool, bool>(head.IsExerciseTest, true);
                }
            }
            return default(ValueTuple<bool, bool>);
        }

        /// <summary>
        /// Writes HeadData.IsExerciseTest exactly as SetIsExerciseTest does.
        /// </summary>
        private static void SetIsExerciseTestSecond(ExerciseLogDetailPageViewModel b, bool d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                ExerciseLogItem head = left.HeadData;
                if (head != null)
                {
                    head.IsExerciseTest = d;
                    return;
                }
            }
        }

        /// <summary>
        /// Root object for the second IsExerciseTest path.
        /// </summary>
        private static object IsExerciseTestSecondRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// Returns HeadData for the second IsExerciseTest path. b must be non-null.
        /// </summary>
        private static object IsExerciseTestSecondHeadData(ExerciseLogDetailPageViewModel b)
        {
            return b.HeadData;
        }

        /// <summary>
        /// Reads VO2Max as a double. The unresolved result is (0.0, false).
        /// </summary>
        private static ValueTuple<double, bool> GetVO2Max(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                return new ValueTuple<double, bool>(left.VO2Max, true);
            }
            return default(ValueTuple<double, bool>);
        }

        /// <summary>
        /// Sets VO2Max on the view model, and skips the write when b is null.
        /// </summary>
        private static void SetVO2Max(ExerciseLogDetailPageViewModel b, double d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                left.VO2Max = d;
                return;
            }
        }

        /// <summary>
        /// Root object for VO2Max.
        /// </summary>
        private static object VO2MaxRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// Reads element 0 of VO2MaxList. The null check covers only a missing list. For an empty
        /// list, the indexer throws ArgumentOutOfRangeException instead of returning false, so the
        /// list must hold at least one entry.
        /// </summary>
        private static ValueTuple<double, bool> GetVO2MaxItem0A(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                List<double> list = left.VO2MaxList;
                if (list != null)
                {
                    return new ValueTuple<double, bool>(list[0], true);
                }
            }
            return default(ValueTuple<double, bool>);
        }

        /// <summary>
        /// Overwrites element 0 in place. Replacing an element of a List&lt;double&gt; raises no
        /// change event of its own.
        /// </summary>
        private static void SetVO2MaxItem0A(ExerciseLogDetailPageViewModel b, double d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                List<double> list = left.VO2MaxList;
                if (list != null)
                {
                    list[0] = d;
                    return;
                }
            }
        }

        /// <summary>
        /// Root object for the first element-0 path.
        /// </summary>
        private static object VO2MaxItem0ARoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// Returns the list object that holds element 0. b must be non-null.
        /// </summary>
        private static object VO2MaxItem0AList(ExerciseLogDetailPageViewModel b)
        {
            return b.VO2MaxList;
        }

        /// <summary>
        /// Same read as GetVO2MaxItem0A. Both pairs target index 0, so they always return equal
        /// values.
        /// </summary>
        private static ValueTuple<double, bool> GetVO2MaxItem0B(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                List<double> list = left.VO2MaxList;
                if (list != null)
                {
                    return new ValueTuple<double, bool>(list[0], true);
                }
            }
            return default(ValueTuple<double, bool>);
        }

        /// <summary>
        /// Writes index 0, the element that SetVO2MaxItem0A also writes.
        /// </summary>
        private static void SetVO2MaxItem0B(ExerciseLogDetailPageViewModel b, double d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                List<double> list = left.VO2MaxList;
                if (list != null)
                {
                    list[0] = d;
                    return;
                }
            }
        }

        /// <summary>
        /// Root object for the second element-0 path.
        /// </summary>
        private static object VO2MaxItem0BRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// List object for the second element-0 path.
        /// </summary>
        private static object VO2MaxItem0BList(ExerciseLogDetailPageViewModel b)
        {
            return b.VO2MaxList;
        }

        /// <summary>
        /// Reads index 1, so the list needs at least two entries. With a two-element list [a, b],
        /// this returns (b, true), while the index-2 getters would throw.
        /// </summary>
        private static ValueTuple<double, bool> GetVO2MaxItem1A(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                List<double> list = left.VO2MaxList;
                if (list != null)
                {
                    return new ValueTuple<double, bool>(list[1], true);
                }
            }
            return default(ValueTuple<double, bool>);
        }

        /// <summary>
        /// Overwrites index 1 in place, under the same two-entry precondition.
        /// </summary>
        private static void SetVO2MaxItem1A(ExerciseLogDetailPageViewModel b, double d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                List<double> list = left.VO2MaxList;
                if (list != null)
                {
                    list[1] = d;
                    return;
                }
            }
        }

        /// <summary>
        /// Root object for the first element-1 path.
        /// </summary>
        private static object VO2MaxItem1ARoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// List object for the first element-1 path.
        /// </summary>
        private static object VO2MaxItem1AList(ExerciseLogDetailPageViewModel b)
        {
            return b.VO2MaxList;
        }

        /// <summary>
        /// Reads index 1, matching GetVO2MaxItem1A.
        /// </summary>
        private static ValueTuple<double, bool> GetVO2MaxItem1B(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                List<double> list = left.VO2MaxList;
                if (list != null)
                {
                    return new ValueTuple<double, bool>(list[1], true);
                }
            }
            return default(ValueTuple<double, bool>);
        }

        /// <summary>
        /// Writes index 1, the slot shared with SetVO2MaxItem1A.
        /// </summary>
        private static void SetVO2MaxItem1B(ExerciseLogDetailPageViewModel b, double d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                List<double> list = left.VO2MaxList;
                if (list != null)
                {
                    list[1] = d;
                    return;
                }
            }
        }

        /// <summary>
        /// Root object for the second element-1 path.
        /// </summary>
        private static object VO2MaxItem1BRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// List object for the second element-1 path.
        /// </summary>
        private static object VO2MaxItem1BList(ExerciseLogDetailPageViewModel b)
        {
            return b.VO2MaxList;
        }

        /// <summary>
        /// Reads index 2. The list must hold at least three entries, or the indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static ValueTuple<double, bool> GetVO2MaxItem2A(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                List<double> list = left.VO2MaxList;
                if (list != null)
                {
                    return new ValueTuple<double, bool>(list[2], true);
                }
            }
            return default(ValueTuple<double, bool>);
        }

        /// <summary>
        /// Overwrites index 2 in place, under the same three-entry precondition.
        /// </summary>
        private static void SetVO2MaxItem2A(ExerciseLogDetailPageViewModel b, double d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                List<double> list = left.VO2MaxList;
                if (list != null)
                {
                    list[2] = d;
                    return;
                }
            }
        }

        /// <summary>
        /// Root object for the first element-2 path.
        /// </summary>
        private static object VO2MaxItem2ARoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// List object for the first element-2 path.
        /// </summary>
        private static object VO2MaxItem2AList(ExerciseLogDetailPageViewModel b)
        {
            return b.VO2MaxList;
        }

        /// <summary>
        /// Reads index 2, identical to GetVO2MaxItem2A.
        /// </summary>
        private static ValueTuple<double, bool> GetVO2MaxItem2B(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                List<double> list = left.VO2MaxList;
                if (list != null)
                {
                    return new ValueTuple<double, bool>(list[2], true);
                }
            }
            return default(ValueTuple<double, bool>);
        }

        /// <summary>
        /// Writes index 2, the same slot as SetVO2MaxItem2A.
        /// </summary>
        private static void SetVO2MaxItem2B(ExerciseLogDetailPageViewModel b, double d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                List<double> list = left.VO2MaxList;
                if (list != null)
                {
                    list[2] = d;
                    return;
                }
            }
        }

        /// <summary>
        /// Root object for the second element-2 path.
        /// </summary>
        private static object VO2MaxItem2BRoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// List object for the second element-2 path.
        /// </summary>
        private static object VO2MaxItem2BList(ExerciseLogDetailPageViewModel b)
        {
            return b.VO2MaxList;
        }

        /// <summary>
        /// Reads index 3, the highest index used in this file. A VO2MaxList of four entries
        /// therefore satisfies every element accessor here, while three entries make only this pair
        /// throw.
        /// </summary>
        private static ValueTuple<double, bool> GetVO2MaxItem3A(ExerciseLogDetailPageViewModel b)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                List<double> list = left.VO2MaxList;
                if (list != null)
                {
                    return new ValueTuple<double, bool>(list[3], true);
                }
            }
            return default(ValueTuple<double, bool>);
        }

        /// <summary>
        /// Overwrites index 3 in place, and does nothing if the view model or the list is null.
        /// </summary>
        private static void SetVO2MaxItem3A(ExerciseLogDetailPageViewModel b, double d)
        {
            ExerciseLogDetailPageViewModel left = b;
            if (left != null)
            {
                List<double> list = left.VO2MaxList;
                if (list != null)
                {
                    list[3] = d;
                    return;
                }
            }
        }

        /// <summary>
        /// Root object for the element-3 path.
        /// </summary>
        private static object VO2MaxItem3ARoot(ExerciseLogDetailPageViewModel b)
        {
            return b;
        }

        /// <summary>
        /// List object for the element-3 path. Like the other list functions, it dereferences b
        /// without a check.
        /// </summary>
        private static object VO2MaxItem3AList(ExerciseLogDetailPageViewModel b)
        {
            return b.VO2MaxList;
        }
    }
}
