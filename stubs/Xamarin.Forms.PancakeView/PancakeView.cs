// Stand-in for the Xamarin.Forms.PancakeView package: PancakeView, a ContentView drawn with
// rounded corners. The phone draws nothing, so it lays out its content as a ContentView does and
// keeps its corner radius.
namespace Xamarin.Forms.PancakeView
{
    public class PancakeView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius));

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
