/*
 * End-to-end tests that drive the shared game through GameHost's clicks. Quick play picks the
 * saved AI difficulty. A game against the hard AI is played to its end and its result is shown.
 * Three local players pass the turn round the table. One test checks on its own that a card flung
 * with no pause ends with its hitbox on the target.
 */
using Greed.GUI;
using Greed.Scenes;
using Greed_Source.Properties;
using Main;
using Microsoft.Xna.Framework;
using Xunit;

namespace Greed.Tests
{
    public class PlayTests
    {
        /// <summary>
        /// The screen point that is clicked to draw from the deck.
        /// </summary>
        private static readonly Point Deck = new Point(92, 360);

        /// <summary>Starts each game from the start menu with animations off.</summary>
        private static void FromStartMenu()
        {
            // Each test sets these because every other test in the process shares the config.
            MainGame.Config.AnimationSpeedIndex = 3;
            MainGame.Config.PreferredDeck = 0;
            GameHost.WaitForScene<MainMenu>();
        }

        private static bool Awaiting(PlayScene play) => GameHost.Field<bool>(play, "awaitingInputs");

        [Fact]
        public void QuickPlayMeetsTheSavedDifficulty()
        {
            GameHost.Run(() =>
            {
                FromStartMenu();
                // Quick play, card 1 of the first menu, should seat the human against whatever
                // this setting holds.
                MainGame.Config.PreferredAIDifficulty = (int)PlayerType.RandomAI;
                GameHost.ClickMenu(0, 1);

                var play = GameHost.WaitForScene<PlayScene>();
                Assert.Equal(new[] { PlayerType.Human, PlayerType.RandomAI }, PlayScene.Players);
                GameHost.Until(() => Awaiting(play));
                GameHost.Back();
                GameHost.WaitForScene<MainMenu>();
            });
        }

        [Fact]
        public void AGameAgainstTheAIIsPlayedToItsResultAndBackToTheMenu()
        {
            GameHost.Run(() =>
            {
                FromStartMenu();
                // Cards 0, 0 and 2 of menus 0, 1 and 3 lead to a game of one human against the
                // hard AI.
                GameHost.ClickMenu(0, 0);
                GameHost.ClickMenu(1, 0);
                GameHost.ClickMenu(3, 2);

                var play = GameHost.WaitForScene<PlayScene>();
                Assert.Equal(new[] { PlayerType.Human, PlayerType.HardAI }, PlayScene.Players);
                var game = GameHost.Field<GameInstance>(play, "game");
                var hud = GameHost.Field<GameUI>(play, "hud");
                // The human only ever draws and never passes, and each click waits until the scene
                // takes input or the game has ended.
                while (!game.GetState().finished)
                {
                    GameHost.Until(() => Awaiting(play) || game.GetState().finished);
                    if (!game.GetState().finished)
                        GameHost.Click(Deck);
                }

                var scores = game.GetState().scores;
                // Equal scores give a tie; otherwise seat 0 wins with the higher score and loses
                // with the lower.
                string result = scores[0] == scores[1] ? Strings.Result_Tie : scores[0] > scores[1] ? Strings.Result_Single_Win : Strings.Result_Single_Lose;
                var message = GameHost.Field<TextEffect>(hud, "message");
                GameHost.Until(() => message.Text == result);
                // A click at the centre of the 1280 by 720 screen leaves the result and returns to
                // the start menu.
                GameHost.Click(new Point(640, 360));
                GameHost.WaitForScene<MainMenu>();
            });
        }

        [Fact]
        public void ACardDiscardedAtOnceIsClickedWhereItLands()
        {
            var card = new CardDisplay(new Card());
            var fling = card.FlingNoPause(new Point(300, 200), 0, 0);
            // This steps the fling's cutscene until it yields Stop, without running any game
            // frame.
            while (fling.MoveNext() && fling.Current != CutsceneInstruccion.Stop) { }
            var box = GameHost.Field<Rectangle>(card, "clickHitbox");
            Assert.Equal(new Point(300, 200), box.Center);
        }

        [Fact]
        public void TheSeatsOfALocalGameTakeTurns()
        {
            GameHost.Run(() =>
            {
                FromStartMenu();
                GameHost.ClickMenu(0, 0);
                GameHost.ClickMenu(1, 1);
                GameHost.ClickMenu(4, 1);

                var play = GameHost.WaitForScene<PlayScene>();
                Assert.Equal(new[] { PlayerType.Human, PlayerType.Human, PlayerType.Human }, PlayScene.Players);
                var game = GameHost.Field<GameInstance>(play, "game");
                var hud = GameHost.Field<GameUI>(play, "hud");
                var pass = GameHost.Field<Rectangle>(play, "passHitbox").Center;
                string[] turn = Strings.Game_Turn.Split('\n');
                // Passing from seat 0 moves the turn to 1, then 2, then back round to 0, and the
                // turn text numbers seats from 1.
                foreach (int seat in new[] { 1, 2, 0 })
                {
                    GameHost.Until(() => Awaiting(play));
                    GameHost.Click(pass);
                    GameHost.Until(() => Awaiting(play));
                    Assert.Equal((uint)seat, game.GetState().currentPlayer);
                    Assert.Equal(string.Format(turn[3], seat + 1), GameHost.Field<Drawable>(hud, "turnText").text);
                }
                GameHost.Back();
                GameHost.WaitForScene<MainMenu>();
            });
        }
    }
}
