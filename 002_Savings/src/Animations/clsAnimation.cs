/*
 * Static helpers run short translate and fade sequences on any view, and UserAnimation is a
 * Rg.Plugins.Popup animation that slides popup content between the offset from GetTopOffset and
 * its resting TranslationY. The popup plugin calls UserAnimation in the order Preparing,
 * Appearing, Disappearing, Disposing, and all four share _defaultTranslationY. Preparing records
 * that value and hides the page. Appearing moves the content to the offset and animates it back.
 * Disappearing records the value again and animates out. Disposing restores the value and shows
 * the page.
 */
using System;
using Xamarin.Forms;
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Pages;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Savings.Animations
{
    public static class clsAnimation
    {
        /// <summary>
        /// Fades to full opacity over 200 ms while moving back to the origin over 250 ms, so the
        /// awaited call ends after about 250 ms.
        /// </summary>
        public static async Task FadeAnimY(View view)
        {
            await Task.WhenAll(view.FadeTo(1, length: 200), view.TranslateTo(0, 0, length: 250));
        }

        public static async Task Ani_Fade(View vw)
        {
            await Task.WhenAll(vw.FadeTo(1, 200), vw.TranslateTo(0, 0, 250));

        }

        /// <summary>
        /// Four 100 ms steps in sequence move X to 300, then 50, then 150, and end at 0, giving a
        /// swing that settles at the origin after about 400 ms.
        /// </summary>
        public static async Task Ani_Left2Right(View vw)
        {
            await Task.WhenAll(vw.TranslateTo(300, 0, 100));
            await Task.WhenAll(vw.TranslateTo(50, 0, 100));
            await Task.WhenAll(vw.TranslateTo(150, 0, 100));
            await Task.WhenAll(vw.TranslateTo(0, 0, 100));

        }

        public static async Task Ani_FadeUp(View vw)
        {
            await Task.WhenAll(vw.TranslateTo(0, 100, 200));
            await Task.WhenAll(vw.TranslateTo(0, 0, 200));

        }

        /// <summary>
        /// Ends 100 units below the origin, the reverse of Ani_FadeUp.
        /// </summary>
        public static async Task Ani_FadeDown(View vw)
        {
            await Task.WhenAll(vw.TranslateTo(0, 0, 200));
            await Task.WhenAll(vw.TranslateTo(0, 100, 200));

        }

        public static async Task FadeDown(View vw)
        {
            // A length of 0 snaps the view to the origin before it slides 50 units down over 100
            // ms.
            await Task.WhenAll(vw.TranslateTo(0, 0, 0));
            await Task.WhenAll(vw.TranslateTo(0, 50, 100));

        }
    }

    class UserAnimation : FadeBackgroundAnimation
    {
        double _defaultTranslationY;

        public UserAnimation()
        {
            DurationIn = DurationOut = 300;

            EasingIn = Easing.Linear;
            EasingOut = Easing.Linear;


        }

        public override void Preparing(View content, PopupPage page)
        {
            base.Preparing(content, page);

            // Hiding the page keeps it from showing the content at its resting place before
            // Appearing moves it to the offset.
            page.IsVisible = false;

            if (content == null)
                return;

            _defaultTranslationY = content.TranslationY;
        }

        public override void Disposing(View content, PopupPage page)
        {
            base.Disposing(content, page);

            page.IsVisible = true;

            if (content == null)
                return;

            content.TranslationY = _defaultTranslationY;
        }

        public override async Task Appearing(View content, PopupPage page)
        {
            // The base background fade and the slide are awaited together, so Appearing finishes
            // only when both have ended.
            var aggregatedAppearingTask = new List<Task>
            {
                base.Appearing(content, page)
            };

            if (content != null)
            {
                var topOffset = GetTopOffset(content, page);
                content.TranslationY = topOffset;
                aggregatedAppearingTask.Add(content.TranslateTo(content.TranslationX, _defaultTranslationY, DurationIn,
                    EasingIn));
            }

            page.IsVisible = true;
            await Task.WhenAll(aggregatedAppearingTask);
        }

        public override async Task Disappearing(View content, PopupPage page)
        {
            var aggregatedDisappearingTask = new List<Task>
            {
                base.Disappearing(content, page)
            };

            if (content != null)
            {
                // Recording the current value here means Disposing restores the position the
                // content had when closing began.
                _defaultTranslationY = content.TranslationY;
                var topOffset = GetTopOffset(content, page);
                aggregatedDisappearingTask.Add(content.TranslateTo(content.TranslationX, topOffset, DurationOut,
                    EasingOut));
            }

            await Task.WhenAll(aggregatedDisappearingTask);
        }
    }
}
