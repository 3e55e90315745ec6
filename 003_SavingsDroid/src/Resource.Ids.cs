/*
 * Warning 1591, about missing XML comments, is silenced for these public members and restored at
 * the end. Each nested class is partial and merges with the designer's class of the same name, so
 * a member name declared in both places would stop the build.
 */
#pragma warning disable 1591

namespace Savings.Droid {

    // The resources that the code uses and Resource.designer.cs does not declare: the layout,
    // the id and the drawables shipped under Resources/, and the styleable arrays that the
    // designer's static constructor fills.
    public partial class Resource {

        public partial class Drawable {
            // aapt resource value: 0x7f080000
            public const int ic_visibility_off = 2131230720;
            // aapt resource value: 0x7f080001
            public const int ic_visibility_on = 2131230721;
        }

        public partial class Id {
            // aapt resource value: 0x7f0a0000
            public const int SplashImage = 2131361792;
        }

        public partial class Layout {
            // aapt resource value: 0x7f0d0000
            public const int SplashLayout = 2131558400;
        }

        public partial class Styleable {
            /// <summary>
            /// One declaration makes all of these public static int[] fields; none has an
            /// initialiser here, so each reads as null until it is assigned.
            /// </summary>
            public static int[]
                ActionBar, ActionBarLayout, ActionMenuItemView, ActionMenuView, ActionMode,
                ActivityChooserView, AlertDialog, AnimatedStateListDrawableCompat,
                AnimatedStateListDrawableItem, AnimatedStateListDrawableTransition,
                AppBarLayout, AppBarLayoutStates, AppBarLayout_Layout, AppCompatImageView,
                AppCompatSeekBar, AppCompatTextHelper, AppCompatTextView, AppCompatTheme,
                BottomAppBar, BottomNavigationView, BottomSheetBehavior_Layout, ButtonBarLayout,
                CardView, Chip, ChipGroup, CollapsingToolbarLayout,
                CollapsingToolbarLayout_Layout, ColorStateListItem, CompoundButton,
                CoordinatorLayout, CoordinatorLayout_Layout, DesignTheme, DrawerArrowToggle,
                FloatingActionButton, FloatingActionButton_Behavior_Layout, FlowLayout,
                FontFamily, FontFamilyFont, ForegroundLinearLayout, Fragment,
                FragmentContainerView, GradientColor, GradientColorItem, ItemsViewRendererTheme,
                LinearLayoutCompat, LinearLayoutCompat_Layout, ListPopupWindow,
                LoadingImageView, LottieAnimationView, MapAttrs, MaterialButton,
                MaterialCardView, MaterialComponentsTheme, MediaRouteButton, MenuGroup,
                MenuItem, MenuView, NavigationView, PopupWindow, PopupWindowBackgroundState,
                RecycleListView, RecyclerView, ScrimInsetsFrameLayout,
                ScrollingViewBehavior_Layout, SearchView, SfBusyIndicator, SignInButton,
                Snackbar, SnackbarLayout, Spinner, StateListDrawable, StateListDrawableItem,
                SwitchCompat, TabItem, TabLayout, TextAppearance, TextInputLayout,
                ThemeEnforcement, Toolbar, View, ViewBackgroundHelper, ViewStubCompat;
        }
    }
}
#pragma warning restore 1591
