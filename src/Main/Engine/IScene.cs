/*
 * Declares what every scene provides: Init and End, Update, OnBackPressed, and Draw, which
 * receives a list of Drawable items.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System.Collections.Generic;

namespace Main.Engine {
    public interface IScene {
        void Init();
        void End();
        void Update();
        void OnBackPressed();
        void Draw(List<Drawable> drawList);
    }
}
