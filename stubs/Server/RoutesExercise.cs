// Stand-in backend: workout upload, exercise logs and fitness tests, kept in memory; summaries and
// heart-rate zones are computed from the uploaded rows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace RentaVik.Server
{
    internal static class RoutesExercise
    {
        const int PageSize = 20;

        public static void Map(WebApplication app, Store s)
        {
            // X1: a plain workout (all rows of one session).
            app.MapPost("/api/Exercise/General", async (HttpContext ctx) =>
            {
                var rows = Web.Body<List<Row>>(await Web.Text(ctx));
                lock (s)
                {
                    return Save(s, ctx, rows, false, null, 0);
                }
            });

            // X2: a fitness test, with its strength and percentile in the query.
            app.MapPost("/api/Exercise/Testing/V2", async (HttpContext ctx) =>
            {
                var rows = Web.Body<List<Row>>(await Web.Text(ctx));
                lock (s)
                {
                    if (!int.TryParse(ctx.Request.Query["percentile"], out var percentile))
                    {
                        return Web.Error(400, "No percentile");
                    }
                    return Save(s, ctx, rows, true, ctx.Request.Query["strength"], percentile);
                }
            });

            // X8/X9: a workout for the partner service, authorised by the partner JWT sent as Bearer and again in the
            // jaltenex-jwt header (this stand-in takes the member's access token as that JWT). Kept as sent; the
            // answer is the kept workout with its id.
            app.MapPost("/api/Exercise/Workout/{kind}", async (HttpContext ctx, string kind) =>
            {
                var b = await Web.Body(ctx) as JsonObject;
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null || ctx.Request.Headers["jaltenex-jwt"].ToString() != Web.Credential(ctx, "Bearer"))
                    {
                        return Web.Unauthorized();
                    }
                    var data = b?["workout_data"] as JsonObject;
                    bool treadmill = data?["available_max_incline"] != null;
                    if ((kind == "treadmill") != treadmill || (kind != "treadmill" && kind != "fitness")
                        || !(data?["sampling"]?["sampling_data"] is JsonArray samples) || samples.Count == 0)
                    {
                        return Web.Error(400, "Invalid workout");
                    }
                    b["id"] = s.PartnerWorkouts.Count + 1;
                    b["member_id"] = a.Id;
                    s.PartnerWorkouts.Add(b);
                    return Results.Json(b);
                }
            });

            // X3: the member's workouts, newest first, 20 a page, optionally of one (client-local) day.
            app.MapGet("/api/circuit/{page:int}", (HttpContext ctx, int page, string date) =>
            {
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    var list = Of(s, a, false).Where(w => string.IsNullOrEmpty(date) || w.LogTime.ToString("yyyy-MM-dd") == date);
                    return Results.Json(list.Skip((Math.Max(page, 1) - 1) * PageSize).Take(PageSize).Select(w => Summary(s, w)).ToList());
                }
            });

            // X4: delete a workout or test of the caller.
            app.MapDelete("/api/circuit/delete/{memberID}/{logSeq:int}", (HttpContext ctx, string memberID, int logSeq) =>
            {
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    if (memberID != a.Id)
                    {
                        return Web.Error(403, "Not your log");
                    }
                    if (!s.Workouts.TryGetValue(logSeq, out var w) || w.MemberId != a.Id)
                    {
                        return Web.Error(404, "No such log");
                    }
                    s.Workouts.Remove(logSeq);
                    if (a.Profile != null)
                    {
                        a.Profile.TotalMets = Math.Max(0, Math.Round(a.Profile.TotalMets - Mets(w), 2));
                    }
                    return Web.Ok();
                }
            });

            // X5: one workout with heart-rate zones and the per-second chart.
            app.MapGet("/api/circuit/detail/{logSeq:int}", (HttpContext ctx, int logSeq) =>
            {
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    return s.Workouts.TryGetValue(logSeq, out var w) && w.MemberId == a.Id ? Results.Json(Detail(w, a.Profile)) : Web.Error(404, "No such log");
                }
            });

            // X6, X7: fitness tests and the rows of one.
            app.MapGet("/api/machine/exerciseTest/log", (HttpContext ctx) =>
            {
                lock (s)
                {
                    var a = s.User(ctx);
                    return a == null ? Web.Unauthorized() : Results.Json(Of(s, a, true).Select(w => Summary(s, w)).ToList());
                }
            });
            app.MapGet("/api/machine/exerciseTest/detail/{logSeq:int}", (HttpContext ctx, int logSeq) =>
            {
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    if (!s.Workouts.TryGetValue(logSeq, out var w) || w.MemberId != a.Id || !w.IsTest)
                    {
                        return Web.Error(404, "No such test");
                    }
                    return Results.Json(w.Rows.OrderBy(r => r.Statusseconds)
                        .Select(r => new { memberID = w.MemberId, statusSeconds = r.Statusseconds, heartRate = r.Heartrate, watt = r.Watt, loads = r.Loads, rpm = r.RPM }).ToList());
                }
            });
        }

        static IResult Save(Store s, HttpContext ctx, List<Row> rows, bool test, string strength, int percentile)
        {
            var a = s.User(ctx);
            if (a == null)
            {
                return Web.Unauthorized();
            }
            if (rows == null || rows.Count == 0)
            {
                return Web.Error(400, "No rows");
            }
            DateTime start;
            try
            {
                start = rows.Select(r => Web.WallClock(r.LogTime)).Min();
            }
            catch (Exception)
            {
                return Web.Error(400, "Invalid logTime");
            }
            // The client's logSeq is only unique on one phone, so a re-upload is known by member, start and logSeq.
            var key = $"{start:s}|{rows[0].LogSeq}|{test}";
            var old = s.Workouts.Values.FirstOrDefault(w => w.MemberId == a.Id && w.Key == key);
            if (old != null)
            {
                return Results.Json(new { logSeq = old.Id });
            }
            var workout = new Workout { Id = s.NextWorkoutId(), MemberId = a.Id, Key = key, IsTest = test, Strength = strength, Percentile = percentile, LogTime = start, Rows = rows };
            s.Workouts[workout.Id] = workout;
            if (a.Profile != null)
            {
                a.Profile.TotalMets = Math.Round(a.Profile.TotalMets + Mets(workout), 2);
                if (test)
                {
                    a.Profile.Moc = rows.Max(r => r.Moc);
                }
            }
            return Results.Json(new { logSeq = workout.Id });
        }

        static IEnumerable<Workout> Of(Store s, Account a, bool tests)
        {
            return s.Workouts.Values.Where(w => w.MemberId == a.Id && w.IsTest == tests).OrderByDescending(w => w.LogTime).ThenByDescending(w => w.Id);
        }

        static double Mets(Workout w)
        {
            return w.Rows.Max(r => r.TotalMets);
        }

        static int Avg(IEnumerable<int> values)
        {
            var list = values.ToList();
            return list.Count == 0 ? 0 : (int)Math.Round(list.Average());
        }

        static object Summary(Store s, Workout w)
        {
            var r = w.Rows;
            var hr = r.Where(x => x.Heartrate > 0).Select(x => x.Heartrate).ToList();
            int hrRest = r.Max(x => x.HrRest);
            if (hrRest == 0 && s.Accounts.TryGetValue(w.MemberId, out var a) && a.Profile != null)
            {
                hrRest = a.Profile.HrRest;
            }
            return new
            {
                logTime = w.LogTime.ToString("yyyy-MM-ddTHH:mm:ss"),
                logSeq = w.Id,
                machineName = r.Select(x => x.MachineName).FirstOrDefault(n => !string.IsNullOrEmpty(n)) ?? "",
                targetSeconds = r.Max(x => x.Targetseconds),
                statusSeconds = r.Max(x => x.Statusseconds),
                distance = r.Max(x => x.Distance),
                calories = r.Max(x => x.Calories),
                mets = (float)Math.Round(Mets(w), 2),
                hrAverage = Avg(hr),
                hrMax = hr.Count == 0 ? 0 : hr.Max(),
                hrRest,
                moc = r.Max(x => x.Moc),
                point = w.IsTest ? w.Percentile : 0
            };
        }

        /// <summary>
        /// Zones as the app's workout page counts them, by heart-rate reserve with max = 220 - age:
        /// below 0.2 bottom (warm-up), 0.2-0.4 low, 0.4-0.6 medium, 0.6-0.85 high, 0.85 and up danger.
        /// Speed and watt arrive x10 and are sent in real units.
        /// </summary>
        static object Detail(Workout w, Member m)
        {
            var rows = w.Rows.OrderBy(x => x.Statusseconds).ToList();
            var today = DateTime.Today;
            var birth = m?.Birth ?? today.AddYears(-30);
            int age = today.Year - birth.Year - (today.Month < birth.Month || (today.Month == birth.Month && today.Day < birth.Day) ? 1 : 0);
            int max = 220 - age;
            int rest = m?.HrRest ?? 0;
            int Zone(double f) => (int)Math.Round(rest + (max - rest) * f);
            var time = new int[5];
            foreach (var r in rows)
            {
                double p = max == rest ? 0 : (double)(r.Heartrate - rest) / (max - rest);
                time[p < 0.2 ? 0 : p < 0.4 ? 1 : p < 0.6 ? 2 : p < 0.85 ? 3 : 4]++;
            }
            bool rower = rows.Any(x => x.Stroke > 0);
            var hr = rows.Where(x => x.Heartrate > 0).Select(x => x.Heartrate).ToList();
            var workout = new
            {
                logTime = w.LogTime.ToString("yyyy-MM-ddTHH:mm:ss"),
                machineName = rows.Select(x => x.MachineName).FirstOrDefault(n => !string.IsNullOrEmpty(n)) ?? "",
                targetSeconds = rows.Max(x => x.Targetseconds),
                statusSeconds = rows.Max(x => x.Statusseconds),
                mets = Math.Round(Mets(w), 2),
                calories = rows.Max(x => x.Calories),
                distance = (double)rows.Max(x => x.Distance),
                time500 = rower ? Avg(rows.Where(x => x.Time500 > 0).Select(x => x.Time500)) : (int?)null,
                stroke = rower ? rows.Max(x => x.Stroke) : (int?)null,
                hrAverage = Avg(hr),
                hrMax = hr.Count == 0 ? 0 : hr.Max(),
                speedAverage = Avg(rows.Select(x => x.Speed / 10)),
                speedMax = rows.Max(x => x.Speed) / 10,
                wattAverage = Avg(rows.Select(x => x.Watt / 10)),
                wattMax = rows.Max(x => x.Watt) / 10,
                loadsAverage = Avg(rows.Select(x => x.Loads)),
                loadsMax = rows.Max(x => x.Loads),
                rpmAverage = Avg(rows.Select(x => x.RPM)),
                rpmMax = rows.Max(x => x.RPM)
            };
            return new
            {
                heartRateTime = new { danger = time[4], high = time[3], medium = time[2], low = time[1], bottom = time[0] },
                heartRateZone = new { high = Zone(0.85), medium = Zone(0.6), low = Zone(0.4), bottom = Zone(0.2) },
                workout,
                detail = rows.Select(x => new { time = x.Statusseconds, hr = x.Heartrate, watt = x.Watt / 10 }).ToList()
            };
        }
    }
}
