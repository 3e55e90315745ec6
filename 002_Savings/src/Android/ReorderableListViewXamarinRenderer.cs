/*
 * Registers an Android renderer for ReorderableListView that adds nothing to the stock
 * ListViewRenderer.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Savings;
using Savings.Android;
using Savings.Listview;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ReorderableListView), typeof(ReorderableListViewXamarinRenderer))]
namespace Savings.Android
{
    public class ReorderableListViewXamarinRenderer : ListViewRenderer
    {
        /// <summary>
        /// Forwards the Android context that the base renderer requires.
        /// </summary>
        public ReorderableListViewXamarinRenderer(Context context) : base(context)
        {
        }
    }
}
