/*
 * Builds the display data for pickers and charts: numeric label lists, five-zone interval sets
 * from a MachineModel's load, watt and incline settings, an RPE picker trimmed to a starting
 * value, localized intro page sets chosen by exercise type name, and VO2max thresholds by age and
 * gender. Every method is static, keeps no state between calls and builds a new collection on each
 * call, so callers never share a list. The interval builders read colors from
 * Application.Current.Resources, so they need a running Application whose resources hold those
 * keys.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using RentaVik.Models;
using RentaVik.Models.Machine;
using RentaVik.Resources;
using Xamarin.Forms;

namespace RentaVik.Consts
{
    /// <summary>
    /// Holds only static methods and no fields, so an instance of it carries nothing.
    /// </summary>
    public class CustomLists
    {
        /// <summary>
        /// Returns "0","10","20"… up to maxLoad, so a maxLoad that is not a multiple of 10 never
        /// appears as the last entry. Example: maxLoad 95 gives 0 to 90.
        /// </summary>
        public static string[] LevelList(byte maxLoad)
        {
            // The loop always adds "0" first, so maxLoad 0 still returns one entry.
            List<string> items = new List<string>();
            // The int counter matters: a byte counter would wrap past 255 and never end when
            // maxLoad is 250 or more.
            for (int i = 0; i <= maxLoad; i += 10)
            {
                items.Add(i.ToString());
            }

            return items.ToArray();
        }

        /// <summary>
        /// Returns 21 entries, "0%" to "100%" in steps of 5.
        /// </summary>
        public static string[] IntensityPercentList()
        {
            List<string> items = new List<string>();
            for (int i = 0; i <= 100; i += 5)
            {
                // The % sits outside the placeholder, so it is literal text and the value is not
                // scaled by 100 as the "P" format would scale it.
                items.Add(string.Format("{0}%", i));
            }

            return items.ToArray();
        }

        /// <summary>
        /// Builds five zones whose first always starts at 0 and whose other four come from
        /// machine.Load or from MaxLoad. Load must be non-null and hold at least four
        /// comma-separated numbers written with "." decimals, since they are read with
        /// InvariantCulture; entries after the fourth are ignored. Example: MinLoad 0 and Load
        /// "30,60,90,120" do not match "1,2,3,4", so the zones are 0, 30, 60, 90, 120.
        /// </summary>
        public static ObservableCollection<IntervalItem> LevelIntervals(MachineModel machine)
        {
            // The same four-placeholder template serves both the comparison and the derived
            // values; because the derived values are formatted with InvariantCulture their
            // decimals use ".", so Split(',') yields exactly four parts and never cuts a number in
            // two.
            string defaultLoad = "{0},{1},{2},{3}";
            // Only when Load equals MinLoad+1..MinLoad+4 exactly are the zones replaced with
            // 20/40/60/85 % of MaxLoad. Example: MinLoad 0 and Load "1,2,3,4" with MaxLoad 200
            // give 40, 80, 120, 170.
            string[] levels = machine.Load.Equals(string.Format(defaultLoad, new object[] { (machine.MinLoad + 1), (machine.MinLoad + 2), (machine.MinLoad + 3), (machine.MinLoad + 4) })) ?
                              string.Format(CultureInfo.InvariantCulture, defaultLoad, new object[] { machine.MaxLoad * 0.2, machine.MaxLoad * 0.4, machine.MaxLoad * 0.6, machine.MaxLoad * 0.85 }).Split(',')
                            : machine.Load.Split(',');

            // Each Color lookup casts Application.Current.Resources entries, so those keys must
            // exist as Color values or this throws.
            return new ObservableCollection<IntervalItem>
                {
                    new IntervalItem { Name = "暖身值", Value = 0, Color = (Color)Application.Current.Resources["IntervalBlue"] },
                    new IntervalItem { Name = "低強度", Value = Convert.ToDouble(levels[0], CultureInfo.InvariantCulture), Color = (Color)Application.Current.Resources["IntervalGreen"] },
                    new IntervalItem { Name = "中強度", Value = Convert.ToDouble(levels[1], CultureInfo.InvariantCulture), Color = (Color)Application.Current.Resources["IntervalYellow"] },
                    new IntervalItem { Name = "高強度", Value = Convert.ToDouble(levels[2], CultureInfo.InvariantCulture), Color = (Color)Application.Current.Resources["IntervalOrange"] },
                    new IntervalItem { Name = "危險值", Value = Convert.ToDouble(levels[3], CultureInfo.InvariantCulture), Color = (Color)Application.Current.Resources["IntervalRed"] },
                };
        }

        /// <summary>
        /// Watt zones are always derived, unlike load and incline: 20/40/60/85 % of MaxWatt.
        /// Example: MaxWatt 300 gives 60, 120, 180, 255.
        /// </summary>
        public static ObservableCollection<IntervalItem> WattIntervals(MachineModel machine)
        {
            // Unlike the load and incline builders, no stored setting is consulted here, so
            // MaxWatt alone decides every zone.
            string defaultLoad = "{0},{1},{2},{3}";
            // Formatting to a string and splitting again gives the same string[] shape as the
            // other builders, so the parsing below matches theirs. Example: MaxWatt 250 gives
            // "50,100,150,212.5".
            string[] levels = string.Format(CultureInfo.InvariantCulture, defaultLoad, new object[] { machine.MaxWatt * 0.2, machine.MaxWatt * 0.4, machine.MaxWatt * 0.6, machine.MaxWatt * 0.85 }).Split(',');

            // The warm-up zone is fixed at 0, so only four of the five values depend on MaxWatt.
            return new ObservableCollection<IntervalItem>
                {
                    new IntervalItem { Name = "暖身值", Value = 0, Color = (Color)Application.Current.Resources["IntervalBlue"] },
                    new IntervalItem { Name = "低強度", Value = Convert.ToDouble(levels[0], CultureInfo.InvariantCulture), Color = (Color)Application.Current.Resources["IntervalGreen"] },
                    new IntervalItem { Name = "中強度", Value = Convert.ToDouble(levels[1], CultureInfo.InvariantCulture), Color = (Color)Application.Current.Resources["IntervalYellow"] },
                    new IntervalItem { Name = "高強度", Value = Convert.ToDouble(levels[2], CultureInfo.InvariantCulture), Color = (Color)Application.Current.Resources["IntervalOrange"] },
                    new IntervalItem { Name = "危險值", Value = Convert.ToDouble(levels[3], CultureInfo.InvariantCulture), Color = (Color)Application.Current.Resources["IntervalRed"] },
                };
        }

        /// <summary>
        /// Same rule as LevelIntervals, with Incline, MinIncline and MaxIncline. machine.Incline
        /// needs at least four readable entries.
        /// </summary>
        public static ObservableCollection<IntervalItem> InclineIntervals(MachineModel machine)
        {
            // Same four-placeholder template as in LevelIntervals, for the same reason: invariant
            // formatting keeps "," only as the separator.
            string defaultIncline = "{0},{1},{2},{3}";
            // Example: MinIncline 0 with Incline "1,2,3,4" and MaxIncline 20 gives 4, 8, 12, 17;
            // any other Incline string is split and used as stored.
            string[] inclines = machine.Incline.Equals(string.Format(defaultIncline, new object[] { (machine.MinIncline + 1), (machine.MinIncline + 2), (machine.MinIncline + 3), (machine.MinIncline + 4) })) ?
                                string.Format(CultureInfo.InvariantCulture, defaultIncline, new object[] { machine.MaxIncline * 0.2, machine.MaxIncline * 0.4, machine.MaxIncline * 0.6, machine.MaxIncline * 0.85 }).Split(',')
                              : machine.Incline.Split(',');

            // Zone order and colors match the other interval builders, so all three chart types
            // show the same five bands.
            return new ObservableCollection<IntervalItem>
                {
                    new IntervalItem { Name = "暖身值", Value = 0, Color = (Color)Application.Current.Resources["IntervalBlue"] },
                    new IntervalItem { Name = "低強度", Value = Convert.ToDouble(inclines[0], CultureInfo.InvariantCulture), Color = (Color)Application.Current.Resources["IntervalGreen"] },
                    new IntervalItem { Name = "中強度", Value = Convert.ToDouble(inclines[1], CultureInfo.InvariantCulture), Color = (Color)Application.Current.Resources["IntervalYellow"] },
                    new IntervalItem { Name = "高強度", Value = Convert.ToDouble(inclines[2], CultureInfo.InvariantCulture), Color = (Color)Application.Current.Resources["IntervalOrange"] },
                    new IntervalItem { Name = "危險值", Value = Convert.ToDouble(inclines[3], CultureInfo.InvariantCulture), Color = (Color)Application.Current.Resources["IntervalRed"] }
                };
        }

        /// <summary>
        /// The picker runs from 6 to 20, with labelled entries on odd values and dotted
        /// placeholders on even ones.
        /// </summary>
        public static ObservableCollection<PickerItem> RPEList(int lastRPE)
        {
            // Values run 6 to 20 in order, so each entry's index is its Value minus 6; the
            // trimming loop below relies on that to leave lastRPE first. Example: lastRPE 13
            // removes seven entries and the list starts at Value 13.
            var rpeLevels = new ObservableCollection<PickerItem>
            {
                new PickerItem { Name = ".\n.\n.", Value = 6, IconColor = Color.FromHex("#0000FF") },
                new PickerItem { Name = AppResources.RPELevel7, Value = 7, IconColor = Color.FromHex("#0000FF") },
                new PickerItem { Name = ".\n.\n.", Value = 8, IconColor = Color.FromHex("#0066FF") },
                new PickerItem { Name = AppResources.RPELevel9, Value = 9, IconColor = Color.FromHex("#0066FF") },
                new PickerItem { Name = ".\n.\n.", Value = 10, IconColor = Color.FromHex("#2894FF") },
                new PickerItem { Name = AppResources.RPELevel11, Value = 11, IconColor = Color.FromHex("#00E3E3") },
                new PickerItem { Name = ".\n.\n.", Value = 12, IconColor = Color.FromHex("#00FFCC") },
                new PickerItem { Name = AppResources.RPELevel13, Value = 13, IconColor = Color.FromHex("#00FF00") },
                new PickerItem { Name = ".\n.\n.", Value = 14, IconColor = Color.FromHex("#00FF00") },
                new PickerItem { Name = AppResources.RPELevel15, Value = 15, IconColor = Color.FromHex("#8CEA00") },
                new PickerItem { Name = ".\n.\n.", Value = 16, IconColor = Color.FromHex("#E1E100") },
                new PickerItem { Name = AppResources.RPELevel17, Value = 17, IconColor = Color.FromHex("#FFD306") },
                new PickerItem { Name = ".\n.\n.", Value = 18, IconColor = Color.FromHex("#FF8800") },
                new PickerItem { Name = AppResources.RPELevel19, Value = 19, IconColor = Color.FromHex("#FF5511") },
                new PickerItem { Name = ".\n.\n.", Value = 20, IconColor = Color.FromHex("#FF0000") }
            };

            // Drops entries below lastRPE so the picker starts at it. lastRPE 6 or lower removes
            // nothing; above 20 removes more than the 15 entries and RemoveAt throws.
            for (int i = 6; i < lastRPE; i++)
            {
                // Each removal shifts the rest down, so always taking index 0 drops the lowest
                // remaining value.
                rpeLevels.RemoveAt(0);
            }

            // The list keeps the original order, so a trimmed list still ends at 20.
            return rpeLevels;
        }

        /// <summary>
        /// exerciseType is matched against ExerciseType member names, so renaming a member changes
        /// the match. QuickStart and any unknown name return an empty list.
        /// </summary>
        public static ObservableCollection<IntroItem> IntroList(string exerciseType)
        {
            ObservableCollection<IntroItem> introItems;
            // A null exerciseType matches no case and takes the default branch, so it also yields
            // an empty list.
            switch (exerciseType)
            {
                case nameof(ExerciseType.SmartExercise):
                    // Only the first page hides the left button and only the last hides the right
                    // one; keep that when adding pages.
                    introItems = new ObservableCollection<IntroItem>
                    {
                        new IntroItem { Message = AppResources.Guide_Smart_1, ImgUrl = "intro_smart_1.png", LeftBtnVisible = false, AboveVisible = true },
                        new IntroItem { Message = AppResources.Guide_Smart_2, ImgUrl = "intro_smart_2.png", AboveVisible = true },
                        new IntroItem { Message = AppResources.Guide_Smart_3, ImgUrl = "intro_smart_3.png", BelowVisible = true },
                        new IntroItem { Message = AppResources.Guide_Smart_4, ImgUrl = "intro_smart_4.png", BelowVisible = true },
                        new IntroItem { Message = AppResources.Guide_Smart_5, ImgUrl = "intro_smart_5.png", BelowVisible = true },
                        new IntroItem { Message = AppResources.Guide_Smart_6, ImgUrl = "intro_smart_6.png", RightBtnVisible = false, AboveVisible = true }
                    };
                    break;
                // With only two pages, the first hides the left button and the second hides the
                // right one, so each page has a single way to move on.
                case nameof(ExerciseType.Interval):
                    introItems = new ObservableCollection<IntroItem>
                    {
                        new IntroItem { Message = AppResources.Guide_Interval_1, ImgUrl = "intro_interval_1.png",  LeftBtnVisible = false, AboveVisible = true },
                        new IntroItem { Message = AppResources.Guide_Interval_2, ImgUrl = "intro_interval_2.png", RightBtnVisible = false, BelowVisible = true }
                    };
                    break;
                case nameof(ExerciseType.Power):
                    introItems = new ObservableCollection<IntroItem>
                    {
                        new IntroItem { Message = AppResources.Guide_Power_1, ImgUrl = "intro_power_1.png", LeftBtnVisible = false, AboveVisible = true },
                        new IntroItem { Message = AppResources.Guide_Power_2, ImgUrl = "intro_power_2.png", RightBtnVisible = false, BelowVisible = true }
                    };
                    break;
                // Pages 2 to 4 here all set AboveVisible, unlike the smart exercise set where the
                // middle pages set BelowVisible.
                case nameof(ExerciseType.MapMyRoute):
                    introItems = new ObservableCollection<IntroItem>
                    {
                        new IntroItem { Message = AppResources.Guide_Route_1, ImgUrl = "intro_route_1.png", LeftBtnVisible = false, AboveVisible = true },
                        new IntroItem { Message = AppResources.Guide_Route_2, ImgUrl = "intro_route_2.png", AboveVisible = true },
                        new IntroItem { Message = AppResources.Guide_Route_3, ImgUrl = "intro_route_3.png", AboveVisible = true },
                        new IntroItem { Message = AppResources.Guide_Route_4, ImgUrl = "intro_route_4.png", RightBtnVisible = false, AboveVisible = true }
                    };
                    break;
                // Pages 2 to 4 set BottomSpanVisible rather than the Above or Below flags that the
                // other sets use.
                case nameof(ExerciseType.ExerciseTest):
                    introItems = new ObservableCollection<IntroItem>
                    {
                        new IntroItem { Message = AppResources.Guide_Test_1, ImgUrl = "intro_test_1.png", LeftBtnVisible = false, AboveVisible = true },
                        new IntroItem { Message = AppResources.Guide_Test_2, ImgUrl = "intro_test_2.png", BottomSpanVisible = true },
                        new IntroItem { Message = AppResources.Guide_Test_3, ImgUrl = "intro_test_3.png", BottomSpanVisible = true },
                        new IntroItem { Message = AppResources.Guide_Test_4, ImgUrl = "intro_test_4.png", RightBtnVisible = false, BottomSpanVisible = true }
                    };
                    break;
                default:
                    // An empty collection rather than null lets callers bind or iterate the result
                    // without a null check.
                    introItems = new ObservableCollection<IntroItem>();
                    break;
            }

            return introItems;
        }

        /// <summary>
        /// Returns five ascending thresholds for the age band; gender 1 takes the first table and
        /// every other value takes the second.
        /// </summary>
        public static List<double> VO2MaxList(int age, int gender)
        {
            // The list is filled by exactly one branch below, so it always holds five values.
            List<double> vo2Max = new List<double>();
            // Bands are under 30, 30–39, 40–49, 50–59 and 60 or more, so a negative age falls in
            // the youngest band.
            if (age < 30)
            {
                // Only gender 1 picks this table; 0, 2 or any other value falls through to the
                // else table.
                if (gender == 1)
                {
                    vo2Max.Add(38.1);
                    vo2Max.Add(44.9);
                    vo2Max.Add(50.2);
                    vo2Max.Add(57.1);
                    vo2Max.Add(66.3);
                }
                else
                {
                    vo2Max.Add(28.6);
                    vo2Max.Add(34.6);
                    vo2Max.Add(40.6);
                    vo2Max.Add(46.5);
                    vo2Max.Add(56.0);
                }
            }
            else if (age >= 30 && age < 40)
            {
                // Example: age 35 with gender 1 returns 34.1, 39.6, 45.2, 51.6, 59.8.
                if (gender == 1)
                {
                    vo2Max.Add(34.1);
                    vo2Max.Add(39.6);
                    vo2Max.Add(45.2);
                    vo2Max.Add(51.6);
                    vo2Max.Add(59.8);
                }
                else
                {
                    vo2Max.Add(24.1);
                    vo2Max.Add(28.2);
                    vo2Max.Add(32.2);
                    vo2Max.Add(37.5);
                    vo2Max.Add(45.8);
                }
            }
            else if (age >= 40 && age < 50)
            {
                // Example: age 45 with any gender other than 1 returns 21.3, 24.9, 28.7, 34.0,
                // 41.7.
                if (gender == 1)
                {
                    vo2Max.Add(30.5);
                    vo2Max.Add(35.7);
                    vo2Max.Add(40.3);
                    vo2Max.Add(46.7);
                    vo2Max.Add(55.6);
                }
                else
                {
                    vo2Max.Add(21.3);
                    vo2Max.Add(24.9);
                    vo2Max.Add(28.7);
                    vo2Max.Add(34.0);
                    vo2Max.Add(41.7);
                }
            }
            else if (age >= 50 && age < 60)
            {
                // Ages 50 through 59 land here; age 60 goes to the final else.
                if (gender == 1)
                {
                    vo2Max.Add(26.1);
                    vo2Max.Add(30.7);
                    vo2Max.Add(35.1);
                    vo2Max.Add(41.2);
                    vo2Max.Add(50.7);
                }
                else
                {
                    vo2Max.Add(19.1);
                    vo2Max.Add(21.8);
                    vo2Max.Add(25.2);
                    vo2Max.Add(28.6);
                    vo2Max.Add(35.9);
                }
            }
            else
            {
                // This branch takes age 60 and every larger value, including very large ages.
                if (gender == 1)
                {
                    vo2Max.Add(22.4);
                    vo2Max.Add(26.6);
                    vo2Max.Add(30.5);
                    vo2Max.Add(36.1);
                    vo2Max.Add(43.0);
                }
                else
                {
                    vo2Max.Add(16.5);
                    vo2Max.Add(18.9);
                    vo2Max.Add(21.2);
                    vo2Max.Add(24.6);
                    vo2Max.Add(29.4);
                }
            }

            // Every branch adds its five values in ascending order, so callers can compare a
            // measured value against the list in order and rely on Count being 5.
            return vo2Max;
        }
    }
}
