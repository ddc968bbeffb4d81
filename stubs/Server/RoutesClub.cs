// Stand-in backend: groups (venues), schedules, templates, sensors, purchases and lessons, check-in
// QR codes and attendance, answered from the in-memory store; the QR images are really encoded.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using QRCoder;

namespace RentaVik.Server
{
    internal static class RoutesClub
    {
        static readonly int[] DeviceTypes = { 0x00, 0x40, 0x20, 0xE6, 0xD2 };

        sealed class EditBody
        {
            [JsonPropertyName("group_id")] public string GroupId { get; set; }
            [JsonPropertyName("event_time")] public DateTime EventTime { get; set; }
            [JsonPropertyName("data")] public List<Fittvp> Data { get; set; }
        }

        public static void Map(WebApplication app, Store s)
        {
            // G1: the member's groups.
            app.MapGet("/api/group/{memberID}", (HttpContext ctx, string memberID) =>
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
                        return Web.Error(403, "Not your groups");
                    }
                    return Results.Json(s.GroupsOf(a.Id).Select(g => new { groupID = g.GroupID, groupName = g.GroupName, ip = g.Ip }).ToList());
                }
            });

            // G2: the day's schedule of the caller in a group; the group may be empty ("get//date").
            app.MapGet("/api/v3/fittvp/get/{**rest}", (HttpContext ctx) =>
            {
                var rest = ctx.Request.Path.Value.Substring("/api/v3/fittvp/get/".Length);
                int slash = rest.LastIndexOf('/');
                string group = slash < 0 ? "" : rest.Substring(0, slash), date = rest.Substring(slash + 1);
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    if (!DateTime.TryParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                    {
                        return Web.Error(400, "Invalid date");
                    }
                    return Results.Json(s.Fittvps.TryGetValue($"{a.Id}|{group}|{date}", out var list) ? list.OrderBy(f => f.Order).ToList() : new List<Fittvp>());
                }
            });

            // G3: upsert the listed rows of (caller, group, day); an empty id makes a new row.
            app.MapPost("/api/v3/fittvp/edit", async (HttpContext ctx) =>
            {
                var body = Web.Body<EditBody>(await Web.Text(ctx));
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    if (body?.Data == null || body.Data.Any(f => !Valid(f)))
                    {
                        return Web.Error(400, "Invalid schedule");
                    }
                    var key = $"{a.Id}|{body.GroupId ?? ""}|{body.EventTime:yyyy-MM-dd}";
                    if (!s.Fittvps.TryGetValue(key, out var list))
                    {
                        s.Fittvps[key] = list = new List<Fittvp>();
                    }
                    foreach (var f in body.Data)
                    {
                        if (string.IsNullOrEmpty(f.FittvpId))
                        {
                            f.FittvpId = Guid.NewGuid().ToString();
                        }
                        else if (s.Fittvps.Any(x => x.Key != key && x.Value.Any(y => y.FittvpId == f.FittvpId)))
                        {
                            return Web.Error(409, "Schedule id used on another day");
                        }
                        list.RemoveAll(x => x.FittvpId == f.FittvpId);
                        list.Add(f);
                    }
                    return Results.Json(list.OrderBy(f => f.Order).ToList());
                }
            });

            // G4: delete one row of the caller.
            app.MapPost("/api/v3/fittvp/delete/{fittvpID}", (HttpContext ctx, string fittvpID) =>
            {
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    var list = s.Fittvps.Where(x => x.Key.StartsWith(a.Id + "|")).Select(x => x.Value).FirstOrDefault(l => l.Any(f => f.FittvpId == fittvpID));
                    if (list == null)
                    {
                        return Web.Error(404, "No such schedule");
                    }
                    list.RemoveAll(f => f.FittvpId == fittvpID);
                    return Web.Ok();
                }
            });

            // G5: program templates of a device type (decimal DeviceID & 0xff).
            app.MapGet("/api/schedule/templates/{deviceType:int}", (HttpContext ctx, int deviceType) =>
            {
                lock (s)
                {
                    if (s.User(ctx) == null)
                    {
                        return Web.Unauthorized();
                    }
                    return Results.Json(s.Templates.Where(t => t.DeviceTypes.Contains(deviceType)).Select(t => new { id = t.Id, name = t.Name, program = t.Program }).ToList());
                }
            });

            // G7: the sensors of a venue; the id may be empty (trailing '/').
            app.MapGet("/api/v4/group/sensorInfos/{groupId?}", (HttpContext ctx, string groupId) =>
            {
                lock (s)
                {
                    if (s.User(ctx) == null)
                    {
                        return Web.Unauthorized();
                    }
                    return Results.Json(groupId != null && s.Sensors.TryGetValue(groupId, out var list) ? list : new List<JsonElement>());
                }
            });

            // L1: the caller's purchases, oldest first (the app reverses them).
            app.MapGet("/api/v4/user/lessons", (HttpContext ctx) =>
            {
                lock (s)
                {
                    var a = s.User(ctx);
                    return a == null ? Web.Unauthorized() : Results.Json(s.Purchases.Where(p => p.MemberId == a.Id).OrderBy(p => p.OrderTime).ToList());
                }
            });

            // L2: the coach's orders grouped by menu, oldest first.
            app.MapGet("/api/v4/user/lessons/coach", (HttpContext ctx) =>
            {
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    if (!a.HasRole("Coach"))
                    {
                        return Web.Error(403, "Coaches only");
                    }
                    var lessons = s.Purchases.Where(p => p.CoachId == a.Id).OrderBy(p => p.OrderTime).GroupBy(p => (p.GroupId, p.MenuId)).Select(g => new
                    {
                        group_id = g.Key.GroupId,
                        group_name = g.First().GroupName,
                        menu_id = g.Key.MenuId,
                        menu_name = g.First().MenuName,
                        menu_type = g.First().MenuType,
                        count = g.Count(),
                        details = g.Select(p => new
                        {
                            order_id = p.OrderId,
                            order_time = p.OrderTime,
                            referrer_id = p.ReferrerId,
                            coach_id = p.CoachId,
                            member_id = p.MemberId,
                            member_name = s.Accounts.TryGetValue(p.MemberId, out var m) ? m.Profile?.Name ?? "" : "",
                            start_date = p.StartDate,
                            end_date = p.EndDate,
                            weeks = p.Weeks,
                            time_period = p.TimePeriod,
                            usage_limit = p.UsageLimit,
                            approval = p.Approval
                        }).ToList()
                    }).ToList();
                    return Results.Json(lessons);
                }
            });

            // L3: the caller's lessons waiting for the caller's approval (made by a coach's scan).
            app.MapGet("/api/v4/user/lessons/cache", (HttpContext ctx) =>
            {
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    var pending = s.LessonCache.TryGetValue(a.Id, out var ids) ? ids : new HashSet<string>();
                    return Results.Json(s.Purchases.Where(p => p.MemberId == a.Id && pending.Contains(p.OrderId)).OrderBy(p => p.OrderTime).ToList());
                }
            });

            // L4: a coach scans a member's check-in QR code (multipart field "code").
            app.MapPost("/api/v4/user/lessons/scan", async (HttpContext ctx) =>
            {
                var code = ctx.Request.HasFormContentType ? (await ctx.Request.ReadFormAsync())["code"].ToString() : "";
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    if (!code.StartsWith("RVM:") || !s.MemberCodes.TryGetValue(code.Substring(4), out var memberId))
                    {
                        return Web.Error(400, "Unknown code");
                    }
                    if (!a.HasRole("Coach"))
                    {
                        return Web.Error(403, "Coaches only");
                    }
                    var now = DateTime.Now;
                    var orders = s.Purchases.Where(p => p.MemberId == memberId
                        && (p.CoachId == a.Id || (string.IsNullOrEmpty(p.CoachId) && s.Groups.TryGetValue(p.GroupId ?? "", out var g) && g.Members.Contains(a.Id)))
                        && (p.StartDate == DateTime.MinValue || p.StartDate <= now) && (p.EndDate == DateTime.MinValue || now <= p.EndDate.Date.AddDays(1))
                        && (p.UsageLimit == 0 || p.Approval.Count < p.UsageLimit)).ToList();
                    if (orders.Count == 0)
                    {
                        return Web.Error(400, "No lesson to check in");
                    }
                    if (!s.LessonCache.TryGetValue(memberId, out var pending))
                    {
                        s.LessonCache[memberId] = pending = new HashSet<string>();
                    }
                    pending.UnionWith(orders.Select(p => p.OrderId));
                    return Web.Ok();
                }
            });

            // L5: the member approves a pending lesson; usage_limit 0 means unlimited.
            app.MapPost("/api/v4/user/lessons/approval/set", async (HttpContext ctx) =>
            {
                var b = await Web.Body(ctx);
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    var orderId = b.Str("order_id");
                    var p = s.Purchases.FirstOrDefault(x => x.OrderId == orderId && x.MemberId == a.Id);
                    if (b.Str("member_id") != a.Id || p == null || !s.LessonCache.TryGetValue(a.Id, out var pending) || !pending.Contains(orderId))
                    {
                        return Web.Error(400, "No lesson waiting for approval");
                    }
                    if (p.UsageLimit > 0 && p.Approval.Count >= p.UsageLimit)
                    {
                        return Web.Error(400, "Usage limit reached");
                    }
                    DateTime when;
                    try
                    {
                        when = b.Str("date_time") != null ? DateTime.Parse(b.Str("date_time"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : DateTime.UtcNow;
                    }
                    catch (FormatException)
                    {
                        return Web.Error(400, "Invalid date_time");
                    }
                    p.Approval.Add(new Approval { Id = Store.Code(8), Completion = when });
                    pending.Remove(orderId);
                    return Web.Ok();
                }
            });

            // L6: cancel an approval by id.
            app.MapPost("/api/v4/user/lessons/approval/cancel", async (HttpContext ctx) =>
            {
                var b = await Web.Body(ctx);
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    var p = s.Purchases.FirstOrDefault(x => x.OrderId == b.Str("order_id") && x.MemberId == a.Id);
                    if (p == null || p.Approval.RemoveAll(x => x.Id == b.Str("id")) == 0)
                    {
                        return Web.Error(404, "No such approval");
                    }
                    return Web.Ok();
                }
            });

            // L7: the caller's clock-ins/outs in a group between two days.
            app.MapGet("/api/v1/user/attendance/{groupID}/{from}/{to}", (HttpContext ctx, string groupID, string from, string to) =>
            {
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    if (!DateTime.TryParseExact(from, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var start)
                        || !DateTime.TryParseExact(to, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var end))
                    {
                        return Web.Error(400, "Invalid date");
                    }
                    return Results.Json(s.Attendance.Where(x => x.MemberId == a.Id && x.GroupId == groupID && x.At.Date >= start && x.At.Date <= end).OrderBy(x => x.At)
                        .Select(x => new { date = x.At.ToString("yyyy-MM-dd"), time = x.At.ToString("HH:mm:ss"), status = x.Status }).ToList());
                }
            });

            // Q1: the member's check-in QR code (base64 PNG in JSON) and points per venue.
            app.MapGet("/api/v4/user/qrcode", (HttpContext ctx) =>
            {
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    var code = s.MemberCodes.FirstOrDefault(x => x.Value == a.Id).Key;
                    if (code == null)
                    {
                        s.MemberCodes[code = Store.Code(8)] = a.Id;
                    }
                    var points = s.GroupsOf(a.Id).Select(g => new
                    {
                        venue_name = g.GroupName,
                        points = s.Purchases.Where(p => p.MemberId == a.Id && p.GroupId == g.GroupID).Sum(p => p.Approval.Count)
                    }).ToList();
                    return Results.Json(new { points, image = Png("RVM:" + code), employee = a.HasRole("Employee") || a.HasRole("Coach") });
                }
            });

            // Q2: clock in/out; records attendance in the employee's groups and answers the duty QR code
            // as raw base64 text.
            app.MapPost("/api/v4/employee/qrcode", (HttpContext ctx, string status) =>
            {
                lock (s)
                {
                    var a = s.User(ctx);
                    if (a == null)
                    {
                        return Web.Unauthorized();
                    }
                    if (!a.HasRole("Employee") && !a.HasRole("Coach"))
                    {
                        return Web.Error(403, "Employees only");
                    }
                    int code = status == "ONDUTY" ? 0 : status == "OFFDUTY" ? 1 : -1;
                    if (code < 0)
                    {
                        return Web.Error(400, "Invalid status");
                    }
                    var now = DateTime.Now;
                    foreach (var g in s.GroupsOf(a.Id))
                    {
                        s.Attendance.Add(new AttendanceEntry(a.Id, g.GroupID, now, code));
                    }
                    return Results.Text(Png($"RVD:{status}:{a.Id}:{now:yyyyMMddHHmmss}"), "text/plain");
                }
            });
        }

        static bool Valid(Fittvp f)
        {
            if (!DeviceTypes.Contains(f.DeviceType) || !int.TryParse(f.TargetSeconds, out _) || string.IsNullOrEmpty(f.Program))
            {
                return false;
            }
            try
            {
                using var doc = JsonDocument.Parse(f.Program);
                return doc.RootElement.ValueKind == JsonValueKind.Array && doc.RootElement.GetArrayLength() > 0;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        static string Png(string text)
        {
            using var generator = new QRCodeGenerator();
            using var data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.M);
            return Convert.ToBase64String(new PngByteQRCode(data).GetGraphic(8));
        }
    }
}
