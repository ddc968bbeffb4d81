/*
 * Sends the app's HTTP requests to a training backend, a partner service and Strava, with one
 * method per endpoint; each returns the raw HttpResponseMessage for the caller to check and parse.
 * Every request method builds a new HttpClient with a 10- or 100-second timeout and attaches
 * credentials, either passed in or read from Xamarin.Essentials Preferences. It then joins a path
 * onto one of three base URLs and sends a JSON, multipart or empty body. Tokens are read from
 * Preferences at call time, so a token saved there is used by the next call. Nothing is kept
 * between calls except the last request's client and URI in two fields.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Media.Abstractions;
using RentaVik.Models.Exercise;
using RentaVik.Models.Fittvp;
using RentaVik.Models.jalteNex;
using RentaVik.Models.Member;
using RentaVik.Models.Schedule;
using Xamarin.Essentials;

namespace RentaVik.Services {
    /// <summary>
    /// Each request method stands alone: none calls another, and GetLanguage is the only shared
    /// helper, used only by ResetPasswordAsync_CY.
    /// </summary>
    public class AppService : IAppService {
        /// <summary>
        /// Replaced at the start of every request method, so after a call it holds the client built
        /// for the most recent request; its headers differ from method to method.
        /// </summary>
        public HttpClient _client;
        /// <summary>
        /// Overwritten by every method that builds a URI before sending, so it only reflects the
        /// last request; three methods pass their URI straight to GetAsync and leave it unchanged.
        /// </summary>
        Uri uri;

        /// <summary>
        /// BaseUrl, PartnerUrl and StravaUrl all read the same RENTAVIK_SERVER variable when the
        /// instance is created. When it is set, all three point at that one host; when it is unset,
        /// each falls back to its own default.
        /// </summary>
        string BaseUrl = Environment.GetEnvironmentVariable("RENTAVIK_SERVER") ?? "https://app.training-backend.example";
        string PartnerUrl = Environment.GetEnvironmentVariable("RENTAVIK_SERVER") ?? "https://api.jaltenex.plus";

        //===Accounts=== 
        public AppService() {
        }

        /// <summary>
        /// Sends the login item as JSON with no Authorization header, since the caller has no token
        /// yet at this point.
        /// </summary>
        public async Task<HttpResponseMessage> PostLoginAsync(LoginItem item) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            uri = new Uri(BaseUrl + "/api/v4/account/jaltenex");
            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            return await _client.PostAsync(uri, content);
        }
        /// <summary>
        /// Creates an account from the signup item; like login, it sends no Authorization header.
        /// </summary>
        public async Task<HttpResponseMessage> PostSignupAysnc(SignupItem item) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            uri = new Uri(BaseUrl + "/api/v4/account/jaltenex/create");
            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            return await _client.PostAsync(uri, content);
        }

        /// <summary>
        /// Sends the QR key in the query string with an empty body typed as JSON. The stored Token
        /// is the bearer, so the user must already be signed in on this device.
        /// </summary>
        public async Task<HttpResponseMessage> PostQRLoginAsync(string qrId) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/api/user/quickLogin?key=" + qrId);
            var content = new StringContent("", Encoding.UTF8, "application/json");
            return await _client.PostAsync(uri, content);
        }

        /// <summary>
        /// The email is appended straight onto the path rather than sent in the body, and no token
        /// is attached.
        /// </summary>
        public async Task<HttpResponseMessage> PostVertifyMailAysnc(string email) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            uri = new Uri(BaseUrl + "/api/account/SendVerifyCode/" + email);
            StringContent content = new StringContent("", Encoding.UTF8, "application/json");
            return await _client.PostAsync(uri, content);
        }

        /// <summary>
        /// Uses the token passed in instead of the stored Token, so a profile can be created with a
        /// token that has not been written to Preferences.
        /// </summary>
        public async Task<HttpResponseMessage> PostCreateProfileAysnc(CreateProfileModel item, string token) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", token);
            uri = new Uri(BaseUrl + "/api/v4/user/profile/create");
            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            return await _client.PostAsync(uri, content);
        }

        /// <summary>
        /// Reads the profile with the stored Token; the overload below does the same request with
        /// an explicit token.
        /// </summary>
        public async Task<HttpResponseMessage> GetMemberAysnc() {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/api/v4/user/profile");
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }

        /// <summary>
        /// Same endpoint as the parameterless overload; only the source of the bearer token
        /// differs.
        /// </summary>
        public async Task<HttpResponseMessage> GetMemberAysnc(string token) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            uri = new Uri(BaseUrl + "/api/v4/user/profile");
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }

        /// <summary>
        /// The update is sent with POST, not PUT, with the item serialized as JSON.
        /// </summary>
        public async Task<HttpResponseMessage> UpdateMemberAysnc(MemberUpdateItem item) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/api/v4/user/profile/update");
            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            return await _client.PostAsync(uri, content);
        }

        /// <summary>
        /// Fetches the signed-in user's lessons; the overall result depends only on the stored
        /// Token, since there are no parameters.
        /// </summary>
        public async Task<HttpResponseMessage> GetPurchasesAysnc() {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/api/v4/user/lessons");
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }

        /// <summary>
        /// Same lessons resource as GetPurchasesAysnc, with the extra coach segment on the path.
        /// </summary>
        public async Task<HttpResponseMessage> GetLessonsCoachAysnc() {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/api/v4/user/lessons/coach");
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }

        /// <summary>
        /// Builds the range into the path. Both dates keep only year, month and day, so the time of
        /// day in startDate and endDate never reaches the server.
        /// </summary>
        public async Task<HttpResponseMessage> GetAttendanceAysnc(string groupID, DateTime startDate, DateTime endDate) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Xamarin.Essentials.Preferences.Get("Token", ""));
            // The yyyy-MM-dd format specifiers are applied inside the interpolation, so a DateTime
            // that includes a time of day still yields a plain date segment.
            uri = new Uri(BaseUrl + $"/api/v1/user/attendance/{groupID}/{startDate:yyyy-MM-dd}/{endDate:yyyy-MM-dd}");
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }

        /// <summary>
        /// Takes the member ID from the object returned by App.Database.GetMemberAsync and sends
        /// hrRest in the path of a PUT with an empty body.
        /// </summary>
        public async Task<HttpResponseMessage> PutHrRestAysnc(int hrRest) {
            var item = App.Database.GetMemberAsync();
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", Xamarin.Essentials.Preferences.Get("Token", ""));
            // Both values are path segments, for example member ID M1 and hrRest 60 give
            // /api/user/update/M1/60.
            uri = new Uri(BaseUrl + $"/api/user/update/{item.MemberID}/{hrRest}");
            var content = new StringContent("", Encoding.UTF8, "application/json");
            return await _client.PutAsync(uri, content);
        }

        /// <summary>
        /// The device ID is appended as a path segment without any encoding.
        /// </summary>
        public async Task<HttpResponseMessage> GetScheduleTemplatesAysnc(string deviceID) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Xamarin.Essentials.Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/api/schedule/templates/" + deviceID);
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }

        /// <summary>
        /// Reads the app version from a path outside /api, but still attaches the stored Token.
        /// </summary>
        public async Task<HttpResponseMessage> GetApkVersion() {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Xamarin.Essentials.Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/rentavik/version");
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }

        /// <summary>
        /// Goes to PartnerUrl with no Authorization header; the version string forms the last path
        /// segment.
        /// </summary>
        public async Task<HttpResponseMessage> GetFirmwareVersion(string newVerStr) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            uri = new Uri(PartnerUrl + "/v2/firmware/check/" + newVerStr);
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }

        /// <summary>
        /// Same shape as GetFirmwareVersion, on the changelog path, for the same version string.
        /// </summary>
        public async Task<HttpResponseMessage> GetFirmwareLog(string newVerStr) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            uri = new Uri(PartnerUrl + "/v2/firmware/changelog/" + newVerStr);
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }

        //===Exercise===

        public async Task<HttpResponseMessage> PostExerciseAsync(List<ExerciseData> items) {
            // Exercise uploads use a 100-second timeout instead of 10, since the whole list is
            // sent as one JSON array.
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(100) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/api/Exercise/General");
            var content = new StringContent(JsonConvert.SerializeObject(items), Encoding.UTF8, "application/json");
            return await _client.PostAsync(uri, content);
        }
        /// <summary>
        /// Sends the same JSON array as PostExerciseAsync, with strength and percentile added to
        /// the query string, for example strength=A&amp;percentile=50.
        /// </summary>
        public async Task<HttpResponseMessage> PostExerciseTestAsync(List<ExerciseData> items, string strength, int percentile) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(100) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + $"/api/Exercise/Testing/V2?strength={strength}&percentile={percentile}");
            var content = new StringContent(JsonConvert.SerializeObject(items), Encoding.UTF8, "application/json");
            return await _client.PostAsync(uri, content);
        }
        /// <summary>
        /// Chooses one of four URL shapes from annotation and date, so neither may be null, since
        /// Equals is called on both.
        /// </summary>
        public async Task<HttpResponseMessage> GetExerciseLogAysnc(int page, string annotation, string date) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(100) };
            _client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", Xamarin.Essentials.Preferences.Get("Token", ""));
            // When annotation equals the localized All text, no annotation filter is sent. For
            // example, page 3 with All and an empty date gives /api/circuit/3.
            if (annotation.Equals(RentaVik.Resources.AppResources.All)) {
                // An empty date means no date filter. With annotation X and a non-empty date d,
                // the URL becomes /api/circuit/{page}?annotation=X&date=d.
                if (date.Equals("")) {
                    uri = new Uri(BaseUrl + "/api/circuit/" + page);
                } else {
                    uri = new Uri(BaseUrl + "/api/circuit/" + page + "?date=" + date);
                }
            } else {
                if (date.Equals("")) {
                    uri = new Uri(BaseUrl + "/api/circuit/" + page + "?annotation=" + annotation);
                } else {
                    uri = new Uri(BaseUrl + "/api/circuit/" + page + "?annotation=" + annotation + "&date=" + date);
                }
            }
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }
        /// <summary>
        /// Deletes one log by member ID and sequence number, both as path segments; this one keeps
        /// the 10-second timeout, unlike the other log calls.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteExerciseLogAysnc(string memberID, int logSeq) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + $"/api/circuit/delete/{memberID}/{logSeq}");
            HttpResponseMessage response = await _client.DeleteAsync(uri);
            return response;
        }
        /// <summary>
        /// The device=mobile query value is fixed, so every detail request asks for the mobile form
        /// of the log.
        /// </summary>
        public async Task<HttpResponseMessage> GetExerciseLogDetailAysnc(int logSeq) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(100) };
            _client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", Xamarin.Essentials.Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + $"/api/circuit/detail/{logSeq}?device=mobile");
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }
        /// <summary>
        /// Passes the URI straight to GetAsync, so the uri field keeps the previous request's
        /// value.
        /// </summary>
        public async Task<HttpResponseMessage> GetExerciseTestLogAysnc() {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(100) };
            _client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", Xamarin.Essentials.Preferences.Get("Token", ""));
            HttpResponseMessage response = await _client.GetAsync(new Uri(BaseUrl + "/api/machine/exerciseTest/log"));
            return response;
        }
        /// <summary>
        /// Like GetExerciseTestLogAysnc, it builds the URI inline, with logSeq as the last path
        /// segment.
        /// </summary>
        public async Task<HttpResponseMessage> GetExerciseTestDetailAysnc(int logSeq) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(100) };
            _client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", Xamarin.Essentials.Preferences.Get("Token", ""));
            HttpResponseMessage response = await _client.GetAsync(new Uri(BaseUrl + $"/api/machine/exerciseTest/detail/{logSeq}"));
            return response;
        }
        //===Schedule===
        public async Task<HttpResponseMessage> GetHCMachineAysnc(string groupID) {
            // Lists machines for a group, with the group ID appended to the path.
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/api/profile/machineList/" + groupID);
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }

        /// <summary>
        /// Uses GroupID and LogTime from the item as path segments. LogTime is turned into text by
        /// interpolation, so its string form decides the URL.
        /// </summary>
        public async Task<HttpResponseMessage> GetHCScheduleAysnc(ScheduleItem item) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + $"/api/v3/fittvp/get/{item.GroupID}/{item.LogTime}");
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }

        /// <summary>
        /// The whole EditFittvp object is sent as JSON; the server endpoint carries no ID in the
        /// path.
        /// </summary>
        public async Task<HttpResponseMessage> EditHCScheduleAysnc(EditFittvp editFittvp) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/api/v3/fittvp/edit");
            var content = new StringContent(JsonConvert.SerializeObject(editFittvp), Encoding.UTF8, "application/json");
            return await _client.PostAsync(uri, content);
        }

        /// <summary>
        /// The deletion is a POST, with the ID in the path and no body.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteHCScheduleAysnc(string fittvpID) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + $"/api/v3/fittvp/delete/{fittvpID}");
            // A null content argument sends the POST without a body.
            return await _client.PostAsync(uri, null);
        }

        /// <summary>
        /// Looks up groups by member ID given as a path segment.
        /// </summary>
        public async Task<HttpResponseMessage> GetGroupAysnc(string memberID) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/api/group/" + memberID);
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }

        /// <summary>
        /// Fetches the signed-in user's QR code; the user is identified only by the stored Token.
        /// </summary>
        public async Task<HttpResponseMessage> GetHCQRCodeAysnc() {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/api/v4/user/qrcode");
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }
        /// <summary>
        /// The status string goes in the query string, and the POST has no body.
        /// </summary>
        public async Task<HttpResponseMessage> PostHCQRCodeAysnc(string status) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/api/v4/employee/qrcode?status=" + status);
            HttpResponseMessage response = await _client.PostAsync(uri, null);
            return response;
        }

        /// <summary>
        /// Sends the scanned result as a multipart form field rather than JSON.
        /// </summary>
        public async Task<HttpResponseMessage> PostLessonsScanAysnc(string result) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", Xamarin.Essentials.Preferences.Get("Token", ""));
            // The single form part is named code and carries the scanned text as given.
            var multiContent = new MultipartFormDataContent {
                            { new StringContent(result), "code" }
                    };
            uri = new Uri(BaseUrl + "/api/v4/user/lessons/scan");
            return await _client.PostAsync(uri, multiContent);
        }

        /// <summary>
        /// Reads the cached lessons for the signed-in user.
        /// </summary>
        public async Task<HttpResponseMessage> GetLessonsCacheAysnc() {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", Xamarin.Essentials.Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/api/v4/user/lessons/cache");
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }

        /// <summary>
        /// Sets approval with the ApprovalData serialized as JSON.
        /// </summary>
        public async Task<HttpResponseMessage> PostLessonApprovalAysnc(ApprovalData data) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", Xamarin.Essentials.Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/api/v4/user/lessons/approval/set");
            var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
            return await _client.PostAsync(uri, content);
        }

        /// <summary>
        /// Takes the same ApprovalData as PostLessonApprovalAysnc, but posts to the cancel path.
        /// </summary>
        public async Task<HttpResponseMessage> CancelLessonApprovalAysnc(ApprovalData data) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", Xamarin.Essentials.Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/api/v4/user/lessons/approval/cancel");
            var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
            return await _client.PostAsync(uri, content);
        }

        /// <summary>
        /// The group ID forms the last path segment.
        /// </summary>
        public async Task<HttpResponseMessage> GetSensorsInfoAysnc(string groupId) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", Xamarin.Essentials.Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/api/v4/group/sensorInfos/" + groupId);
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }

        /// <summary>
        /// Changes the email with PUT and a JSON body, authorized by the stored Token.
        /// </summary>
        public async Task<HttpResponseMessage> PutEmailChangeAysnc(ChangeEmailModel item) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/api/account/ChangeEmail");
            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await _client.PutAsync(uri, content);
            return response;
        }

        /// <summary>
        /// Same pattern as PutEmailChangeAysnc, on the password path, with the password model as
        /// the body.
        /// </summary>
        public async Task<HttpResponseMessage> PutPasswordChangeAysnc(ChangePasswordModel item) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/api/account/ChangePassword");
            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await _client.PutAsync(uri, content);
            return response;
        }

        /// <summary>
        /// The bearer here is the stored RefreshToken, not Token, so a new token can be requested
        /// after the old one is no longer accepted.
        /// </summary>
        public async Task<HttpResponseMessage> GetNewToken() {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("RefreshToken", ""));
            uri = new Uri(BaseUrl + "/api/v4/account/refreshToken");
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }

        /// <summary>
        /// Sends no Authorization header, since the user cannot sign in.
        /// </summary>
        public async Task<HttpResponseMessage> PostPasswordForgotAsync(string email) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            uri = new Uri(BaseUrl + "/api/account/ForgotPassword");
            // The anonymous object serializes to a JSON object with a single Email property
            // holding the given address.
            String obj = JsonConvert.SerializeObject(new { Email = email });
            var content = new StringContent(obj, Encoding.UTF8, "application/json");
            return await _client.PostAsync(uri, content);
        }

        //===jalteNex===
        public async Task<HttpResponseMessage> GetNewToken_CY() {
            // Uses the custom Renew scheme with the stored RenewToken instead of Bearer, against
            // PartnerUrl.
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Renew", Preferences.Get("RenewToken", ""));
            uri = new Uri(PartnerUrl + "/v2/token");
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }

        /// <summary>
        /// Reads the profile from PartnerUrl with the stored Jwt, not the backend Token.
        /// </summary>
        public async Task<HttpResponseMessage> GetProfileAsync_CY() {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", Preferences.Get("Jwt", ""));
            uri = new Uri(PartnerUrl + "/v2/user/profile");
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }

        /// <summary>
        /// Same request as the parameterless overload, with a token passed in instead of the stored
        /// Jwt.
        /// </summary>
        public async Task<HttpResponseMessage> GetProfileAsync_CY(string token) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", token);
            uri = new Uri(PartnerUrl + "/v2/user/profile");
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }
        /// <summary>
        /// Posts to BaseUrl with a 100-second timeout; the fitness model is sent as JSON.
        /// </summary>
        public async Task<HttpResponseMessage> PostWorkoutAsync_FT(FitnessInputModel model) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(100) };
            _client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", Preferences.Get("Jwt", ""));
            // The vendor JWT goes out twice, once as the Bearer value and once in the jaltenex-jwt
            // header, even though the request goes to BaseUrl rather than the vendor host. Both
            // copies come from the same preference read, so they always match.
            _client.DefaultRequestHeaders.Add("jaltenex-jwt", Preferences.Get("Jwt", ""));
            uri = new Uri(BaseUrl + "/api/Exercise/Workout/fitness");
            var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            return await _client.PostAsync(uri, content);
        }
        /// <summary>
        /// Shares its endpoint, headers and timeout with the overload below; only the model type
        /// serialized as the body differs.
        /// </summary>
        public async Task<HttpResponseMessage> PostWorkoutAsync_TM(QuickStartTreadmillInputModel model) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(100) };
            _client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", Preferences.Get("Jwt", ""));
            _client.DefaultRequestHeaders.Add("jaltenex-jwt", Preferences.Get("Jwt", ""));
            uri = new Uri(BaseUrl + "/api/Exercise/Workout/treadmill");
            var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            return await _client.PostAsync(uri, content);
        }
        /// <summary>
        /// Program variant of the treadmill upload; it goes to the same path as the quick-start
        /// overload.
        /// </summary>
        public async Task<HttpResponseMessage> PostWorkoutAsync_TM(ProgramTreadmillInputModel model) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(100) };
            _client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", Preferences.Get("Jwt", ""));
            _client.DefaultRequestHeaders.Add("jaltenex-jwt", Preferences.Get("Jwt", ""));
            uri = new Uri(BaseUrl + "/api/Exercise/Workout/treadmill");
            var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            return await _client.PostAsync(uri, content);
        }

        /// <summary>
        /// Sends the QR ID as a path segment with GET, authorized by the Renew scheme rather than
        /// Bearer.
        /// </summary>
        public async Task<HttpResponseMessage> PostQRLoginAsync_CY(string qrId) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Renew", Preferences.Get("RenewToken", ""));
            uri = new Uri(PartnerUrl + "/v2/qr/login/" + qrId);
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }

        /// <summary>
        /// Authorizes with HTTP Basic built from the item's account and password, plus a fixed
        /// Secret header, and sends the reset request as GET.
        /// </summary>
        public async Task<HttpResponseMessage> ResetPasswordAsync_CY(LoginItem item) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            // Joins the two fields with a colon before encoding, for example account a and
            // password b give a:b, which base64 turns into YTpi.
            var authValue = item.Account + ":" + item.Password;
            string base64String = Convert.ToBase64String(Encoding.UTF8.GetBytes(authValue));
            _client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Basic", base64String);
            _client.DefaultRequestHeaders.Add("Secret", "<JALTENEX_SECRET>");
            // The hl query value comes from GetLanguage, so the server gets tw, cn or en based on
            // the current culture.
            uri = new Uri(PartnerUrl + "/v2/user/reset?hl=" + GetLanguage());
            HttpResponseMessage response = await _client.GetAsync(uri);
            return response;
        }

        //===Google===
        public async Task<HttpResponseMessage> PostGoogleLoginAsync(GoogleToken item) {
            // Sends the Google token item as JSON with no Authorization header.
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            uri = new Uri(BaseUrl + "/api/v4/account/jaltenex/google");
            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            return await _client.PostAsync(uri, content);
        }

        //===Facebook===
        public async Task<HttpResponseMessage> PostFacebookLoginAsync(FacebookToken item) {
            // Sends the Facebook token item as JSON. This path has no jaltenex segment, unlike the
            // Google and Apple paths.
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            uri = new Uri(BaseUrl + "/api/v4/account/facebook");
            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            return await _client.PostAsync(uri, content);
        }

        //===Apple===
        public async Task<HttpResponseMessage> PostAppleLoginAsync(string id, string email, string id_token) {
            // Unlike the other sign-in methods, this one builds the JSON body by hand instead of
            // serializing an object.
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            uri = new Uri(BaseUrl + "/api/v4/account/jaltenex/apple");
            // The body has the three keys id, email and id_token, with the arguments placed
            // between the quotes as given.
            var content = new StringContent("{ \"id\": \"" + id + "\", \"email\": \"" + email + "\", \"id_token\": \"" + id_token + "\"}", Encoding.UTF8, "application/json");
            return await _client.PostAsync(uri, content);
        }

        //===Re-SignUp===
        public async Task<HttpResponseMessage> PostReSignupAsync(ReSignupItem item) {
            // Adds an email to the signed-in account, identified by the stored Token.
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/api/v4/account/jaltenex/addemail");
            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            return await _client.PostAsync(uri, content);
        }

        //===MigrateAccount===
        public async Task<HttpResponseMessage> PostMigrateAsync(LoginItem item) {
            // Sends the login item as JSON along with the stored Token, so both the current
            // session and the given credentials reach the link endpoint.
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("Token", ""));
            uri = new Uri(BaseUrl + "/api/v4/account/jaltenex/link");
            var content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            return await _client.PostAsync(uri, content);
        }

        //===Strava===
        string StravaUrl = Environment.GetEnvironmentVariable("RENTAVIK_SERVER") ?? "https://www.strava.com";

        /// <summary>
        /// Exchanges a Strava authorization code for tokens. The code and client credentials go in
        /// the query string, and the POST has no body.
        /// </summary>
        public async Task<HttpResponseMessage> PostStravaToken(string code) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            // The code is concatenated as given, and grant_type is fixed to authorization_code for
            // this exchange.
            uri = new Uri(StravaUrl + "/oauth/token?code=" + code +
                "&client_id=<STRAVA_CLIENT_ID>" +
                "&client_secret=<STRAVA_CLIENT_SECRET>" +
                "&grant_type=authorization_code");
            HttpResponseMessage response = await _client.PostAsync(uri, null);
            return response;
        }

        /// <summary>
        /// Posts a refresh_token grant with the stored Strava_Refresh value and no body. It uses
        /// the /api/v3 path, while PostStravaToken uses /oauth/token.
        /// </summary>
        public async Task<HttpResponseMessage> RefreshStravaToken() {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            uri = new Uri(
                StravaUrl + "/api/v3/oauth/token?client_id=<STRAVA_CLIENT_ID>" + 
                "&client_secret=<STRAVA_CLIENT_SECRET>" + 
                "&grant_type=refresh_token" +
                "&refresh_token=" + Preferences.Get("Strava_Refresh", "")
                );
            HttpResponseMessage response = await _client.PostAsync(uri, null);
            return response;
        }

        /// <summary>
        /// Creates a Strava activity by putting every field in the query string and sending no
        /// body, authorized by the stored Strava_Token.
        /// </summary>
        public async Task<HttpResponseMessage> PostWorkoutAsync_Strava(DateTime start_date_local, int elapsed_time, int distance) {
            _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };
            _client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", Preferences.Get("Strava_Token", ""));

            // The name, type, sport_type and description are fixed, and trainer and commute are
            // always false; only the start time, elapsed time and distance vary.
            uri = new Uri(
                StravaUrl + "/api/v3/activities?"
                + String.Format("name=T-SoX&type=Workout&sport_type=Workout&start_date_local={0}&elapsed_time={1}&description=運動資料&distance={2}&", start_date_local, elapsed_time, distance)
                + "trainer=false&commute=false");
            HttpResponseMessage response = await _client.PostAsync(uri, null);
            return response;
        }

        /// <summary>
        /// Maps the current culture name to one of three codes for the hl query value.
        /// </summary>
        string GetLanguage() {
            String lang;
            // Exact matches on the three Traditional Chinese names give tw; for example zh-TW
            // returns tw.
            if (System.Globalization.CultureInfo.CurrentCulture.Name.Equals("zh-Hant") ||
                System.Globalization.CultureInfo.CurrentCulture.Name.Equals("zh-TW") ||
                System.Globalization.CultureInfo.CurrentCulture.Name.Equals("zh-CHT")) {
                lang = "tw";
            } else if (System.Globalization.CultureInfo.CurrentCulture.Name.Contains("zh")) {
                lang = "cn";
            } else {
                lang = "en";
            }
            return lang;
        }
    }
}
