// Stand-in for the Android device: it starts the app as Android does, by creating the activity
// that is marked MainLauncher and calling its OnCreate. It gives no touch screen: MonoGame
// DesktopGL turns no mouse click into a TouchPanel tap.
using System;
using System.Linq;
using System.Reflection;

namespace Android.App
{
    public static class Device
    {
        public static void Main()
        {
            // A device gives every app its own folder, which the app finds in place.
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.Create);
            Type launcher = typeof(Device).Assembly.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(launcher);
            activity.Create(null);
        }
    }
}
