/*
 * Starts the app on Android: sets up Xamarin.Forms and the popup plugin, stores the screen size in
 * App in density-independent units, then loads App.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Savings.Droid
{
    [Activity(Label = "Melralio Jewellers", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this);
            // For example, 1080 px at a density of 2.75 gives 392, because the cast drops the
            // fraction.
            App.ScreenHeight = (int)(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density);
            App.ScreenWidth = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);
            // The splash screen starts this activity without extras; a notification opens it
            // with the notification's data.
            LoadApplication(new App(Intent.Extras != null));
        }

        public override void OnBackPressed()
        {
            // An open popup takes the back key first; without one, the activity's usual back runs.
            Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);
        }
    }
}
