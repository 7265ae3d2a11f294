/*
 * Starts the game on Android. The activity creates an AndroidGame, sets its view as the screen
 * content and runs it. AndroidGame gives the shared base game Android-specific config and input,
 * and opens on the main menu. InputManagerAndroid turns tap gestures into one click position per
 * update, which Click and ClickOcurred read until the next Update resets it.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Android.Views;
using Greed.Scenes;
using Microsoft.Xna.Framework.Input;
using Main.Engine;
using System;
using Greed.GUI;

namespace GreedAndroid
{
    [Activity (Label = "Greed"
        , MainLauncher = true
        , Icon = "@drawable/icon"
        , Theme = "@style/Theme.Splash"
        , AlwaysRetainTaskState = true
        , LaunchMode = LaunchMode.SingleInstance
        , ScreenOrientation = ScreenOrientation.FullUser
        , ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class Activity1 : AndroidGameActivity
    {
        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);			
			
            var app = new AndroidGame();
            // The game's rendering view comes from its service container and must be set as the
            // content before Run starts the loop.
            SetContentView ((View) app.Services.GetService(typeof (View)));
            app.Run ();
        }
    }

    public class AndroidGame : Main.MainGame
    {
        protected override void InitConstructor()
        {
            graphics.IsFullScreen = true;
            // The game stays in portrait, even though the activity attribute allows any
            // orientation the user picks.
            graphics.SupportedOrientations = DisplayOrientation.Portrait;

            Config = new ConfigAndroid();
            Input = new InputManagerAndroid();
        }

        protected override void InitGame()
        {
            current = new MainMenu();
        }
    }

    public class ConfigAndroid : Config
    {
        private Theme _gameTheme;

        /// <summary>
        /// The log goes to the public Documents folder, while the config file stays in the app's
        /// personal folder.
        /// </summary>
        public override string LogFilePath { get => Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments) + "/log.txt"; }

        public override string ConfigFilePath { get => System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/config.cfg"; }

        public override Theme GameTheme { get => _gameTheme; }
        /// <summary>
        /// The game uses a fixed 480 by 640 portrait resolution.
        /// </summary>
        public override int ResolutionX { get => 480; }
        public override int ResolutionY { get => 640; }

        protected override void SetDefaults()
        {
            UiScaleIndex = 0;
            AnimationSpeedIndex = 0;
            PreferredAIDifficulty = 2;
            PreferredDeck = 0;

            // GameTheme returns null until SetDefaults has run.
            _gameTheme = new Theme()
            {
                BackgroundColor = new Color(66, 33, 99)
            };
        }
    }

    public class InputManagerAndroid : InputManager
    {
        private Point? clickPos;

        public override bool Click(Microsoft.Xna.Framework.Rectangle bounds) => clickPos.HasValue && bounds.Contains(clickPos.Value);

        public override bool ClickOcurred() => clickPos.HasValue;

        public override void Init()
        {
            TouchPanel.EnabledGestures = GestureType.Tap;
            clickPos = null;
        }

        public override void Update()
        {
            // A tap counts as a click for one update only.
            clickPos = null;

            while (TouchPanel.IsGestureAvailable)
            {
                GestureSample g = TouchPanel.ReadGesture();

                switch (g.GestureType)
                {
                    case GestureType.Tap:
                        // The last queued tap wins. If two taps arrive in one frame, only the
                        // second position is kept.
                        clickPos = g.Position.ToPoint();
                        break;
                }
            }
        }

        /// <summary>
        /// MonoGame reports the Android back button as the GamePad Back button.
        /// </summary>
        public override bool CheckExitInput() => GamePad.GetState(Microsoft.Xna.Framework.PlayerIndex.One).IsButtonDown(Buttons.Back);

        public override void End() => clickPos = null;

        public override void ClearInputs() => clickPos = null;
    }
}
