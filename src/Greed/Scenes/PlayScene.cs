/*
 * Runs one match of the card game for the player types in the static Players array. Init builds a
 * GameInstance and a GameUI over it, and the UI asks for each turn's action by raising
 * GetNextAction. For an AI seat the scene gets an action from GameAI, applies it to the game and
 * tells the UI to play the turn. For a human seat it only sets awaitingInputs, and Update later
 * turns a click on the deck, pass or joker region into the matching game call. When the UI reports
 * the game finished, a cutscene returns to the main menu, and End releases the game and UI and
 * clears GameAI.
 */
using Greed.GUI;
using Greed.Scenes;
using Main;
using Main.Engine;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Greed.Scenes
{
    public class PlayScene : IScene
    {
        /// <summary>
        /// Static so it can be set before the scene starts; Init only fills in a
        /// human-versus-normal-AI default while it is still null. Entries are indexed by
        /// state.currentPlayer.
        /// </summary>
        public static PlayerType[] Players = null;
        private Drawable background;
        private GameInstance game;
        private GameUI hud;
        private Rectangle deckHitbox;
        private Rectangle passHitbox;
        private Rectangle jokerHitbox;
        private bool awaitingInputs;

        public void Init()
        {
            if (Players is null)
            {
                Players = new PlayerType[]
                {
                PlayerType.Human,
                PlayerType.NormalAI
                };
            }

            background = new Drawable()
            {
                texture = MainGame.Square,
                color = MainGame.Config.GameTheme.BackgroundColor,
                bounds = MainGame.Screen
            };

            // Same deck rectangle as the tutorial: centred horizontally on x = 92 and vertically
            // on the screen.
            deckHitbox = new Rectangle(92 - TextureFiles.Decks.width / 2, (MainGame.ScreenHeight - TextureFiles.Decks.height) / 2, TextureFiles.Decks.width, TextureFiles.Decks.height);
            GameAI.Init();

            // Pass and joker regions are squares of the smaller of a third of the height and a
            // quarter of the width; at 1280x720 that is min(240, 320) = 240 px, in the bottom-left
            // and bottom-right corners.
            int jokerSize = Math.Min(MainGame.ScreenHeight / 3, MainGame.ScreenWidth / 4);
            passHitbox = new Rectangle(0, MainGame.ScreenHeight - jokerSize, jokerSize, jokerSize);
            jokerHitbox = new Rectangle(MainGame.ScreenWidth - jokerSize, MainGame.ScreenHeight - jokerSize, jokerSize, jokerSize);

            game = new GameInstance((uint)Players.Length);
            hud = new GameUI(Players.Length, Players, game);
            hud.OnGameFinished += Hud_OnGameFinished;
            hud.GetNextAction += Hud_GetNextAction;
            // Starts false so Update ignores clicks until the UI first asks for a human action.
            awaitingInputs = false;
        }

        /// <summary>
        /// The game instance is ended before the scene switch replaces this scene.
        /// </summary>
        public void OnBackPressed()
        {
            this.game.End();
            MainGame.ChangeScene<MainMenu>();
        }

        /// <summary>
        /// Runs whenever the UI needs the next action. AI branches apply a move immediately; the
        /// Human branch only raises the flags, and the move happens in a later Update. A player
        /// type without a case throws.
        /// </summary>
        private void Hud_GetNextAction()
        {
            var state = game.GetState();
            switch (PlayScene.Players[state.currentPlayer])
            {
                case PlayerType.EasyAI:
                    game.ExecuteAction(GameAI.EasyAI(state));
                    hud.ExecuteTurn();
                    break;
                case PlayerType.NormalAI:
                    game.ExecuteAction(GameAI.MediumAI(state));
                    hud.ExecuteTurn();
                    break;
                case PlayerType.HardAI:
                    game.ExecuteAction(GameAI.HardAI(state));
                    hud.ExecuteTurn();
                    break;
                case PlayerType.RandomAI:
                    game.ExecuteAction(GameAI.RandomAI(state));
                    hud.ExecuteTurn();
                    break;
                case PlayerType.Human:
                    // The local flag gates Update, while the HUD copy lets the UI reflect that it
                    // is waiting on a click.
                    awaitingInputs = true;
                    hud.AwaitingInputs = true;
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        private void Hud_OnGameFinished()
        {
            MainGame.AddCutscene(MainGame.QueueScene<MainMenu>());
        }

        /// <summary>
        /// Regions are tested deck, then pass, then joker, so at most one action is taken per
        /// frame. Each branch clears both flags before acting so the same wait cannot produce a
        /// second action.
        /// </summary>
        public void Update()
        {
            if (awaitingInputs)
            {
                if (MainGame.Input.Click(deckHitbox))
                {
                    awaitingInputs = false;
                    hud.AwaitingInputs = false;
                    game.DrawCard();
                    hud.ExecuteTurn();
                }
                else if (MainGame.Input.Click(passHitbox))
                {
                    awaitingInputs = false;
                    hud.AwaitingInputs = false;
                    game.Pass();
                    hud.ExecuteTurn();
                }
                else if (MainGame.Input.Click(jokerHitbox))
                {
                    // Joker use follows a priority: regular jokers first, then a chest, then a
                    // multiplier. If the player has none, the flags stay set and the click does
                    // nothing.
                    var state = game.GetState();
                    if (state.jokers[state.currentPlayer] > 0)
                    {
                        awaitingInputs = false;
                        hud.AwaitingInputs = false;
                        game.UseJoker();
                        hud.ExecuteTurn();
                    }
                    else if(state.chestJokers[state.currentPlayer] != null)
                    {
                        awaitingInputs = false;
                        hud.AwaitingInputs = false;
                        game.UseChest();
                        hud.ExecuteTurn();
                    }
                    else if (state.timesTwoJokers[state.currentPlayer] > 0)
                    {
                        awaitingInputs = false;
                        hud.AwaitingInputs = false;
                        game.UseMultiplier();
                        hud.ExecuteTurn();
                    }
                }
            }
        }

        public void Draw(List<Drawable> drawList)
        {
            drawList.Add(background);
            hud.Draw(drawList);
        }

        public void End()
        {
            // hud.End runs before the reference is dropped so the UI can release its own
            // resources.
            game = null;
            hud.End();
            hud = null;
            GameAI.Clear();
        }
    }
}
