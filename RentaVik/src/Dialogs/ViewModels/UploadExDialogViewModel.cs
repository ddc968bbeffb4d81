/*
 * Uploads locally stored exercise sessions, one logSeq at a time, while showing progress in a
 * dialog, and closes the dialog with "countLeft", the number of sessions not uploaded.
 * OnDialogOpened supplies the logSeq list and loads the member, the constructor queues the upload
 * loop on the main thread, and CancelCommand sets a flag that the loop checks before each session.
 * For each session the loop checks the network, the cancel flag and a token refresh. It then posts
 * the rows as a test or as a plain exercise and deletes them from local storage only after a
 * successful response.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using RentaVik.Consts;
using RentaVik.Helpers;
using RentaVik.Models.Exercise;
using RentaVik.Models.jalteNex;
using RentaVik.Models.Machine;
using RentaVik.Models.Member;
using RentaVik.Resources;
using RentaVik.Services;
using RentaVik.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RentaVik.Dialogs.ViewModels
{


    public class UploadExDialogViewModel : ViewModelBase, IDialogAware
    {
        private IAppService _appService;
        private Member member;

        /// <summary>
        /// Starts the upload and wires cancel. The queued loop reads logSeqList and member, which
        /// OnDialogOpened assigns, so it relies on the dialog having been opened by the time the
        /// queued work runs.
        /// </summary>
        public UploadExDialogViewModel(
            INavigationService navigationService,
            IAppService appService) : base(navigationService)
        {
            _appService = appService;
            // Posting the work to the main thread keeps the constructor from blocking. The
            // progress properties and dialogs it touches are UI-bound.
            Device.BeginInvokeOnMainThread(async () => {
                await UploadExDatas();
            });
            
            // Cancel does not stop a post already in flight. The flag is only read at the top of
            // the next iteration, so the current session finishes first. The loading overlay shown
            // here is hidden when the loop closes the dialog.
            CancelCommand = new DelegateCommand(() =>
            {
                Available = false;
                UserDialogs.Instance.ShowLoading(AppResources.CancelingInfo);
                isCanceled = true;
            });
        }

        /// <summary>
        /// Walks logSeqList in order. Each index i is processed only after i-1 succeeded, was
        /// empty, or was skipped. Every exit path hides the loading overlay and raises RequestClose
        /// exactly once with countLeft.
        /// </summary>
        private async Task UploadExDatas()
        {
            try
            {
                for (int i = 0; i < logSeqList.Count; i++)
                {
                    // With no internet, the loop stops before touching session i, so i and all
                    // later sessions count as left. For example, with 5 sessions, stopping at i =
                    // 2 reports 3.
                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        UserDialogs.Instance.HideLoading();
                        var dt = new DialogParameters();
                        dt.Add("countLeft", logSeqList.Count - i);
                        RequestClose?.Invoke(dt);
                        break;
                    }

                    // The cancel flag is set by CancelCommand. Checking it here, between sessions,
                    // keeps a half-sent session from being reported as done.
                    if (isCanceled)
                    {
                        UserDialogs.Instance.HideLoading();
                        var dt = new DialogParameters();
                        dt.Add("countLeft", logSeqList.Count - i);
                        RequestClose?.Invoke(dt);
                        break;
                    }

                  
                    // The token is refreshed before every post, not once, so a long upload keeps a
                    // valid token. Any result other than NONE ends the run with the same countLeft
                    // rule as above.
                    if (await CommonHelper.RefreshTokenAsync(
                        _appService) != Consts.CommonConsts.ERROR_TPYE.NONE)
                    {
                        UserDialogs.Instance.HideLoading();
                        var dt = new DialogParameters();
                        dt.Add("countLeft", logSeqList.Count - i);
                        RequestClose?.Invoke(dt);
                        break;
                    }

                    // Loads every stored row of this session. Later steps rely on it holding at
                    // least one row, which the empty check below ensures.
                    var Exdatas = App.Database.
                        GetExerciseDatasAsync(logSeqList[i]);

                    // An empty session has nothing to send. Progress still advances and nothing
                    // is deleted; an empty last entry closes the dialog with countLeft 0.
                    if (Exdatas.Count == 0)
                    {
                        ProgressText = $"{AppResources.Progress}({i + 1}/{logSeqList.Count})";
                        Progress = (double)(i + 1) / logSeqList.Count;
                        if (i + 1 == logSeqList.Count)
                        {
                            UserDialogs.Instance.HideLoading();
                            var dt = new DialogParameters();
                            dt.Add("countLeft", 0);
                            RequestClose?.Invoke(dt);
                        }
                        continue;
                    }


                    // If no row has a target time (the largest Targetseconds is 0), every row gets
                    // the largest Statusseconds as its target. For example, statuses 10, 20 and 30
                    // give Targetseconds 30 on all rows.
                    if (Exdatas.OrderByDescending(
                        x => x.Targetseconds).Take(1).
                        FirstOrDefault().Targetseconds == 0)
                    {
                        var TargetSeconds = Exdatas.OrderByDescending(
                        x => x.Statusseconds).Take(1).
                        FirstOrDefault().Statusseconds;

                        foreach (var x in Exdatas)
                        {
                            x.Targetseconds = TargetSeconds;
                        }
                    }



                    HttpResponseMessage response;
                    // A nonzero RPE on any row marks the session as a test. It is sent with
                    // computed VO2Max, interval and score; otherwise it goes as a plain exercise.
                    if (Exdatas.OrderByDescending(
                        x => x.RPE).Take(1).FirstOrDefault().RPE != 0)
                    {
                        // HrMax comes from preferences and defaults to 0 if never stored. The
                        // member's weight and resting heart rate feed the calculations.
                        var VO2Max = App.Database.CountVO2Max(
                            logSeqList[i], Preferences.Get("HrMax",0), member.Weight);
                        var Interval = App.Database.CountIntervalWatt(
                            logSeqList[i], Preferences.Get("HrMax", 0), member.HrRest);
                        // The second argument is 220 minus the stored HrMax. For example, an HrMax
                        // of 190 passes 30.
                        var Score = App.Database.CountScore(
                            VO2Max, 220 - Preferences.Get("HrMax", 0), member.Gender);

                        // Every row carries the same session-level VO2Max and resting heart rate
                        // into the test post.
                        foreach (var x in Exdatas)
                        {
                            x.VO2Max = VO2Max;
                            x.HRRest = member.HrRest;
                        }


                        response = await _appService.
                            PostExerciseTestAsync(Exdatas,Interval,Score);
                    }

                    else
                    { 
                        response = await _appService.
                            PostExerciseAsync(Exdatas);
                    }

                    // Progress is a 0–1 fraction. For example, after the 2nd of 4 sessions it is
                    // 0.5 and the text shows (2/4).
                    if (response.IsSuccessStatusCode)
                    {
                        ProgressText = $"{AppResources.Progress}({i + 1}/{logSeqList.Count})";
                        Progress = (double)(i + 1) / logSeqList.Count;


                        // Local rows are deleted only after the server accepted them. A failed or
                        // interrupted post leaves the session stored.
                        await App.Database.DeleteExerciseDatasByLogSeqAsync(
                            logSeqList[i]);

                        // Only the last session closes the dialog on success. Earlier ones fall
                        // through to the next iteration.
                        if (i + 1 == logSeqList.Count)
                        {
                            UserDialogs.Instance.HideLoading();
                            var dt = new DialogParameters();
                            dt.Add("countLeft", 0);
                            RequestClose?.Invoke(dt);
                        }
                    }

                    else
                    {
                        // On a non-success response the upload stops, reporting the current
                        // session and those after it as left, so they stay for a later attempt.
                        UserDialogs.Instance.Toast(AppResources.FailUpload);
                        UserDialogs.Instance.HideLoading();
                        var dt = new DialogParameters();
                        dt.Add("countLeft", logSeqList.Count - i);
                        RequestClose?.Invoke(dt);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception closes the dialog with the sessions still stored as countLeft; they
                // were never deleted, so they stay in local storage for a later attempt.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert($"{e}");
                var dt = new DialogParameters();
                // The count is recomputed from storage rather than from i. Sessions already
                // uploaded and deleted, or stored empty, are not counted.
                dt.Add("countLeft", logSeqList.Count(x => App.Database.GetExerciseDatasAsync(x).Count > 0));
                RequestClose?.Invoke(dt);
            }
        }

        /// <summary>
        /// Raised with DialogParameters holding "countLeft" to close the dialog and hand the result
        /// back to the caller.
        /// </summary>
        public event Action<IDialogParameters> RequestClose;

        /// <summary>
        /// Builds a workout payload from one session's rows and posts it. The payload is a
        /// treadmill one when the low byte of the first row's DeviceID equals DeviceID.TM,
        /// otherwise a fitness one. The datas list must not be empty: datas[0] and the Average/Max
        /// calls need at least one row.
        /// </summary>
        private async Task<HttpResponseMessage> PostWorkoutAsync_CY(List<ExerciseData> datas)
        {

            // Device and workout type are taken from the first row and assumed to hold for the
            // whole session.
            var deviceID = datas[0].DeviceID;
            var workoutType = datas[0].Workout_Type;
            HttpResponseMessage response;

            if ((deviceID & 0xFF) == (byte)DeviceID.TM)
            {
                // One sampling entry is added per row, in list order, with its timestamp in Unix
                // milliseconds.
                Treadmill_Sampling _sampling = new Treadmill_Sampling();
                for (int i = 0; i < datas.Count; i++)
                {
                    Treadmill_SamplingDatum _samplingdatum = new
                        Treadmill_SamplingDatum()
                    {
                        incline = datas[i].Incline,
                        heartrate = datas[i].Heartrate,
                        time_stamp = ConvertDateTimeToUnixTimeStamp(datas[i].LogTime),
                        speed_in_kmh = datas[i].Speed
                    };

                    _sampling.sampling_data.Add(_samplingdatum);
                }


                // The exact string "QuickStart" selects the quick-start payload. Any other workout
                // type is sent as a custom program with a target time.
                if (workoutType.Equals("QuickStart"))
                {
                    var QuickStartInput = new QuickStartTreadmillInputModel()
                    {
                        workout_source = "ic",
                        workout_version = 3,
                        meter_id = deviceID & 0xFF,
                        client_id = 0,
                        start_time_interval_since1970 = ConvertDateTimeToUnixTimeStamp(datas[0].LogTime),
                        end_time_interval_since1970 = ConvertDateTimeToUnixTimeStamp(datas[datas.Count - 1].LogTime),
                        protocol = "BLE"
                    };

                    var _workoutdata = new QuickStart_Treadmill_WorkoutData()
                    {
                        workout_type = workoutType,
                        duration_in_seconds = datas[0].Targetseconds -
                            datas[0].Statusseconds,
                        distance_in_km = datas[datas.Count - 1].Distance,
                        calories_source = 2,
                        calories = datas[datas.Count - 1].Calories,
                        bai = (int)(datas[datas.Count - 1].TotalMets / 100f * 100),
                        available_max_incline = datas.Max(x => x.Incline),
                        avg_pace_in_seconds_per_km = 0,
                        available_max_speed_in_kmh = datas.Max(x => x.Speed),
                        avg_speed_in_kmh = datas.Average(x => x.Speed),
                        avg_heart_rate = (int)datas.Average(x => x.Heartrate),
                        self_rating = 2,
                        user_comment = "",
                        heartrate_source = 2,
                        sampling = _sampling
                    };

                    QuickStartInput.workout_data = _workoutdata;

                    QuickStartInput.os = DeviceInfo.Platform.ToString();
                    QuickStartInput.os_version = DeviceInfo.VersionString;
                    QuickStartInput.mobile_device_model = DeviceInfo.Model;
                    response = await _appService.PostWorkoutAsync_TM(QuickStartInput);
                }

                else
                {
                    var ProgramInput = new ProgramTreadmillInputModel()
                    {
                        workout_source = "ic",
                        workout_version = 3,
                        meter_id = deviceID & 0xFF,
                        client_id = 0,
                        start_time_interval_since1970 = ConvertDateTimeToUnixTimeStamp(datas[0].LogTime),
                        end_time_interval_since1970 = ConvertDateTimeToUnixTimeStamp(datas[datas.Count - 1].LogTime),
                        protocol = "BLE"
                    };

                    var _workoutdata = new Program_Treadmill_WorkoutData()
                    {
                        workout_type = workoutType,
                        duration_in_seconds = datas[0].Targetseconds -
                            datas[0].Statusseconds,
                        distance_in_km = datas[datas.Count - 1].Distance,
                        calories_source = 2,
                        calories = datas[datas.Count - 1].Calories,
                        bai = (int)(datas[datas.Count - 1].TotalMets / 100f * 100),
                        available_max_incline = datas.Max(x => x.Incline),
                        avg_pace_in_seconds_per_km = 0,
                        available_max_speed_in_kmh = datas.Max(x => x.Speed),
                        avg_speed_in_kmh = datas.Average(x => x.Speed),
                        avg_heart_rate = (int)datas.Average(x => x.Heartrate),
                        self_rating = 2,
                        user_comment = "",
                        heartrate_source = 2,

                        program = "custom",
                        target_time_mins = datas[0].Targetseconds / 60,

                        sampling = _sampling
                    };
               
                    ProgramInput.workout_data = _workoutdata;

                    ProgramInput.os = DeviceInfo.Platform.ToString();
                    ProgramInput.os_version = DeviceInfo.VersionString;
                    ProgramInput.mobile_device_model = DeviceInfo.Model;
                    response = await _appService.PostWorkoutAsync_TM(ProgramInput);
                    var result = await response.Content.ReadAsStringAsync();
                }
                return response;
            }

            else
            {
                Fintess_Sampling _sampling = new Fintess_Sampling();
                for (int i = 0; i < datas.Count; i++)
                {
                    Fitnesss_SamplingDatum _samplingdatum = new
                        Fitnesss_SamplingDatum()
                    {
                        heartrate = datas[i].Heartrate,
                        watt = datas[i].Watt,
                        resistance_level = datas[i].Loads,
                        time_stamp = ConvertDateTimeToUnixTimeStamp(datas[i].LogTime),
                        rpm = datas[i].RPM,
                        speed_in_kmh = datas[i].Speed
                    };

                    _sampling.sampling_data.Add(_samplingdatum);
                }

                var FTInput = new FitnessInputModel()
                {
                    workout_source = "ic",
                    workout_version = 3,
                    meter_id = deviceID & 0xFF,
                    client_id = 0,
                    start_time_interval_since1970 = ConvertDateTimeToUnixTimeStamp(datas[0].LogTime),
                    end_time_interval_since1970 = ConvertDateTimeToUnixTimeStamp(datas[datas.Count - 1].LogTime),
                    protocol = "BLE"
                };

                var _workoutdata = new Fitness_WorkoutData()
                {
                    workout_type = workoutType,
                    duration_in_seconds = datas[0].Targetseconds -
                            datas[0].Statusseconds,
                    distance_in_km = datas[datas.Count - 1].Distance / 1000.0,
                    calories_source = 2,
                    calories = datas[datas.Count - 1].Calories,
                    bai = (int)(datas[datas.Count - 1].TotalMets / 100f * 100),
                    finished_cycles = 0,
                    high_intensity_target_rpm = datas.Max(x => x.RPM),
                    high_intensity_duration_in_seconds = 30,
                    high_intensity_resistance_level = datas.Max(x => x.Loads),
                    rest_time_target_rpm = datas.Min(x => x.RPM),
                    rest_time_duration_in_seconds = 30,
                    rest_time_resistance_level = datas.Min(x => x.Loads),

                    avg_pace_in_seconds_per_km = 0,
                    available_max_resistance_level = datas.Max(x => x.Loads),
                    avg_speed_in_kmh = datas.Average(x => x.Speed),
                    avg_heart_rate = (int)datas.Average(x => x.Heartrate),
                    self_rating = 2,
                    user_comment = "",
                    heartrate_source = 2,
                    sampling = _sampling
                };

                FTInput.workout_data = _workoutdata;

                FTInput.os = DeviceInfo.Platform.ToString();
                FTInput.os_version = DeviceInfo.VersionString;
                FTInput.mobile_device_model = DeviceInfo.Model;
                response = await _appService.PostWorkoutAsync_FT(FTInput);
                return response;
            }

        }

        /// <summary>
        /// The stored time is relabelled as UTC without shifting it, so the clock value is kept as
        /// is. For example, 1970-01-01 00:00:01 gives 1000.
        /// </summary>
        private long ConvertDateTimeToUnixTimeStamp(DateTime datetime)
        {
            return new DateTimeOffset(
                DateTime.SpecifyKind(datetime,
                DateTimeKind.Utc)).
                ToUnixTimeMilliseconds();
        }


        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }

        private List<int> logSeqList;

        /// <summary>
        /// Expects a List&lt;int&gt; under "logSeqList". The progress text starts at (0/N) before
        /// any upload runs.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            logSeqList = parameters.GetValue<List<int>>("logSeqList");
            ProgressText = $"{AppResources.Progress}(0/{logSeqList.Count})";
            // The member loaded here supplies weight, resting heart rate and gender for the test
            // calculations.
            member = App.Database.GetMemberAsync();
        }

        public DelegateCommand CancelCommand { get; }


        /// <summary>
        /// Written by CancelCommand and read by the upload loop. It is never reset, so once set it
        /// stops the run for the life of this view model.
        /// </summary>
        private bool isCanceled = false;


        private string _progressText;
        public string ProgressText
        {
            get => _progressText;
            set => SetProperty(ref _progressText, value);
        }

        private double _progress;
        public double Progress
        {
            get => _progress;
            set => SetProperty(ref _progress, value);
        }
    }
}
