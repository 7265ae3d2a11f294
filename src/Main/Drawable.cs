/*
 * Carries the data needed to draw one item, either text through font and text or an image through
 * texture. The nullable scale, textureBounds and color fields may be left unset, and position,
 * pivot and angle place the item.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;



namespace Main {
    public struct Drawable {
        public bool isText;
        public bool ignorePortrait;
        public bool flipX;
        public bool flipY;
        public SpriteFont font;
        public string text;
        public float? scale;
        public Vector2 position;
        public Texture2D texture;
        public Rectangle? textureBounds;
        public Rectangle bounds;
        public Vector2 pivot;
        public Color? color;
        public float angle;
    }
}
