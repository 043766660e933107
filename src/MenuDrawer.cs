/*
 * Runs an in-game options menu: HandleInput moves a highlight through a fixed list of nine labels
 * and acts on the highlighted row, Update keeps the highlight valid and emits particles around the
 * Purchase row, and Draw renders either the list or an exit confirmation over a ghost-shaped
 * panel. Callers read the option flags through the properties. Each label in m_lStrings is
 * rewritten whenever its flag changes, so the text and the flag must be updated together. Rows are
 * identified only by index, so HandleInput, Update and Draw all assume the order set in the
 * constructor. The Purchase row at index 5 appears only in the trial and is skipped in the full
 * version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Renderer;
using PumpkinBuilder;
using Screens;

class MenuDrawer
{
    /// <summary>
    /// Panel behind the menu; its Position minus half its SurfaceScale.Y gives the top edge from
    /// which every row, prompt line and Purchase particle is offset.
    /// </summary>
    RenderSprite m_bg;

    /// <summary>
    /// Index into m_lStrings of the highlighted row; Update moves it off 5 whenever the game is not
    /// a trial.
    /// </summary>
    int selection;
    bool isOpen;

    bool showingGhosts;
    bool showFog;
    bool hasSounds;
    bool showControls;

    /// <summary>
    /// Row labels whose positions 0 to 8 double as the selection values tested in HandleInput,
    /// Update and Draw, so inserting a row means renumbering every index check.
    /// </summary>
    List<string> m_lStrings;

    /// <summary>
    /// While set, up and down flip exitConfirmIndex between 0 (NO) and 1 (YES), and only Activate
    /// acts on it.
    /// </summary>
    bool confirmExit;
    int exitConfirmIndex;

    SpriteImage m_particle;

    RenderSprite buttonDown;
    RenderSprite buttonA;
    string buttonDownText;
    string buttonAText;

    /// <summary>
    /// Milliseconds accumulated toward the next Purchase particle; it is reset to 0 rather than
    /// reduced, so at most one particle is emitted per frame.
    /// </summary>
    int purchaseParticleTimer;

    public MenuDrawer()
    {
        // Hint icons anchored to the bottom-right of the safe area, with the down-arrow 50 pixels
        // above the A button.
        buttonDown = SpriteManager.GetSprite("images/Buttons-Small/small_dpad_down", new Vector2(SceneRenderer.GetScreenSafeArea().Right - 230, SceneRenderer.GetScreenSafeArea().Bottom - 20 - 50), 30);
        buttonDownText = "Next Option";

        buttonA = SpriteManager.GetSprite("images/Buttons-Small/small_face_a", new Vector2(SceneRenderer.GetScreenSafeArea().Right - 230, SceneRenderer.GetScreenSafeArea().Bottom - 20), 30);
        buttonAText = "Activate Option";

        exitConfirmIndex = 0;
        confirmExit = false;

        m_particle = SpriteManager.GetImage("images/ghosts", new Rectangle(1158, 113, 190, 156));

        m_bg = SpriteManager.GetSprite("images/menughost", SceneRenderer.GetScreenDim() / 2, 10);
        m_bg.BlendAdditive = true;
        m_bg.Alpha = .95f;
        m_bg.WidthScale *= 1.1f;

        selection = 0;
        isOpen = false;

        // All options start enabled, matching the initial label text below.
        showingGhosts = true;
        showFog = true;
        hasSounds = true;
        showControls = true;

        m_lStrings = new List<string>();

        m_lStrings.Add("Ghosts: On");
        m_lStrings.Add("Fog: On");
        m_lStrings.Add("Music: On");
        m_lStrings.Add("Music Track: 0");
        m_lStrings.Add("Hide Controls: Off");
        m_lStrings.Add("Purchase");
        m_lStrings.Add("Credits");
        m_lStrings.Add("Quit");
        m_lStrings.Add("Return");
    }

    public bool Showing
    {
        // Setting Showing either way also resets the highlight to the first row, so reopening
        // always starts at Ghosts.
        set
        {
            isOpen = value;
            selection = 0;
        }

        get
        {
            return isOpen;
        }
    }

    public bool Ghosts
    {
        get
        {
            return showingGhosts;
        }
    }

    public bool Fog
    {
        get
        {
            return showFog;
        }
    }

    public bool Sounds
    {
        get
        {
            return hasSounds;
        }
    }

    public bool ShowControls
    {
        get
        {
            return showControls;
        }

        set
        {
            // The label shows the inverse of the flag: showControls true reads "Hide Controls:
            // Off". Setting it from outside keeps row 4's text in step.
            showControls = value;

            if (showControls == true)
            {
                m_lStrings[4] = ("Hide Controls: Off");
            }
            else
            {
                m_lStrings[4] = ("Hide Controls: On");
            }
        }
    }

    public void Update(TimeTracker gameTime)
    {
        // Only while the trial's Purchase row is highlighted, one particle is spawned once more
        // than 100 ms have accumulated.
        if (selection == 5 && Game1.IsTrial())
        {
            purchaseParticleTimer += gameTime.ElapsedMilli;

            if (purchaseParticleTimer > 100)
            {
                purchaseParticleTimer = 0;

                // The particle moves along -80 times (cos, sin) of this angle, so when sin is
                // positive it travels upward and its start is moved 15 pixels higher (210 below
                // the panel top instead of 240).
                float angle = SceneRenderer.GetRand(-3.14f, 3.14f);
                float driftBias = 15;
                if (Math.Sin(angle) > 0)
                {
                    driftBias = -driftBias;
                }

                // Each channel is random in 0 to 1, and the same colour is passed for both colour
                // arguments.
                Color c = new Color(SceneRenderer.GetRand(0, 1), SceneRenderer.GetRand(0, 1), SceneRenderer.GetRand(0, 1));

                // X is a random point across the Purchase label's width, centred on the panel:
                // offset = rand(0, w) - w/2, so w = 120 gives -60 to +60.
                ParticleManager.GetParticle().Initialize(m_particle, -new Vector2(SceneRenderer.GetStringWidth(fonts.MENUFONT, m_lStrings[5]) / 2 - SceneRenderer.GetRand(0, SceneRenderer.GetStringWidth(fonts.MENUFONT, m_lStrings[5])), m_bg.SurfaceScale.Y / 2) + m_bg.Position + new Vector2(0, 225 + driftBias), 20, (int)SceneRenderer.GetRand(500, 1400), -80 * new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)), true, c, c, 10, 40);
            }
        }

        // If the full version is active while Purchase is highlighted, the highlight steps back to
        // row 4 so the hidden row cannot stay selected.
        if (selection == 5 && !Game1.IsTrial())
        {
            selection--;
        }
    }

    public void HandleInput(TimeTracker gameTime)
    {
        if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex))
        {
            if (confirmExit == true)
            {
                exitConfirmIndex = 1 - exitConfirmIndex;
            }
            else
            {
                // The full version skips the hidden Purchase row before wrapping: from 4 it goes
                // to 5 and then 6, and from 8 it reaches 9 and wraps to 0.
                selection++;

                if (selection == 5 && !Game1.IsTrial())
                {
                    selection++;
                }

                if (selection >= m_lStrings.Count)
                {
                    selection = 0;
                }
            }
        }
        else if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex))
        {
            if (confirmExit == true)
            {
                exitConfirmIndex = 1 - exitConfirmIndex;
            }
            else
            {
                // From 6 in the full version it goes to 5 and then 4; from 0 it goes to -1 and
                // wraps to 8, the Return row. Testing the skip before the wrap is enough because
                // wrapping never lands on 5.
                selection--;

                if (selection == 5 && !Game1.IsTrial())
                {
                    selection--;
                }

                if (selection < 0)
                {
                    selection = m_lStrings.Count - 1;
                }
            }
        }

        // Left and Right also enter this block so rows 0 to 4 can be changed with the d-pad; rows
        // 5 to 8 and the exit prompt react only to Activate.
        if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex) || ControlManager.PressedRight(ControlManager.ActiveMenuIndex) || ControlManager.PressedLeft(ControlManager.ActiveMenuIndex))
        {
            if (confirmExit)
            {
                if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
                {
                    // YES exits the game; NO closes the prompt and returns to the list with Quit
                    // still highlighted.
                    if (exitConfirmIndex == 1)
                    {
                        Game1.ExitGame();
                    }
                    else
                    {
                        exitConfirmIndex = 0;
                        confirmExit = false;
                    }
                }
            }
            else
            {
                if (selection == 0)
                {
                    showingGhosts = !showingGhosts;

                    if (showingGhosts)
                    {
                        m_lStrings[selection] = ("Ghosts: On");
                    }
                    else
                    {
                        m_lStrings[selection] = ("Ghosts: Off");
                    }
                }
                else if (selection == 1)
                {
                    showFog = !showFog;

                    if (showFog)
                    {
                        m_lStrings[selection] = ("Fog: On");
                    }
                    else
                    {
                        m_lStrings[selection] = ("Fog: Off");
                    }
                }
                else if (selection == 2)
                {
                    hasSounds = !hasSounds;

                    if (hasSounds)
                    {
                        // Turning music on calls PlaySong(false), while turning it off calls
                        // PauseSong.
                        Game1.PlaySong(false);
                        m_lStrings[selection] = ("Music: On");
                    }
                    else
                    {
                        Game1.PauseSong();
                        m_lStrings[selection] = ("Music: Off");
                    }
                }
                else if (selection == 3)
                {
                    // Left picks the previous track, and Right or Activate picks the next; the
                    // returned value is shown as the track number. Changing track also marks music
                    // as on and relabels row 2, without calling PlaySong here.
                    if (ControlManager.PressedLeft(ControlManager.ActiveMenuIndex))
                    {
                        m_lStrings[selection] = ("Music Track: " + Game1.PrevSong());
                    }
                    else
                    {
                        m_lStrings[selection] = ("Music Track: " + Game1.NextSong());
                    }

                    m_lStrings[selection - 1] = ("Music: On");
                    hasSounds = true;
                }
                else if (selection == 4)
                {
                    showControls = !showControls;
                    if (showControls == true)
                    {
                        m_lStrings[selection] = ("Hide Controls: Off");
                    }
                    else
                    {
                        m_lStrings[selection] = ("Hide Controls: On");
                    }
                }
                else if (selection == 5 && Game1.IsTrial())
                {
                    if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
                    {
                        Game1.ShowPurchaseScreen(ControlManager.ActiveMenuIndex);
                    }
                }
                else if (selection == 6)
                {
                    if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
                    {
                        // The new screen instance is not kept by this class.
                        new CreditScreen();
                    }
                }
                else if (selection == 7)
                {
                    if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
                    {
                        // The prompt opens with NO preselected, so an accidental second Activate
                        // does not quit.
                        confirmExit = true;
                        exitConfirmIndex = 0;
                    }
                }
                else if (selection == 8)
                {
                    if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
                    {
                        isOpen = false;
                    }
                }
            }
        }

        // Start, Back, or B outside the prompt close the whole menu and discard any open exit
        // prompt.
        if (ControlManager.PressedStart(ControlManager.ActiveMenuIndex) || ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) 
            || (!confirmExit && ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B)))
        {
            isOpen = false;
            confirmExit = false;
            exitConfirmIndex = 0;
        }

        // In the confirmation, B only cancels the prompt. It comes after the check above, which
        // excludes B while the prompt is open, so the same press does not also close the menu.
        if (confirmExit && ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
        {
            exitConfirmIndex = 0;
            confirmExit = false;
        }
    }

    /// <summary>
    /// Draw does not check isOpen, so callers decide when to call it. Button hints are drawn first,
    /// then the panel, then either the exit prompt or the row list.
    /// </summary>
    public void Draw(TimeTracker gameTime)
    {
        buttonA.Draw(gameTime);
        SceneRenderer.DrawString(fonts.MENUFONT, buttonAText, buttonA.Position + new Vector2(20, -15), Color.White);

        buttonDown.Draw(gameTime);
        SceneRenderer.DrawString(fonts.MENUFONT, buttonDownText, buttonDown.Position + new Vector2(30, -15), Color.White);

        m_bg.Draw(gameTime);

        if (confirmExit)
        {
            const string text = "Are you sure you";
            // Each text is centred horizontally on the panel (x = Position.X - width/2) and placed
            // a fixed distance below its top edge: the prompt lines at 60 and 90, NO at 150 and
            // YES at 180.
            SceneRenderer.DrawString(fonts.MENUFONT, text, -new Vector2(SceneRenderer.GetStringWidth(fonts.MENUFONT, text) / 2, m_bg.SurfaceScale.Y / 2) + m_bg.Position + new Vector2(0, 60), Color.Black);

            const string text2 = "wish to exit?";
            SceneRenderer.DrawString(fonts.MENUFONT, text2, -new Vector2(SceneRenderer.GetStringWidth(fonts.MENUFONT, text2) / 2, m_bg.SurfaceScale.Y / 2) + m_bg.Position + new Vector2(0, 90), Color.Black);

            for (int i = 0; i < 2; i++)
            {
                Color fontColor = Color.Black;
                if (i == exitConfirmIndex)
                {
                    fontColor = Color.Red;
                }

                if (i == 0)
                {
                    const string noText = "NO";
                    SceneRenderer.DrawString(fonts.MENUFONT, noText, -new Vector2(SceneRenderer.GetStringWidth(fonts.MENUFONT, noText) / 2, m_bg.SurfaceScale.Y / 2) + m_bg.Position + new Vector2(0, 150), fontColor);
                }
                else
                {
                    const string yesText = "YES";
                    SceneRenderer.DrawString(fonts.MENUFONT, yesText, -new Vector2(SceneRenderer.GetStringWidth(fonts.MENUFONT, yesText) / 2, m_bg.SurfaceScale.Y / 2) + m_bg.Position + new Vector2(0, 180), fontColor);
                }
            }

            // Return early so the option rows are not drawn under the prompt.
            return;
        }

        for (int i = 0; i < m_lStrings.Count; i++)
        {
            // The Purchase row is omitted outside the trial.
            if (!(i == 5 && !Game1.IsTrial()))
            {
                Color fontColor = Color.Black;
                if (i == selection)
                {
                    fontColor = Color.Red;
                }


                // Outside the trial, rows after Purchase move up one slot by using i - 1: Credits
                // (i = 6) sits at 60 + 5*30 = 210, where Purchase would be in the trial.
                if (i > 5 && !Game1.IsTrial())
                {
                    SceneRenderer.DrawString(fonts.MENUFONT, m_lStrings[i], -new Vector2(SceneRenderer.GetStringWidth(fonts.MENUFONT, m_lStrings[i]) / 2, m_bg.SurfaceScale.Y / 2) + m_bg.Position + new Vector2(0, 60 + (i - 1) * 30), fontColor);
                }
                else
                {
                    SceneRenderer.DrawString(fonts.MENUFONT, m_lStrings[i], -new Vector2(SceneRenderer.GetStringWidth(fonts.MENUFONT, m_lStrings[i]) / 2, m_bg.SurfaceScale.Y / 2) + m_bg.Position + new Vector2(0, 60 + i * 30), fontColor);
                }
            }
        }
    }
}
