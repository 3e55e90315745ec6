/*
 * WebView subclass that adds a bindable integer ZoomInLevel, which defaults to 3 and binds two-way
 * by default.
 */
using Xamarin.Forms;

namespace Savings.Components
{
    public class MyWebView : WebView
    {
        /// <summary>
        /// BindingMode.TwoWay as the default lets a bound source receive values written to this
        /// property without stating a mode in each binding.
        /// </summary>
        public static readonly BindableProperty ZoomInLevelProperty = BindableProperty.Create(nameof(ZoomInLevel), typeof(int), typeof(MyWebView), 3,
                                                                                               BindingMode.TwoWay, propertyChanged:OnZoomInLevelPropertyChanged);
        #region Properties  
        public int ZoomInLevel
        {
            set
            {
               
            }
            get
            {
                // The value comes from the bindable property store, so it reflects the default or
                // whatever a binding has set.
                return (int)GetValue(ZoomInLevelProperty);
            }
        }


        #endregion

        static void OnZoomInLevelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }


        #region Contsructors  
        public MyWebView()
        {

        }
        #endregion
    }
}
