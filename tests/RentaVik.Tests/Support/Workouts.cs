using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using RentaVik.Models.Exercise;
using RentaVik.Services;

namespace RentaVik.Tests
{
    /// <summary>
    /// Uploads workouts of the signed-in member through the app's own upload code, with one row a second as the
    /// workout page records them (speed and watt x10, running totals).
    /// </summary>
    public static class Workouts
    {
        /// <summary>Rows of one session; hr(second) gives the heart rate of each second (1-based).</summary>
        public static List<ExerciseData> Rows(DateTime start, int seconds, Func<int, int> hr, int watt = 120, string machine = "Indoor bike")
        {
            var member = App.Database.GetMemberAsync();
            return Enumerable.Range(1, seconds).Select(s => new ExerciseData
            {
                LogTime = start.AddSeconds(s - 1),
                LogSeq = 1,
                MemberID = member.MemberID,
                Loads = 5,
                Speed = 25 * 10,
                RPM = 70,
                Watt = watt * 10,
                Heartrate = hr(s),
                HR = hr(s),
                Statusseconds = s,
                Targetseconds = seconds,
                TotalMets = s / 60f,
                Distance = s * 7,
                Calories = s / 10,
                MachineName = machine,
                Status = "Running",
                Lastsynctime = start.AddSeconds(s - 1)
            }).ToList();
        }

        /// <summary>Uploads a plain workout and returns the server's logSeq.</summary>
        public static int Upload(List<ExerciseData> rows) =>
            LogSeq(new AppService().PostExerciseAsync(rows).GetAwaiter().GetResult());

        /// <summary>Uploads a fitness test (RPE, VO2max and resting HR on every row) and returns the server's logSeq.</summary>
        public static int UploadTest(List<ExerciseData> rows, double vo2Max, int hrRest, int percentile)
        {
            rows.ForEach(r => { r.RPE = 13; r.VO2Max = vo2Max; r.HRRest = hrRest; });
            return LogSeq(new AppService().PostExerciseTestAsync(rows, "80,82,84,86", percentile).GetAwaiter().GetResult());
        }

        static int LogSeq(System.Net.Http.HttpResponseMessage response)
        {
            response.EnsureSuccessStatusCode();
            return (int)JObject.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult())["logSeq"];
        }
    }
}
