/*
 * Adds a show/hide toggle icon to an Android password entry. When the effect attaches, the control
 * gets a trailing visibility-off icon and a touch listener. When a finger lifts inside that icon's
 * width from the right edge, the listener flips the text between masked and plain and swaps the
 * icon to match. Touches elsewhere are left to the view.
 */
using Android.Graphics;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using System;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ResolutionGroupName("Xamarin")]
[assembly: Xamarin.Forms.ExportEffect(typeof(Savings.Droid.Effects.ShowHidePassEffect), "ShowHidePassEffect")]
namespace Savings.Droid.Effects
{
    public class ShowHidePassEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            ConfigureControl();
        }

        protected override void OnDetached()
        {
        }

        void ConfigureControl()
        {
            EditText control = (EditText)Control;
            control.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.ic_visibility_off, 0);
            control.SetOnTouchListener(new OnDrawableTouchListener());
        }
    }

    public class OnDrawableTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        public bool OnTouch(View v, MotionEvent e)
        {


            if (v is EditText && e.Action == MotionEventActions.Up)
            {
                EditText edt = (EditText)v;
                // Index 2 of GetCompoundDrawables is the right-hand drawable; e.g. with Right at
                // 500 and an icon 48 wide, a lift at x 452 or more counts as a tap on the icon.
                if (e.RawX >= (edt.Right - edt.GetCompoundDrawables()[2].Bounds.Width()))
                {
                    // A null transformation means the text is shown plainly, so this branch masks
                    // it again and restores the off icon.
                    if (edt.TransformationMethod == null)
                    {
                        edt.TransformationMethod = PasswordTransformationMethod.Instance;
                        edt.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.ic_visibility_off, 0);
                    }
                    else
                    {
                        edt.TransformationMethod = null;
                        edt.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.ic_visibility_on, 0);
                    }
                    // Returning true consumes the tap on the icon, so it does not reach the
                    // EditText's own touch handling.
                    return true;
                }
            }
            return false;
        }
    }
}
