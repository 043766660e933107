/*
 * Shows a single line of text on a translucent ghost panel above screen centre and waits for the
 * given controller to press Activate or Start, which pops the screen. Update does nothing, so the
 * screen stays unchanged until it is dismissed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Renderer;
using PumpkinBuilder;

namespace Screens
{
    class GenericErrScreen : Screen
    {
        RenderSprite m_bg;
        string text;
        int index;

        public GenericErrScreen(int controllerIndex, string s)
            : base(true, true, false)
        {
            index = controllerIndex;

            text = s;

            m_bg = SpriteManager.GetSprite("images/menughost", SceneRenderer.GetScreenDim() / 2 - new Vector2(0, 100), 100);
            // The panel is 750x300; the message is centred horizontally on its position and drawn
            // 70 pixels above it.
            m_bg.SurfaceScale = new Vector2(750, 300);
            m_bg.Alpha = .95f;
            m_bg.BlendAdditive = true;
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_bg.Draw(gameTime);

            SceneRenderer.DrawString(fonts.MENUFONT, text, m_bg.Position - new Vector2(SceneRenderer.GetStringWidth(fonts.MENUFONT, text) / 2, 70), Color.Black);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // Only the controller index passed to the constructor can dismiss it, not
            // ControlManager.ActiveMenuIndex.
            if (ControlManager.PressedActivate(index) || ControlManager.PressedStart(index))
            {
                Game1.PopScreen("");
            }
        }

        public override void Update(TimeTracker gameTime)
        {
        }
    }
}
