/*
 * Adapts an Action to an AndroidX back-press callback: pressing back while enabled runs the
 * action, or does nothing when it is null.
 */
using System;
using AndroidX.Activity;

namespace Ixvovik.Android.Shared
{
    sealed class BackPressCallback : OnBackPressedCallback
    {
        readonly Action _action;

        internal BackPressCallback(Action action, bool enable) : base(enable)
        {
            _action = action;
        }

        public override void HandleOnBackPressed() =>
            _action?.Invoke();
    }
}
