using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using RentaVik.Host;
using RentaVik.Models.Fittvp;
using RentaVik.Models.Schedule;
using RentaVik.Services;

namespace RentaVik.Tests
{
    /// <summary>
    /// The signed-in member's group schedule: opened from Home as a person does, and planned or read on the
    /// backend stand-in through the app's own service calls.
    /// </summary>
    public static class GroupSchedule
    {
        public const string Group = "000601";

        /// <summary>Home menu, "Select a group", the group at that place of the action sheet (1-based); waits for the day's list.</summary>
        public static void Open(int place = 1)
        {
            Phone.Tap("icon F0C9");
            Phone.WaitForText("Select a group");
            if (place > 1)
            {
                Phone.Answers.Enqueue($"{place}. " + (place == 2 ? "示範場域二" : "示範場域三"));
            }
            Phone.Tap("Select a group");
            Phone.WaitFor(() => Phone.TopPage?.GetType().Name == "HCSchedulePage"
                && (Phone.Render().Contains("No schedules for this day") || Phone.Render().Contains("Target time")), what: "the group schedule");
        }

        /// <summary>Plans machines (meter id, METs), in this order, on a day of the group; 300 s at level 20 each.</summary>
        public static void Plan(DateTime day, params (int Meter, double Mets)[] items)
        {
            var data = items.Select((x, i) => new Fittvp
            {
                Order = (byte)i,
                DeviceType = x.Meter,
                TargetSeconds = "300",
                Mets = x.Mets.ToString(),
                Program = x.Meter == 0xd2 ? "[{\"second\":0,\"speed\":20,\"incline\":20}]" : "[{\"second\":0,\"resistance_level\":20}]"
            }).ToList();
            new AppService().EditHCScheduleAysnc(new EditFittvp { GroupId = Group, EventTime = day, Data = data }).GetAwaiter().GetResult().EnsureSuccessStatusCode();
        }

        /// <summary>The group's planned rows of a day, by order.</summary>
        public static List<Fittvp> Day(DateTime day)
        {
            var response = new AppService().GetHCScheduleAysnc(new ScheduleItem { GroupID = Group, LogTime = day.ToString("yyyy-MM-dd") }).GetAwaiter().GetResult();
            return JsonConvert.DeserializeObject<List<Fittvp>>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
        }

        /// <summary>Waits until the day's planned rows on the backend meet the condition.</summary>
        public static List<Fittvp> WaitForDay(DateTime day, Func<List<Fittvp>, bool> condition)
        {
            for (var until = DateTime.UtcNow.AddSeconds(10); ; Thread.Sleep(100))
            {
                var rows = Day(day);
                if (condition(rows) || DateTime.UtcNow > until)
                {
                    return rows;
                }
            }
        }
    }
}
