/*
 * Opens app pages, dialogs and view-model methods directly, through the Prism container and the
 * home view model. Navigate and ShowDialog resolve the Prism services and call them on the UI
 * loop. Each test seeds data or signs in and triggers one path. It then checks the screen, the
 * local database, the notification center or a fresh login against the test server.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Plugin.LocalNotification;
using Prism.Navigation;
using Prism.Services.Dialogs;
using RentaVik.Dialogs.Views;
using RentaVik.Host;
using RentaVik.Models.Exercise;
using RentaVik.Models.Member;
using RentaVik.Services;
using RentaVik.TabbedPages.Views;
using RentaVik.ViewModels;
using RentaVik.Views;
using Xamarin.Forms;
using Xunit;

namespace RentaVik.Tests.Jobs
{
    /// <summary>Parts of the app that nothing in its code reaches, run as their callers would call them.</summary>
    public class UncalledPartsTests
    {
        static void Navigate(TestApp app, string uri, INavigationParameters parameters = null)
        {
            // Navigation starts on the UI loop while the test thread blocks on its result; a
            // failed navigation fails the test, with its exception text as the message.
            var result = Phone.Loop.Invoke(() => app.App.Container.Resolve<INavigationService>().NavigateAsync(uri, parameters)).GetAwaiter().GetResult();
            Assert.True(result.Success, result.Exception?.ToString());
        }

        static void ShowDialog(TestApp app, string name, IDialogParameters parameters) =>
            Phone.Loop.Invoke(() => app.App.Container.Resolve<IDialogService>().ShowDialog(name, parameters, null));

        [Fact]
        public void HealthTabsOpenOnBloodPressureAndSwitchTabs()
        {
            using var app = new TestApp();
            Phone.WaitForText("Quick start");
            Navigate(app, "JalrorixPage");
            Phone.WaitFor(() => Phone.TopPage is JalrorixBPPage, what: "the blood pressure tab");
            // The blood pressure page's parent is the tabbed page, whose seven children are
            // counted; 132 must appear on two separate lines.
            var tabs = Phone.Loop.Invoke(() => (TabbedPage)Phone.TopPage.Parent);
            Assert.Equal(7, Phone.Loop.Invoke(() => tabs.Children.Count));
            Assert.Equal(2, Phone.Screen.Split('\n').Count(l => l.Trim() == "132"));

            // Switching CurrentPage to the second child must render that tab's welcome text.
            Phone.Loop.Invoke(() => tabs.CurrentPage = tabs.Children[1]);
            Phone.WaitForText("Welcome to 血糖!");
        }

        [Fact]
        public void ExerciseSummaryShowsTheTotalsOfTheGivenLog()
        {
            using var app = new TestApp();
            Phone.WaitForText("Quick start");
            App.Database.InsertExerciseDataAsync(new ExerciseData { LogSeq = 5, Statusseconds = 60, Heartrate = 100, Distance = 300 }).Wait();
            App.Database.InsertExerciseDataAsync(new ExerciseData { LogSeq = 5, Statusseconds = 125, Heartrate = 120, Distance = 640, Calories = 30 }).Wait();
            // The LogSeq 6 row checks that the summary ignores other logs, since its time,
            // distance and rate would change every total.
            App.Database.InsertExerciseDataAsync(new ExerciseData { LogSeq = 6, Statusseconds = 900, Heartrate = 60, Distance = 9000 }).Wait();

            Navigate(app, "ExerciseSummaryPage", new NavigationParameters { { "LogSeq", 5 } });
            Phone.WaitForText("平均心率");
            var screen = Phone.Screen;
            // For LogSeq 5 the summary shows the larger time, 125 seconds as 02:05, and the larger
            // distance, 640. Its 110 bpm is the mean of 100 and 120.
            Assert.Contains("02:05", screen);
            Assert.Contains("640 m", screen);
            Assert.Contains("30 kcal", screen);
            Assert.Contains("110 bpm", screen);

            Phone.Back();
            Phone.WaitFor(() => Phone.TopPage is MainPage, what: "the home page");
        }

        /// <summary>
        /// Home casts the top page's binding context, so it only works while MainPage is on top.
        /// </summary>
        static MainPageViewModel Home() => Phone.Loop.Invoke(() => (MainPageViewModel)Phone.TopPage.BindingContext);

        [Fact]
        public void DatabaseMenuDeletesAllExerciseData()
        {
            using var app = new TestApp();
            Phone.WaitForText("Quick start");
            App.Database.InsertExerciseDataAsync(new ExerciseData { LogSeq = 1, Statusseconds = 1 }).Wait();
            App.Database.InsertExerciseDataAsync(new ExerciseData { LogSeq = 2, Statusseconds = 1 }).Wait();

            // The queued answer selects the menu option; -1 from GetLastestExLogSeq means no
            // exercise rows are left.
            Phone.Answers.Enqueue("刪除ExerciseData全部資料");
            Phone.Loop.Invoke(() => Home().ShowDatabaseCtrlCmd.Execute(null));
            Phone.WaitFor(() => App.Database.GetLastestExLogSeq() == -1, what: "the exercise data deleted");
        }

        [Fact]
        public void DailyReminderIsScheduledOnceAtTheGivenTime()
        {
            using var app = new TestApp();
            Phone.WaitForText("Quick start");
            var at = DateTime.Today.AddDays(1).AddHours(7);
            // Scheduling twice checks that the second call replaces the first: one notification
            // with id 100 remains, at the later time, repeating daily.
            Home().SetNotification(at.AddHours(-1));
            Home().SetNotification(at);

            var reminder = Assert.Single(NotificationCenter.Current.Scheduled, n => n.NotificationId == 100);
            Assert.Equal(at, reminder.Schedule.NotifyTime);
            Assert.Equal(NotificationRepeat.Daily, reminder.Schedule.RepeatType);
            Assert.Equal("運動通知", reminder.Title);
        }

        [Fact]
        public void AccountDialogChangesThePassword()
        {
            using var app = new TestApp();
            app.SignIn();
            ShowDialog(app, "AccountSeDialog", new DialogParameters { { "isCPW", true } });
            // Phone.Type is polled until the current-password field exists; isCPW set to true
            // opens the password form, which has no Send code button.
            Phone.WaitFor(() => Phone.Type("Enter your current password", "Member1234"), what: "the account dialog");
            Assert.DoesNotContain("Send code", Phone.Screen);
            Phone.Type("At least 8 characters with letters and a number", "newpass99");
            Phone.Type("Enter the password again", "newpass99");
            Phone.Tap("Change password");
            Phone.WaitFor(() => TestApp.Find<AccountSeDialog>() == null, what: "the dialog to close");

            // A fresh login with the new password against the test server shows that the change
            // was stored.
            var login = new AppService().PostLoginAsync(new LoginItem { Account = "member@rentavik.test", Password = "newpass99" });
            Assert.True(login.GetAwaiter().GetResult().IsSuccessStatusCode);
        }

        [Fact]
        public void AccountDialogChangesTheEmailWithTheMailedCode()
        {
            using var app = new TestApp();
            app.SignIn();
            // Empty parameters open the email form instead, which has no Change password button.
            ShowDialog(app, "AccountSeDialog", new DialogParameters());
            Phone.WaitFor(() => Phone.Type("sample@email.com", "moved@rentavik.test"), what: "the account dialog");
            Assert.DoesNotContain("Change password", Phone.Screen);
            Phone.Tap("Send code");
            var mail = new Regex(@"to moved@rentavik\.test: Verification code: Your verification code is (\d{6})");
            // The mailed code is read from Phone.Log under its lock, and the last match is taken,
            // so the newest code is used if more than one was sent.
            Phone.WaitFor(() => { lock (Phone.Log) return mail.IsMatch(Phone.Log.ToString()); }, what: "the code mail");
            string code;
            lock (Phone.Log) code = mail.Matches(Phone.Log.ToString()).Last().Groups[1].Value;
            Phone.Type("Enter the verification code", code);
            Phone.Tap("Change email");
            Phone.WaitFor(() => TestApp.Find<AccountSeDialog>() == null, what: "the dialog to close");

            var login = new AppService().PostLoginAsync(new LoginItem { Account = "moved@rentavik.test", Password = "Member1234" });
            Assert.True(login.GetAwaiter().GetResult().IsSuccessStatusCode);
        }

        [Fact]
        public void PartnerUploadSendsABikeSessionWithItsSamples()
        {
            using var app = new TestApp();
            app.SignIn();
            // The sample count passed to Rows, 30, must reappear as the length of sampling_data in
            // the posted body.
            var (kind, kept) = PartnerUpload.Post(app, PartnerUpload.Rows(0x0305, "QuickStart", 30));

            Assert.Equal("fitness", kind);
            Assert.Equal(5, (int)kept["meter_id"]);
            Assert.Equal("RV000005", (string)kept["member_id"]);
            Assert.Equal(30, ((JArray)kept["workout_data"]["sampling"]["sampling_data"]).Count);
            Assert.Equal(90, (int)kept["workout_data"]["high_intensity_target_rpm"]);
            Assert.Equal(0.09, (double)kept["workout_data"]["distance_in_km"], 3);
        }
    }
}
