/*
 * Runs the title screen and its card-based menus. Init preloads assets, builds the background,
 * deck and title, and queues TitleAnimation. That animation moves the title and deck around the
 * screen, then calls LoadMenu for the start menu. LoadMenu flings the current cards back to the
 * deck and deals one card per entry of the chosen menus row. It then queues cutscenes that drop
 * the old cards and set activeMenu. Update turns a click on card i into the action of
 * menus[activeMenu][i], and Draw labels the cards only while a menu is active.
 */
using System.Collections;
using System.Collections.Generic;
using Greed.GUI;
using Greed_Source.Properties;
using Main;
using Main.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Greed.Scenes
{
	/// <summary>
	/// This is where we show off all the credits to the art used in this game.
	///
	/// It is also the place where we draw all the menus for the game.
	/// </summary>
	public class MainMenu : IScene
	{
		/// <summary>
		/// Every value except MENU_NONE is a row index into menus. MENU_NONE means no menu is
		/// active, so no labels are drawn.
		/// </summary>
		private const int MENU_NONE = -1;
		private const int MENU_START = 0;
		private const int MENU_PLAY = 1;
		private const int MENU_CREDITS = 2;
		private const int MENU_AI = 3;
		private const int MENU_PLAYERS = 4;
		private const int MENU_HELP = 5;

		/// <summary>
		/// These codes are the action field of a menus entry. Param means a menu index for
		/// ACTION_MENU and a PlayerType for ACTION_PLAY_AI, where -1 uses the configured
		/// difficulty. For ACTION_PLAY_LOCAL it is a player count, and for ACTION_ICON it is a card
		/// number.
		/// </summary>
		private const int ACTION_NONE = 0;
		private const int ACTION_MENU = 1;
		private const int ACTION_TUTORIAL = 2;
		private const int ACTION_ICON = 3;
		private const int ACTION_PLAY_AI = 4;
		private const int ACTION_PLAY_LOCAL = 5;
		private const int ACTION_CONFIG = 6;
		private const int ACTION_CARD_INFO = 7;

		/// <summary>
		/// Each row is one menu, indexed by a MENU_* value, and entry i is labelled on
		/// cardButtons[i]. The tutorial entry already carries MENU_HELP, so switching its action to
		/// ACTION_MENU in Init turns it into a link to the help menu.
		/// </summary>
		private readonly (string message, int action, int param)[][] menus =
		{
			new[]
			{
				(Strings.Menu_Play, ACTION_MENU, MENU_PLAY),
				(Strings.Menu_QuickPlay, ACTION_PLAY_AI, -1),
				(Strings.Menu_Tutorial, ACTION_TUTORIAL, MENU_HELP),
				(Strings.Menu_Config, ACTION_CONFIG, 0),
				(Strings.Menu_Credits, ACTION_MENU, MENU_CREDITS),
			},
			new[]
			{
				(Strings.Menu_Play_AI, ACTION_MENU, MENU_AI),
				(Strings.Menu_Play_Local, ACTION_MENU, MENU_PLAYERS),
				(Strings.Menu_Back, ACTION_MENU, MENU_START),
			},
			new[]
			{
				(Strings.Credit_CuteCards, ACTION_ICON, 16),
				(Strings.Credit_HumbleFonts, ACTION_ICON, 16),
				(Strings.Menu_Back, ACTION_MENU, MENU_START),
			},
			new[]
			{
				(Strings.Difficulty_Easy, ACTION_PLAY_AI, (int)PlayerType.EasyAI),
				(Strings.Difficulty_Medium, ACTION_PLAY_AI, (int)PlayerType.NormalAI),
				(Strings.Difficulty_Hard, ACTION_PLAY_AI, (int)PlayerType.HardAI),
				(Strings.Difficulty_Random, ACTION_PLAY_AI, (int)PlayerType.RandomAI),
				(Strings.Menu_Back, ACTION_MENU, MENU_PLAY),
			},
			new[]
			{
				(Strings.Menu_Players_2, ACTION_PLAY_LOCAL, 2),
				(Strings.Menu_Players_3, ACTION_PLAY_LOCAL, 3),
				(Strings.Menu_Players_4, ACTION_PLAY_LOCAL, 4),
				(Strings.Menu_Back, ACTION_MENU, MENU_PLAY),
			},

			new[]
			{
				(Strings.Menu_CardInfo, ACTION_CARD_INFO, 0), 
				(Strings.Menu_ReTutorial, ACTION_TUTORIAL, 0),
				(Strings.Menu_Back, ACTION_MENU, MENU_START),
			},
		};
		
		//__________fields_________
		
		private Drawable background;
		/// <summary>
		/// The deck's bounds location is where new cards fly from and where old ones fly back to,
		/// so TitleAnimation's moves also move that point.
		/// </summary>
		private Drawable deck;
		private TextEffect title;

		/// <summary>
		/// Holds one card per entry of the shown menu, in menu order, plus the outgoing cards until
		/// ClearActiveCards removes them.
		/// </summary>
		private List<CardDisplay> cardButtons;
		private Vector2 titleSize;
		private int activeMenu;
		
		public void OnBackPressed()
		{
			MainGame.Quit();
		}

		public void Init()
		{
			cardButtons = new List<CardDisplay>();
			// Starting at MENU_NONE keeps Draw from labelling cards until SetActiveMenu runs.
			activeMenu = MENU_NONE;

			//preload fonts
			MainGame.LoadFont(FontFiles.Title);
			MainGame.LoadFont(FontFiles.GameUI);
			MainGame.LoadFont(FontFiles.GameUI_Small);
			MainGame.LoadFont(FontFiles.Tutorials);
			MainGame.LoadFont(FontFiles.Menus);
			MainGame.LoadFont(FontFiles.Credits);
			
			//preload textures
			MainGame.LoadTexture(TextureFiles.Cards);
			MainGame.LoadTexture(TextureFiles.OutlinedCards);
			MainGame.LoadTexture(TextureFiles.Decks);
			
			//preload sounds
			MainGame.LoadSound(SoundFiles.CardDraw);
			MainGame.LoadSound(SoundFiles.Boop);
			MainGame.LoadSound(SoundFiles.Poob);
			MainGame.LoadSound(SoundFiles.Shuffle);
			MainGame.LoadSound(SoundFiles.Wrong);

			// The entry is changed in place in the array, and then only its message and action, so
			// param MENU_HELP stays.
			if (MainGame.Config.WatchedTutorial)
			{
				menus[0][2].message = Strings.Menu_Info;
				menus[0][2].action = ACTION_MENU;
			}


			//background
			background = new Drawable()
			{
				texture = MainGame.Square,
				color = MainGame.Config.GameTheme.BackgroundColor,
				bounds = MainGame.Screen
			};

			// The title is measured unscaled, so later positions multiply by UiScale themselves.
			titleSize = MainGame.Fonts[FontFiles.Title].MeasureString(Strings.Title);
			title = new TextEffect(0, 0, Strings.Title, FontFiles.Title)
			{
				angle = -.1f
			};
			
			
			// The deck starts centred on the bottom edge of the screen.
			deck = new Drawable()
			{
				bounds = new Rectangle(MainGame.ScreenWidth / 2, MainGame.ScreenHeight,
					TextureFiles.Decks.width, TextureFiles.Decks.height),
				pivot = new Vector2(72, 72),
				texture = TextureFiles.Decks,
				textureBounds = TextureFiles.Decks.GetRectangle(0)
			};

			title.Position = (MainGame.ScreenWidth / 2, 0);
			MainGame.AddCutscene(TitleAnimation());
		}

		public void Update()
		{
			// The index of the clicked card picks the menus entry. Each case returns after the
			// first click, because LoadMenu changes cardButtons.
			for (int i = 0; i < cardButtons.Count; i++)
			{
				if (cardButtons[i].Clicked())
				{
					var currentMenu = menus[activeMenu][i];

					switch (currentMenu.action)
					{
						case ACTION_MENU:
							LoadMenu(currentMenu.param);
							return;
						case ACTION_PLAY_AI:
							MainGame.AddCutscene(cardButtons[i].Flip());
							// A param of -1 is Quick Play, which faces the difficulty saved in
							// Config.
							if (currentMenu.param == -1)
							{
								PlayScene.Players = new PlayerType[] {PlayerType.Human,
									      (PlayerType) MainGame.Config.PreferredAIDifficulty};
							}
							else
							{
								PlayScene.Players = new PlayerType[]
									{PlayerType.Human, (PlayerType) currentMenu.param};
							}

							MainGame.AddCutscene(MainGame.QueueScene<PlayScene>());
							return;
						case ACTION_PLAY_LOCAL:
							MainGame.AddCutscene(cardButtons[i].Flip());
							// Param is the player count, so 3 gives three Human players.
							PlayScene.Players = new PlayerType[currentMenu.param];
							for (int p = 0; p < PlayScene.Players.Length; p++)
							{
								PlayScene.Players[p] = PlayerType.Human;
							}

							MainGame.AddCutscene(MainGame.QueueScene<PlayScene>());
							return;
						case ACTION_CARD_INFO:
							MainGame.AddCutscene(cardButtons[i].Flip());
							MainGame.AddCutscene(MainGame.QueueScene<CardInfoScene>());
							return;
						case ACTION_TUTORIAL:
							// The watched flag is saved here so the next Init shows the info menu
							// in place of the tutorial.
							MainGame.Config.WatchedTutorial = true;
							MainGame.Config.Save();
							MainGame.AddCutscene(cardButtons[i].Flip());
							MainGame.AddCutscene(MainGame.QueueScene<TutorialScene>());
							return;
						case ACTION_CONFIG:
							MainGame.AddCutscene(cardButtons[i].Flip());
							MainGame.AddCutscene(MainGame.QueueScene<ConfigScene>());
							return;
						// ACTION_ICON and ACTION_NONE land here, so credit cards do nothing when
						// clicked.
						default:
							return;
					}
				}
			}
		}

		public void Draw(List<Drawable> drawList)
		{
			drawList.Add(background);
			drawList.Add(deck);

			
			if (activeMenu != MENU_NONE && cardButtons.Count > 0)
			{
				// Labels start to the right of the cards: card X plus half the card texture height
				// plus 20, scaled.
				int textX = (int) (cardButtons[0].X + (TextureFiles.Cards.height / 2 + 20) * MainGame.Config.UiScale);

				// The credits' longer lines use the credits font.
				SpriteFont font = MainGame.Fonts[activeMenu == MENU_CREDITS ? FontFiles.Credits : FontFiles.Menus];

				for (int i = 0; i < cardButtons.Count; i++)
				{
					var m = menus[activeMenu][i];
					// The label is centred vertically on its card's Y.
					drawList.Add(cardButtons[i].Draw());
					drawList.Add(new Drawable()
					{
						isText = true,
						font = font,
						position = new Vector2(textX, cardButtons[i].Y - font.MeasureString(m.message).Y / 2),
						text = m.message
					});
				}
			}
			else
			{
				// While cards move between menus, they are drawn without labels.
				for (int i = 0; i < cardButtons.Count; i++)
				{
					drawList.Add(cardButtons[i].Draw());
				}
			}
			
			// The title is added last, so it draws above the cards.
			drawList.AddRange(title.Draw());
		}

		public void End()
		{
			cardButtons.Clear();
			cardButtons = null;

			title = null;
		}

		private IEnumerator<CutsceneInstruccion> TitleAnimation()
		{
			// With zero animation speed, everything jumps to its final position and the start menu
			// loads at once.
			if (MainGame.Config.AnimationSpeed == 0)
			{
				title.y = (int) ((15 + titleSize.Y / 2) * MainGame.Config.UiScale);
				title.x = (int) ((15 + titleSize.X / 2) * MainGame.Config.UiScale);
				deck.bounds.X =
					(int) (MainGame.ScreenWidth - ((deck.bounds.Width / 2) - 10) * MainGame.Config.UiScale);
				deck.bounds.Y = (int) ((10 + deck.bounds.Height / 2) * MainGame.Config.UiScale);

				LoadMenu(MENU_START);
				yield return CutsceneInstruccion.Stop;
			}

			// In the first phase, the title and deck slide to mid-screen over 0.25 ×
			// AnimationSpeed seconds, which is 0.5 s at speed 2.
			var time = .25d * MainGame.Config.AnimationSpeed;

			var titleStartY = title.y;
			var deckStartY = deck.bounds.Y;


			double timer = 0;
			var titleEndY = MainGame.ScreenHeight / 2;
			while (timer < time)
			{
				timer += MainGame.DeltaTime;
				title.y = (int) Extentions.Lerp(titleStartY, titleEndY, timer, time);
				deck.bounds.Y = (int) Extentions.Lerp(deckStartY, titleEndY, timer, time);
				yield return CutsceneInstruccion.WaitForFrame;
			}

			// Both are snapped to the exact target, since the last lerp step used a timer that may
			// not equal time.
			title.y = titleEndY;
			deck.bounds.Y = titleEndY;

			// The title and deck hold for AnimationSpeed seconds, or until a click cuts the wait
			// short.
			timer = 0;
			while (timer < 1d * MainGame.Config.AnimationSpeed)
			{
				timer += MainGame.DeltaTime;
				if (MainGame.Input.ClickOcurred())
				{
					break;
				}

				yield return CutsceneInstruccion.WaitForFrame;
			}

			// The title then rises to 15 px (scaled) below the top edge, measured to its centre.
			titleStartY = title.y;
			titleEndY = (int) ((15 + titleSize.Y / 2) * MainGame.Config.UiScale);
			timer = 0;
			time = .2d * MainGame.Config.AnimationSpeed;
			while (timer < time)
			{
				timer += MainGame.DeltaTime;
				title.y = (int) Extentions.Lerp(titleStartY, titleEndY, timer, time);
				yield return CutsceneInstruccion.WaitForFrame;
			}

			title.y = titleEndY;

			// The menu is dealt while the deck is still mid-screen, so the cards fly from there.
			LoadMenu(MENU_START);
			yield return CutsceneInstruccion.SendToLast;

			var titleStartX = title.x;
			var titleEndX = (int) ((15 + titleSize.X / 2) * MainGame.Config.UiScale);
			deckStartY = deck.bounds.Y;
			var deckStartX = deck.bounds.X;
			time = .25d * MainGame.Config.AnimationSpeed;
			timer = 0;
			// The deck ends near the top-right corner. With a 1280 screen, a width of 144 and
			// scale 1, X is 1280 − 62 = 1218.
			var deckEndX = (int) (MainGame.ScreenWidth - ((deck.bounds.Width / 2) - 10) * MainGame.Config.UiScale);
			var deckEndY = (int) ((10 + deck.bounds.Height / 2) * MainGame.Config.UiScale);

			while (timer < time)
			{
				timer += MainGame.DeltaTime;
				title.x = (int) Extentions.Lerp(titleStartX, titleEndX, timer, time);
				deck.bounds.X = (int) Extentions.Lerp(deckStartX, deckEndX, timer, time);
				deck.bounds.Y = (int) Extentions.Lerp(deckStartY, deckEndY, timer, time);
				yield return CutsceneInstruccion.WaitForFrame;
			}

			title.x = titleEndX;
			deck.bounds.X = deckEndX;
			deck.bounds.Y = deckEndY;

			yield return CutsceneInstruccion.Stop;
		}

		private void LoadMenu(int menu)
		{
			// With no animation, the draw sound plays once here.
			if (MainGame.Config.AnimationSpeed == 0)
				SoundFiles.CardDraw.Play();

			// The old cards fly back to the deck. ClearActiveCards then removes the first count
			// items, which are exactly the old cards, because new ones are appended after them.
			if (activeMenu != MENU_NONE)
			{
				activeMenu = MENU_NONE;
				foreach (var cardDisplay in cardButtons)
				{
					MainGame.AddCutscene(cardDisplay.FlingAndFlip(deck.bounds.Location, 0,
						.25d * MainGame.Config.AnimationSpeed,
						SoundFiles.CardDraw));
				}

				MainGame.AddCutscene(ClearActiveCards(cardButtons.Count));
			}

			var menuButtons = menus[menu];
			// The first card sits half a card height plus 10 from the left, just below the deck's
			// height plus 15, scaled.
			var startPos = new Vector2((TextureFiles.Cards.height / 2 + 10) * MainGame.Config.UiScale,
				(deck.bounds.Height + 15) * MainGame.Config.UiScale).ToPoint();

			// The height left below startPos is split evenly among the entries. For example, 720 −
			// 159 = 561 split over 5 entries gives 112.
			int gapY = (MainGame.ScreenHeight - startPos.Y) / menuButtons.Length;

			for (int i = 0; i < menuButtons.Length; i++)
			{
				Card toUse;

				// Credit entries use an icon card whose number is the entry's param. Every other
				// entry gets a random number card.
				if (menuButtons[i].action == ACTION_ICON)
				{
					toUse = new Card()
					{
						type = CardType.Icon,
						visible = false,
						suit = CardSuit.Club,
						number = (uint) menuButtons[i].param
					};
				}
				else
				{
					toUse = Card.RandomNumber();
				}


				CardDisplay disp = new CardDisplay(toUse, deck.bounds.X, deck.bounds.Y);
				cardButtons.Add(disp);
				MainGame.AddCutscene(disp.FlingAndFlip(startPos, -MathHelper.PiOver2,
					.25d * MainGame.Config.AnimationSpeed,
					SoundFiles.CardDraw));
				startPos.Y += gapY;
			}

			// activeMenu is set through a cutscene added after the fling cutscenes, not directly.
			MainGame.AddCutscene(SetActiveMenu(menu));
		}

		/// <summary>
		/// The count is taken when the cutscene is created, so cards dealt afterwards are kept.
		/// </summary>
		private IEnumerator<CutsceneInstruccion> ClearActiveCards(int count)
		{
			while (count > 0)
			{
				cardButtons.RemoveAt(0);
				count--;
			}

			yield return CutsceneInstruccion.Stop;
		}


		/// <summary>
		/// This lets the menu switch be added to the cutscene sequence behind the card animations.
		/// </summary>
		private IEnumerator<CutsceneInstruccion> SetActiveMenu(int m)
		{
			activeMenu = m;
			yield return CutsceneInstruccion.Stop;
		}
	}
}
