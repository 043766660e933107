/*
 * Runs the game's title screen and its pumpkin face editor. Until a controller claims the screen
 * (ControlManager.ActiveMenuIndex below zero), it plays a timed attract sequence: the title and
 * press prompt animate while the pumpkin's eyes, nose and mouth are re-rolled at random. The first
 * input records that controller's index, resets every feature to its first row and switches to
 * editing, where the player picks a piece and steps through the rows of that piece's sprite sheet.
 * The field piece acts as the hidden argument of UpdatePiece, UpdatePumpkinHighlights and
 * UpdateSelectorHighlights, so the loops here set it, call them and then put it back. MenuDrawer's
 * flags decide whether the pause menu, controls, fog and ghosts are updated and drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace Screens
{
    class StartScreen : Screen
    {
        Renderer.RenderSprite m_bg;
        Renderer.RenderSprite m_pressA;
        Renderer.RenderSprite m_title;
        Renderer.RenderSprite m_pumpkin;
        Renderer.RenderSprite m_selector;
        MenuDrawer menu;

        /// <summary>
        /// Per piece, the distance from the pumpkin's position to the piece's centre; it is
        /// subtracted from the pumpkin position to place the piece.
        /// </summary>
        List<Vector2> bodyPartOffsets;
        /// <summary>
        /// Per piece, the width and height of one row of its sprite sheet, where one row is one
        /// variant of that feature.
        /// </summary>
        List<Vector2> bodyPartSizes;
        /// <summary>
        /// Per piece, the full sheet shown as a scrolling strip at the left while editing; its
        /// image Y and Height form the visible window.
        /// </summary>
        List<Renderer.RenderSprite> bodyPartMenuPieces;
        /// <summary>
        /// Selected sheet row for each piece, all indexed 0 to 3 like the other per-piece lists.
        /// </summary>
        List<int> partVerticalIndexes;
        List<Renderer.RenderSprite> bodyPartPumpkinPieces;
        /// <summary>
        /// Additive copies of the pumpkin pieces whose alpha flickers to give the glow.
        /// </summary>
        List<Renderer.RenderSprite> bodyPartPumpkinPiecesLight;
        Renderer.RenderSprite m_selectorHighlight;
        Renderer.RenderSprite m_pumpkinHighlight;
        /// <summary>
        /// Selected piece, 0 to 3; also read by UpdatePiece and the highlight methods as their
        /// implicit argument.
        /// </summary>
        int piece;
        /// <summary>
        /// Direction of the last row change: 1 for next, -1 for previous, 0 after a piece change;
        /// UpdateSelectorHighlights scrolls only when it is not 0.
        /// </summary>
        int m_iLastMotion;
        List<Ghost> m_ghosts;
        Renderer.SpriteImage m_img;
        /// <summary>
        /// Milliseconds between random pumpkins in attract mode; it starts at 400 and grows once
        /// the prompt begins fading.
        /// </summary>
        float switchTime;
        /// <summary>
        /// Trial state seen on the last Update, so a change can trigger a rebuild of the pieces.
        /// </summary>
        bool wasTrial;

        Renderer.RenderSprite buttonX;
        Renderer.RenderSprite buttonY;
        Renderer.RenderSprite buttonA;
        Renderer.RenderSprite buttonB;
        Renderer.RenderSprite buttonStart;

        string buttonXText;
        string buttonYText;
        string buttonAText;
        string buttonBText;
        string buttonStartText;

        public StartScreen()
            : base(false, false, false)
        {
            // The five button hints are stacked 30 pixels apart upward from 20 pixels above the
            // safe-area bottom: X at the top, then Y, A, B, with Start lowest.
            buttonX = Renderer.SpriteManager.GetSprite("images/Buttons-Small/small_face_x", new Vector2(Renderer.SceneRenderer.GetScreenSafeArea().Right - 230, Renderer.SceneRenderer.GetScreenSafeArea().Bottom - 20 - (30 * 4)), 30);
            buttonXText = "Hide Controls";
            buttonY = Renderer.SpriteManager.GetSprite("images/Buttons-Small/small_face_y", new Vector2(Renderer.SceneRenderer.GetScreenSafeArea().Right - 230, Renderer.SceneRenderer.GetScreenSafeArea().Bottom - 20 - (30 * 3)), 30);
            buttonYText = "Change Feature";
            buttonA = Renderer.SpriteManager.GetSprite("images/Buttons-Small/small_face_a", new Vector2(Renderer.SceneRenderer.GetScreenSafeArea().Right - 230, Renderer.SceneRenderer.GetScreenSafeArea().Bottom - 20 - (30 * 2)), 30);
            buttonAText = "Next Part";
            buttonB = Renderer.SpriteManager.GetSprite("images/Buttons-Small/small_face_b", new Vector2(Renderer.SceneRenderer.GetScreenSafeArea().Right - 230, Renderer.SceneRenderer.GetScreenSafeArea().Bottom - 20 - (30 * 1)), 30);
            buttonBText = "Previous Part";
            buttonStart = Renderer.SpriteManager.GetSprite("images/Buttons-Small/small_start", new Vector2(Renderer.SceneRenderer.GetScreenSafeArea().Right - 230, Renderer.SceneRenderer.GetScreenSafeArea().Bottom - 20), 30);
            buttonStartText = "Menu";

            wasTrial = PumpkinBuilder.Game1.IsTrial();
            // 400 ms between random faces at first; Update raises this later in the sequence.
            switchTime = 400;

            m_pressA = Renderer.SpriteManager.GetSprite("images/pressA", Renderer.SceneRenderer.GetScreenDim() / 2 + new Vector2(0, 150), 31f);
            m_title = Renderer.SpriteManager.GetSprite("images/title", Renderer.SceneRenderer.GetScreenDim() / 2 + new Vector2(0, -30), 30f);

            m_img = Renderer.SpriteManager.GetImage("images/smoke");

            menu = new MenuDrawer();
            m_ghosts = new List<Ghost>();

            m_iLastMotion = 0;
            piece = 0;
            m_bg = Renderer.SpriteManager.GetSprite("images/backdrops/bg", Renderer.SceneRenderer.GetScreenDim() / 2, -10);
            m_pumpkin = Renderer.SpriteManager.GetSprite("images/pumpkins/pumpkin1", Renderer.SceneRenderer.GetScreenDim() / 2, -9);

            bodyPartMenuPieces = new List<Renderer.RenderSprite>();
            bodyPartOffsets = new List<Vector2>();
            bodyPartSizes = new List<Vector2>();
            partVerticalIndexes = new List<int>();
            bodyPartPumpkinPieces = new List<Renderer.RenderSprite>();
            bodyPartPumpkinPiecesLight = new List<Renderer.RenderSprite>();

            // Builds each of the four pieces in the order left eye, right eye, nose, mouth, which
            // matches GetPieceImage.
            for (int ii = 0; ii < 4; ii++)
            {
                bodyPartMenuPieces.Add(GetPieceImage(ii));

                if (ii == 0)
                {
                    bodyPartSizes.Add(new Vector2(227, 146));

                    // Offset from a top-left corner inside a 700 by 525 layout: the left eye at
                    // (93,88) of size 227x146 has its centre at (206.5,161), which is
                    // (-143.5,-101.5) from the layout centre (350,262.5); after negation the
                    // offset is (143.5,101.5), and subtracting it from the pumpkin position moves
                    // the eye up and to the left.
                    bodyPartOffsets.Add(-(new Vector2(93, 88) + bodyPartSizes.Last() / 2 - new Vector2(700, 525) / 2));
                }
                else if (ii == 1)
                {
                    // The right eye mirrors the left eye across the vertical centre line and has
                    // the same size.
                    bodyPartOffsets.Add(new Vector2(-bodyPartOffsets[0].X, bodyPartOffsets[0].Y));
                    bodyPartSizes.Add(new Vector2(227, 146));
                }
                else if (ii == 2)
                {
                    bodyPartSizes.Add(new Vector2(208, 90));

                    bodyPartOffsets.Add(-(new Vector2(239, 236) + bodyPartSizes.Last() / 2 - new Vector2(700, 525) / 2));
                }
                else if (ii == 3)
                {
                    bodyPartSizes.Add(new Vector2(526, 198));

                    bodyPartOffsets.Add(-(new Vector2(91, 315) + bodyPartSizes.Last() / 2 - new Vector2(700, 525) / 2));
                }

                // The pumpkin starts with row 0 of every piece.
                bodyPartPumpkinPieces.Add(GetIndividualIndexSprite(GetPieceImage(ii), ii, 0));

                bodyPartPumpkinPieces[ii].Position = m_pumpkin.Position - bodyPartOffsets[ii];

                // The glow copy shows the same row but blends additively at a depth 0.1 above the
                // base piece.
                bodyPartPumpkinPiecesLight.Add(GetIndividualIndexSprite(GetPieceImage(ii), ii, 0));
                bodyPartPumpkinPiecesLight[ii].BlendAdditive = true;
                bodyPartPumpkinPiecesLight[ii].Depth = bodyPartPumpkinPiecesLight[ii].Depth + .1f;
                bodyPartPumpkinPiecesLight[ii].Position = m_pumpkin.Position - bodyPartOffsets[ii];

                partVerticalIndexes.Add(0);

                // The strip is drawn 128 wide, so factor is source pixels per screen pixel; its
                // visible source height is chosen so the strip appears screen height minus 200
                // tall, for example width 227 gives factor 1.77 and, on a 720-pixel screen, 520 ×
                // 1.77 ≈ 922 source pixels.
                float factor = bodyPartMenuPieces[ii].GetSpriteImage().Width / 128f;
                bodyPartMenuPieces[ii].GetSpriteImage().Height = factor * (Renderer.SceneRenderer.GetScreenDim().Y - 200);

                bodyPartMenuPieces[ii].SurfaceScale = new Vector2(bodyPartMenuPieces[ii].GetSpriteImage().Width, bodyPartMenuPieces[ii].GetSpriteImage().Height);
                bodyPartMenuPieces[ii].WidthScale = 128f;
                // The strip's left edge sits on the safe-area left edge, centred vertically.
                bodyPartMenuPieces[ii].Position = new Vector2(Renderer.SceneRenderer.GetScreenSafeArea().Left + bodyPartMenuPieces[ii].SurfaceScale.X / 2, Renderer.SceneRenderer.GetScreenDim().Y / 2);
            }

            piece = 0;
            m_selectorHighlight = Renderer.SpriteManager.GetSprite("images/whitesquare", Renderer.SceneRenderer.GetScreenDim() / 2, 14f);
            m_selectorHighlight.Color = Color.Cyan;
            m_selectorHighlight.BlendAdditive = true;
            m_selectorHighlight.Alpha = .7f;
            // The cyan box covers one row of the strip, scaled by the ratio of the strip's surface
            // width to the row width.
            m_selectorHighlight.SurfaceScale = bodyPartSizes[0] * (bodyPartMenuPieces[0].SurfaceScale.X / bodyPartSizes[0].X);
            
            // Row top in source pixels minus the window's top, divided by factor, gives the screen
            // distance below the strip top; for example row 2 of 146-pixel rows with the window at
            // 0 and factor 1.77 gives 292 / 1.77 ≈ 164.
            int rowOffset = (int)((bodyPartSizes[piece].Y * partVerticalIndexes[piece] - bodyPartMenuPieces[piece].GetSpriteImage().Y) / (bodyPartMenuPieces[0].GetSpriteImage().Width / 128f));

            // Aligns the box's top-left with the strip's top-left, then moves it down by
            // rowOffset.
            m_selectorHighlight.Position = bodyPartMenuPieces[piece].Position - bodyPartMenuPieces[piece].SurfaceScale / 2 + m_selectorHighlight.SurfaceScale / 2 + new Vector2(0, rowOffset);
            
            // A fainter cyan box over the selected piece on the pumpkin itself.
            m_pumpkinHighlight = Renderer.SpriteManager.GetSprite("images/whitesquare", Renderer.SceneRenderer.GetScreenDim() / 2, -2f);
            m_pumpkinHighlight.Color = Color.Cyan;
            m_pumpkinHighlight.BlendAdditive = true;
            m_pumpkinHighlight.Alpha = .3f;
            m_pumpkinHighlight.Position = bodyPartPumpkinPieces[0].Position;
            m_pumpkinHighlight.SurfaceScale = bodyPartSizes[piece];

            for (int ii = 0; ii < 10; ii++)
            {
                m_ghosts.Add(new Ghost());
                m_ghosts[ii].Initialize();
            }

            // Grey backing bar behind the strip, 10 pixels larger in each direction.
            m_selector = Renderer.SpriteManager.GetSprite("images/greybar", bodyPartMenuPieces[0].Position, 13f);
            m_selector.SurfaceScale = bodyPartMenuPieces[0].SurfaceScale + new Vector2(10, 10);
        }

        /// <summary>
        /// Maps indices 0 to 3 to the left eye, right eye, nose and mouth sheets; callers use it
        /// for both the menu strip and the base for row sprites.
        /// </summary>
        public Renderer.RenderSprite GetPieceImage(int pieceNum)
        {
            string fileName = "images/pumpkinPieces/";
            if (pieceNum == 0)
            {
                fileName += "leftEye";
            }
            else if (pieceNum == 1)
            {
                fileName += "rightEye";
            }
            else if (pieceNum == 2)
            {
                fileName += "nose";
            }
            else if (pieceNum == 3)
            {
                fileName += "mouth";
            }

            return Renderer.SpriteManager.GetSprite(fileName, new Vector2(), 15f);
        }

        /// <summary>
        /// Cuts one row from the piece's sheet: a full-width rectangle starting at verticalIndex ×
        /// row height, so nose row 2 with 90-pixel rows starts at y 180. In trial mode with a
        /// controller active, any row above 3 is shown as the notTrial image instead. Pieces use
        /// depth -7.9, in front of the pumpkin at -9.
        /// </summary>
        public Renderer.RenderSprite GetIndividualIndexSprite(Renderer.RenderSprite baseImage, int pieceNum, int verticalIndex)
        {
            if (verticalIndex > 3 && PumpkinBuilder.Game1.IsTrial() && ControlManager.ActiveMenuIndex >= 0)
            {
                return Renderer.SpriteManager.GetSprite("images/notTrial" , new Vector2(), -7.9f);
            }
            return Renderer.SpriteManager.GetSprite(baseImage.GetSpriteImage().GetSpritePage().Name, new Rectangle(0, verticalIndex * (int)bodyPartSizes[pieceNum].Y, (int)baseImage.GetSpriteImage().Width, (int)bodyPartSizes[pieceNum].Y), new Vector2(), -7.9f); 
        }

        /// <summary>
        /// Rebuilds the base and glow sprites of the piece in the field piece for its current row;
        /// callers must set piece first.
        /// </summary>
        public void UpdatePiece()
        {
            bodyPartPumpkinPieces[piece] = GetIndividualIndexSprite(bodyPartMenuPieces[piece], piece, partVerticalIndexes[piece]);
            bodyPartPumpkinPieces[piece].Position = m_pumpkin.Position - bodyPartOffsets[piece];

            // Keeps the glow's current flicker alpha so a new sprite does not jump to full
            // brightness.
            float flickerAlpha = bodyPartPumpkinPiecesLight[piece].Alpha;
            bodyPartPumpkinPiecesLight[piece] = GetIndividualIndexSprite(bodyPartMenuPieces[piece], piece, partVerticalIndexes[piece]);
            bodyPartPumpkinPiecesLight[piece].BlendAdditive = true;
            bodyPartPumpkinPiecesLight[piece].Alpha = flickerAlpha;
            bodyPartPumpkinPiecesLight[piece].Depth = bodyPartPumpkinPiecesLight[piece].Depth + .1f;
            bodyPartPumpkinPiecesLight[piece].Position = m_pumpkin.Position - bodyPartOffsets[piece];
        }

        public override void Draw(TimeTracker gameTime)
        {
            // Title and prompt show only before a controller claims the screen.
            if (ControlManager.ActiveMenuIndex < 0)
            {
                m_pressA.Draw(gameTime);
                m_title.Draw(gameTime);
            }
            m_bg.Draw(gameTime);
            m_pumpkin.Draw(gameTime);

            for (int ii = 0; ii < bodyPartPumpkinPieces.Count; ii++)
            {
                bodyPartPumpkinPieces[ii].Draw(gameTime);
                bodyPartPumpkinPiecesLight[ii].Draw(gameTime);
            }
            
            // Editing strip and highlights need both an active controller and controls turned on.
            if (ControlManager.ActiveMenuIndex >= 0 && menu.ShowControls)
            {
                m_selector.Draw(gameTime);
                bodyPartMenuPieces[piece].Draw(gameTime);
                m_selectorHighlight.Draw(gameTime);
                m_pumpkinHighlight.Draw(gameTime);
            }

            if (menu.Ghosts == true)
            {
                foreach (Ghost g in m_ghosts)
                {
                    g.Draw(gameTime);
                }
            }

            // The open menu replaces the button hints, because of the else below.
            if (menu.Showing == true)
            {
                menu.Draw(gameTime);
            }

            else if (menu.ShowControls && ControlManager.ActiveMenuIndex >= 0)
            {
                buttonX.Draw(gameTime);
                Renderer.SceneRenderer.DrawString(Renderer.fonts.regspacing, buttonXText, buttonX.Position + new Vector2(20, -15), Color.White);
                buttonY.Draw(gameTime);
                Renderer.SceneRenderer.DrawString(Renderer.fonts.regspacing, buttonYText, buttonY.Position + new Vector2(20, -15), Color.White);
                buttonA.Draw(gameTime);
                Renderer.SceneRenderer.DrawString(Renderer.fonts.regspacing, buttonAText, buttonA.Position + new Vector2(20, -15), Color.White);
                buttonB.Draw(gameTime);
                Renderer.SceneRenderer.DrawString(Renderer.fonts.regspacing, buttonBText, buttonB.Position + new Vector2(20, -15), Color.White);
                buttonStart.Draw(gameTime);
                Renderer.SceneRenderer.DrawString(Renderer.fonts.regspacing, buttonStartText, buttonStart.Position + new Vector2(25, -15), Color.White);
            }
        }

        /// <summary>
        /// While the menu is open it takes all input. Otherwise, with no controller yet, any input
        /// claims the screen; with one, it drives piece and row selection.
        /// </summary>
        public override void HandleInput(TimeTracker gameTime)
        {   
            if (menu.Showing == true)
            {
                menu.HandleInput(gameTime);
                return;
            }
            
            if (ControlManager.ActiveMenuIndex < 0)
            {
                // DetectInput gives the index of a controller that pressed something, or a
                // negative value.
                if (ControlManager.DetectInput() >= 0)
                {
                    // Fully visible title art is handed to 1000 ms particles, since these sprites
                    // stop being drawn once ActiveMenuIndex is set; the title is handed over only
                    // when the prompt is too.
                    if (m_pressA.Alpha == 1)
                    {
                        Renderer.ParticleManager.GetParticle().Initialize(m_pressA.GetSpriteImage(), m_pressA.Position, m_pressA.Depth, 1000, new Vector2(), true, Color.White, Color.White, m_pressA.WidthScale, m_pressA.WidthScale, false, new Vector2());
                        if (m_title.Alpha == 1)
                        {
                            Renderer.ParticleManager.GetParticle().Initialize(m_title.GetSpriteImage(), m_title.Position, m_title.Depth, 1000, new Vector2(), true, Color.White, Color.White, m_title.WidthScale, m_title.WidthScale, false, new Vector2());
                        }
                    }

                    // From here on only this controller's input is read.
                    ControlManager.ActiveMenuIndex = ControlManager.DetectInput();

                    //refresh values when detecting input
                    piece = 0;
                    while (piece < bodyPartMenuPieces.Count)
                    {
                        partVerticalIndexes[piece] = 0;
                        UpdatePiece();
                        piece++;
                    }
                    piece = 0;
                    
                }
            }
            else
            {
                // Start opens the menu; the remaining checks still run this frame, and the menu
                // takes input from the next one.
                if (ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
                {
                    menu.Showing = true;
                }

                // Back or X toggles the controls, which also hides or shows the editing strip.
                if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.X))
                {
                    menu.ShowControls = !menu.ShowControls;
                }
                
                if (menu.ShowControls)
                {
                    // Next row: down, A or right trigger. The row count is sheet height divided by
                    // row height, so a 900-pixel sheet with 90-pixel rows wraps from row 9 to 0.
                    if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex) || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.A) || ControlManager.PressedRightTrigger(ControlManager.ActiveMenuIndex))
                    {
                        partVerticalIndexes[piece]++;
                        if (partVerticalIndexes[piece] >= (bodyPartMenuPieces[piece].Texture.Height / bodyPartSizes[piece].Y))
                        {
                            partVerticalIndexes[piece] = 0;
                        }

                        m_iLastMotion = 1;

                        UpdatePiece();
                        UpdateSelectorHighlights();
                    }
                    // Previous row, wrapping from 0 to the last row (row count minus 1).
                    if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex) || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B) || ControlManager.PressedLeftTrigger(ControlManager.ActiveMenuIndex))
                    {
                        partVerticalIndexes[piece]--;
                        if (partVerticalIndexes[piece] < 0)
                        {
                            partVerticalIndexes[piece] = ((int)(bodyPartMenuPieces[piece].Texture.Height / bodyPartSizes[piece].Y) - 1);
                        }

                        m_iLastMotion = -1;

                        UpdatePiece();
                        UpdateSelectorHighlights();
                    }

                    // Next piece with wraparound; motion 0 keeps the strip from scrolling, so the
                    // highlight simply moves to the new piece's strip.
                    if (ControlManager.PressedRight(ControlManager.ActiveMenuIndex) || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.Y) || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.RightShoulder))
                    {
                        piece++;
                        if (piece >= bodyPartMenuPieces.Count)
                        {
                            piece = 0;
                        }

                        m_iLastMotion = 0;

                        UpdatePumpkinHighlights();
                        UpdateSelectorHighlights();
                    }
                    if (ControlManager.PressedLeft(ControlManager.ActiveMenuIndex) || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.LeftShoulder))
                    {
                        piece--;
                        if (piece < 0)
                        {
                            piece = bodyPartMenuPieces.Count - 1;
                        }

                        m_iLastMotion = 0;

                        UpdatePumpkinHighlights();
                        UpdateSelectorHighlights();
                    }
                }
            }
        }

        /// <summary>
        /// Resizes the row box for the current piece and, depending on m_iLastMotion, scrolls that
        /// piece's strip window (its image Y) so the selected row stays in view, then places the
        /// box on the row.
        /// </summary>
        public void UpdateSelectorHighlights()
        {
            m_selectorHighlight.SurfaceScale = bodyPartSizes[piece] * (bodyPartMenuPieces[piece].SurfaceScale.X / bodyPartSizes[piece].X);
            float factor = bodyPartMenuPieces[piece].GetSpriteImage().Width / 128f;

            if (m_iLastMotion == 1)
            {
                // Index of the last row fully inside the window; for example Y 0, height 922 and
                // 146-pixel rows give floor(922/146) - 1 = 5.
                int lastVisibleRow = (int)Math.Floor((bodyPartMenuPieces[piece].GetSpriteImage().Y + bodyPartMenuPieces[piece].GetSpriteImage().Height) / bodyPartSizes[piece].Y) - 1;
                if (partVerticalIndexes[piece] > lastVisibleRow)
                {
                    // Scrolls so the window's bottom lies 60 source pixels below the selected
                    // row's bottom; row 6 in the example above gives Y = 7×146 + 60 - 922 = 160.
                    bodyPartMenuPieces[piece].GetSpriteImage().Y = (partVerticalIndexes[piece] + 1) * (int)bodyPartSizes[piece].Y + 60 - (int)bodyPartMenuPieces[piece].GetSpriteImage().Height;
                }
                else if (partVerticalIndexes[piece] == 0)
                {
                    // A step forward to row 0 can only be a wrap, so the window returns to the
                    // top.
                    bodyPartMenuPieces[piece].GetSpriteImage().Y = 0;
                }
            }
            else if (m_iLastMotion == -1)
            {
                // Index of the first row fully inside the window; Y 160 with 146-pixel rows gives
                // floor(1.09) + 1 = 2.
                int firstVisibleRow = (int)Math.Floor((bodyPartMenuPieces[piece].GetSpriteImage().Y / bodyPartSizes[piece].Y)) + 1;
                if (partVerticalIndexes[piece] == 0)
                {
                    bodyPartMenuPieces[piece].GetSpriteImage().Y = 0;
                }
                else if (partVerticalIndexes[piece] == ((int)(bodyPartMenuPieces[piece].Texture.Height / bodyPartSizes[piece].Y) - 1))
                {
                    // Wrapped back to the last row: the window's bottom is placed at the sheet's
                    // bottom.
                    bodyPartMenuPieces[piece].GetSpriteImage().Y = (partVerticalIndexes[piece] + 1) * (int)bodyPartSizes[piece].Y - (int)bodyPartMenuPieces[piece].GetSpriteImage().Height;
                }
                else if (partVerticalIndexes[piece] < firstVisibleRow)
                {
                    // Scrolls so 60 source pixels show above the selected row; row 1 with
                    // 146-pixel rows gives Y = 86.
                    bodyPartMenuPieces[piece].GetSpriteImage().Y = partVerticalIndexes[piece] * (int)bodyPartSizes[piece].Y - 60;
                }
            }

            int rowOffset = (int)((bodyPartSizes[piece].Y * partVerticalIndexes[piece] - bodyPartMenuPieces[piece].GetSpriteImage().Y) / factor);
            m_selectorHighlight.Position = bodyPartMenuPieces[piece].Position - bodyPartMenuPieces[piece].SurfaceScale / 2 + m_selectorHighlight.SurfaceScale / 2 + new Vector2(0, rowOffset);
        }

        /// <summary>
        /// Gives every piece a random row between 0 and its row count and rebuilds it, then leaves
        /// piece at 0.
        /// </summary>
        public void RandomizePumpkin()
        {
            piece = 0;
            while (piece < bodyPartMenuPieces.Count)
            {
                int rowCount = (int)(bodyPartMenuPieces[piece].Texture.Height / bodyPartSizes[piece].Y);
                partVerticalIndexes[piece] = (int)Renderer.SceneRenderer.GetRand(0, rowCount);

                UpdatePiece();

                piece++;
            }

            piece = 0;
        }

        /// <summary>
        /// Moves and resizes the pumpkin box onto the selected piece.
        /// </summary>
        public void UpdatePumpkinHighlights()
        {
            m_pumpkinHighlight.SurfaceScale = bodyPartSizes[piece];
            m_pumpkinHighlight.Position = bodyPartPumpkinPieces[piece].Position;
        }
        
        /// <summary>
        /// Milliseconds not yet spent on fog, taken off in 40 ms steps.
        /// </summary>
        int fogTimer;
        /// <summary>
        /// Milliseconds toward the next random face, compared with switchTime.
        /// </summary>
        float pumpkinTimer;

        /// <summary>
        /// Milliseconds toward the next flicker target, taken off in 100 ms steps.
        /// </summary>
        int flashTimer;
        float targetAlpha;
        /// <summary>
        /// Alpha change per millisecond toward targetAlpha.
        /// </summary>
        float speed;
        /// <summary>
        /// Milliseconds of the attract sequence; it stops growing once it passes 40000.
        /// </summary>
        int liveTime;
        /// <summary>
        /// Runs the menu, trial changes, glow flicker, the attract timeline, random faces, fog and
        /// ghosts each frame; the menu being open does not pause the rest.
        /// </summary>
        public override void Update(TimeTracker gameTime)
        {
            if (menu.Showing == true)
            {
                menu.Update(gameTime);
            }

            // A change in trial state rebuilds all pieces, so rows above 3 switch between notTrial
            // and real art; the selected piece is saved and restored around the loop.
            if (wasTrial != PumpkinBuilder.Game1.IsTrial())
            {
                int selectedPiece = piece;
                piece = 0;
                while (piece < bodyPartMenuPieces.Count)
                {
                    UpdatePiece();
                    piece++;
                }
                piece = selectedPiece;
            }
            wasTrial = PumpkinBuilder.Game1.IsTrial();
            flashTimer += gameTime.ElapsedMilli;
            // Every 100 ms a new target alpha in 0.5 to 1 is picked, with a speed that reaches it
            // in 100 ms: from 0.6 to 0.9 the speed is 0.003 per ms.
            if (flashTimer > 100)
            {
                flashTimer -= 100;
                targetAlpha = Renderer.SceneRenderer.GetRand(0.5f, 1);
                speed = ((targetAlpha - bodyPartPumpkinPiecesLight[0].Alpha) / 100);
            }
            // Only the first glow sprite is animated; the others copy its alpha, so all pieces
            // flicker together, and alpha is capped at 1.
            for (int i = 0; i < bodyPartPumpkinPiecesLight.Count; i++)
            {
                if (i == 0)
                {
                    bodyPartPumpkinPiecesLight[i].Alpha += speed * gameTime.ElapsedMilli;
                }

                else
                {
                    bodyPartPumpkinPiecesLight[i].Alpha = bodyPartPumpkinPiecesLight[0].Alpha;
                }
                if (bodyPartPumpkinPiecesLight[i].Alpha > 1)
                {
                    bodyPartPumpkinPiecesLight[i].Alpha = 1;
                }
            }

            if (ControlManager.ActiveMenuIndex < 0)
            {

                // Timeline: before 35 s the prompt pulses; 30 to 35 s title and prompt fade out;
                // 35 to 40 s the prompt reappears smaller at the lower right and fades in; at 40 s
                // it stays fully visible.
                if (liveTime < 40000)
                {
                    liveTime += gameTime.ElapsedMilli;
                    if (liveTime < 35000)
                    {
                        // Width swings between 350 and 500 (500 × 0.7 to 500 × 1.0) with a period
                        // of about 6.3 seconds.
                        m_pressA.WidthScale = 500 * (0.7f + 0.3f * ((float)Math.Sin(liveTime / 1000f) + 1) / 2);
                    }
                    if (liveTime > 30000)
                    {
                        // Slows random faces from 30 s on: the 10 seconds up to 40 s add about
                        // 1000 ms to switchTime.
                        switchTime += gameTime.ElapsedMilli / 10f;
                        if (liveTime < 35000)
                        {
                            // Linear fade, for example 32500 ms gives alpha 0.5.
                            m_pressA.Alpha = 1 - ((float)liveTime - 30000) / 5000;
                            m_title.Alpha = m_pressA.Alpha;
                        }
                        else
                        {
                            m_title.Alpha = 0;
                            m_pressA.WidthScale = 350;
                            m_pressA.Alpha = ((float)liveTime - 35000) / 5000;
                            // The prompt moves 200 right and 250 below the screen centre for its
                            // second appearance.
                            m_pressA.Position = Renderer.SceneRenderer.GetScreenDim() / 2 + new Vector2(200, 250);
                        }
                     
                    }
                    if (liveTime >= 40000)
                    {
                        m_pressA.Alpha = 1;
                        m_title.Alpha = 0;
                    }
                }
                // Only in attract mode; subtracting switchTime keeps any extra time for the next
                // interval.
                pumpkinTimer += gameTime.ElapsedMilli;
                if (pumpkinTimer > switchTime)
                {
                    pumpkinTimer -= switchTime;
                    RandomizePumpkin();
                }
            }
            if (menu.Fog == true)
            {
                fogTimer += gameTime.ElapsedMilli;
                // Every 40 ms, two smoke puffs between y 400 and the screen bottom: one from just
                // off the left edge moving right, one from just off the right edge moving left.
                // The loop catches up after long frames.
                while (fogTimer > 40)
                {
                    float spawnY = Renderer.SceneRenderer.GetRand(400, Renderer.SceneRenderer.GetScreenDim().Y);
                    // Lower puffs can move faster: at y 600 the left puff's top speed is 300, from
                    // a minimum of 100.
                    float maxSpeed = (((spawnY - 400) * .5f) + 200);
                    Renderer.ParticleManager.GetParticle().Initialize(m_img, new Vector2(-50, spawnY), Renderer.SceneRenderer.GetRand(9, 10), (int)Renderer.SceneRenderer.GetRand(2000, 4000), new Vector2(Renderer.SceneRenderer.GetRand(100, maxSpeed), 0), true, Color.Gray, Color.Gray, 100, 200, false, new Vector2(0, 70), Renderer.SceneRenderer.GetRand(0, (float)Math.PI * 2), 0f);

                    spawnY = Renderer.SceneRenderer.GetRand(400, Renderer.SceneRenderer.GetScreenDim().Y);
                    // The right-hand puff uses the full difference, so at y 600 its speed is
                    // between -400 and -100.
                    maxSpeed = (spawnY - 400) + 200;
                    Renderer.ParticleManager.GetParticle().Initialize(m_img, new Vector2(Renderer.SceneRenderer.GetScreenDim().X + 50, spawnY), Renderer.SceneRenderer.GetRand(9, 10), (int)Renderer.SceneRenderer.GetRand(2000, 4000), new Vector2(Renderer.SceneRenderer.GetRand(-maxSpeed, -100), 0), true, Color.Gray, Color.Gray, 100, 200, false, new Vector2(0, 70), Renderer.SceneRenderer.GetRand(0, (float)Math.PI * 2), 0f);

                    fogTimer -= 40;
                }
            }

            // Expired ghosts are reinitialized, keeping ten in play.
            if (menu.Ghosts == true)
            {
                foreach (Ghost g in m_ghosts)
                {
                    g.Update(gameTime);
                    if (g.Expired() == true)
                    {
                        g.Initialize();
                    }
                }
            }
        }

    }
}
