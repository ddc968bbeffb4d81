/*
 * Signs in as a coach, opens the attendance page and checks the date range shown after each
 * quick-range button. Expected ranges are worked out from today: month from its first to its last
 * day, and week from Sunday to Saturday.
 */
using System;
using RentaVik.Host;
using RentaVik.Views;
using Xunit;

namespace RentaVik.Tests.Rules
{
    public class AttendanceRangeTests
    {
        static void Range(DateTime from, DateTime to) =>
            Phone.WaitForText($"<date: {from:yyyy-MM-dd}>\n  結束\n  <date: {to:yyyy-MM-dd}>");

        [Fact]
        public void QuickRangesCoverTheMonthTheWeekFromSundayAndTheDayAndStepByThem()
        {
            using var app = new TestApp();
            app.SignIn("coach@rentavik.test", "Coach1234");
            app.OpenShortcut("Attendance");
            Phone.WaitFor(() => Phone.TopPage is AttendancePage, what: "the attendance page");
            var today = DateTime.Today;
            var month = new DateTime(today.Year, today.Month, 1);
            // Sunday is 0 in DayOfWeek, so on a Wednesday (3) this goes back three days.
            var sunday = today.AddDays(-(int)today.DayOfWeek);
            Range(month, month.AddMonths(1).AddDays(-1));

            Phone.Tap("本周");
            Range(sunday, sunday.AddDays(6));
            Phone.Tap("上一周");
            Range(sunday.AddDays(-7), sunday.AddDays(-1));

            Phone.Tap("本日");
            Range(today, today);
            Phone.Tap("下一日");
            Range(today.AddDays(1), today.AddDays(1));

            // Pressing 本月 after stepping a week resets to the current month. 上一月 then runs from
            // the first of last month to the day before this month's first.
            Phone.Tap("下一周");
            Phone.Tap("本月");
            Phone.Tap("上一月");
            Range(month.AddMonths(-1), month.AddDays(-1));
        }
    }
}
