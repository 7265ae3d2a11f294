/*
 * Represents one card on screen. Draw maps the card's type, suit, number, visibility and texOffset
 * to a cell of the card texture grid and returns a fresh Drawable. The animation methods are
 * iterators that yield CutsceneInstruccion values; a caller steps them, and they change X, Y,
 * angle, W and card.visible from one step to the next, with speeds worked out from
 * MainGame.DeltaTime. While a timed animation runs, the click hitbox is an empty rectangle. It is
 * rebuilt around the final X and Y at the end, and a click during the animation jumps to the end
 * values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Main;
using Greed;
using System.Collections;
using System.Collections.Generic;

namespace Greed
{
/// <summary>
/// Screen view of one card; X and Y are the centre, and W shrinks to animate a flip.
/// </summary>
public class CardDisplay
{
    /// <summary>
    /// Size of one grid cell. The flip animations scale W against WIDTH, while HEIGHT stays fixed.
    /// </summary>
    private static readonly int WIDTH = TextureFiles.Cards.width;
    private static readonly int HEIGHT = TextureFiles.Cards.height;
    /// <summary>
    /// Centre of a cell in texture pixels, using integer division; a 71-pixel width gives a pivot x
    /// of 35.
    /// </summary>
    private static readonly Vector2 PIVOT = new Vector2(WIDTH / 2, HEIGHT / 2);

    public int X;
    public int Y;

    public int texOffset;

    /// <summary>
    /// Drawn width: WIDTH at rest, shrinking to 0 at the midpoint of a flip.
    /// </summary>
    private int W;
    private Card card;

    /// <summary>
    /// Only the constructor and the end of each animation set this hitbox, so assigning X or Y
    /// directly doesn't move it.
    /// </summary>
    private Rectangle clickHitbox;

    private float angle;

    public bool highlighted;

    /// <summary>
    /// Reads MainGame.Input against the hitbox, which is zero-sized while an animation runs.
    /// </summary>
    public bool Clicked()
    {
        return MainGame.Input.Click(clickHitbox);
    }


    public CardDisplay(Card c, int x = 0, int y = 0, float startingAngle = 0f)
    {
        card = c;
        W = TextureFiles.Cards.width;
        X = x;
        Y = y;
        // The hitbox is square, using the card width for both sides.
        clickHitbox = new Rectangle(x - WIDTH / 2, y - WIDTH / 2, WIDTH, WIDTH);
        angle = startingAngle;
        highlighted = false;
        texOffset = 0;
    }

    /// <summary>
    /// The cell number is turned into a rectangle with TextureFiles.Cards.GetRectangle, even when
    /// the highlighted texture is drawn. OutlinedCards is therefore read with the Cards grid.
    /// </summary>
    public Drawable Draw()
    {
        int pos = 0;
        int columns = TextureFiles.Cards.columns;
        // Picks the atlas cell: for specials, the suit's parity picks between two rows, and
        // face-down cards use one of two backs chosen by suit colour.
        if (card.visible)
        {
        switch (card.type)
        {
            case CardType.Number:
                {
                    // Numbers start at 1 in cell 0, so number n of suit s sits at s * columns + n
                    // - 1.
                    pos = (int)card.number - 1;
                    pos += (int)card.suit * columns;
                    break;
                }
            case CardType.Stop:
                {
                    pos = 10;
                    // Only the suit's parity counts. A suit whose integer value is 3 gives 3 % 2 =
                    // 1, so Stop is drawn at cell 10 + columns, one row below.
                    pos += (int)card.suit % 2 * columns;
                    break;
                }
            case CardType.Joker:
                {
                    // Some specials start two rows down, so with the parity row added they land in
                    // row 2 or 3.
                    pos = 10 + TextureFiles.Cards.columns * 2;
                    pos += (int)card.suit % 2 * columns;
                    break;
                }
            case CardType.TimesTwo:
                {
                    pos = 11;
                    pos += (int)card.suit % 2 * columns;
                    break;
                }
            case CardType.TimesFour:
                {
                    pos = 11 + columns * 2;
                    pos += (int)card.suit % 2 * columns;
                    break;
                }
            case CardType.DivideTwo:
                {
                    pos = 12;
                    pos += (int)card.suit % 2 * columns;
                    break;
                }
            case CardType.DivideFour:
                {
                    pos = 13;
                    pos += (int)card.suit % 2 * columns;
                    break;
                }
            case CardType.Chest:
                {
                    pos = 12 + 2 * (columns);
                    pos += (int)card.suit % 2 * columns;
                    break;
                }
            case CardType.JokerChest:
                {
                    pos = 17;
                    pos += (int)card.suit % 2 * columns;
                    break;
                }
            case CardType.JokerMultiplier:
                {
                    pos = 18 + 2 * (columns);
                    pos += (int)card.suit % 2 * columns;
                    break;
                }
            case CardType.Shield:
                {
                    pos = 17 + 2 * (columns);
                    pos += (int)card.suit % 2 * columns;
                    break;
                }
            case CardType.Skip:
                {
                    pos = 14;
                    pos += (int)card.suit % 2 * columns;
                    break;
                }
            case CardType.AntiJoker:
                {
                    pos = 14 + 2 * (columns);
                    pos += (int)card.suit % 2 * columns;
                    break;
                }
                case CardType.Icon:
                    {
                        // Icons use the number itself as the cell index, with no suit row;
                        // texOffset is still added below.
                        pos = (int)card.number;
                        break;
                    }
        }
        // The offset moves only face-up cells; the card backs below ignore it.
        pos += texOffset;


            
        }
        else
        {
            // A suit outside these four leaves pos at 0, the first cell.
            switch (card.suit)
            {
                case CardSuit.Spade:
                case CardSuit.Club:
                {
                    pos = TextureFiles.Cards.columns * 2 + 15;
                    break;
                }
                case CardSuit.Diamond:
                case CardSuit.Heart:
                {
                    pos = TextureFiles.Cards.columns * 3 + 15;
                    break;
                }
            }
        }
        // The width is W while the height stays HEIGHT, so a flip narrows the card sideways only;
        // the angle turns it about PIVOT.
        return new Drawable
        {
            angle = angle,
            bounds = new Rectangle(X, Y, W, HEIGHT),
            pivot = PIVOT,
            texture = highlighted ? TextureFiles.OutlinedCards : TextureFiles.Cards,
            textureBounds = TextureFiles.Cards.GetRectangle(pos),
        };
    }

    /// <summary>
    /// Shrinks the card to zero width, swaps its face, then widens it again; a click skips the
    /// rest. The card can't be clicked while it turns.
    /// </summary>
    public IEnumerator<CutsceneInstruccion> Flip( double time = 0)
    {
        if(time <= 0)
        {
            card.visible = !card.visible;
            // With no time the face swaps at once; nothing after this yield is expected to run.
            yield return CutsceneInstruccion.Stop;
        }
        // An empty hitbox keeps Clicked false for the whole flip.
        clickHitbox = new Rectangle(0, 0, 0, 0);
        // Each half of the flip takes half of the given time.
        time /= 2;
        double timer = time;
        bool stop = false;
        while(timer > 0 && !stop) {
            // W is worked out before the timer drops, so the first frame draws the full width.
            // With WIDTH 70 and time 0.5, time is halved to 0.25, and a timer of 0.125 gives W 35.
            W = (int)(WIDTH * timer / time);
            timer -= Main.MainGame.DeltaTime;
            if (Main.MainGame.Input.ClickOcurred())
            {
                stop = true;
            }
            yield return CutsceneInstruccion.WaitForFrame;
        }
        W = 0;
        // The face swaps while W is 0, so the change doesn't show. It swaps even when a click
        // ended the shrink early.
        card.visible = !card.visible;
        // Widening starts from whatever value the shrink loop left in timer.
        while (timer < time && !stop)
        {
            W = (int)(WIDTH * timer / time);
            timer += Main.MainGame.DeltaTime;
            if (Main.MainGame.Input.ClickOcurred())
            {
                stop = true;
            }
            yield return CutsceneInstruccion.WaitForFrame;
        }
        W = WIDTH;
        // The hitbox is rebuilt around the current X and Y.
        clickHitbox = new Rectangle(X - WIDTH / 2, Y - WIDTH / 2, WIDTH, WIDTH);
        if (stop)
        {
            // Holds one frame so the click that cut the flip short isn't also read as a click on
            // the card.
            yield return CutsceneInstruccion.WaitForFrame;
        }
        yield return CutsceneInstruccion.Stop;
    }

    /// <summary>
    /// Wraps the assignment as one cutscene step; it is used by the next Draw.
    /// </summary>
    public IEnumerator<CutsceneInstruccion> SetTextureOffset(int val)
    {
        texOffset = val;
        yield return CutsceneInstruccion.Stop;
    }

    /// <summary>
    /// Same as Fling but yields Proceed instead of waiting for a frame, and doesn't wait one frame
    /// first.
    /// </summary>
    public IEnumerator<CutsceneInstruccion> FlingNoPause(Point destination,float endAngle, double time)
    {
        if (time <= 0)
        {
            X = destination.X;
            Y = destination.Y;
            angle = endAngle;
            clickHitbox = new Rectangle(X - WIDTH / 2, Y - WIDTH / 2, WIDTH, WIDTH);
            yield return CutsceneInstruccion.Stop;
        }

        clickHitbox = new Rectangle(0, 0, 0, 0);
        double x = X;
        double y = Y;
        // Speeds per second; moving 300 pixels in 0.5 s gives dx of 600.
        double dx = (destination.X - X) / time;
        double dy = (destination.Y - Y) / time;
        double timer = 0;
        double startAngle = angle;
        double dAng = (endAngle - angle) / time;

        // Each frame recomputes position from the saved start x and y rather than adding to X.
        // Truncating to int therefore doesn't build up over frames.
        while (timer < time)
        {
            X = (int)(x + dx * timer);
            Y = (int)(y + dy * timer);
            angle = (float)(startAngle + dAng * timer);
            timer += Main.MainGame.DeltaTime;
            if (Main.MainGame.Input.ClickOcurred())
            {
                // On a click, one more Proceed is yielded before the loop is left and the end
                // values are snapped in.
                yield return CutsceneInstruccion.Proceed;
                break;
            }
            yield return CutsceneInstruccion.Proceed;
        }
        // Snaps to the exact end values, since the loop leaves off at whatever timer value it last
        // reached.
        X = destination.X;
        Y = destination.Y;
        angle = endAngle;
        clickHitbox = new Rectangle(X - WIDTH / 2, Y - WIDTH / 2, WIDTH, WIDTH);
        yield return CutsceneInstruccion.Stop;
    }

    public IEnumerator<CutsceneInstruccion> Fling(Point destination, float endAngle, double time)
    {
        if(time <= 0)
        {
            X = destination.X;
            Y = destination.Y;
            angle = endAngle;
            clickHitbox = new Rectangle(X - WIDTH / 2, Y - WIDTH / 2, WIDTH, WIDTH);
            yield return CutsceneInstruccion.Stop;
        }
        // The start position, speeds and angle are read after this frame, so changes made to X, Y
        // or angle during it become the starting point.
        yield return CutsceneInstruccion.WaitForFrame;

        // Position and angle move linearly, as in FlingNoPause, but each step yields WaitForFrame.
        clickHitbox = new Rectangle(0, 0, 0, 0);
        double x = X;
        double y = Y;
        double dx = (destination.X - X) / time;
        double dy = (destination.Y - Y) / time;
        double timer = 0;
        double startAngle = angle;
        double dAng = (endAngle - angle) / time;

        while (timer < time)
        {
            X = (int)(x + dx * timer);
            Y = (int)(y + dy * timer);
            angle = (float)(startAngle + dAng * timer);
            timer += Main.MainGame.DeltaTime;
            if (Main.MainGame.Input.ClickOcurred())
            {
                yield return CutsceneInstruccion.WaitForFrame;
                break;
            }
            yield return CutsceneInstruccion.WaitForFrame;
        }
        X = destination.X;
        Y = destination.Y;
        angle = endAngle;
        clickHitbox = new Rectangle(X - WIDTH / 2, Y - WIDTH / 2, WIDTH, WIDTH);
        yield return CutsceneInstruccion.Stop;
    }


    /// <summary>
    /// Moves and flips together; the face swaps halfway through, and a click before then skips the
    /// second half.
    /// </summary>
    public IEnumerator<CutsceneInstruccion> FlingAndFlip(Point destination, float endAngle, double time, SoundFiles sound = null)
    {
        if (time <= 0)
        {
            X = destination.X;
            Y = destination.Y;
            angle = endAngle;
            card.visible = !card.visible;
            clickHitbox = new Rectangle(X - WIDTH / 2, Y - WIDTH / 2, WIDTH, WIDTH);
            yield return CutsceneInstruccion.Stop;
        }
        yield return CutsceneInstruccion.WaitForFrame;
        // The sound starts after the first frame, once the animation is under way.
        sound?.Play();

        clickHitbox = new Rectangle(0, 0, 0, 0);
        double x = X;
        double y = Y;
        // The speeds use the full time before it is halved below. The move therefore lasts the
        // whole time while each flip half takes half of it. With time 1.0, the card shrinks for
        // 0.5 s and widens for 0.5 s while moving the whole second.
        double dx = (destination.X - X) / time;
        double dy = (destination.Y - Y) / time;
        double timer = 0;
        double startAngle = angle;
        double dAng = (endAngle - angle) / time;
        time /= 2;
        double flipTimer = time;
        bool stop = false;


        // Both timers advance each frame: timer drives the move, and flipTimer drives the width.
        while(flipTimer > 0)
        {
            W = (int)(WIDTH * flipTimer / time);
            flipTimer -= Main.MainGame.DeltaTime;

            X = (int)(x + dx * timer);
            Y = (int)(y + dy * timer);
            angle = (float)(startAngle + dAng * timer);
            timer += Main.MainGame.DeltaTime;
            if (Main.MainGame.Input.ClickOcurred())
            {
                stop = true;
                // The loop is left without yielding, and stop skips the widening loop entirely.
                break;
                
            }
            yield return CutsceneInstruccion.WaitForFrame;
            
        }
        W = 0;
        // The face swaps at zero width whether or not the first half was cut short.
        card.visible = !card.visible;
        if (!stop)
        {
            while (flipTimer < time)
            {
                W = (int)(WIDTH * flipTimer / time);
                X = (int)(x + dx * timer);
                Y = (int)(y + dy * timer);
                angle = (float)(startAngle + dAng * timer);
                timer += Main.MainGame.DeltaTime;
                flipTimer += Main.MainGame.DeltaTime;
                if (Main.MainGame.Input.ClickOcurred())
                {
                    // A click in the second half leaves stop false, so no extra frame is held
                    // before Stop.
                    break;
                }
                yield return CutsceneInstruccion.WaitForFrame;

            }
        }
        X = destination.X;
        Y = destination.Y;
        angle = endAngle;
        // End values are snapped in, whichever loop finished, so the card is always left at full
        // width at the destination.
        W = WIDTH;

        clickHitbox = new Rectangle(X - WIDTH / 2, Y - WIDTH / 2, WIDTH, WIDTH);
        if (stop)
        {
            yield return CutsceneInstruccion.WaitForFrame;
        }
        yield return CutsceneInstruccion.Stop;
    }
}
}
