using RentaVik.Host;
using Xamarin.Essentials;
using Xunit;

namespace RentaVik.Tests.Jobs
{
    public class AccountTests
    {
        [Fact]
        public void SignInWithEmailAndPasswordShowsTheSignedInHome()
        {
            using var app = new TestApp();
            app.SignIn();
            Assert.Equal("Member Tsai", App.Database.GetMemberAsync().Name);
            Assert.False(string.IsNullOrEmpty(Preferences.Get("RenewToken", "")));
            Assert.Contains("Smart exercise", Phone.Screen);
        }
    }
}
