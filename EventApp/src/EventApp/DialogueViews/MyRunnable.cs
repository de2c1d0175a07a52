using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using Bumptech.Glide;
using EventApp.Core.Gamification;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.UserStateAPI;
using EventApp.CustomView.RewardsToastMessages;
using EventApp.DialogueViews;
using Java.Lang.Reflect;
using RenleDex.Standard;
using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using RenleDex.Standard.ViewModels;
using RenleDex.Standard.ViewModels.EventHub;
using Newtonsoft.Json;
using System;
using System.Linq.Expressions;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Model;
using static AndroidX.RecyclerView.Widget.RecyclerView;

namespace EventApp.DialogueViews
{
    /// <summary>
    /// Java runnable that holds its action until it runs, so a posted action is not collected
    /// before it executes.
    /// </summary>
    public class MyRunnable : Java.Lang.Object, Java.Lang.IRunnable
    {
        private readonly WeakReference<Action> actionRef;
        private readonly Action heldAction;

        public MyRunnable(Action action)
        {
            actionRef = new WeakReference<Action>(action);
            heldAction = action;
        }

        public void Run()
        {
            // The delegate is held strongly, so it is still available here; a null action does nothing.
            actionRef.TryGetTarget(out Action action);
            action?.Invoke();
        }
    }
}
