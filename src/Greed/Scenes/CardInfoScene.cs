/*
 * Builds a paged help screen that shows each card kind as an icon, a yellow title and a wrapped
 * description. The constructor wraps every description and records the largest line count. Init
 * then uses that count to size equal blocks between the title and the back text. When the nine
 * entries do not fit, Init adds a PageSet row of card buttons whose SelectionChanged event calls
 * ChangePage. ChangePage moves the listStart..listEnd window and refreshes the reused drawables
 * through UpdatePageContent. Init must run before Update or Draw, because the drawables are
 * created there.
 */
namespace	Greed.Scenes
{
	using System;
	using System.Collections.Generic;

	using TextEffect = GUI.TextEffect;

	using Main;
	using IScene = Main.Engine.IScene;

	using Microsoft.Xna.Framework;

	using static Main.FontFiles;
	using static Main.MainGame;

	using Props = Greed_Source.Properties.Strings;

	public class CardInfoScene : IScene
	{
		#region Variables and Constants
		private Drawable background;
		private Drawable? pageName;

		private TextEffect title, back;
		private Rectangle backClickbox;

		/// <summary>
		/// Each entry is the texture index in the card sheet, the title and the description; the
		/// constructor rewrites each description in place with line breaks.
		/// </summary>
		private readonly ValueTuple<int, string, string>[] cardInfo;
		/// <summary>
		/// The largest line count among the wrapped descriptions; every block reserves this many
		/// lines, so all blocks share one height.
		/// </summary>
		private readonly int linesPerDesc;

		private Drawable[] icons, titles, descriptions;
		private PageSet pageSet;
		/// <summary>
		/// listStart is inclusive and listEnd exclusive, both indexing cardInfo; after paging,
		/// their difference equals the number of on-screen blocks.
		/// </summary>
		private int listStart, listEnd;
		private int pages;
		private static float UiScale => Config.UiScale;
		#endregion

		public CardInfoScene()
		{
			int columns = TextureFiles.Cards.columns;

			// Info Cards
			this.cardInfo = new ValueTuple<int, string, string>[] {
			// textureIndex, title, description
				(0, Props.Info_Numbers, Props.Info_Numbers_Desc),
				(11 + columns, Props.Info_Mults, Props.Info_Mults_Desc),
				(12, Props.Info_Divs, Props.Info_Divs_Desc),
				(10 + columns, Props.Info_Stops, Props.Info_Stops_Desc),
				(10 + columns * 2, Props.Info_Jokers, Props.Info_Jokers_Desc),

				(17 + columns * 3, Props.Info_Shields, Props.Info_Shields_Desc),
				(13 + columns * 2, Props.Info_Chests, Props.Info_Chests_Desc),
				(14 + columns, Props.Info_Skips, Props.Info_Skips_Desc),
				(14 + columns * 2, Props.Info_AntiJ, Props.Info_AntiJ_Desc)
			};

			// Wrap Text and Calculate max lines
			int clampWidth = (int)(ScreenWidth * 2 / (3 * Config.UiScale));
			// Wrap width is two thirds of the screen in unscaled units, e.g. 1280 wide at UiScale
			// 1 gives 853.
			this.linesPerDesc = 0;
			for (int i = 0; i < this.cardInfo.Length; i++)
			{
				// The ref reaches the tuple field inside the array element, so the wrapped text
				// replaces the stored description.
				WordWrapText(ref this.cardInfo[i].Item3, Credits, clampWidth);
				int lines = this.cardInfo[i].Item3.Split ('\n').Length;

				if ( lines > this.linesPerDesc)
					this.linesPerDesc = lines;
			}
		}

		#region Init and UpdatePage
		public void Init()
		{
			// Create background
			this.background = new Drawable
			{
				texture = Square,
				color = Config.GameTheme.BackgroundColor,
				bounds = Screen
			};

			// Setup Title and Back text
			title = new TextEffect(Props.Info_Title, GameUI)
			{
				scale = 0.75f
			};
			title.SetPosition(ScreenWidth / 2, 10, 0, -1);
			title.outlineSpacing = 3;

			back = new TextEffect(Props.Config_Back, GameUI)
			{
				scale = 0.5f,
				angle = -0.2f
			};
			back.outlineSpacing = 2;
			back.SetPosition(20, ScreenHeight - 10, -1, 1);
			// Captured once here; Update tests clicks against this rectangle.
			this.backClickbox = back.GetBounds();


			// Calculate heights
			var font = Fonts[FontFiles.Menus];
			var descFont = Fonts[FontFiles.Credits];

			Vector2 titleSize = font.MeasureString("A");
			Vector2 descriptionSize = descFont.MeasureString("A");

			// One title line plus linesPerDesc description lines plus 5 padding, unscaled; e.g. 40
			// + 20 * 4 + 5 = 125.
			float blockHeight = (titleSize.Y + descriptionSize.Y * linesPerDesc) + 5;
			int height = (int)blockHeight;
			// Icon width keeps the card sheet's aspect ratio at the block height.
			int width = (int)(blockHeight * TextureFiles.Cards.width / TextureFiles.Cards.height);
			int y = title.GetBounds().Bottom;
			int blockTotalHeight = (int)((blockHeight + 5) * UiScale);

			// Create PageList
			int blocks = (back.GetBounds().Top - y) / blockTotalHeight;
			this.listStart = 0;

			if ( blocks >= this.cardInfo.Length )
			{
				// Everything fits in one screen
				blocks = this.cardInfo.Length;
				this.pages = 1;
			}
			else
			{
				int pageSetHeight = TextureFiles.Cards.height / 3;

				// One block is given up to make room for the page selector row; a result of zero
				// is raised to one.
				blocks--;
				if (blocks == 0)
					blocks = 1;

				// See How many pages
				this.pages = cardInfo.Length / blocks;
				if ( cardInfo.Length % blocks != 0)
					this.pages++;

				this.pageName = new Drawable
				{
					isText = true,
					font = font,
					text = Props.CustomDeck_Page,
					pivot = new Vector2(0, titleSize.Y / 2),
					position = new Vector2(10, y + pageSetHeight / 2)
				};

				// Create Sets
				int[] setIndexes = new int[pages];
				for ( int i = 0; i < setIndexes.Length; i++)
				{
					// Page buttons use card textures 0 to pages-1 as their pictures.
					setIndexes[i] = i;
				}

				int pageNameWidth = (int)font.MeasureString(Props.CustomDeck_Page).X;

				this.pageSet = new PageSet(0, setIndexes);
				this.pageSet.SelectionChanged += ChangePage;
				// The selector starts right of the measured "page" label and fills the rest of the
				// row.
				this.pageSet.Init(new Rectangle(20 + pageNameWidth, y, ScreenWidth - 25 - pageNameWidth, pageSetHeight));
				
				// The card list begins below the selector row.
				y += (int)((pageSetHeight + 5) * UiScale);
			}

			// The first page shows entries 0 to blocks-1.
			this.listEnd = blocks;

			this.icons = new Drawable[blocks];
			this.titles = new Drawable[blocks];
			this.descriptions = new Drawable[blocks];

			// Calculate Coordinates and add
			Vector2 pivot = new Vector2(TextureFiles.Cards.width / 2, TextureFiles.Cards.height / 2);
			int iconX = (int)(10 + width * UiScale / 2);
			// Titles and descriptions are centred halfway between the icon's right edge plus 20
			// and the screen's right edge.
			int titleX = (int) (ScreenWidth + width * UiScale + 20);
			titleX /= 2;

			for ( int i = 0; i < blocks; i++)
			{
				// Icon
				this.icons[i] =  new Drawable 
				{	texture = TextureFiles.Cards,
					pivot = pivot,
					bounds = new Rectangle(iconX, y + height / 2, width, height)
				};

				// Title
                this.titles[i] = new Drawable
				{
					isText = true,
					font = font,
					text = "-",
					color = Color.Yellow,
					position = new Vector2(titleX, y + titleSize.Y / 2)
				};

				// Description
				this.descriptions[i] = new Drawable
                {
                    isText = true,
                    font = descFont,
                    text = "---",
                    position = new Vector2(titleX, y + titleSize.Y + 5 + descriptionSize.Y * linesPerDesc / 2)
                };



				y += blockTotalHeight;
			}

			// Replaces the "-" and "---" placeholders with the first page's entries.
			UpdatePageContent();
		}

		private void UpdatePageContent()
		{
			// i walks cardInfo while j walks the reused drawables.
			for ( int i = listStart, j = 0; i < listEnd; i++, j++ )
			{
				// Icon
				this.icons[j].textureBounds = TextureFiles.Cards.GetRectangle(cardInfo[i].Item1);


				// One - Liner
				this.titles[j].text = cardInfo[i].Item2;
				// A pivot at half the measured size centres the text on its position.
				this.titles[j].pivot = this.titles[j].font.MeasureString(titles[j].text) / 2;

				// Wall of Text
				this.descriptions[j].text = cardInfo[i].Item3;
				this.descriptions[j].pivot = this.descriptions[j].font.MeasureString(descriptions[j].text) / 2;
			}
		}
		#endregion
		private void ChangePage(int page)
		{
			// The last page is aligned to end on the final entry; with 9 entries and 4 per page,
			// page 2 shows 5..8, repeating entry 5 from page 1.
			if ( page == pages - 1)
			{
				// Last page
				this.listEnd = cardInfo.Length;
				this.listStart = cardInfo.Length - this.icons.Length;
			}
			else
			{
				// Page 1 with 4 per page shows entries 4 to 7.
				this.listStart = this.icons.Length * page;
				this.listEnd = this.listStart + this.icons.Length;
			}

			UpdatePageContent();
		}

		#region IScene Methods
		public void OnBackPressed()
		{
			MainGame.ChangeScene<MainMenu>();
		}

		public void Update()
		{
			// Returns at once on a back click, so the page selector is not checked after the scene
			// change.
			if ( Input.Click (this.backClickbox) )
			{
				MainGame.ChangeScene<MainMenu>();
				return;
			}
			
			// pageSet is only created when there is more than one page.
			this.pageSet?.CheckInput ();
		}

		public void Draw(List<Drawable> drawList)
		{
			drawList.Add(background);
			drawList.AddRange(title.Draw());

			// pageName is only set when the list is paged.
			if ( this.pageName.HasValue )
				drawList.Add (this.pageName.Value);

			this.pageSet?.Draw (drawList);

			drawList.AddRange(icons);
			drawList.AddRange(titles);
			drawList.AddRange(descriptions);
			drawList.AddRange(back.Draw());
		}

		public void End()
		{
		}
		#endregion

		/// <summary>
		/// Row of clickable card images, one per page; the selected card is drawn tilted with the
		/// outlined texture, and a click reports its index through SelectionChanged.
		/// </summary>
		private class PageSet
		{
			public event System.Action<int> SelectionChanged;

			private int[] icons;
			private int selected;
			private Drawable[] cards;
			private Rectangle[] clickBoxes;

			/// <summary>
			/// icons are card texture indexes; selected must be a valid index into them.
			/// </summary>
			public PageSet(int selected, params int[] icons)
			{
				this.icons = icons;
				this.selected = selected;

				this.cards = new Drawable[icons.Length];
				this.clickBoxes = new Rectangle[icons.Length];

				Vector2 pivot = new Vector2(TextureFiles.Cards.width / 2, TextureFiles.Cards.height / 2);

				for ( int i = 0; i < this.cards.Length; i++)
				{
					this.cards[i] = new Drawable
					{
						angle = 0,
						pivot = pivot,
						texture = TextureFiles.Cards,
						textureBounds = TextureFiles.Cards.GetRectangle(icons[i])
					};
				}

				// Display as selected
				this.cards[selected].angle = 0.2f;
				this.cards[selected].texture = TextureFiles.OutlinedCards;
			}

			public void Init(Rectangle bounds)
			{
				int height = bounds.Height;
				int width = bounds.Height * TextureFiles.Cards.width / TextureFiles.Cards.height;
				int y = bounds.Center.Y;
				int spacedWidth = (int)((width + 5) * UiScale);
				// x is the centre of the first card, chosen so the whole row is centred on bounds.
				int x = bounds.Center.X - spacedWidth * (icons.Length - 1) / 2;

				// If the row is wider than bounds, cards shrink so they all fit; the height
				// follows the aspect ratio and x is recomputed.
				if ( bounds.Width < spacedWidth * cards.Length )
				{
					width = (int)((bounds.Width / UiScale / cards.Length) - 5);
					height = (width * TextureFiles.Cards.height / TextureFiles.Cards.width);
					spacedWidth = (int)((width + 5) * UiScale);
					x = bounds.Center.X - spacedWidth * (icons.Length - 1) / 2;
				}

				for ( int i = 0; i < cards.Length; i++)
				{
						this.cards[i].bounds = new Rectangle (x, y, width, height);
						// Each click box spans the full row height, centred on its card.
						this.clickBoxes[i] = new Rectangle (x - width / 2, bounds.Top, width, bounds.Height);

					x += spacedWidth;
				}
					
			}

			public bool CheckInput()
			{
				for ( int i = 0; i < this.clickBoxes.Length; i++)
				{
					if ( Input.Click(this.clickBoxes[i]) )
					{
						SoundFiles.Boop.Play();
						// selected is stored before the event fires, and the loop below then
						// restyles every card.
						this.selected = i;
						this.SelectionChanged?.Invoke(i);

						// The outer loop variable is reused here; the method returns right after,
						// so the outer scan never resumes.
						for ( i = 0; i < this.cards.Length; i++)
						{
							// Display as selected
							if ( i == selected)
							{
								this.cards[i].angle = 0.2f;
								this.cards[i].texture = TextureFiles.OutlinedCards;
							}
							else
							{
								this.cards[i].angle = 0;
								this.cards[i].texture = TextureFiles.Cards;
							}
						}

						return true;
					}


				}
				return false;
			}

			public void Clear()
			{
				SelectionChanged = null;
				cards = null;
				clickBoxes = null;
				icons = null;
			}

			public void Draw(List<Drawable> drawables)
			{
				drawables.AddRange(cards);
			}
		}
	}
}
