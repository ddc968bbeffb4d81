/*
 * Picks two entries from the home page's database menu by queuing the answer the action sheet will
 * take. One entry toasts the next log sequence and the other stores a resting heart rate of 72.
 */
using RentaVik.Host;
using RentaVik.Models.Exercise;
using RentaVik.ViewModels;
using Xunit;

namespace RentaVik.Tests.Rules
{
    public class DatabaseMenuTests
    {
        [Fact]
        public void ShowsTheNextLogSeqAndSetsTheStoredRestingHeartRate()
        {
            using var app = new TestApp();
            app.SignIn();
            // With 7 as the only stored LogSeq, the toast expected below is 8.
            App.Database.InsertExerciseDataAsync(new ExerciseData { LogSeq = 7 }).Wait();
            var home = Phone.Loop.Invoke(() => (MainPageViewModel)Phone.TopPage.BindingContext);
            int from;
            // The log position is taken now, so an earlier toast cannot match.
            lock (Phone.Log) from = Phone.Log.Length;

            Phone.Answers.Enqueue("顯示最新的LogSeq");
            Phone.Loop.Invoke(() => home.ShowDatabaseCtrlCmd.Execute(null));
            Phone.WaitFor(() => { lock (Phone.Log) return Phone.Log.ToString(from, Phone.Log.Length - from).Contains("[Toast] 8"); }, what: "the toast");

            Phone.Answers.Enqueue("將靜心率設成72");
            Phone.Loop.Invoke(() => home.ShowDatabaseCtrlCmd.Execute(null));
            // The member's stored value is polled, because the update lands after the command
            // returns.
            Phone.WaitFor(() => App.Database.GetMemberAsync().HrRest == 72, what: "resting heart rate 72");
        }
    }
}
