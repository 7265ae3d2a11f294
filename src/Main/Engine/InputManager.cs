/*
 * An abstract input source that MainGame drives: Init at startup, Update each active frame,
 * ClearInputs while inactive, and CheckExitInput for back presses.
 */
using Microsoft.Xna.Framework;

namespace Main.Engine
{

    public abstract class InputManager
    {
        public abstract bool ClickOcurred();
        public abstract bool Click(Rectangle bounds);
        public abstract bool CheckExitInput();

        protected InputManager()
        {
        }

        public abstract void ClearInputs();
        public abstract void Init();
        public abstract void End();
        public abstract void Update();
    }
}
