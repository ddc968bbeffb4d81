/*
 * Code-behind for a map-based exercise page. Picking a route loads that route's trackpoints from
 * an embedded TCX file and draws them on the map as a polyline with a start pin. Starting an
 * exercise asks for a mode and a difficulty, then tells the view model to start. A 0.2-second
 * timer then moves the pin from point to point as the view model's ridden distance passes each
 * point's cumulative distance, and it updates resistance and the upcoming-slope text along the
 * way. A route must be chosen first: InitializeMap fills pointsRoute and polyline, which every
 * later step indexes, and only then is the start button enabled.
 */
using Acr.UserDialogs;
using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using TcxTools;
using RentaVik.ViewModels;
using RentaVik.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExerciseMapPage : ContentPage
    {
        /// <summary>
        /// Set to 1, 2 or 3 from the difficulty sheet and passed to AdjustBySlopeGrade on every
        /// slope change.
        /// </summary>
        private int difficulty;
        /// <summary>
        /// Trackpoints of the current route. InitializeMap adds them to polyline.Geopath in the
        /// same order, so pointsRoute[i] and Geopath[i] are the same place.
        /// </summary>
        private Trackpoint[] pointsRoute;
        /// <summary>
        /// One polyline reused across route changes: its Geopath is cleared and refilled rather
        /// than the object being replaced. Its width is set per platform in the constructor.
        /// </summary>
        private Polyline polyline = new Polyline { StrokeColor = Color.Blue };
        /// <summary>
        /// Last slope label produced; GetSlopeGrade returns it instead of classifying segments
        /// shorter than 10 m.
        /// </summary>
        private string lastSlopeGrade;

        public ExerciseMapPage()
        {
            // Starts empty so the first segment is always classified, even if it is short.
            lastSlopeGrade = "";
            InitializeComponent();

            DeviceDisplay.KeepScreenOn = true;

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    polyline.StrokeWidth = 6;
                    break;
                case Device.Android:
                    polyline.StrokeWidth = 12;
                    break;
                default:
                    polyline.StrokeWidth = 12;
                    break;
            }

            // Each animation fades opacity down in the first half of a 1400 ms cycle and back up
            // in the second. The repeat callback returns true, so it loops for the page's
            // lifetime. The two share a name but run on different owners, so both keep running.
            Animation animation1 = new Animation();
            animation1.Add(0, 0.5, new Animation(
                v => gridSignalWeak.Opacity = v, 1, 0.1));
            animation1.Add(0.5, 1, new Animation(
                v => gridSignalWeak.Opacity = v, 0.1, 1));
            animation1.Commit(
                gridSignalWeak,
                "BlinkingAnimation",
                16,
                1400,
                null,
                null,
                () => true
            );

            Animation animation2 = new Animation();
            animation2.Add(0, 0.5, new Animation(
                v => finger.Opacity = v, 1, 0.3));
            animation2.Add(0.5, 1, new Animation(
                v => finger.Opacity = v, 0.3, 1));
            animation2.Commit(
                finger,
                "BlinkingAnimation",
                16,
                1400,
                null,
                null,
                () => true
            );
        }

        /// <summary>
        /// Deserializes the embedded resource as a TrainingCenterDatabase and returns the Track of
        /// the first course only. ToArray copies the points before the using block disposes the
        /// stream.
        /// </summary>
        private Trackpoint[] GetTrackingRoute(string filename)
        {
            // 讀TCX檔的使用方法//

            Trackpoint[] tcx_trackpoints;

            using (Stream stream = Embedded.Load(filename))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(TrainingCenterDatabase));
                var tcx_TrainingCenterDatabase = (TrainingCenterDatabase)xmlSerializer.Deserialize(stream);
                tcx_trackpoints = tcx_TrainingCenterDatabase.Courses[0].Track.ToArray();
            }

            return tcx_trackpoints;
        }

        /// <summary>
        /// Always returns true, so the system back action never pops this page itself. The page
        /// navigates away through GoMainPage only while NaviBar is visible; otherwise back is
        /// ignored.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (NaviBar.IsVisible)
            {
                if (BindingContext is ExerciseMapPageViewModel viewModel)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await viewModel.GoMainPage();
                    });
                }
            }
            return true;
        }

        /// <summary>
        /// Each slider has a start/complete pair: drag start only notifies the view model, and drag
        /// completion passes the slider's final value.
        /// </summary>
        private void LevelSlider_DragStarted(object sender, EventArgs e)
        {
            if (BindingContext is ExerciseMapPageViewModel viewModel)
            {
                viewModel.LevelDragStartedEvents();
            }
        }

        private void LevelSlider_DragCompleted(object sender, EventArgs e)
        {
            double value = (sender as Slider).Value;

            if (BindingContext is ExerciseMapPageViewModel viewModel)
            {
                viewModel.LevelDragCompletedEvents(value);
            }
        }

        private void PowerSlider_DragStarted(object sender, EventArgs e)
        {
            if (BindingContext is ExerciseMapPageViewModel viewModel)
            {
                viewModel.WattDragStartedEvents();
            }
        }

        private void PowerSlider_DragCompleted(object sender, EventArgs e)
        {
            double value = (sender as Slider).Value;

            if (BindingContext is ExerciseMapPageViewModel viewModel)
            {
                viewModel.WattDragCompletedEvents(value);
            }
        }

        private void InclineSlider_DragStarted(object sender, EventArgs e)
        {
            if (BindingContext is ExerciseMapPageViewModel viewModel)
            {
                viewModel.InclineDragStartedEvents();
            }

        }

        private void InclineSlider_DragCompleted(object sender, EventArgs e)
        {
            double value = (sender as Slider).Value;

            if (BindingContext is ExerciseMapPageViewModel viewModel)
            {
                viewModel.InclineDragCompletedEvents(value);
            }
        }

        /// <summary>
        /// On iOS the raising thread is paused for 500 ms before the animation view is hidden.
        /// </summary>
        private void lottie_OnFinishedAnimation(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform.Equals(Device.iOS))
            {
                Thread.Sleep(500);
            }
            lottie.IsVisible = false;
        }

        /// <summary>
        /// The two arrays are parallel. routes holds the localized labels shown in the sheet, and
        /// routes_base holds the matching resource base names. For example, choosing the Guanshan
        /// label gives index 12, which maps to "Guanshan" and then to "Guanshan.tcx".
        /// </summary>
        private async void BtnRouteSelect_Clicked(object sender, EventArgs e)
        {
            string[] routes_base = { "Big_Ben", "Colloseum",
                "Dam_Square", "Great_Wall", "Kiyomizu_Temple", "Leaning_Tower_of_Pisa",
                "Marienplatz", "Sydney_Opera_House", "Times_Square", "Tour_Eiffel",
                "Ci_Sing_Tan", "Gold_Seashore", "Guanshan" };
            string[] routes = { AppResources.Route_Big_Ben, AppResources.Route_Colloseum,
                AppResources.Route_Dam_Square, AppResources.Route_Great_Wall, AppResources.Route_Kiyomizu_Temple, AppResources.Route_Leaning_Tower_of_Pisa,
                AppResources.Route_Marienplatz, AppResources.Route_Sydney_Opera_House, AppResources.Route_Times_Square, AppResources.Route_Tour_Eiffel,
                AppResources.Route_Ci_Sing_Tan, AppResources.Route_Gold_Seashore, AppResources.Route_Guanshan };
            string select = await this.DisplayActionSheet("選擇路線", AppResources.Cancel, null, routes);
            if (select != null && !select.Equals(AppResources.Cancel))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    myMapName.Text = select;
                    myMapName.IsVisible = true;

                    int index = Array.IndexOf(routes, select);
                    select = routes_base[index];

                    // Clears the previous route's points, pin, drawn line and geopath first, so
                    // the new route is not appended to the old one.
                    pointsRoute = Array.Empty<TcxTools.Trackpoint>();
                    myMap.Pins.Clear();
                    myMap.MapElements.Clear();
                    polyline.Geopath.Clear();
                    InitializeMap(select);
                    // Enabled only here, after InitializeMap has filled pointsRoute and the
                    // polyline that StartPinMovementTimer depends on.
                    btnExStart.IsEnabled = true;
                });
            }
        }

        /// <summary>
        /// Shows two action sheets in a row; cancelling either one returns before anything starts.
        /// The mode choice decides whether the level or the watt control is shown, and difficulty
        /// indexes 0–2 become 1–3.
        /// </summary>
        private async void BtnExerciseStart_Clicked(object sender, EventArgs e)
        {
            ExerciseMapPageViewModel viewModel = BindingContext as ExerciseMapPageViewModel;

            string[] modeArray = { AppResources.ResistanceMode, AppResources.WattMode };
            string select = await this.DisplayActionSheet(AppResources.ModeSelect, AppResources.Cancel, null, modeArray);

            if (select == null || select.Equals(AppResources.Cancel))
                return;

            switch (Array.IndexOf(modeArray, select))
            {
                case 0:
                    viewModel.EPData.IsLevelVisible = true;
                    viewModel.EPData.IsWattVisible = false;
                    break;

                case 1:
                    viewModel.EPData.IsLevelVisible = false;
                    viewModel.EPData.IsWattVisible = true;
                    break;

            }

            string[] difficultyArray = { AppResources.DifficultyEasy, AppResources.DifficultyNormal, AppResources.DifficultyHard };
            select = await this.DisplayActionSheet(AppResources.DifficultySelect, AppResources.Cancel, null, difficultyArray);

            if (select == null || select.Equals(AppResources.Cancel))
                return;

            switch (Array.IndexOf(difficultyArray, select))
            {
                case 0:
                    difficulty = 1;
                    break;

                case 1:
                    difficulty = 2;
                    break;

                case 2:
                    difficulty = 3;
                    break;
            }

            if (viewModel != null)
            {
                myMapName.IsVisible = false;
                // The loading dialog covers the NotifyMachine wait. StartPinMovementTimer only
                // schedules the timer, so the dialog closes right after it.
                using (var progressDialog = UserDialogs.Instance.Loading(AppResources.LoadingInfo))
                {
                    // Start exercise
                    await viewModel.NotifyMachine();
                    viewModel.StartExercise();
                    StartPinMovementTimer();
                }
            }

        }

        /// <summary>
        /// Toggles the detail grid and swaps the button glyph to match.
        /// </summary>
        private void BtnDetail_Clicked(object sender, EventArgs e)
        {
            if (GridDetail.IsVisible)
            {
                GridDetail.IsVisible = false;
                BtnDetail.Text = "\uF518";
            }
            else
            {
                GridDetail.IsVisible = true;
                BtnDetail.Text = "\uF02D";
            }
        }

        /// <summary>
        /// ControlZone's visibility is the current state. When it is visible, the details and
        /// controls are hidden, the mini time zone is shown and landscape is requested; otherwise
        /// the reverse happens. On iOS, portrait adds 30 units of top padding, placed on
        /// GridInstance only while NaviBar is hidden. TV devices skip the orientation message.
        /// </summary>
        private void BtnOrientation_Clicked(object sender, EventArgs e)
        {
            bool visible;
            if (this.ControlZone.IsVisible)
            {
                visible = false;
                GridMiniTimeZone.IsVisible = true;
                BtnOrientation.Text = "\uF3CF";

                if (Device.RuntimePlatform == Device.iOS)
                {
                    NaviBar.Padding = new Thickness(6);
                    GridInstance.Padding = new Thickness(0);
                }

                if (Device.Idiom != TargetIdiom.TV)
                {
                    // 橫屏模式
                    MessagingCenter.Send(this, "SetLandscapeModeOn");
                }
            }
            else
            {
                visible = true;
                GridMiniTimeZone.IsVisible = false;
                BtnOrientation.Text = "\uF279";

                if (Device.RuntimePlatform == Device.iOS)
                {
                    NaviBar.Padding = new Thickness(6, 30, 6, 6);
                    if (NaviBar.IsVisible)
                    {
                        GridInstance.Padding = new Thickness(0);
                    }
                    else
                    {
                        GridInstance.Padding = new Thickness(0, 30, 0, 0);
                    }
                }

                if (Device.Idiom != TargetIdiom.TV)
                {
                    // 豎屏模式
                    MessagingCenter.Send(this, "SetLandscapeModeOff");
                }
            }
            // One flag drives all three elements so they always change together.
            GridDetail.IsVisible = visible;
            BtnDetail.IsVisible = visible;
            ControlZone.IsVisible = visible;
        }

        /// <summary>
        /// Centres a 0.1-degree span on the first trackpoint and puts the pin there. Every
        /// trackpoint is then added to the geopath in file order.
        /// </summary>
        private void InitializeMap(string mapName)
        {
            // 在初始化時讀取TCX檔並保存Trackpoint陣列
            pointsRoute = GetTrackingRoute(mapName + ".tcx");
            MapSpan mapSpan = new MapSpan(new Position(pointsRoute[0].Position.LatitudeDegrees, pointsRoute[0].Position.LongitudeDegrees), 0.1, 0.1);
            this.myMap.MoveToRegion(mapSpan);

            //插入pin起點
            Pin pin = new Pin
            {
                Label = "you",
                Position = new Position(pointsRoute[0].Position.LatitudeDegrees, pointsRoute[0].Position.LongitudeDegrees),
            };
            myMap.Pins.Add(pin);

            //插入路線
            for (int i = 0; i < pointsRoute.Length; i++)
            {
                polyline.Geopath.Add(new Position(pointsRoute[i].Position.LatitudeDegrees, pointsRoute[i].Position.LongitudeDegrees));
            }
            myMap.MapElements.Add(polyline);
        }

        /// <summary>
        /// totalDistance holds the cumulative distance, in km, at which the pin moves to the next
        /// point; it starts as the length of segment 0→1. For example, with segments of 0.05 and
        /// 0.12 km, the pin reaches point 1 once TotalDistance/1000 reaches 0.05, the threshold
        /// becomes 0.17, and point 2 follows at 0.17.
        /// </summary>
        private void StartPinMovementTimer()
        {
            double totalDistance = CalculateDistance(0);

            ExerciseMapPageViewModel viewModel = BindingContext as ExerciseMapPageViewModel;

            //迎向下一個點
            MapSpan mapSpan = new MapSpan(polyline.Geopath[0], 0.01, 0.01);
            this.myMap.MoveToRegion(mapSpan);

            //動態改變坡度
            viewModel.AdjustBySlopeGrade(CalculateSlopeGrade(0), difficulty);
            // Called only to seed lastSlopeGrade; the returned label is discarded.
            GetSlopeGrade(CalculateSlopeGrade(0), CalculateDistance(0));

            // 第一坡度也要與下一個坡度綁定
            viewModel.EPData.SlopeSort = GetSlopeSort(1);

            int index = 1;

            // Moves the pin at most one point per tick, so a rider who passes several short
            // segments in 0.2 s sees the pin catch up over the following ticks.
            Device.StartTimer(TimeSpan.FromSeconds(0.2), () =>
            {
                if (viewModel.EPData.TotalDistance / 1000 >= totalDistance)
                {
                    // 更改Pin在地圖中的座標
                    myMap.Pins[0].Position = polyline.Geopath[index];

                    //迎向下一個點
                    mapSpan = new MapSpan(polyline.Geopath[index], 0.01, 0.01);
                    this.myMap.MoveToRegion(mapSpan);

                    // The last point has no following segment, so nothing is added to the
                    // threshold.
                    double distance = index < pointsRoute.Length - 1 ? CalculateDistance(index) : 0;
                    totalDistance += distance;

                    // Resistance changes only for segments that are not the final one and are at
                    // least 10 m long. A 0.008 km segment (8 m) leaves the previous setting in
                    // place.
                    if (index < pointsRoute.Length - 2)
                    {
                        if (distance * 1000 >= 10)
                        {
                            //動態改變坡度
                            viewModel.AdjustBySlopeGrade(CalculateSlopeGrade(index), difficulty);
                        }
                    }

                    // The preview starts at the segment after the point just reached.
                    viewModel.EPData.SlopeSort = GetSlopeSort(index + 1);

                    //指針準備往下一個Trackpoints移動
                    index++;
                }

                // 停止Timer
                if (index >= pointsRoute.Length)
                {
                    // 結束Exercise
                    viewModel.StopStopWatch();

                    viewModel.ChangeSummaryPage();
                }

                // Returning false ends Device.StartTimer, either when the view model reports the
                // end or when the route is finished.
                return !viewModel.IsEnd && index < pointsRoute.Length;
            });
        }

        /// <summary>
        /// Great-circle distance in km from point index to point index+1, ignoring altitude, so
        /// index must be below Length-1.
        /// </summary>
        private double CalculateDistance(int index)
        {
            var pointFrom = new Xamarin.Essentials.Location(pointsRoute[index].Position.LatitudeDegrees, pointsRoute[index].Position.LongitudeDegrees);
            var pointTo = new Xamarin.Essentials.Location(pointsRoute[index + 1].Position.LatitudeDegrees, pointsRoute[index + 1].Position.LongitudeDegrees);

            return Xamarin.Essentials.Location.CalculateDistance(pointFrom, pointTo, DistanceUnits.Kilometers);
        }

        /// <summary>
        /// Uses the TCX cumulative DistanceMeters rather than the map distance, giving a
        /// whole-number percent rounded away from zero. For example, a rise of 3 m over 40 m gives
        /// 7.5, which rounds to 8.
        /// </summary>
        private double CalculateSlopeGrade(int index)
        {
            double changeElevation = pointsRoute[index + 1].AltitudeMeters - pointsRoute[index].AltitudeMeters;
            double changeDistance = pointsRoute[index + 1].DistanceMeters - pointsRoute[index].DistanceMeters;
            return Math.Round(changeElevation / changeDistance * 100, 0, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Builds up to three segment labels starting at index, joined by " -&gt; ". With 5 points
        /// and index 2, segments 2 and 3 give "A -&gt; B", and point 4 has no segment. Each call
        /// also updates lastSlopeGrade.
        /// </summary>
        private string GetSlopeSort(int index)
        {
            string slopeSort = "";
            for (int i = index; i < index + 3; ++i)
            {
                // we can stop it early if we go too far
                if (i >= pointsRoute.Length)
                    break;

                if (i < pointsRoute.Length - 1)
                {
                    slopeSort += GetSlopeGrade(CalculateSlopeGrade(i), CalculateDistance(i));
                    // No arrow follows the third label or the route's final segment, so the text
                    // never ends in an arrow.
                    if (i != index + 2 && i < pointsRoute.Length - 2)
                        slopeSort += " -> ";
                }
            }

            return slopeSort;
        }

        /// <summary>
        /// Matching the double against integer cases works because CalculateSlopeGrade always
        /// rounds to whole numbers.
        /// </summary>
        private string GetSlopeGrade(double slopeGrade, double distance)
        {
            // Segments under 10 m reuse the previous label, provided one has already been set.
            if (distance * 1000 < 10 && !String.IsNullOrEmpty(lastSlopeGrade))
            {
                return lastSlopeGrade;
            }

            switch (slopeGrade)
            {
                case 0:
                    {
                        lastSlopeGrade = AppResources.SlopeFlat;
                        break;
                    }
                case (1):
                case (2):
                case (3):
                case (4):
                case (5):
                    {
                        lastSlopeGrade = AppResources.SlopeGentle;
                        break;
                    }
                case (6):
                case (7):
                case (8):
                case (9):
                case (10):
                    {
                        lastSlopeGrade = AppResources.SlopeMedium;
                        break;
                    }
                case (11):
                case (12):
                case (13):
                case (14):
                case (15):
                    {
                        lastSlopeGrade = AppResources.SlopeSteep;
                        break;
                    }
                // Grades above 15 count as very steep, and any negative grade counts as downhill.
                // For example, -3 is downhill and 16 is very steep.
                default:
                    {
                        if (slopeGrade < 0)
                            lastSlopeGrade = AppResources.SlopeDownhill;
                        else
                            lastSlopeGrade = AppResources.SlopeVerySteep;
                        break;
                    }
            }

            return lastSlopeGrade;
        }
    }
}
