/*
 * Fades the popup page's background drawable by animating its alpha from 0 to 255 over 250
 * milliseconds, and hands back a task that completes when the animator ends, so the popup
 * framework can await the animation.
 */
using Android.Animation;
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Platforms.Android.Animations;
using System.Threading.Tasks;

namespace Savings.Android.Platforms.Animations
{
    public class BackgroundAlphaAnimation : ForegroundAnimation
    {
        private int _alpha;

        protected override Task<bool> Animate(bool isDismiss)
        {
            _alpha = isDismiss ? 0 : 255;

            var animator = ValueAnimator.OfInt(0, 255).SetDuration(250);
            animator.Update += (sender, e) =>
            {
                var value = (int)e.Animation.AnimatedValue;

                var backgroundDrawable = Page.Background;

                // Pages without a background drawable are skipped, but the animation still runs
                // and completes.
                if (backgroundDrawable != null)
                    backgroundDrawable.SetAlpha(value);
            };

            var tsc = new TaskCompletionSource<bool>();

            // TrySetResult keeps a repeated end event from throwing on an already completed task.
            animator.AnimationEnd += (o, e) => tsc.TrySetResult(true);

            animator.Start();

            return tsc.Task;
        }
    }
}   
