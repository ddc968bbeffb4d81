/*
 * Code-behind for an exercise screen that keeps the device display awake and runs two endless
 * opacity blinks, one on gridSignalWeak and one on finger. Slider drag starts and drag ends for
 * level, power and incline are passed to the ExercisePageViewModel found in BindingContext, and
 * the end of a drag also passes the slider's final value. Each handler casts BindingContext again
 * when it runs, so it does nothing if the context is missing or of another type. The remaining
 * handlers manage the hardware back button, hide the Lottie view once it finishes, and show or
 * hide the collapsible content sections.
 */
using Lottie.Forms;
using System;
using System.Threading;
using Telerik.XamarinForms.DataVisualization.Gauges;
using RentaVik.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Animation;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExercisePage : ContentPage
    {
        public ExercisePage()
        {
            InitializeComponent();
            // Keeps the display awake for as long as this flag stays set.
            DeviceDisplay.KeepScreenOn = true;

            // Parent animation with two halves: the child in 0–0.5 fades out and the child in
            // 0.5–1 fades back in.
            var _LEDAnimation = new Animation();

            var v1 = new Animation(d => gridSignalWeak.Opacity = d, 1, 0.1, Easing.Linear);
            var v2 = new Animation(d => gridSignalWeak.Opacity = d, 0.1, 1, Easing.Linear);
            _LEDAnimation.Add(0, 0.5, v1);
            _LEDAnimation.Add(0.5, 1, v2);

            // Redraws every 16 ms over a 1400 ms cycle, and the repeat callback always returns
            // true, so it loops forever: opacity goes 1→0.1 over 0–700 ms and then 0.1→1 over
            // 700–1400 ms.
            _LEDAnimation.Commit(gridSignalWeak, "BlinkingAnimation", 16, 1400, null, null, () => true);


            var _FingerAnimation = new Animation();

            // Fades the finger only down to 0.3, so it stays more visible than the signal grid,
            // which dims to 0.1.
            var v3 = new Animation(d => finger.Opacity = d, 1, 0.3, Easing.Linear);
            var v4 = new Animation(d => finger.Opacity = d, 0.3, 1, Easing.Linear);
            _FingerAnimation.Add(0, 0.5, v3);
            _FingerAnimation.Add(0.5, 1, v4);

            // Uses the same name and timing as the LED blink but is committed on the finger, so
            // both elements pulse together.
            _FingerAnimation.Commit(finger, "BlinkingAnimation", 16, 1400, null, null, () => true);
        }

        /// <summary>
        /// Returns true on every path, so the system never performs its default back navigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // When NaviBar is hidden, pressing back does nothing at all.
            if (NaviBar.IsVisible)
            {
                var viewModel = BindingContext as ExercisePageViewModel;

                if (viewModel != null)
                { 
                    // Posts the view model's GoMainPage call to the UI thread so this handler can
                    // return right away.
                    Device.BeginInvokeOnMainThread(async () =>{
                        await viewModel.GoMainPage();
                    });
                }
            }
            return true;
        }

        /// <summary>
        /// The drag-start handlers only notify the view model, while the matching completed
        /// handlers also send the final value.
        /// </summary>
        private void LevelSlider_DragStarted(object sender, System.EventArgs e)
        {
            var viewModel = BindingContext as ExercisePageViewModel;
            if (viewModel != null)
            {
                viewModel.LevelDragStartedEvents();
            }
        }

        private void LevelSlider_DragCompleted(object sender, System.EventArgs e)
        {
            // Reads the slider value when the drag is released, not any intermediate values.
            var slider = (sender as Slider).Value;

            var viewModel = BindingContext as ExercisePageViewModel;
            if (viewModel != null)
            {
                viewModel.LevelDragCompletedEvents(slider);
            }
        }

        private void PowerSlider_DragStarted(object sender, System.EventArgs e)
        {
            var viewModel = BindingContext as ExercisePageViewModel;
            if (viewModel != null)
            {
                viewModel.WattDragStartedEvents();
            }
        }

        private void PowerSlider_DragCompleted(object sender, System.EventArgs e)
        {
            var slider = (sender as Slider).Value;

            var viewModel = BindingContext as ExercisePageViewModel;
            if (viewModel != null)
            {
                viewModel.WattDragCompletedEvents(slider);
            }
        }

        private void InclineSlider_DragStarted(object sender, System.EventArgs e)
        {
            var viewModel = BindingContext as ExercisePageViewModel;
            if (viewModel != null)
            {
                viewModel.InclineDragStartedEvents();
            }
        }

        private void InclineSlider_DragCompleted(object sender, System.EventArgs e)
        {
            var slider = (sender as Slider).Value;

            var viewModel = BindingContext as ExercisePageViewModel;
            if (viewModel != null)
            {
                viewModel.InclineDragCompletedEvents(slider);
            }
        }

        /// <summary>
        /// Hides the Lottie view when its animation finishes.
        /// </summary>
        private void lottie_OnFinishedAnimation(object sender, System.EventArgs e)
        {
            if (Device.RuntimePlatform.Equals(Device.iOS))
            {
                // On iOS only, blocks the calling thread for 500 ms before the view is hidden.
                Thread.Sleep(500);
            }
            lottie.IsVisible = false;
        }

        /// <summary>
        /// Each section toggle flips its content's visibility and then sets the button's glyph from
        /// the new state: F422 when shown, F424 when hidden.
        /// </summary>
        private void BtnTimeOC_Clicked(object sender, EventArgs e)
        {
            TimeContent.IsVisible = !TimeContent.IsVisible;
            BtnTimeOC.Text = (TimeContent.IsVisible == true) ? "\uF422" : "\uF424";
        }

        private void BtnWattOC_Clicked(object sender, EventArgs e)
        {
            WattContent.IsVisible = !WattContent.IsVisible;
            BtnWattOC.Text = (WattContent.IsVisible == true) ? "\uF422" : "\uF424";
        }

        private void BtnLevelOC_Clicked(object sender, EventArgs e)
        {
            LevelContent.IsVisible = !LevelContent.IsVisible;
            BtnLevelOC.Text = (LevelContent.IsVisible == true) ? "\uF422" : "\uF424";
        }

        private void BtnInclineOC_Clicked(object sender, EventArgs e)
        {
            InclineContent.IsVisible = !InclineContent.IsVisible;
            BtnInclineOC.Text = (InclineContent.IsVisible == true) ? "\uF422" : "\uF424";
        }

        private void BtnSpeedOC_Clicked(object sender, EventArgs e)
        {
            SpeedContent.IsVisible = !SpeedContent.IsVisible;
            BtnSpeedOC.Text = (SpeedContent.IsVisible == true) ? "\uF422" : "\uF424";
        }

        private void BtnCadenceOC_Clicked(object sender, EventArgs e)
        {
            CadenceContent.IsVisible = !CadenceContent.IsVisible;
            BtnCadenceOC.Text = (CadenceContent.IsVisible == true) ? "\uF422" : "\uF424";
        }

        private void BtnStrokeOC_Clicked(object sender, EventArgs e)
        {
            StrokeContent.IsVisible = !StrokeContent.IsVisible;
            BtnStrokeOC.Text = (StrokeContent.IsVisible == true) ? "\uF422" : "\uF424";
        }
        private void BtnHR1OC_Clicked(object sender, EventArgs e)
        {
            HRContent1.IsVisible = !HRContent1.IsVisible;
            BtnHR1OC.Text = (HRContent1.IsVisible == true) ? "\uF422" : "\uF424";
        }
        private void BtnHR2OC_Clicked(object sender, EventArgs e)
        {
            HRContent2.IsVisible = !HRContent2.IsVisible;
            BtnHR2OC.Text = (HRContent2.IsVisible == true) ? "\uF422" : "\uF424";
        }

        private void BtnOtherOC_Clicked(object sender, EventArgs e)
        {
            OtherContent.IsVisible = !OtherContent.IsVisible;
            BtnOtherOC.Text = (OtherContent.IsVisible == true) ? "\uF422" : "\uF424";
        }
    }
}
