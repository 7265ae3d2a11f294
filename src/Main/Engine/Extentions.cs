/*
 * Unclamped linear interpolation helpers, one of them dividing t by t2, plus RandomTex, which
 * picks a random cell in a w-by-h block of a texture sheet starting at index start.
 */
using Microsoft.Xna.Framework;

namespace Main.Engine
{
    public static class Extentions
    {
        public static double Lerp(double a, double b, double t)
        {
            return a + (b - a) * t;
        }

        public static double Lerp(double a, double b, double t, double t2)
        {
            return a + (b - a) * t / t2;
        }

        public static int LerpInt(double a, double b, double t, double t2)
        {
            return (int)(a + (b - a) * t / t2);
        }

        public static int RandomTex(this TextureFiles texture, int start, int w, int h) => start + MainGame.RNG.Next(w) + MainGame.RNG.Next(h) * texture.columns;
    }
}
