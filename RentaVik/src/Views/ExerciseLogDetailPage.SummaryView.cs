/*
 * Builds a stack of labels for an exercise log summary, each showing a value found by a property
 * path on the binding context the view inherits. The bound HeadData.IsExerciseTest flag controls
 * whether most rows and both nested sections are shown, so the view updates when that value
 * changes.
 */
using Telerik.XamarinForms.Chart;
using RentaVik.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RentaVik.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExerciseLogDetailPage : ContentPage
    {
        /// <summary>
        /// Returns a layout that is not yet attached; its parent's binding context must expose
        /// WorkoutModel and HeadData, or the labels stay blank.
        /// </summary>
        private View CreateSummaryView()
        {
            var layout = new StackLayout();

            layout.Children.Add(CreateValueLabel("WorkoutModel.MachineName"));
            layout.Children.Add(CreateValueLabel("WorkoutModel.LogTime"));
            layout.Children.Add(CreateValueLabel("HeadData.LogTime"));
            layout.Children.Add(CreateValueLabel("WorkoutModel.Distance"));
            layout.Children.Add(CreateValueLabel("HeadData.Distance"));
            layout.Children.Add(CreateValueLabel("WorkoutModel.Calories"));
            layout.Children.Add(CreateValueLabel("HeadData.HRRest"));
            layout.Children.Add(CreateValueLabel("WorkoutModel.Mets"));
            layout.Children.Add(CreateValueLabel("HeadData.VO2Max"));

            var testSection = new StackLayout();
            testSection.SetBinding(IsVisibleProperty, "HeadData.IsExerciseTest");
            layout.Children.Add(testSection);

            // These labels have no visibility binding of their own, so they show or hide only with
            // this section.
            var workoutSection = new StackLayout();
            workoutSection.SetBinding(IsVisibleProperty, "HeadData.IsExerciseTest");
            workoutSection.Children.Add(CreateBoundLabel("WorkoutModel.TargetSeconds"));
            workoutSection.Children.Add(CreateBoundLabel("WorkoutModel.StatusSeconds"));
            workoutSection.Children.Add(CreateBoundLabel("WorkoutModel.SpeedAverage"));
            layout.Children.Add(workoutSection);

            return layout;
        }

        /// <summary>
        /// Adds a visibility binding on top of CreateBoundLabel's text binding, so the label is
        /// hidden whenever HeadData.IsExerciseTest is false.
        /// </summary>
        private static Label CreateValueLabel(string path)
        {
            var label = CreateBoundLabel(path);
            label.SetBinding(IsVisibleProperty, "HeadData.IsExerciseTest");
            return label;
        }

        /// <summary>
        /// Binds only Text; an unresolved path leaves the label blank rather than throwing.
        /// </summary>
        private static Label CreateBoundLabel(string path)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            return label;
        }
    }
}
