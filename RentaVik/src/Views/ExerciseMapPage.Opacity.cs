/*
 * Sets the opacity of the page's gridSignalWeak and finger elements; each element has a Set and an
 * Apply method that make the same single assignment.
 */
namespace RentaVik.Views {
    public partial class ExerciseMapPage {

        /// <summary>
        /// The value is passed through unchanged, with no range check here.
        /// </summary>
        private void SetGridSignalWeakOpacity(double d) {
            gridSignalWeak.Opacity = d;
        }

        private void ApplyGridSignalWeakOpacity(double d) {
            gridSignalWeak.Opacity = d;
        }

        private void SetFingerOpacity(double d) {
            finger.Opacity = d;
        }

        private void ApplyFingerOpacity(double d) {
            finger.Opacity = d;
        }
    }
}
