// Stand-in for the Lottie animation view: a Xamarin.Forms view holding the animation name. Nothing is
// drawn; playing lasts a short fixed time, after which OnFinishedAnimation is raised on the main thread.
using System;
using Xamarin.Forms;

namespace Lottie.Forms
{
    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(string), typeof(AnimationView),
            propertyChanged: (b, o, n) => ((AnimationView)b).PlayIfAuto());

        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(AnimationView), false,
            propertyChanged: (b, o, n) => ((AnimationView)b).PlayIfAuto());

        /// <summary>How long one play of an animation lasts here.</summary>
        public static readonly TimeSpan PlayTime = TimeSpan.FromSeconds(1);

        private int playCount;

        public event EventHandler OnFinishedAnimation;

        public string Animation
        {
            get => (string)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        /// <summary>Plays the animation from the start; a new play replaces one still running.</summary>
        public void PlayAnimation()
        {
            if (string.IsNullOrEmpty(Animation))
            {
                return;
            }
            int play = ++playCount;
            Device.StartTimer(PlayTime, () =>
            {
                if (play == playCount)
                {
                    OnFinishedAnimation?.Invoke(this, EventArgs.Empty);
                }
                return false;
            });
        }

        private void PlayIfAuto()
        {
            if (AutoPlay)
            {
                PlayAnimation();
            }
        }
    }
}
