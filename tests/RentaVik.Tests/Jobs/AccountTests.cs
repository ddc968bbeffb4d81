/*
 * Account scenarios run end to end. Each test starts a TestApp and drives the app through Phone
 * taps, typing and queued dialog answers. It then checks the result on the server's Store, in
 * Preferences or SecureStorage, or in the local App.Database. Phone.WaitFor polls a condition,
 * with a description of what is awaited, so each step that depends on the app's asynchronous work
 * waits instead of sleeping. ConsoleLog.Mark and Since limit a search to output printed after a
 * point, which keeps an earlier toast from satisfying a later check. Answers must be queued before
 * the tap that opens the dialog they answer.
 */
using RentaVik.Host;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace RentaVik.Tests.Jobs
{
    public class AccountTests
    {
        /// <summary>
        /// Type name of the page on top, read on the app's loop through Phone.Loop.Invoke. It is
        /// null while no page is shown, so a comparison with a page name is simply false then.
        /// </summary>
        static string Top => Phone.Loop.Invoke(() => Phone.TopPage?.GetType().Name);

        [Fact]
        public void SignInWithEmailAndPasswordShowsTheSignedInHome()
        {
            using var app = new TestApp();
            // SignIn with no arguments uses the seeded member. The name check reads the locally
            // stored member, and a renew token must have been saved alongside it.
            app.SignIn();
            Assert.Equal("Member Tsai", App.Database.GetMemberAsync().Name);
            Assert.False(string.IsNullOrEmpty(Preferences.Get("RenewToken", "")));
            Assert.Contains("Smart exercise", Phone.Screen);
        }

        [Fact]
        public void SignInWithGoogleOrFacebookReachesTheSameResult()
        {
            using var app = new TestApp();
            // The two provider buttons are tried in turn from the signed-out home. Each reaches
            // the new member's profile page, and Back returns home so the next round starts from
            // the same screen.
            foreach (var provider in new[] { "icon F1A0", "icon F39E" })
            {
                Phone.WaitForText("Quick start");
                Phone.Tap("icon F0C9");
                Phone.WaitForText("icon F007");
                Phone.Tap("icon F007");
                Phone.WaitForText(provider);
                Phone.Tap(provider);
                Phone.WaitFor(() => Top == "MemberUpdatePage", 20, "the new member's profile page");
                Phone.Back();
                Phone.WaitFor(() => Top == "MainPage", what: "home");
            }
            // Both providers must end on one server account: each social link key carries its
            // provider prefix, and every link maps to that account's Id.
            var account = app.Server.Store.Find("social@rentavik.test");
            Assert.Contains("google:", string.Join(" ", app.Server.Store.SocialLinks.Keys));
            Assert.Contains("facebook:", string.Join(" ", app.Server.Store.SocialLinks.Keys));
            Assert.All(app.Server.Store.SocialLinks.Values, id => Assert.Equal(account.Id, id));
        }

        [Fact]
        public void WrongPasswordIsRefusedWithTheAppsMessage()
        {
            using var app = new TestApp();
            // Marking the console first lets the wait below match only the toast printed for this
            // attempt.
            var mark = ConsoleLog.Mark();
            SignInExtensions.TypeSignIn("member@rentavik.test", "Wrong1234");
            Phone.WaitFor(() => ConsoleLog.Since(mark).Contains("[Toast] Incorrect account or password."), what: "the refusal");
            Assert.Equal("", Preferences.Get("Token", ""));
            Assert.Contains("<sample@email.com: member@rentavik.test>", Phone.Screen);
        }

        [Fact]
        public void FirstSignInAsksForTheFieldAndTheChoiceBrandsHome()
        {
            using var app = new TestApp();
            SignInExtensions.TypeSignIn("member@rentavik.test", "Member1234");
            Phone.WaitFor(() => Top == "FieldPage", 20, "the field page");
            // A venue the person declines is not kept.
            var mark = ConsoleLog.Mark();
            // Queued before the tap, so the confirmation that the venue tap opens takes Cancel,
            // which the log records as '-> Cancel'.
            Phone.Answers.Enqueue("Cancel");
            Phone.Tap("示範場域二");
            Phone.WaitFor(() => ConsoleLog.Since(mark).Contains("-> Cancel"), what: "the declined venue");
            Assert.Equal("", Preferences.Get("FieldID", ""));
            // No answer is queued this time, and the wait expects home showing this venue's title,
            // with FieldID 000601 stored.
            Phone.Tap("示範場域一");
            Phone.WaitFor(() => Top == "MainPage" && Phone.Render().Contains("示範場域一"), 20, "home with the field's title");
            Assert.Equal("000601", Preferences.Get("FieldID", ""));
            Phone.Tap("icon F0C9");
            // Once a venue is chosen, the drawer is expected to offer the Sensor entry.
            Phone.WaitForText("Sensor");
        }

        [Fact]
        public void SignUpRefusesAMismatchedConfirmAndCreatesTheAccount()
        {
            using var app = new TestApp();
            Phone.WaitForText("Quick start");
            Phone.Tap("icon F0C9");
            Phone.WaitForText("icon F007");
            Phone.Tap("icon F007");
            Phone.WaitForText("No account yet? Sign up");
            Phone.Tap("No account yet? Sign up");
            Phone.WaitFor(() => Top == "SignupPage", what: "the sign-up page");
            // Entries are addressed by their placeholder text. The confirm differs by one trailing
            // digit, so the app must refuse before any account is created.
            Phone.Type("sample@email.com", "fresh@rentavik.test");
            Phone.Type("Enter your password", "Fresh1234");
            Phone.Type("Enter the password again", "Fresh12345");
            var mark = ConsoleLog.Mark();
            Phone.Tap("Sign up");
            Phone.WaitFor(() => ConsoleLog.Since(mark).Contains("The passwords do not match."), what: "the refusal");
            // Checked on the server store: after the refusal no account exists for the address.
            Assert.Null(app.Server.Store.Find("fresh@rentavik.test"));

            // Only the confirm is retyped; the other two entries keep their values, and this time
            // the account is created with the given password.
            Phone.Type("Enter the password again", "Fresh1234");
            Phone.Tap("Sign up");
            Phone.WaitFor(() => Top == "MainPage", what: "home after signing up");
            Assert.True(app.Server.Store.Find("fresh@rentavik.test").CheckPassword("Fresh1234"));
        }

        [Fact]
        public void FirstSignInWithoutProfileCreatesItOnTheMemberPage()
        {
            using var app = new TestApp();
            // This account has no profile, so sign-in stops on the profile page, and no Token is
            // saved until the profile is.
            SignInExtensions.TypeSignIn("newbie@rentavik.test", "Newbie1234");
            Phone.WaitFor(() => Top == "MemberUpdatePage", 20, "the profile page");
            Assert.Equal("", Preferences.Get("Token", ""));
            Phone.Type("Name", "Newbie Lee");
            Phone.Type("Height (cm)", "168");
            Phone.Type("Weight (kg)", "61");
            Phone.Tap("Save");
            // Either screen counts as signed in: the venue prompt, or home showing the member
            // content.
            Phone.WaitFor(() => Top == "FieldPage" || (Top == "MainPage" && Phone.Render().Contains("Smart exercise")), 20, "the signed-in app");
            Assert.Equal("Newbie Lee", app.Server.Store.Find("newbie@rentavik.test").Profile.Name);
            // The saved values must reach both the server profile and the locally stored member.
            Assert.Equal(168, App.Database.GetMemberAsync().Height);
            Assert.False(string.IsNullOrEmpty(Preferences.Get("Token", "")));
        }

        [Fact]
        public void RestartResumesTheSession()
        {
            using var app = new TestApp();
            app.SignIn();
            // A second Launch on the same TestApp must resume from the stored session and show the
            // member's drawer without signing in again.
            app.Launch();
            Phone.WaitFor(() => Phone.Render().Contains("Smart exercise"), 20, "the signed-in home");
            Phone.Tap("icon F0C9");
            Phone.WaitForText("Member Tsai");
            Assert.Contains("Exercise log", Phone.Screen);

            // The first start after an update asks for the venue again.
            Preferences.Set("VersionCode", "0.9");
            app.Launch();
            Phone.WaitFor(() => Top == "FieldPage", 20, "the field page");
        }

        [Fact]
        public void EditTheProfileFromTheMemberShortcut()
        {
            using var app = new TestApp();
            app.SignIn();
            Phone.Tap("icon F0C9");
            Phone.WaitForText("Member profile");
            Phone.Tap("Member profile");
            Phone.WaitFor(() => Top == "MemberUpdatePage", what: "the profile page");
            Phone.WaitForText("<Name: Member Tsai>");
            Phone.Type("Name", "Member Tsai-Wang");
            // The other gender, chosen as the platform's picker does.
            var gender = TestApp.Find<Picker>(p => p.Title == "Gender");
            var otherGender = 1 - App.Database.GetMemberAsync().Gender;
            Phone.Loop.Invoke(() => gender.SelectedIndex = otherGender);
            Phone.Tap("Save");
            // The name is awaited first on the server and then in the local database. The gender
            // is checked only after the local name has changed.
            Phone.WaitFor(() => app.Server.Store.Find("member@rentavik.test").Profile.Name == "Member Tsai-Wang", what: "the server's profile");
            Phone.WaitFor(() => App.Database.GetMemberAsync().Name == "Member Tsai-Wang", what: "the stored member");
            Assert.Equal(otherGender, App.Database.GetMemberAsync().Gender);
        }

        /// <summary>
        /// Shared set-up for the photo tests: the camera image is put in place before sign-in, then
        /// the profile is opened from the Member profile shortcut. Returns the member's server Id,
        /// the key the uploads are stored under.
        /// </summary>
        static string OpenTheProfileWithACameraImage(TestApp app)
        {
            QrImage.ShowToCamera("photo");
            app.SignIn();
            Phone.Tap("icon F0C9");
            Phone.WaitForText("Member profile");
            Phone.Tap("Member profile");
            Phone.WaitFor(() => Top == "MemberUpdatePage", what: "the profile page");
            return app.Server.Store.Find("member@rentavik.test").Id;
        }

        [Fact]
        public void ChangeTheProfilePhoto()
        {
            using var app = new TestApp();
            var id = OpenTheProfileWithACameraImage(app);
            // The queued answer picks the item from the menu the tap opens. The upload is proved
            // by a headshot stored under the member's Id.
            Phone.Answers.Enqueue("Change profile photo");
            Phone.Tap("icon menu");
            Phone.WaitFor(() => app.Server.Store.Headshots.ContainsKey(id), what: "the uploaded photo");
        }

        [Fact]
        public void UploadAFacePhotoFromTheCamera()
        {
            using var app = new TestApp();
            var id = OpenTheProfileWithACameraImage(app);
            // Two answers, in the order the dialogs appear: the menu item first, then the photo
            // source.
            Phone.Answers.Enqueue("Upload face recognition photo");
            Phone.Answers.Enqueue("Take a photo");
            Phone.Tap("icon menu");
            // The Upload button is shown once the photo is taken. The face photo then lands in
            // Store.Faces under the member's Id.
            Phone.WaitForText("[Upload]");
            Phone.Tap("Upload");
            Phone.WaitFor(() => app.Server.Store.Faces.ContainsKey(id), what: "the uploaded face photo");
        }

        [Fact]
        public void LinkAnOldAccountThroughTheMigrateDialog()
        {
            using var app = new TestApp();
            // This account is offered a link to a previous account right after sign-in.
            app.SignIn("legacy@rentavik.test", "Legacy1234");
            Phone.WaitForText("Link your previous account");
            Phone.Tap("Link account");
            // Phone.Type doubles as the condition: the wait retries typing until the dialog's
            // entry exists.
            Phone.WaitFor(() => Phone.Type("sample@email.com", "B123456789"), what: "the migrate dialog");
            Phone.Type("Enter your password", "Vendor1234");
            Phone.Tap("Link account");
            // A renew token marks a finished link. The legacy account is then flagged as migrated
            // and carries the typed ID number.
            Phone.WaitFor(() => Preferences.Get("RenewToken", "") != "", what: "the renew token");
            var legacy = app.Server.Store.Find("legacy@rentavik.test");
            Assert.True(legacy.Migrated);
            Assert.Equal("B123456789", legacy.IdNumber);
            // The linked password is kept in secure storage only.
            Phone.WaitFor(() => SecureStorage.GetAsync("Password").Result == "Vendor1234", what: "the linked password");
            Assert.False(Preferences.ContainsKey("Password"));
        }

        [Fact]
        public void AddAnEmailThroughTheMigrateDialog()
        {
            using var app = new TestApp();
            app.SignIn("legacy@rentavik.test", "Legacy1234");
            Phone.WaitForText("Link your previous account");
            Phone.Tap("Link account");
            Phone.WaitFor(() => Phone.Type("sample@email.com", "kao@rentavik.test"), what: "the migrate dialog");
            Phone.Type("Enter your password", "Legacy1234");
            var mark = ConsoleLog.Mark();
            Phone.Tap("Link account");
            // The typed address is no previous account, so the link fails, and the wait matches
            // only the message printed after the mark.
            Phone.WaitFor(() => ConsoleLog.Since(mark).Contains("Wrong account or password"), what: "the failed link");
            // A failed link keeps no password; the sign-up sends the one the member signed in with.
            Assert.False(Preferences.ContainsKey("Password"));
            // The add-email dialog asks only for a new password and its confirm. The address used
            // is the one typed in the link dialog.
            Phone.Tap("No account yet? Sign up");
            Phone.WaitFor(() => Phone.Type("At least 8 characters with letters and a number", "Kao12345"), what: "the add-email dialog");
            Phone.Type("Enter the password again", "Kao12345");
            Phone.Tap("Send");
            // Sending signs the member out, so an empty Token marks completion. The new address is
            // then an account with id RV000007 and the new password.
            Phone.WaitFor(() => Preferences.Get("Token", "") == "", what: "the sign-out that follows");
            var account = app.Server.Store.Find("kao@rentavik.test");
            Assert.Equal("RV000007", account.Id);
            Assert.True(account.CheckPassword("Kao12345"));
        }

        [Fact]
        public void ResetAForgottenPasswordFromTheSignInDialog()
        {
            using var app = new TestApp();
            Phone.WaitForText("Quick start");
            Phone.Tap("icon F0C9");
            Phone.WaitForText("icon F007");
            Phone.Tap("icon F007");
            Phone.WaitForText("Forgot password?");
            Phone.Tap("Forgot password?");
            Phone.WaitFor(() => Phone.Type("At least 8 characters with letters and a number", "Renewed123"), what: "the reset dialog");
            Phone.Type("sample@email.com", "member@rentavik.test");
            Phone.Tap("Reset password");
            Phone.WaitFor(() => app.Server.Store.Find("member@rentavik.test").CheckPassword("Renewed123"), what: "the new password");
            // Buttons render in brackets, so the dialog has closed once the bracketed Reset
            // password is gone. The sign-in screen then takes the new password.
            Phone.WaitFor(() => !Phone.Render().Contains("[Reset password]"), what: "the dialog to close");
            Phone.Type("sample@email.com", "member@rentavik.test");
            Phone.Type("Enter your password", "Renewed123");
            Phone.Tap("Sign in");
            // As on this account's first sign-in, the field page follows.
            Phone.WaitFor(() => Top == "FieldPage", 20, "the signed-in app");
        }

        [Fact]
        public void ScanAQrLoginCodeOfEitherHost()
        {
            using var app = new TestApp();
            app.SignIn();
            var member = app.Server.Store.Find("member@rentavik.test").Id;
            // The camera is shown a login link whose code query holds WEB42. Scanning must tie
            // that code to the signed-in member in Store.QuickLogins.
            QrImage.ShowToCamera("https://app.ixvotia.example/login?code=WEB42");
            Phone.Tap("icon F464");
            Phone.WaitFor(() => app.Server.Store.QuickLogins.TryGetValue("WEB42", out var id) && id == member, 20, "the web QR login");
            Phone.WaitFor(() => Top == "MainPage", what: "home");

            // A second host, with the code in the page name, is accepted the same way.
            QrImage.ShowToCamera("https://www.jaltenex.plus/qr/KIOSK7.html");
            Phone.Tap("icon F464");
            Phone.WaitFor(() => app.Server.Store.QuickLogins.TryGetValue("KIOSK7", out var id) && id == member, 20, "the vendor QR login");
        }

        [Fact]
        public void ACoachScansAMembersLessonCode()
        {
            using var app = new TestApp();
            var store = app.Server.Store;
            // A lesson purchase at venue 000601 and a member code mapped to RV000005 are seeded
            // before the coach signs in. The store is locked while the code map is written.
            store.AddPurchase("member@rentavik.test", new Server.Purchase { GroupId = "000601", MenuName = "Spin", MenuType = 1 });
            lock (store) { store.MemberCodes["LESSON1"] = "RV000005"; }
            app.SignIn("coach@rentavik.test", "Coach1234");
            // The scanned text is the RVM: prefix followed by the member code. The check-in is
            // confirmed by the toast and by the member's entry in LessonCache.
            QrImage.ShowToCamera("RVM:LESSON1");
            var mark = ConsoleLog.Mark();
            Phone.Tap("icon F464");
            Phone.WaitFor(() => ConsoleLog.Since(mark).Contains("[Toast] Sent."), 20, "the check-in");
            Assert.True(store.LessonCache.ContainsKey("RV000005"));
        }

        [Fact]
        public void LogOutFromTheAvatar()
        {
            using var app = new TestApp();
            app.SignIn();
            Phone.Tap("icon F0C9");
            Phone.WaitForText("Member Tsai");
            // The sign-out button is found by its binding to the page's SignCmd and clicked on the
            // app's loop. The test then expects no Token and no local member.
            Phone.Loop.Invoke(() => TestApp.Find<Button>(b => b.Command == ((ViewModels.MainPageViewModel)Phone.TopPage.BindingContext).SignCmd).SendClicked());
            Phone.WaitForText("Not signed in");
            Assert.Equal("", Preferences.Get("Token", ""));
            Assert.Null(App.Database.GetMemberAsync());
        }
    }
}
