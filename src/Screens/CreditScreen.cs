/*
 * Shows a credits page that fades in over a black full-screen backdrop and fades out again when
 * dismissed. Update raises or lowers the backdrop's alpha by the frame's elapsed time. Draw tints
 * all text with that same alpha, so text, backdrop and back-button hint fade together. HandleInput
 * only sets leaveScreen, and the screen pops itself from Update once the fade-out reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Renderer;
using PumpkinBuilder;

namespace Screens
{
    public class CreditScreen : Screen
    {
        RenderSprite m_bg;
        int timer;

        List<string> text;
        List<string> text2;

        bool leaveScreen;

        RenderSprite m_backButton;
        string m_backButtonText;

        public CreditScreen()
            : base(false, true, false)
        {
            m_backButton = SpriteManager.GetSprite("images/Buttons-Small/small_face_b", new Vector2(SceneRenderer.GetScreenSafeArea().Right - 200, SceneRenderer.GetScreenSafeArea().Bottom - 50), 1);
            m_backButtonText = ("Go Back");
            m_backButton.Alpha = 0;

            timer = 2000;

            leaveScreen = false;

            // A 2x2 piece of the white square is stretched to the projection rectangle and tinted
            // black at depth .99; it starts fully transparent.
            m_bg = SpriteManager.GetSprite("images/whitesquare", new Rectangle(0, 0, 2, 2), SceneRenderer.GetScreenDim() / 2, .99f);

            Rectangle rect = SceneRenderer.GetProjectionRect();

            m_bg.SurfaceScale = new Vector2(rect.Width, rect.Height);
            m_bg.Position = m_bg.SurfaceScale / 2;
            m_bg.Alpha = 0;
            m_bg.Color = Color.Black;

            // Draw lays both lists out as one column, with text in the large font and text2
            // continuing below it in the menu font.
            text = new List<string>();
            text2 = new List<string>();

            text.Add("Design and Development");
            text.Add("Sam Porter");
            text.Add("www.author-site.example");
            text.Add("");

            text2.Add("Music");
            text2.Add("Chris Lane");
            text2.Add("www.music-site.example");
            text2.Add("Licensed under \"Creative Commons Attribution 3.0\"");
            text2.Add("");

            text2.Add("XNA Button Pack");
            text2.Add("Pat Morgan");
            text2.Add("www.buttons-site.example");
        }

        public override void Update(TimeTracker gameTime)
        {
            if (leaveScreen)
            {
                // ElapsedGameTime.Milliseconds is an int, divided by 1000.0 so a 16 ms frame
                // changes alpha by 0.016; a full fade takes about one second.
                m_bg.Alpha -= (float)(gameTime.GameTime.ElapsedGameTime.Milliseconds / 1000.0);

                if (m_bg.Alpha <= 0)
                {
                    m_bg.Alpha = 0;
                    // The screen is popped only once the backdrop is fully transparent.
                    Game1.PopScreen("");
                }
            }
            else
            {
                m_bg.Alpha += (float)(gameTime.GameTime.ElapsedGameTime.Milliseconds / 1000.0);

                if (m_bg.Alpha > 1)
                {
                    m_bg.Alpha = 1;
                }
            }
            
            // The back-button hint follows the backdrop's alpha in both directions.
            m_backButton.Alpha = m_bg.Alpha;
        }

        public override void Draw(TimeTracker gameTime)
        {
            // White carrying the backdrop's alpha, so all text fades with it.
            Color color = new Color(1, 1, 1, m_bg.Alpha);

            SceneRenderer.DrawRenderSprite(m_bg);

            // One loop covers both lists: indices below text.Count use text, and the rest read
            // text2 at i - text.Count.
            for (int i = 0; i < text.Count + text2.Count; i++)
            {
                if (i < text.Count)
                {
                    float width = SceneRenderer.GetStringWidth(fonts.FLAMESOLID64, text[i]);
                    // Heading lines start 250 above screen centre, 45 apart.
                    SceneRenderer.DrawString(fonts.FLAMESOLID64, text[i], SceneRenderer.GetScreenDim() / 2 - new Vector2(width / 2, 250 - i * 45), color);
                }
                else
                {
                    float width2 = SceneRenderer.GetStringWidth(fonts.MENUFONT, text2[i - text.Count]);
                    // These lines start 200 - text.Count*30 above centre, 30 apart. With four
                    // heading lines that is 80 above centre, just below the last heading at 115
                    // above.
                    SceneRenderer.DrawString(fonts.MENUFONT, text2[i - text.Count], SceneRenderer.GetScreenDim() / 2 - new Vector2(width2 / 2, 200 - text.Count * 30 - (i - text.Count) * 30), color);
                }
            }

            m_backButton.Draw(gameTime);
            SceneRenderer.DrawString(fonts.MENUFONT, m_backButtonText, m_backButton.Position + new Vector2(20, -15), color);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // Any of Activate, Back, Start or B starts the fade-out; further presses during it
            // only set the flag again.
            if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex) || ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) ||
                ControlManager.PressedStart(ControlManager.ActiveMenuIndex) || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
            {
                leaveScreen = true;
            }
        }
    }
}
