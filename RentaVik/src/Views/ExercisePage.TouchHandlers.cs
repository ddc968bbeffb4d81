/*
 * Touch handlers for the exercise page that turn presses on the play image and the module switches
 * into commands on the page's view model. A short press on the play image runs StartCommand or
 * CancelCommand depending on IsExercise, and the matching release flips IsExercise. The field
 * exerciseToggled carries that decision from the press to the release. Holding the image counts
 * long-press events in flLongPress, and that count both gates pause/resume and can make the next
 * tap be swallowed.
 */
namespace RentaVik.Views
{
    using System;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Prism.Unity;

    using RentaVik.ViewModels;
    using Plugin.LocalNotification;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExercisePage : ContentPage
    {
        /// <summary>
        /// Set by Pressed only when a start or cancel command actually ran, and read by Released to
        /// decide whether to flip IsExercise; cleared at the start of each press and when the
        /// long-press count reaches 5.
        /// </summary>
        private bool exerciseToggled;

        #region local methodes
        private void PImageTouch_Pressed(object sender, EventArgs e)
        {
            exerciseToggled = false;
            if (BindingContext is ExercisePageViewModel PageVM)
            {
                // A hold that reached 2 events but not 5 leaves LongPress set, and Released resets
                // the count to 0, so the next press only clears the flags; for example, a 3-event
                // hold followed by a tap swallows the tap.
                if ((LongPress) && (flLongPress < 5))
                {
                    LongPress = false;
                    flLongPress = 0;
                }
                else
                    switch (PageVM.IsExercise)
                    {
                        case true:
                            // Example: while exercising, a tap runs CancelCommand and marks the
                            // toggle, and the release then sets IsExercise to false.
                            if (PageVM.CancelCommand.CanExecute())
                            {
                                PageVM.CancelCommand.Execute();
                                exerciseToggled = true;
                            }
                            break;

                        case false:
                            if (PageVM.StartCommand.CanExecute())
                            {
                                PageVM.StartCommand.Execute();
                                exerciseToggled = true;
                            }
                            break;
                    };
            };
        }

        private void PImageTouch_Released(object sender, EventArgs e)
        {
            if (BindingContext is ExercisePageViewModel PageVM)
            {
                // This flips IsExercise on a release that follows a start or cancel. Pressed relies
                // on it being flipped after its own switch.
                flLongPress = 0;
                // Without this check, a swallowed press or one whose command could not execute
                // would still flip the state on release.
                if (exerciseToggled)
                    switch (PageVM.IsExercise)
                    {
                        case true:
                            PageVM.IsExercise = false;
                            break;

                        case false:
                            PageVM.IsExercise = true;
                            break;
                    };
            };
        }

        /// <summary>
        /// Each long-press event raises flLongPress. On the 2nd event LongPress is set, and from
        /// the 5th the pause/resume step runs.
        /// </summary>
        private async void PImageTouch_LongPressing(object sender, EventArgs e)
        {
            if (BindingContext is ExercisePageViewModel PageVM)
            {
                switch (PageVM.IsExercise)
                {
                    case true:
                        {
                            flLongPress++;
                            if (flLongPress == 2)
                                LongPress = true;
                            // Clearing exerciseToggled here keeps the release that ends this hold
                            // from flipping IsExercise.
                            if (flLongPress == 5)
                            {
                                LongPress = false;
                                exerciseToggled = false;
                                if (PageVM.PauseResumeCommand.CanExecute())
                                {
                                    // IsResumableExercise is inverted just before
                                    // PauseResumeCommand executes; when the command cannot
                                    // execute, the flag is left alone and the count returns to 0,
                                    // so the same hold can count up again.
                                    PageVM.IsResumableExercise = !PageVM.IsResumableExercise;
                                    PageVM.PauseResumeCommand.Execute();
                                }
                                else
                                    flLongPress = 0;
                               LLEIAL.HideError(LLEIAL);
                            };
                        };
                        break;

                    case false:
                        // When no exercise is running, a hold only sets the image to play.png and
                        // calls SIAL and HIAL on it; no command runs and the count is untouched.
                        PImage.Source = "play.png";
                        SIAL.HideError(PImage);
                        HIAL.Show(PImage);
                        break;
                };
            };
        }

        private async void BlueSwitch_Pressed(object sender, EventArgs e)
        {
            if (BindingContext is ExercisePageViewModel PageVM)
            {
                {
                    // The module image is chosen from BleIsConnected as read right after the
                    // command returns.
                    PageVM.BleChangeCommand.Execute(0);
                    if (PageVM.BleIsConnected == true)
                        LBlueSwitch.Source = "BlueModuleOn107x80-150.png";
                    else
                        LBlueSwitch.Source = "BlueModuleOff107x80-150.png";
                };
            };
        }

        private async void AntSwitch_Pressed(object sender, EventArgs e)
        {
            if (BindingContext is ExercisePageViewModel PageVM)
            {
                {
                    // Follows the Bluetooth switch's pattern, with AntChangeCommand taking no
                    // argument.
                    PageVM.AntChangeCommand.Execute();
                    if (PageVM.AntIsConnected == true)
                        LAntSwitch.Source = "AntModuleOn107x80-150.png";
                    else
                        LAntSwitch.Source = "AntModuleOff107x80-150.png";
                };

            };
        }

        private async void ANTOnOffSwitch_Pressed(object sender, EventArgs e)
        {
            if (BindingContext is ExercisePageViewModel PageVM)
            {
                // Stops ANT and forces both the switch and AntIsOn off, whatever the switch showed
                // before.
                PageVM.AntStopCommand.Execute();
                ANTOnOffSwitch.IsToggled = PageVM.AntIsOn = false;
            };
            // Runs even when BindingContext is not the view model.
            ANTOnOff.HideError(ANTOnOff);
        }

        /// <summary>
        /// Has no body, so a release on the Bluetooth switch does nothing.
        /// </summary>
        private void BlueSwitch_Released(object sender, EventArgs e)
        {
        }
        #endregion
    }
}
