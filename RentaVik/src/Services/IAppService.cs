/*
 * Declares the asynchronous contract for the app's server calls. Every member returns a Task of
 * the raw HttpResponseMessage, so callers check status codes and parse bodies themselves rather
 * than receiving typed results. GetMemberAysnc and GetProfileAsync_CY each come in two overloads,
 * one with an explicit token and one without. The no-token form can only send a credential that
 * the implementation supplies on its own. Members for the second API set and for Strava are
 * grouped into their own regions.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using RentaVik.Models.Member;

namespace RentaVik.Services
{
    public interface IAppService
    {
        Task<HttpResponseMessage> PostLoginAsync(LoginItem item);
        Task<HttpResponseMessage> PostSignupAysnc(SignupItem item);
        Task<HttpResponseMessage> PostQRLoginAsync(string qrId);
        Task<HttpResponseMessage> PostVertifyMailAysnc(string email);
        /// <summary>
        /// The token is a parameter here, so a caller can create a profile with a token it has just
        /// received rather than one the implementation holds.
        /// </summary>
        Task<HttpResponseMessage> PostCreateProfileAysnc(CreateProfileModel item, string token);
        Task<HttpResponseMessage> GetMemberAysnc();
        /// <summary>
        /// Same call as the parameterless overload, but with a caller-supplied token.
        /// </summary>
        Task<HttpResponseMessage> GetMemberAysnc(string token);
        Task<HttpResponseMessage> UpdateMemberAysnc(MemberUpdateItem item);
        Task<HttpResponseMessage> GetPurchasesAysnc();
        Task<HttpResponseMessage> GetLessonsCoachAysnc();
        /// <summary>
        /// Attendance is requested for one group over a start and end date range.
        /// </summary>
        Task<HttpResponseMessage> GetAttendanceAysnc(string groupID, DateTime startDate, DateTime endDate);
        Task<HttpResponseMessage> PutHrRestAysnc(int hrRest);
        Task<HttpResponseMessage> GetScheduleTemplatesAysnc(string deviceID);
        Task<HttpResponseMessage> GetApkVersion();
        Task<HttpResponseMessage> GetFirmwareVersion(string newVerStr);
        Task<HttpResponseMessage> GetFirmwareLog(string newVerStr);
        Task<HttpResponseMessage> PostExerciseAsync(System.Collections.Generic.List<Models.Exercise.ExerciseData> items);
        /// <summary>
        /// Sends test results as well as the exercise list: a strength label and an integer
        /// percentile.
        /// </summary>
        Task<HttpResponseMessage> PostExerciseTestAsync(System.Collections.Generic.List<Models.Exercise.ExerciseData> items, string strength, int percentile);
        Task<HttpResponseMessage> GetExerciseLogAysnc(int page, string annotation, string date);
        /// <summary>
        /// Deletion names both the member and the log sequence, whereas the detail lookup below
        /// needs only the sequence number.
        /// </summary>
        Task<HttpResponseMessage> DeleteExerciseLogAysnc(string memberID, int logSeq);
        Task<HttpResponseMessage> GetExerciseLogDetailAysnc(int logSeq);
        Task<HttpResponseMessage> GetExerciseTestLogAysnc();
        Task<HttpResponseMessage> GetExerciseTestDetailAysnc(int logSeq);
        Task<HttpResponseMessage> GetHCMachineAysnc(string groupID);
        Task<HttpResponseMessage> GetHCScheduleAysnc(Models.Schedule.ScheduleItem item);
        Task<HttpResponseMessage> EditHCScheduleAysnc(Models.Fittvp.EditFittvp editFittvp);
        Task<HttpResponseMessage> DeleteHCScheduleAysnc(string fittvpID);
        Task<HttpResponseMessage> GetGroupAysnc(string memberID);
        Task<HttpResponseMessage> GetHCQRCodeAysnc();
        Task<HttpResponseMessage> PostHCQRCodeAysnc(string status);
        Task<HttpResponseMessage> PostLessonsScanAysnc(string result);
        Task<HttpResponseMessage> GetLessonsCacheAysnc();
        Task<HttpResponseMessage> PostLessonApprovalAysnc(ApprovalData data);
        Task<HttpResponseMessage> CancelLessonApprovalAysnc(ApprovalData data);
        Task<HttpResponseMessage> GetSensorsInfoAysnc(string groupId);
        Task<HttpResponseMessage> PutEmailChangeAysnc(ChangeEmailModel item);
        Task<HttpResponseMessage> PutPasswordChangeAysnc(ChangePasswordModel item);
        /// <summary>
        /// This API set and the region below each have their own new-token call.
        /// </summary>
        Task<HttpResponseMessage> GetNewToken();
        Task<HttpResponseMessage> PostPasswordForgotAsync(string email);
        Task<HttpResponseMessage> PostGoogleLoginAsync(GoogleToken item);
        Task<HttpResponseMessage> PostFacebookLoginAsync(FacebookToken item);
        Task<HttpResponseMessage> PostAppleLoginAsync(string id, string email, string id_token);
        Task<HttpResponseMessage> PostReSignupAsync(ReSignupItem item);
        Task<HttpResponseMessage> PostMigrateAsync(LoginItem item);

        #region LanteVio API
        Task<HttpResponseMessage> GetNewToken_CY();
        Task<HttpResponseMessage> GetProfileAsync_CY();
        Task<HttpResponseMessage> GetProfileAsync_CY(string token);
        Task<HttpResponseMessage> PostWorkoutAsync_FT(Models.jalteNex.FitnessInputModel model);
        Task<HttpResponseMessage> PostWorkoutAsync_TM(Models.jalteNex.QuickStartTreadmillInputModel model);
        /// <summary>
        /// Both treadmill uploads share one name and differ only by the input model type passed in.
        /// </summary>
        Task<HttpResponseMessage> PostWorkoutAsync_TM(Models.jalteNex.ProgramTreadmillInputModel model);
        Task<HttpResponseMessage> PostQRLoginAsync_CY(string qrId);
        Task<HttpResponseMessage> ResetPasswordAsync_CY(LoginItem item);
        #endregion

        #region Strava API
        Task<HttpResponseMessage> PostStravaToken(string code);
        /// <summary>
        /// Takes no arguments, so the token being refreshed is never passed in by the caller.
        /// </summary>
        Task<HttpResponseMessage> RefreshStravaToken();
        /// <summary>
        /// A workout is posted from just a local start time, elapsed time and distance.
        /// </summary>
        Task<HttpResponseMessage> PostWorkoutAsync_Strava(DateTime start_date_local, int elapsed_time, int distance);
        #endregion
    }
}
