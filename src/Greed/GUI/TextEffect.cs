/*
 * Draws a string with an outline by keeping five drawable copies of it: four outline copies in
 * outlineColor, shifted left, up, right and down by outlineSpacing, and one unshifted copy in
 * textColor. The point (x, y) is the text's center, because every copy's pivot is half the
 * measured string size. Draw updates and returns the same array on each call. Clear sets that
 * array to null, after which the Text setter, SetPosition, GetBounds and Draw all throw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Main;

namespace Greed.GUI
{
    /// <summary>
    /// Text with outline instance.
    /// </summary>
    public class TextEffect
    {
        /// <summary>
        /// Center point of the text in screen coordinates; the outline copies are offset from this
        /// point.
        /// </summary>
        public int x, y;
        /// <summary>
        /// Position in 2D.
        /// </summary>
        public (int, int) Position
        {
            get => (x, y);
            set { x = value.Item1; y = value.Item2; }
        }

        public int outlineSpacing;  //<!-- distance of the outline from the text
        public float scale; //<!--scale the text
        public Color outlineColor;  //<!--color of the outline
        public Color textColor;     //<!--color of the text
        private string textValue; //<!--real text
        /// <summary>
        /// Explicit text clearing.
        /// </summary>
        public void Clear() => drawables = null;
        public float angle;

        /// <summary>
        /// Set a new text to display.
        /// </summary>
        public string Text
        {
            get => textValue;
            set
            {
                textValue = value;
                // Recomputes the pivot from the new string so the center stays at (x, y) when the
                // length changes; the constructor gives all five copies the same font, so only the
                // first one is measured.
                Vector2 pivot = drawables[0].font.MeasureString(value) / 2;
                for (int i = 0; i < 5; i++)
                {
                    drawables[i].pivot = pivot;
                    drawables[i].text = textValue;
                }
            }
        }

        public TextEffect SetPosition(int x, int y, short alignmentX, short alignmentY)
        {
            // Half of the on-screen size, including scale and the global UiScale; for example, a
            // measured 100x20 string at scale 1 and UiScale 2 gives (100, 20).
            Vector2 bounds = drawables[0].font.MeasureString(textValue) * scale * MainGame.Config.UiScale / 2;
            // A negative alignment treats x as the left edge, a positive one as the right edge,
            // and zero as the center; with bounds.X 100 and alignmentX -1, an x of 10 becomes a
            // center of 110.
            if (alignmentX < 0)
                this.x = (int)(x + bounds.X);
            else if (alignmentX > 0)
                this.x = (int)(x - bounds.X);
            else
                this.x = x;
            // The same rule on the vertical axis: a negative alignment means y is the top, a
            // positive one means y is the bottom.
            if (alignmentY < 0)
                this.y = (int)(y + bounds.Y);
            else if (alignmentY > 0)
                this.y = (int)(y - bounds.Y);
            else
                this.y = y;
            // Returns itself so the call can be chained after the constructor.
            return this;
        }

        /// <summary>
        /// Returns the bounds where the text is drawed.
        /// </summary>
        public Rectangle GetBounds()
        {
            // The half sizes are truncated to whole pixels before doubling, so the rectangle can
            // be up to two pixels smaller than the scaled text.
            Point bounds = (drawables[0].font.MeasureString(textValue) * scale * MainGame.Config.UiScale / 2).ToPoint();
            return new Rectangle(x - bounds.X, y - bounds.Y, bounds.X * 2, bounds.Y * 2);
        }

        /// <summary>
        /// Defaults to the origin and a black outline.
        /// </summary>
        public TextEffect(string text, FontFiles font) : this(0, 0, text, Color.Black, font) { }


        public TextEffect(int x, int y, string text, FontFiles font) : this(x, y, text, Color.Black, font) { }

        public TextEffect(int x, int y, string text, Color outline, FontFiles fontFile)
        {
            this.textValue = text;
            this.x = x;
            this.y = y;
            this.scale = 1;
            this.angle = 0;
            this.outlineSpacing = 5;
            this.outlineColor = outline;
            this.textColor = Color.White;

            // The font is looked up once and shared by all five copies.
            SpriteFont font = MainGame.Fonts[fontFile];

            //Calculate the position of the text, with is position in the screen and its anchor 
            //position according to the text measured bounds
            Vector2 pivot = font.MeasureString(text) / 2;

            // Indices 0 to 3 are the outline copies and index 4 is the text itself, matching the
            // layout Draw writes.
            drawables = new Drawable[5] ;
            for (int i = 0; i < 5; i++)
            {
                drawables[i] = new Drawable
                {
                    isText = true,
                    text = text,
                    pivot = pivot,
                    font = font
                };
            }
        }

        private Drawable[] drawables;
        public Drawable[] Draw()
        {
            // Each call rewrites the position, scale, angle and color of the same five entries, so
            // changes to the public fields show on the next Draw; the order is the left, up, right
            // and down outlines, then the text.
            drawables[0].position.X = x - outlineSpacing;
            drawables[0].position.Y = y;
            drawables[0].scale = scale;
            drawables[0].angle = angle;
            drawables[0].color = outlineColor;

            drawables[1].position.X = x;
            drawables[1].position.Y = y - outlineSpacing;
            drawables[1].scale = scale;
            drawables[1].angle = angle;
            drawables[1].color = outlineColor;

            drawables[2].position.X = x + outlineSpacing;
            drawables[2].position.Y = y;
            drawables[2].scale = scale;
            drawables[2].angle = angle;
            drawables[2].color = outlineColor;

            drawables[3].position.X = x;
            drawables[3].position.Y = y + outlineSpacing;
            drawables[3].scale = scale;
            drawables[3].angle = angle;
            drawables[3].color = outlineColor;

            // The text copy sits at the center in textColor and is placed last in the array.
            drawables[4].position.X = x;
            drawables[4].position.Y = y;
            drawables[4].scale = scale;
            drawables[4].angle = angle;
            drawables[4].color = textColor;

            // The internal array is returned, not a copy, so callers share these entries.
            return drawables;
        }
    }
}
