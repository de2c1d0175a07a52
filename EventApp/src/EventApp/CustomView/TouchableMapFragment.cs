/*
 * Lets callers know when the user touches a Google Maps fragment. OnCreateView lays a transparent,
 * full-size TouchableWrapper over the map's view. It relays the wrapper's Down and Up/Cancel
 * callbacks as the fragment's TouchDown and TouchUp events, while the touches themselves still
 * reach the map.
 */
using Android.Gms.Maps;
using Android.OS;
using Android.Runtime;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.App;

namespace EventApp.CustomView
{
    public class TouchableMapFragment : MapFragment
    {
        public event System.EventHandler TouchDown;
        public event System.EventHandler TouchUp;

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            Android.Views.View view = base.OnCreateView(inflater, container, savedInstanceState);
            var wrapper = new TouchableWrapper(Activity);
            wrapper.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
            ((ViewGroup)view).AddView(wrapper, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            wrapper.TouchUp = () => TouchUp?.Invoke(this, System.EventArgs.Empty);
            wrapper.TouchDown = () => TouchDown?.Invoke(this, System.EventArgs.Empty);
            return view;
        }

        private class TouchableWrapper : FrameLayout
        {
            public System.Action TouchDown, TouchUp;
            public TouchableWrapper(Context context) : this(context, null) { }
            /// <summary>
            /// Used by the Android binding runtime when it wraps an existing Java object.
            /// </summary>
            protected TouchableWrapper(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }
            public TouchableWrapper(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
            public TouchableWrapper(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
            public override bool DispatchTouchEvent(MotionEvent e)
            {
                switch (e.Action)
                {
                    case Android.Views.MotionEventActions.Down:
                        TouchDown?.Invoke();
                        break;
                    case Android.Views.MotionEventActions.Up:
                    // Cancel counts as a release, so TouchUp still fires when a parent takes over
                    // the gesture.
                    case Android.Views.MotionEventActions.Cancel:
                        TouchUp?.Invoke();
                        break;
                }
                // Passing the event on to the base dispatch keeps panning and zooming working on
                // the map.
                return base.DispatchTouchEvent(e);
            }
        }
    }
}
