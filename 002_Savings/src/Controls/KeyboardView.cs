/*
 * Grid subclass whose constructor adds nothing to Grid's own setup.
 */
using Xamarin.Forms;

namespace Savings.Controls
{
    public class KeyboardView : Grid
    {
        public KeyboardView()
        {

        }
    }
}
