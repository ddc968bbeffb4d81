using RentaVik.Host;

namespace RentaVik.Tests
{
    /// <summary>
    /// Signs in through the screen as a person does: Home menu, the avatar, LoginDialog, e-mail and password, Sign in;
    /// on the first sign-in the field page asks for a venue and "個人使用" (personal use) is chosen. Returns when the
    /// home shows the signed-in tiles and its token refresh has ended.
    /// </summary>
    public static class SignInExtensions
    {
        /// <summary>Home menu, avatar, LoginDialog, e-mail and password, Sign in; what follows depends on the account.</summary>
        public static void TypeSignIn(string email, string password)
        {
            Phone.WaitForText("Quick start");
            Phone.Tap("icon F0C9");
            Phone.WaitForText("icon F007");
            Phone.Tap("icon F007");
            Phone.WaitFor(() => Phone.Type("sample@email.com", email), what: "the sign-in dialog");
            Phone.Type("Enter your password", password);
            Phone.Tap("Sign in");
        }

        public static void SignIn(this TestApp app, string email = "member@rentavik.test", string password = "Member1234")
        {
            var mark = ConsoleLog.Mark();
            TypeSignIn(email, password);
            Phone.WaitFor(() => Phone.TopPage?.GetType().Name == "FieldPage" || SignedInHome(), 20, "the signed-in home or the field page");
            if (Phone.Loop.Invoke(() => Phone.TopPage.GetType().Name == "FieldPage"))
            {
                Phone.Tap("個人使用");
                Phone.WaitFor(SignedInHome, 20, "the signed-in home");
            }
            // The token refresh that the home starts with has finished when every loading shown is hidden again.
            Phone.WaitFor(() => Count(ConsoleLog.Since(mark), "[Loading] ") == 2 * Count(ConsoleLog.Since(mark), "[Loading] hidden"), 20, "the loading to end");
        }

        static int Count(string text, string part) => (text.Length - text.Replace(part, "").Length) / part.Length;

        static bool SignedInHome() => Phone.TopPage?.GetType().Name == "MainPage" && Phone.Render().Contains("Smart exercise");
    }
}
