/*
 * Desktop start of the game: InitConstructor installs a ConfigDesktop and an InputManagerDesktop,
 * and InitGame sizes the window from that config and opens the start menu. ConfigDesktop keeps its
 * settings file and log in a "Greed" folder under the user's local application data. It fixes the
 * resolution at 1280 by 720 and sets the starting settings and theme. InputManagerDesktop turns
 * polled mouse and keyboard state into one-frame events, so a held button or key reports a click
 * or an exit only once.
 */
using Greed.GUI;
using Greed.Scenes;
using Main.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Greed_Source
{
    /// <summary>
    /// The desktop game: a window sized from the config, mouse clicks and the Escape key.
    /// </summary>
    public class Game1 : Main.MainGame
    {
        protected override void InitConstructor()
        {
            IsMouseVisible = true;

            // InitGame reads ResolutionX and ResolutionY from this Config, so it has to be in
            // place before InitGame runs.
            Config = new ConfigDesktop();
            Input = new InputManagerDesktop();
        }

        protected override void InitGame()
        {
            graphics.PreferredBackBufferWidth = Config.ResolutionX;
            graphics.PreferredBackBufferHeight = Config.ResolutionY;
            // The preferred back buffer sizes reach the window only once ApplyChanges is called.
            graphics.ApplyChanges();

            current = new MainMenu();
        }
    }

    public class ConfigDesktop : Config
    {
        private Theme _gameTheme;

        /// <summary>
        /// The settings and the log live in a folder of the user's local application data, which
        /// is created when missing, since otherwise its path would come back empty.
        /// </summary>
        private static string DataFolder => System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create), "Greed");

        public override string LogFilePath { get => System.IO.Path.Combine(DataFolder, "log.txt"); }

        public override string ConfigFilePath { get => System.IO.Path.Combine(DataFolder, "config.cfg"); }

        public override Theme GameTheme { get => _gameTheme; }
        /// <summary>
        /// The size is fixed here and does not come from the saved settings.
        /// </summary>
        public override int ResolutionX { get => 1280; }
        public override int ResolutionY { get => 720; }

        protected override void SetDefaults()
        {
            UiScaleIndex = 0;
            AnimationSpeedIndex = 0;
            PreferredAIDifficulty = 2;
            PreferredDeck = 0;

            // GameTheme returns null until SetDefaults has created this theme.
            _gameTheme = new Theme()
            {
                BackgroundColor = new Color(66, 33, 99)
            };
        }
    }

    public class InputManagerDesktop : InputManager
    {
        /// <summary>
        /// Null means there was no press on this frame; otherwise it holds where the press
        /// happened.
        /// </summary>
        private Point? clickPos;
        private bool exitPressed;
        private ButtonState lastLeftButton;
        private bool lastEscape;

        public override bool Click(Rectangle bounds) => clickPos.HasValue && bounds.Contains(clickPos.Value);

        public override bool ClickOcurred() => clickPos.HasValue;

        public override void Init()
        {
            clickPos = null;
            exitPressed = false;
            // Seeding the last states from the current ones stops a button or key that is already
            // held when Init runs from counting as a new press.
            lastLeftButton = Mouse.GetState().LeftButton;
            lastEscape = Keyboard.GetState().IsKeyDown(Keys.Escape);
        }

        public override void Update()
        {
            // A press counts for one Update only: the frame the button or key goes down.
            MouseState mouse = Mouse.GetState();
            // For example, released on the last Update and pressed now gives the mouse position,
            // while pressed on both gives null.
            clickPos = mouse.LeftButton == ButtonState.Pressed && lastLeftButton == ButtonState.Released ? mouse.Position : null;
            lastLeftButton = mouse.LeftButton;

            bool escape = Keyboard.GetState().IsKeyDown(Keys.Escape);
            exitPressed = escape && !lastEscape;
            lastEscape = escape;
        }

        public override bool CheckExitInput() => exitPressed;

        public override void End() => ClearInputs();

        /// <summary>
        /// lastLeftButton and lastEscape are left as they are, so a button that is still held after
        /// clearing does not fire again.
        /// </summary>
        public override void ClearInputs()
        {
            clickPos = null;
            exitPressed = false;
        }
    }
}
