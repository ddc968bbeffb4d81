/*
 * Builds a Xamarin.Forms page in code with a button header, a mode display, a target-power row,
 * RPM and stroke rows, a total-time row and a start button. All of these bind by path to the
 * page's binding context, which supplies its commands and ExParam values. Data triggers on
 * ExParam.IsRower show the RPM elements only for a false value and the stroke elements only for a
 * true value.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingWattModePage : ContentPage
    {
        private Grid MODE_CHK;
        private StackLayout ROWER_CHK;
        private StackLayout WATT_TIME;

        private void InitializeComponent()
        {
            var backButton = new Button { Text = "Back" };
            backButton.SetBinding(Button.CommandProperty, "GoBackCommand");

            var saveButton = new Button { Text = "Save" };
            saveButton.SetBinding(Button.CommandProperty, "SaveExParamCmd");

            var exParamButton = new Button { Text = "Programs" };
            exParamButton.SetBinding(Button.CommandProperty, "GoExParamCmd");

            var modeRpmLabel = new Label();
            modeRpmLabel.SetBinding(Label.TextProperty, "ExParam.TargetRPM");
            modeRpmLabel.Triggers.Add(HideWhen(typeof(Label), true));

            var modeStrokeLabel = new Label();
            modeStrokeLabel.SetBinding(Label.TextProperty, "ExParam.TargetStroke");
            modeStrokeLabel.Triggers.Add(HideWhen(typeof(Label), false));

            MODE_CHK = new Grid();
            MODE_CHK.Children.Add(modeRpmLabel);
            MODE_CHK.Children.Add(modeStrokeLabel);

            var wattButton = new Button { Text = "Target power" };
            wattButton.SetBinding(Button.CommandProperty, "SetTargetPowerCmd");

            var wattLabel = new Label();
            wattLabel.SetBinding(Label.TextProperty, "ExParam.TargetWatt");

            var rpmRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            rpmRow.Triggers.Add(HideWhen(typeof(StackLayout), true));

            var rpmButton = new Button { Text = "Target RPM" };
            rpmButton.SetBinding(Button.CommandProperty, "SetTargetRPMCmd");
            rpmButton.Triggers.Add(HideWhen(typeof(Button), true));

            var rpmLabel = new Label();
            rpmLabel.SetBinding(Label.TextProperty, "ExParam.TargetRPM");
            rpmLabel.Triggers.Add(HideWhen(typeof(Label), true));

            rpmRow.Children.Add(rpmButton);
            rpmRow.Children.Add(rpmLabel);

            var strokeRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            strokeRow.Triggers.Add(HideWhen(typeof(StackLayout), false));

            var strokeButton = new Button { Text = "Target stroke" };
            strokeButton.SetBinding(Button.CommandProperty, "SetTargetStrokeCmd");
            strokeButton.Triggers.Add(HideWhen(typeof(Button), false));

            var strokeLabel = new Label();
            strokeLabel.SetBinding(Label.TextProperty, "ExParam.TargetStroke");
            strokeLabel.Triggers.Add(HideWhen(typeof(Label), false));

            strokeRow.Children.Add(strokeButton);
            strokeRow.Children.Add(strokeLabel);

            ROWER_CHK = new StackLayout();
            ROWER_CHK.Children.Add(rpmRow);
            ROWER_CHK.Children.Add(strokeRow);

            var timeLabel = new Label();
            timeLabel.SetBinding(Label.TextProperty, "ExParam.TotalTime");

            var timeButton = new Button { Text = "Total time" };
            timeButton.SetBinding(Button.CommandProperty, "SetTotalTimeCmd");

            WATT_TIME = new StackLayout { Orientation = StackOrientation.Horizontal };
            WATT_TIME.Children.Add(timeLabel);
            WATT_TIME.Children.Add(timeButton);

            var exerciseButton = new Button { Text = "Start" };
            exerciseButton.SetBinding(Button.CommandProperty, "GoExerciseCmd");

            var header = new StackLayout { Orientation = StackOrientation.Horizontal };
            header.Children.Add(backButton);
            header.Children.Add(saveButton);
            header.Children.Add(exParamButton);

            var wattRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            wattRow.Children.Add(wattButton);
            wattRow.Children.Add(wattLabel);

            var root = new StackLayout();
            root.Children.Add(header);
            root.Children.Add(MODE_CHK);
            root.Children.Add(wattRow);
            root.Children.Add(ROWER_CHK);
            root.Children.Add(WATT_TIME);
            root.Children.Add(exerciseButton);

            Content = new ScrollView { Content = root };
        }

        /// <summary>
        /// Builds a trigger that sets IsVisible to false while ExParam.IsRower equals isRower;
        /// passing true hides an element for rowers.
        /// </summary>
        private static DataTrigger HideWhen(Type targetType, bool isRower)
        {
            var trigger = new DataTrigger(targetType)
            {
                Binding = new Binding("ExParam.IsRower"),
                Value = isRower
            };
            trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            return trigger;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // These checks run only while a debugger is attached.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                this.ROWER_CHK.BindingContext.ThrowIfDraginTargetNull();
                if ((this.BindingContext as ViewModels.SettingWattModePageViewModel).ExParam != null)
                {
                    _ = (this.BindingContext as ViewModels.SettingWattModePageViewModel).ExParam.IsRower.ThrowIfDraginTargetNull();
                    _ = (this.BindingContext as ViewModels.SettingWattModePageViewModel).ExParam.TargetRPM.ThrowIfDraginTargetNull();
                    _ = (this.BindingContext as ViewModels.SettingWattModePageViewModel).ExParam.TargetStroke.ThrowIfDraginTargetNull();
                    _ = (this.BindingContext as ViewModels.SettingWattModePageViewModel).ExParam.TargetWatt.ThrowIfDraginTargetNull();
                    _ = (this.BindingContext as ViewModels.SettingWattModePageViewModel).ExParam.TotalTime.ThrowIfDraginTargetNull();
                }
                this.WATT_TIME.BindingContext.ThrowIfDraginTargetNull();
                this.MODE_CHK.BindingContext.ThrowIfDraginTargetNull();
            }
        }
    }
}
