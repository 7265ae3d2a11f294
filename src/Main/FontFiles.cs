/*
 * Names each font asset path as a fixed instance and lets an instance stand in for a SpriteFont by
 * looking it up in MainGame.Fonts.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Main
{
    public class FontFiles
    {
        public static readonly FontFiles Title = new FontFiles("Fonts/Title");
        public static readonly FontFiles Menus = new FontFiles("Fonts/Menus");
        public static readonly FontFiles Credits = new FontFiles("Fonts/Credits");
        public static readonly FontFiles Tutorials = new FontFiles("Fonts/Tutorials");
        public static readonly FontFiles GameUI_Small = new FontFiles("Fonts/UI");
        public static readonly FontFiles GameUI = new FontFiles("Fonts/UIBig");

        readonly string fileName;

        /// <summary>
        /// Private, so code outside the class uses the static fields above.
        /// </summary>
        FontFiles(string name)
        {
            fileName = name;
        }

        public override string ToString()
        {
            return fileName;
        }

        /// <summary>
        /// The instance itself is the lookup key, so MainGame.Fonts must already hold an entry for
        /// it.
        /// </summary>
        public static implicit operator SpriteFont(FontFiles file)
        {
            return MainGame.Fonts[file];
        }
    }
}
