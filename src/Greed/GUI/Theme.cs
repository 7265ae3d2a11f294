/*
 * Holds one background color for the GUI and no other settings.
 */
using Microsoft.Xna.Framework;

namespace Greed.GUI
{
    public class Theme
    {
        public Color BackgroundColor;
    }
}
