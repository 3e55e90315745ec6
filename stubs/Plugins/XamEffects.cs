// Stand-in for XamEffects: the touch-colour effect's attached property (the colour shown while
// a view is touched), held on whatever object it is set on.
using Xamarin.Forms;

namespace XamEffects
{
    public static class TouchEffect
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.CreateAttached("Color", typeof(Color), typeof(TouchEffect), Color.Default);
    }
}
