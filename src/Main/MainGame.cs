/*
 * Runs the MonoGame loop for a scene-based game and serves static helpers through the one instance
 * stored in the constructor. Input, Config and the first scene come from subclasses; they must be
 * set before Initialize reads the config and starts input, and before LoadContent initializes the
 * scene. Each Update steps queued cutscene enumerators and then, unless one waits, the scene.
 * ChangeScene only records the next scene; Draw captures the old scene into a render target and
 * plays a card-flip animation that swaps scenes halfway. Loaded textures, fonts and sounds are
 * cached in static dictionaries, and DrawString turns $-coloured text into Drawable entries that
 * DrawScene renders with the UI scale.
 */
using Greed;
using Greed_Source.Properties;
using Main.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Main
{
    public abstract class MainGame : Game
    {
        /// <summary>
        /// Every static helper goes through this instance, so the most recently constructed game is
        /// the one they use.
        /// </summary>
        private static MainGame singleton;
        /// <summary>
        /// Keys are the character after a '$' in text given to DrawString; digits and letters share
        /// some colours, such as '0' and 'c' for black. A key missing here makes DrawString throw.
        /// </summary>
        public static readonly Dictionary<char, Color> ColorValues = new Dictionary<char, Color>()
        {
            ['0'] = Color.Black,
            ['1'] = Color.Yellow,
            ['2'] = Color.LightGreen,
            ['3'] = Color.Blue,
            ['4'] = new Color(250,50,50),
            ['5'] = Color.Gray,
            ['6'] = Color.White,
            ['7'] = Color.DarkOrange,
            ['8'] = Color.OrangeRed,

            ['c'] = Color.Black,
            ['y'] = Color.Yellow,
            ['g'] = Color.LightGreen,
            ['b'] = Color.Blue,
            ['r'] = new Color(250,50,50)
        };
        /// <summary>
        /// Filled by the Load methods and keyed by the file object; UnloadContent disposes the
        /// textures and sounds and clears all three.
        /// </summary>
        public static readonly Dictionary<TextureFiles, Texture2D> Textures = new Dictionary<TextureFiles, Texture2D>();
        public static readonly Dictionary<FontFiles, SpriteFont> Fonts = new Dictionary<FontFiles, SpriteFont>();
        public static readonly Dictionary<SoundFiles, SoundEffect> Sounds = new Dictionary<SoundFiles, SoundEffect>();

        /// <summary>
        /// A 1x1 white texture made in LoadContent, so it is null before that runs.
        /// </summary>
        public static Texture2D Square { get; private set; }
        public static double DeltaTime { get; private set; }
        /// <summary>
        /// Counts Updates and wraps back to 0 after 7559.
        /// </summary>
        public static int GlobalCounter { get; private set; }
        public static InputManager Input { get; protected set; }
        public static Config Config { get; protected set; }

        protected readonly GraphicsDeviceManager graphics;
        protected SpriteBatch spriteBatch;

        /// <summary>
        /// A non-null next means a change is pending; ChangeScene and QueueScene ignore new
        /// requests until PerformSceneChange clears it.
        /// </summary>
        protected IScene current, next;

        //Transition;
        private RenderTarget2D screenTransition;
        private double screenTransitionTimer;
        private bool transitioning;
        /// <summary>
        /// Which part of the flip plays: 0 shrinks, 1 narrows to edge-on, 2 holds, 3 widens, 4
        /// grows back.
        /// </summary>
        private int screenTransitionSection;
        /// <summary>
        /// Number of Draw calls that hold the edge-on view before the hold timer may start; set to
        /// 3 when a change begins.
        /// </summary>
        private int transitionWaiting;

        /// <summary>
        /// Enumerators are stepped once per Update until they yield Stop or run out, and are
        /// cleared on every scene change.
        /// </summary>
        private readonly List<IEnumerator<CutsceneInstruccion>> cutscenes = new List<IEnumerator<CutsceneInstruccion>>();

        public MainGame()
        {
            //Initialize vars
            RNG = new Random();
            GlobalCounter = 0;
            screenTransitionTimer = 0;
            screenTransitionSection = 0;
            transitioning = false;
            next = null;

            singleton = this;
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            // Runs once the graphics manager and the content root exist, before the logger is
            // started.
            InitConstructor();

            Logger.Init();
            Logger.LogInfo("-----------GAME STARTED------------");
        }

        /// <summary>
        /// UP shares 0 with LEFT and DOWN shares 2 with RIGHT, so GetPosition serves both axes, and
        /// any other value, such as ALIGN_CENTER, means centred.
        /// </summary>
        public const byte ALIGN_LEFT = 0, ALIGN_CENTER = 1, ALIGN_RIGHT = 2;
        public const byte ALIGN_UP = 0, ALIGN_DOWN = 2;

        protected abstract void InitConstructor();
        protected abstract void InitGame();

        /// <summary>
        /// The new scene is built now, and preInit runs on it before its Init, which waits for the
        /// flip's midpoint. While another change is pending, the call does nothing and preInit is
        /// not run.
        /// </summary>
        public static void ChangeScene<T>(Action<T> preInit = null) where T: IScene, new()
        {
            if (singleton.next == null)
            {
                singleton.next = new T();
                preInit?.Invoke((T)singleton.next);
            }
        }

        /// <summary>
        /// Nothing runs until the enumerator is first stepped, for example after AddCutscene. It
        /// then requests the change as ChangeScene does and yields Stop, so the runner drops it. It
        /// is reached only in a frame in which no cutscene ahead of it yields WaitForFrame.
        /// </summary>
        public static IEnumerator<CutsceneInstruccion> QueueScene<T>(Action<T> preInit = null) where T : IScene, new()
        {
            if (singleton.next == null)
            {
                singleton.next = new T();
                preInit?.Invoke((T)singleton.next);
            }
            yield return CutsceneInstruccion.Stop;
        }

        protected sealed override void Initialize()
        {
            // Config is read first, so the language and UI scale are known before input and the
            // game start.
            Config.Init();
            if (Config.Language != null)
            {
                try
                {
                    // An unknown culture name throws; Language is then cleared so that Save leaves
                    // it out of the file.
                    Strings.Culture = new CultureInfo(Config.Language);
                }
                catch
                {
                    Config.Language = null;
                }
            }

            Input.Init();

            InitGame();

            // Read after InitGame, so any back-buffer size it sets is the size used for Screen and
            // the transition target.
            ScreenWidth = graphics.PreferredBackBufferWidth;
            ScreenHeight = graphics.PreferredBackBufferHeight;
            Screen = new Rectangle(0, 0,ScreenWidth, ScreenHeight);

            // Holds a full-screen snapshot that the flip animation shrinks and stretches.
            screenTransition = new RenderTarget2D(GraphicsDevice, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);

            base.Initialize();
        }

        protected sealed override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Square = new Texture2D(GraphicsDevice, 1, 1);
            Square.SetData(new Color[] { Color.White });

            // current must already be assigned by the subclass at this point.
            current.Init();
        }

        protected sealed override void UnloadContent()
        {
            Config.Save();
            foreach (var x in Textures.Values)
                x.Dispose();
            foreach (var x in Sounds.Values)
                x.Dispose();
            screenTransition?.Dispose();

            Textures.Clear();
            Fonts.Clear();
            Sounds.Clear();

            current?.End();
            current = null;

            Content.Unload();
            Square.Dispose();
            Logger.Dump();
        }

        private void PerformSceneChange()
        {
            // The old scene's cutscenes are dropped, the old scene ends before the new one inits,
            // and next is cleared last so a new change can be requested.
            cutscenes.Clear();
            current.End();
            current = next;
            current.Init();
            next = null;
        }

        protected sealed override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            DeltaTime = gameTime.ElapsedGameTime.TotalSeconds;
            GlobalCounter = (GlobalCounter + 1) % 7560;

            // While the window is inactive, input is cleared so no stale press reaches the scene.
            if (IsActive)
                Input.Update();
            else
                Input.ClearInputs();

            // While the flip plays, input handling, cutscenes and the scene's Update are all
            // frozen. Draw advances its timer.
            if (transitioning)
            {
                return;
            }

            // A back press takes the whole frame: no cutscene is stepped and the scene is not
            // updated.
            if (Input.CheckExitInput()) //Back
            {
                current?.OnBackPressed();
            }
            else if(cutscenes.Count > 0)
            {
                // Each instruction resets wait, and the loop stops at the first WaitForFrame,
                // skipping the cutscenes after it and the scene's Update. For example, with [A,
                // B], where A yields Proceed and B WaitForFrame, both are stepped but the scene is
                // not updated.
                bool wait = false;
                int sentToLast = 0;
                for (int i = 0; i < cutscenes.Count; i++)
                {
                    var cutscene = cutscenes[i];
                    if(cutscene.MoveNext())
                    {
                        switch (cutscene.Current)
                        {
                            case CutsceneInstruccion.WaitForFrame:
                                wait = true;
                                break;
                            // Stop removes the enumerator, and i steps back so the next one,
                            // shifted into this slot, is not skipped.
                            case CutsceneInstruccion.Stop:
                                wait = false;
                                cutscenes.RemoveAt(i);
                                i--;
                                break;
                            case CutsceneInstruccion.Proceed:
                                wait = false;
                                break;
                            // The enumerator is moved to the end of the list, so it will be
                            // advanced again later in this same loop pass. A pass takes no more
                            // of these than there are cutscenes, so one that keeps yielding
                            // SendToLast waits for the next frame instead of looping here.
                            case CutsceneInstruccion.SendToLast:
                                wait = false;
                                cutscenes.RemoveAt(i);
                                cutscenes.Add(cutscene);
                                i--;
                                if (++sentToLast > cutscenes.Count)
                                    i = cutscenes.Count;
                                break;
                        }
                    }
                    else
                    {
                        // An enumerator that has finished is dropped the same way as one that
                        // yields Stop.
                        cutscenes.RemoveAt(i);
                        i--;
                    }
                    if (wait) break;
                }
                // The scene updates only if no cutscene waited; if every cutscene finished this
                // frame, it still updates.
                if (!wait) current.Update();
            }
            else
                current.Update();
        }
        
        protected sealed override void Draw(GameTime gameTime)
        {
            // While flipping, only the snapshot is drawn and the scene's own drawing is skipped.
            if(transitioning)
            {
                screenTransitionTimer += DeltaTime;
                // scaleX is the horizontal scale and scaleY the vertical scale of the snapshot. 1
                // means full screen.
                double scaleX = 1, scaleY = 1;

                switch (screenTransitionSection)
                {
                    // Shrinks from full size to 0.75 over 0.25 s, since t is the timer times 4; at
                    // 0.125 s the scale is 0.875.
                    case 0:
                        scaleX = Extentions.Lerp(1, 0.75, screenTransitionTimer * 4);
                        scaleY = Extentions.Lerp(1, 0.75, screenTransitionTimer * 4);
                        // The frame that passes 0.25 s would lerp below 0.75, so the scale is
                        // pinned to 0.75 as the next section starts.
                        if (screenTransitionTimer > 0.25)
                        {
                            scaleX = 0.75;
                            scaleY = 0.75;
                            screenTransitionSection = 1;
                            screenTransitionTimer = 0;
                            SoundFiles.CardDraw.Play();
                        }
                        break;
                    // The width narrows from 0.75 to 0 over 0.5 s while the height stays at 0.75,
                    // so the snapshot turns edge-on.
                    case 1:
                        scaleY = 0.75;
                        scaleX = Extentions.Lerp(0.75, 0, screenTransitionTimer * 2);
                        if (screenTransitionTimer > 0.5)
                        {
                            scaleX = 1;
                            
                            screenTransitionSection = 2;
                            screenTransitionTimer = 0;
                            // At the edge-on point the scene is swapped, and the new scene is
                            // drawn into the same target, replacing the old snapshot, so the
                            // second half shows the new scene.
                            PerformSceneChange();

                            //Draw New scene into;
                            GraphicsDevice.SetRenderTarget(screenTransition);
                            DrawScene();
                            GraphicsDevice.SetRenderTarget(null);

                            scaleX = 0;
                        }
                        break;
                    // Held edge-on. While transitionWaiting counts down, one per Draw, the timer
                    // is reset, so the 0.25 s hold starts only after those calls.
                    case 2:
                        scaleY = 0.75;
                        scaleX = 0;
                        if (transitionWaiting > 0)
                        {
                            transitionWaiting--;
                            screenTransitionTimer = 0;
                        }
                        else if (screenTransitionTimer > 0.25)
                        {
                            screenTransitionSection = 3;
                            screenTransitionTimer = 0;
                        }
                        break;
                    // Mirrors section 1: the width grows from 0 to 0.75 over 0.5 s.
                    case 3:
                        scaleY = 0.75;
                        scaleX = Extentions.Lerp(0, 0.75, screenTransitionTimer * 2);
                        if (screenTransitionTimer > 0.5)
                        {
                            scaleX = 0.75;
                            screenTransitionTimer = 0;
                            screenTransitionSection = 4;
                        }
                        break;
                    // Grows back to full size in 0.25 s and ends the flip; without the wait
                    // frames, the whole flip takes 0.25+0.5+0.25+0.5+0.25 = 1.75 s.
                    case 4:
                        scaleX = Extentions.Lerp(0.75, 1, screenTransitionTimer * 4);
                        scaleY = Extentions.Lerp(0.75, 1, screenTransitionTimer * 4);
                        if (screenTransitionTimer > 0.25)
                        {
                            scaleX = 1;
                            scaleY = 1;
                            transitioning = false;
                            screenTransitionSection = 0;
                            screenTransitionTimer = 0;
                        }
                        break;
                    // An unknown section restarts at 0 if a change is still pending, or at the
                    // hold if the swap has already happened.
                    default:
                        screenTransitionTimer = 0;
                        if (next == null)
                            screenTransitionSection = 2;
                        else
                            screenTransitionSection = 0;
                        break;
                }

                // Black fills the margins around the shrunken snapshot.
                GraphicsDevice.Clear(Color.Black);

                spriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null);
                // The image is kept centred. For example, on an 800 px wide screen with scaleX 0.75,
                // x = 800*0.25/2 = 100 and the width is 600.
                spriteBatch.Draw(screenTransition, new Rectangle((int)(ScreenWidth * (1 - scaleX)) / 2, (int)(ScreenHeight * (1 - scaleY)) / 2, (int)(ScreenWidth * scaleX), (int)(ScreenHeight * scaleY)), Color.White);
                spriteBatch.End();
                return;
            }

            // With a change pending, this frame draws into the snapshot target, capturing the old
            // scene for the first half of the flip.
            if (next != null)
                GraphicsDevice.SetRenderTarget(screenTransition);
            
            DrawScene();

            if(next != null)
            {
                // The flip starts with the next Draw, and Update stays frozen until it ends.
                transitioning = true;
                transitionWaiting = 3;
                screenTransitionTimer = 0;
                screenTransitionSection = 0;
                GraphicsDevice.SetRenderTarget(null);
            }
            base.Draw(gameTime);
        }

        private void DrawScene()
        {
            // The scene fills this list, and the entries are drawn in list order in one deferred
            // batch, so later ones cover earlier ones.
            var drawables = new List<Drawable>();

            GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null);

            current.Draw(drawables);

            foreach (var d in drawables)
            {
                var effect = SpriteEffects.None;
                if (d.flipX)
                    effect |= SpriteEffects.FlipHorizontally;
                if (d.flipY)
                    effect |= SpriteEffects.FlipVertically;

                // Text scale is the Drawable's scale, defaulting to 1, times the UI scale; colour
                // defaults to white.
                if (d.isText)
                {
                    spriteBatch.DrawString(d.font,
                         d.text,
                         d.position,
                         d.color ?? Color.White,
                         d.angle,
                         d.pivot,
                         (d.scale ?? 1) * Config.UiScale,
                         effect,
                         0);
                }
                else
                {
                    // Only the size is scaled, not the position, so a sprite grows right and down
                    // from its bounds; a 100x144 rectangle at UI scale 1.5 becomes 150x216.
                    var rec = d.bounds;
                    rec.Height = (int)(rec.Height * Config.UiScale);
                    rec.Width = (int)(rec.Width * Config.UiScale);
                    spriteBatch.Draw(d.texture,
                         rec,
                         d.textureBounds,
                         d.color ?? Color.White,
                         d.angle,
                         d.pivot,
                         effect,
                         0);
                }
            }

            spriteBatch.End();
        }

        public static void ClearScreen(Color c) => singleton.GraphicsDevice.Clear(c);
        /// <summary>
        /// Unseeded when the game is built; SetSeed replaces it, so the same seed gives the same
        /// sequence.
        /// </summary>
        public static Random RNG { get; private set; }
        public static void SetSeed(int seed) => RNG = new Random(seed);


        /// <summary>
        /// Loads a texture and stores it for future use.
        /// </summary>
        /// <param name="file">Texture to laod.</param>
        public static void LoadTexture(TextureFiles file) => Textures[file] = singleton.Content.Load<Texture2D>(file.ToString());

        /// <summary>
        /// Loads multiple textures and stores them for future use.
        /// </summary>
        /// <param name="files">Textures to load.</param>
        public static void LoadTexture(params TextureFiles[] files)
        {
            // Each texture is loaded by its content path, and an existing entry for the same file
            // is replaced.
            foreach (var file in files)
                Textures[file] = singleton.Content.Load<Texture2D>(file.ToString());
        }

        /// <summary>
        /// Loads multiple textures and stores them for future use.
        /// </summary>
        /// <param name="files">Textures to load</param>
        public static void LoadTexture(IEnumerable<TextureFiles> files)
        {
            foreach (var file in files)
                Textures[file] = singleton.Content.Load<Texture2D>(file.ToString());
        }

        /// <summary>
        /// Load a font.
        /// </summary>
        /// <param name="name">Font file to load</param>
        public static void LoadFont(FontFiles name) => Fonts[name] = singleton.Content.Load<SpriteFont>(name.ToString());

        /// <summary>
        /// Load a sound.
        /// </summary>
        /// <param name="name">Sound file to load</param>
        public static void LoadSound(SoundFiles name) => Sounds[name] = singleton.Content.Load<SoundEffect>(name.ToString());

        /// <summary>
        /// Loads resource by string.
        /// </summary>
        /// <typeparam name="T"> File type. </typeparam>
        /// <param name="name"> ContentReader file path. </param>
        /// <returns>Returns resource of selected type.</returns>
        public static T Load<T>(string name) => singleton.Content.Load<T>(name);

        /// <summary>
        /// Gets the position of something based on it's bounds.
        /// </summary>
        /// <param name="alignment"> Origin point. </param>
        /// <param name="left"> Method to get a position if origin is on the left. </param>
        /// <param name="center"> Method to get a position if origin is in the center. </param>
        /// <param name="right"> Method to get a position if origin is on the right. </param>
        /// <returns> The objects position. </returns>
        private static float GetPosition(byte alignment, Func<float> left, Func<float> center, Func<float> right)
        {
            // Only the chosen delegate is called, so unneeded string measurements are skipped.
            switch (alignment)
            {
                case ALIGN_LEFT:
                    return left();
                case ALIGN_RIGHT:
                    return right();
                default:
                    return center();
            }
        }

        /// <summary>
        /// Splits a text within the bounds of a certain size.
        /// Adds new lines at the end of words.
        /// </summary>
        /// <param name="text"> Text to split. </param>
        /// <param name="fontFile"> Font of said text. </param>
        /// <param name="width"> Width bounds. </param>
        public static void WordWrapText(ref string text, FontFiles fontFile, int width)
        {
            // Existing line breaks are kept, and each line is wrapped on its own.
            var initialLines = new List<string>();
            if (text.Contains("\n"))
                initialLines.AddRange(text.Split('\n'));
            else
                initialLines.Add(text);

            var font = Fonts[fontFile];

            string line = "";
            Vector2 measure;
            float totalHeight = font.MeasureString(text).Y;

            //Wordwrap
            if (width != 0)
            {
                float maxWidth = 0;
                totalHeight = 0;
                // Runs only for a non-zero width. The list grows as lines are split: the rest of a
                // split line is inserted after it and handled next, so a long line is split again
                // and again until each piece fits or has no earlier space.
                for (int i = 0; i < initialLines.Count; i++)
                {
                    line = initialLines[i];
                    measure = font.MeasureString(line);
                    totalHeight += measure.Y;
                    if (measure.X > width)// para cada frase....
                    {
                        // The first guess is the share of characters that fits: for a 50-character
                        // line measuring 500 against width 200, the search starts at index 20 and
                        // steps back to the nearest space. Without a space, the line is left
                        // whole.
                        for (int x = (int)(width / measure.X * line.Length); x >= 0; x--)// hasta encontrar un espacio blanco....
                        {
                            if (line[x] == ' ')
                            {
                                // The space itself is dropped from both pieces.
                                string substring = line.Substring(0, x);
                                measure = font.MeasureString(line);
                                if (measure.X > maxWidth)
                                    maxWidth = measure.X;
                                initialLines.RemoveAt(i);
                                initialLines.Insert(i, substring);
                                // A colour code in the first piece is carried over: "$rHello
                                // world" split at the space gives "$rHello" and "$rworld", since
                                // DrawString starts each line in black.
                                int c = substring.LastIndexOf('$');
                                if (c != -1)
                                    initialLines.Insert(i + 1, $"${substring[c + 1]}{line.Substring(x + 1)}");
                                else
                                    initialLines.Insert(i + 1, line.Substring(x + 1));
                                break;
                            }
                        }
                    }
                    else if (measure.X > maxWidth)
                        maxWidth = measure.X;
                }
            }
            var builder = new StringBuilder();
            foreach (var str in initialLines)
                builder.AppendLine(str);
            // AppendLine ends with Environment.NewLine, which is removed whole.
            builder.Remove(builder.Length - Environment.NewLine.Length, Environment.NewLine.Length);
            text = builder.ToString();
            builder.Clear();
            builder = null;
        }

        /// <summary>
        /// Prepares a text to be drawn or resizes a texts bounds.
        /// </summary>
        /// <param name="bounds"> Bounds to draw the text in. </param>
        /// <param name="text"> Text to draw. </param>
        /// <param name="fontFile"> The font file to use. </param>
        /// <param name="alignmentX"> About what place to center the text. </param>
        public static void DrawString(Rectangle bounds, string text, List<Drawable> drawables, FontFiles fontFile, byte alignmentX, byte alignmentY)
        {
            // Each line becomes its own Drawable entries, stacked by the scaled height of "A".
            string[] array;
            if (text.Contains("\n"))
                array = text.Split('\n');
            else
                array = new[] { text };

            var font = Fonts[fontFile];
            // The scaled size of the whole text sets the vertical position of the block.
            var size = font.MeasureString(text) * Config.UiScale;
            float linespacing = font.MeasureString("A").Y * Config.UiScale;
            // The width of one colour code, taken off once per code so that centring and right
            // alignment use the visible width; "a$rb$gc" has two codes, so two such widths come
            // off.
            float extraSize = font.MeasureString("$c").X;

            float y = GetPosition(alignmentY, () => bounds.Y, () => bounds.Center.Y - size.Y / 2, () => bounds.Bottom - size.Y);
            foreach (var s in array)
            {
                // Every line starts black until a code in it sets a colour.
                Color color = Color.Black;
                float x;

                if (s.Contains("$"))
                {
                    // The part before the first '$' keeps the current colour. In each later part,
                    // the first character is the ColorValues key and the rest is the text, so each
                    // part needs at least that character.
                    string[] strs = s.Split('$');
                    x = GetPosition(alignmentX, () => bounds.X, () => bounds.Center.X - (font.MeasureString(s).X - extraSize * (strs.Length - 1)) * Config.UiScale / 2, () => bounds.Right - (font.MeasureString(s).X - extraSize * (strs.Length - 1)) * Config.UiScale);
                    size = font.MeasureString(strs[0]) * Config.UiScale;
                    drawables.Add(new Drawable()
                    {
                        isText = true,
                        font = font,
                        text = strs[0],
                        position = new Vector2(x, y),
                        color = color
                    });
                    // Parts are laid out side by side, with x moving by each part's scaled width.
                    x += size.X;
                    for (int i = 1; i < strs.Length; i++)
                    {
                        size = font.MeasureString(strs[i].Substring(1)) * Config.UiScale;
                        color = ColorValues[strs[i][0]];
                        drawables.Add(new Drawable()
                        {
                            isText = true,
                            font = font,
                            text = strs[i].Substring(1),
                            position = new Vector2(x, y),
                            color = color
                        });
                        x += size.X;
                    }
                }
                else
                {
                    // A line without codes is measured alone for its horizontal position.
                    size = font.MeasureString(s) * Config.UiScale;
                    x = GetPosition(alignmentX, () => bounds.X, () => bounds.Center.X - size.X / 2, () => bounds.Right - size.X);
                    drawables.Add(new Drawable()
                    {
                        isText = true,
                        font = font,
                        text = s,
                        position = new Vector2(x, y),
                        color = color
                    });
                }
                y += linespacing;
            }
        }

        /// <summary>
        /// Closes the game.
        /// </summary>
        public static void Quit() => singleton.Exit();

        /// <summary>
        /// Gets the currents buffer width.
        /// </summary>
        public static int ScreenWidth { get; private set; }

        /// <summary>
        /// Gets the currents buffer hight.
        /// </summary>
        public static int ScreenHeight { get; private set; }

        /// <summary>
        /// Gets a rectangle defined by the current size of the buffer.
        /// </summary>
        public static Rectangle Screen { get; private set; }

        /// <summary>
        /// Appended to the list that Update steps; the list is cleared on scene change.
        /// </summary>
        public static void AddCutscene(IEnumerator<CutsceneInstruccion> cutscene) => singleton.cutscenes.Add(cutscene);
        /// <summary>
        /// Adds every enumerator that timeline.Pop returns, keeping their order.
        /// </summary>
        public static void AddTimeline(Timeline timeline) => singleton.cutscenes.AddRange(timeline.Pop());
    }

    /// <summary>
    /// Works as a key for Textures. Equals is not overridden here, so each instance is its own key,
    /// and Create makes a new one on every call, even for the same name.
    /// </summary>
    public class TextureFiles
    {
        /// <summary>
        /// Arguments are columns, then cell width and height, so this sheet has 19 columns of
        /// 100x144 cells.
        /// </summary>
        public static readonly TextureFiles Cards = new TextureFiles("Textures/CuteCards", 19, 100, 144);
        public static readonly TextureFiles OutlinedCards = new TextureFiles("Textures/CuteCards_outline", 19, 100, 144);
        public static readonly TextureFiles Decks = new TextureFiles("Textures/decks", 5, 144, 184);

        private readonly string fileName;
        public readonly int columns;
        public readonly int width, height;

        protected TextureFiles(string name, int columns, int width, int height = -1)
        {
            this.fileName = name;
            this.columns = columns;
            this.width = width;
            // A height of -1 makes the cells square.
            this.height = height == -1 ? width : height;
        }

        public override string ToString() => fileName;

        /// <summary>
        /// Cells are counted row by row; in Cards, pos 20 is column 1, row 1, giving a rectangle at
        /// (100, 144).
        /// </summary>
        public virtual Rectangle GetRectangle(int pos) => new Rectangle(pos % columns * width, pos / columns * height, width, height);
        /// <summary>
        /// Looks the texture up in MainGame.Textures, which throws if it was not loaded.
        /// </summary>
        public static implicit operator Texture2D(TextureFiles file) => MainGame.Textures[file];
        public static TextureFiles Create(string name, int columns, int width, int height = -1) => new TextureFiles(name, columns, width, height);
    }
}
