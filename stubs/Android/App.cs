// Stand-in for Android.App of the Android platform, which these machines can't have: only the
// members that the game's Android start calls.
using System;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity
    {
        /// <summary>The view that SetContentView last showed.</summary>
        public Android.Views.View ContentView { get; private set; }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        public void SetContentView(Android.Views.View view) => ContentView = view;

        /// <summary>What the device does when it starts the activity.</summary>
        internal void Create(Android.OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple,
        SingleTop,
        SingleTask,
        SingleInstance
    }

    public enum ScreenOrientation
    {
        Unspecified,
        Portrait,
        Landscape,
        FullUser
    }

    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 1,
        KeyboardHidden = 2,
        Orientation = 4,
        ScreenSize = 8
    }
}

namespace Android.Views
{
    public class View
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// On a device this renumbers the ids of library resources; the app's own ids in its
        /// Resource class are already final, so there is nothing to change here.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Microsoft.Xna.Framework
{
    /// <summary>Stand-in for MonoGame's Android activity, which hosts the game's view.</summary>
    public class AndroidGameActivity : Android.App.Activity
    {
    }
}
