// Stand-in for the Rg.Plugins.Popup package: the popup animations. They animate the popup's
// content with Xamarin.Forms view animations (TranslateTo, ScaleTo) and fade the page's
// background colour in and out, over DurationIn / DurationOut with EasingIn / EasingOut.
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
    /// <summary>The edge the content comes in from or leaves by; Center does not move it.</summary>
    public enum MoveAnimationOptions { Center, Left, Right, Top, Bottom }
}

namespace Rg.Plugins.Popup.Animations.Base
{
    /// <summary>
    /// In the package, GetTopOffset and GetLeftOffset are both protected virtual and return an int
    /// from the plain sum of the sizes. In this stub, GetLeftOffset cannot be overridden, both
    /// return a double, and a size below zero, as before layout, counts as zero.
    /// </summary>
    public abstract class BaseAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public Easing EasingIn { get; set; } = Easing.Linear;
        public Easing EasingOut { get; set; } = Easing.Linear;

        public abstract void Preparing(View content, PopupPage page);
        public abstract void Disposing(View content, PopupPage page);
        public abstract Task Appearing(View content, PopupPage page);
        public abstract Task Disappearing(View content, PopupPage page);

        /// <summary>How far the content moves vertically to be off the page, past its top or bottom edge.</summary>
        protected virtual double GetTopOffset(View content, Page page) => (Math.Max(0, content.Height) + Math.Max(0, page.Height)) / 2;

        /// <summary>How far the content moves sideways to be off the page, past its left or right edge.</summary>
        private protected double GetLeftOffset(View content, Page page) => (Math.Max(0, content.Width) + Math.Max(0, page.Width)) / 2;
    }

    /// <summary>Fades the page's background colour from nothing in, and back to nothing out.</summary>
    public class FadeBackgroundAnimation : BaseAnimation
    {
        Color? background;

        public bool HasBackgroundAnimation { get; set; } = true;

        public override void Preparing(View content, PopupPage page)
        {
            if (!HasBackgroundAnimation) return;
            background = page.BackgroundColor;
            if (background.Value.A > 0) page.BackgroundColor = background.Value.MultiplyAlpha(0);
        }

        public override void Disposing(View content, PopupPage page)
        {
            if (background == null) return;
            page.BackgroundColor = background.Value;
            background = null;
        }

        public override Task Appearing(View content, PopupPage page)
        {
            if (!HasBackgroundAnimation || background == null || background.Value.A <= 0) return Task.CompletedTask;
            return Fade(page, background.Value, 0, 1, DurationIn, EasingIn);
        }

        public override Task Disappearing(View content, PopupPage page)
        {
            if (!HasBackgroundAnimation) return Task.CompletedTask;
            if (background == null) background = page.BackgroundColor;
            if (background.Value.A <= 0) return Task.CompletedTask;
            return Fade(page, background.Value, 1, 0, DurationOut, EasingOut);
        }

        static Task Fade(PopupPage page, Color color, double from, double to, uint length, Easing easing)
        {
            var done = new TaskCompletionSource<bool>();
            page.Animate("PopupBackgroundFade", alpha => page.BackgroundColor = color.MultiplyAlpha(alpha),
                from, to, 16, length, easing, (value, cancelled) => done.TrySetResult(!cancelled));
            return done.Task;
        }
    }
}

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>Slides the content in from PositionIn and out to PositionOut, over the background fade.</summary>
    public class MoveAnimation : FadeBackgroundAnimation
    {
        double? restX, restY;

        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }

        public override void Preparing(View content, PopupPage page)
        {
            base.Preparing(content, page);
            if (content == null) return;
            restX = content.TranslationX;
            restY = content.TranslationY;
        }

        public override void Disposing(View content, PopupPage page)
        {
            base.Disposing(content, page);
            if (content == null || restX == null) return;
            content.TranslationX = restX.Value;
            content.TranslationY = restY.Value;
            restX = restY = null;
        }

        public override Task Appearing(View content, PopupPage page)
        {
            var background = base.Appearing(content, page);
            if (content == null || PositionIn == MoveAnimationOptions.Center) return background;
            double x = restX ?? content.TranslationX, y = restY ?? content.TranslationY;
            var (dx, dy) = Away(PositionIn, content, page);
            content.TranslationX = x + dx;
            content.TranslationY = y + dy;
            return Task.WhenAll(background, content.TranslateTo(x, y, DurationIn, EasingIn));
        }

        public override Task Disappearing(View content, PopupPage page)
        {
            var background = base.Disappearing(content, page);
            if (content == null) return background;
            if (restX == null) { restX = content.TranslationX; restY = content.TranslationY; }
            if (PositionOut == MoveAnimationOptions.Center) return background;
            var (dx, dy) = Away(PositionOut, content, page);
            return Task.WhenAll(background, content.TranslateTo(restX.Value + dx, restY.Value + dy, DurationOut, EasingOut));
        }

        (double, double) Away(MoveAnimationOptions side, View content, Page page)
        {
            switch (side)
            {
                case MoveAnimationOptions.Top: return (0, -GetTopOffset(content, page));
                case MoveAnimationOptions.Bottom: return (0, GetTopOffset(content, page));
                case MoveAnimationOptions.Left: return (-GetLeftOffset(content, page), 0);
                case MoveAnimationOptions.Right: return (GetLeftOffset(content, page), 0);
                default: return (0, 0);
            }
        }
    }

    /// <summary>Scales the content from ScaleIn to its own scale coming in, and to ScaleOut leaving, while it moves.</summary>
    public class ScaleAnimation : MoveAnimation
    {
        double? restScale;

        public double ScaleIn { get; set; } = 0.8;
        public double ScaleOut { get; set; } = 0.8;

        public override void Preparing(View content, PopupPage page)
        {
            base.Preparing(content, page);
            if (content != null) restScale = content.Scale;
        }

        public override void Disposing(View content, PopupPage page)
        {
            base.Disposing(content, page);
            if (content == null || restScale == null) return;
            content.Scale = restScale.Value;
            restScale = null;
        }

        public override Task Appearing(View content, PopupPage page)
        {
            var moving = base.Appearing(content, page);
            if (content == null) return moving;
            var scale = restScale ?? content.Scale;
            content.Scale = ScaleIn;
            return Task.WhenAll(moving, content.ScaleTo(scale, DurationIn, EasingIn));
        }

        public override Task Disappearing(View content, PopupPage page)
        {
            var moving = base.Disappearing(content, page);
            if (content == null) return moving;
            if (restScale == null) restScale = content.Scale;
            return Task.WhenAll(moving, content.ScaleTo(ScaleOut, DurationOut, EasingOut));
        }
    }
}
