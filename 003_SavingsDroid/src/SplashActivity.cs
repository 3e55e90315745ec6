/*
 * A launcher splash screen that shows its layout and slides the image 100 pixels upward over one
 * second. After a one-second wait on a pool thread, it starts MainActivity. NoHistory keeps the
 * splash off the back stack.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Animation;
using System.Threading;

namespace Savings.Droid
{
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.SplashLayout);

            ThreadPool.QueueUserWorkItem(o => LoadActivity());
            ImageView ImageIntro = FindViewById<ImageView>(Resource.Id.SplashImage);
            ObjectAnimator animation = ObjectAnimator.OfFloat(ImageIntro, "translationY", -100);
            animation.SetDuration(1000);
            animation.Start();
        }


        private void LoadActivity()
        {
            Thread.Sleep(1000);
            // StartActivity is posted to the UI thread because the wait ran on a thread-pool
            // thread.
            RunOnUiThread(() =>
            {
                StartActivity(typeof(MainActivity));
            });
        }

    }
}
