/*
 * Drives the pumpkin editor on the start screen through controller presses: joining,
 * edge-triggered input, choosing a design per part, switching parts and hiding the controls. Each
 * test resets the shared fixture, and Field reads the start screen's private members by name.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Renderer;
using Xunit;

[Collection("game")]
public class EditorTests
{
    readonly GameFixture F;

    public EditorTests(GameFixture fixture)
    {
        F = fixture;
        F.Reset();
    }

    T Field<T>(string name)
    {
        return GameFixture.Field<T>(F.Start, name);
    }

    // The selected row's highlight lies inside the strip's drawn window.
    void AssertHighlightInStrip(int part)
    {
        RenderSprite strip = Field<List<RenderSprite>>("bodyPartMenuPieces")[part];
        RenderSprite highlight = Field<RenderSprite>("m_selectorHighlight");
        // Sprites are centred on Position, so top and bottom are Y minus and plus half the height;
        // half a pixel of slack is allowed either way.
        Assert.InRange(highlight.Position.Y - highlight.SurfaceScale.Y / 2, strip.Position.Y - strip.SurfaceScale.Y / 2 - 0.5f, float.MaxValue);
        Assert.InRange(highlight.Position.Y + highlight.SurfaceScale.Y / 2, float.MinValue, strip.Position.Y + strip.SurfaceScale.Y / 2 + 0.5f);
    }

    [Fact]
    public void JoiningMakesThatControllerActiveAndResetsEveryPart()
    {
        F.Run(() =>
        {
            F.Step(100, 5);
            // After half a second of attract mode, controller 2 joins with A.
            F.Press(2, Buttons.A);

            Assert.Equal(2, ControlManager.ActiveMenuIndex);
            Assert.All(Field<List<int>>("partVerticalIndexes"), row => Assert.Equal(0, row));
            Assert.All(Field<List<RenderSprite>>("bodyPartPumpkinPieces"), piece => Assert.Equal(0, piece.GetSpriteImage().Y));

            // Only the joined controller drives the editor from now on.
            F.Press(0, Buttons.DPadDown);
            Assert.Equal(0, Field<List<int>>("partVerticalIndexes")[0]);
            F.Press(2, Buttons.DPadDown);
            Assert.Equal(1, Field<List<int>>("partVerticalIndexes")[0]);
        });
    }

    [Fact]
    public void APressCountsOnceInTheStepItStartsAndOnlyOnItsController()
    {
        F.Run(() =>
        {
            // Pad 1 holds Start from this step on; ControlManager sees a new press in this one
            // step, which joins pad 1 and makes DetectInput return 1.
            F.Pads[1] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.Start);
            F.Step(16);
            Assert.Equal(1, ControlManager.ActiveMenuIndex);
            Assert.Equal(1, ControlManager.DetectInput());
            Assert.True(ControlManager.PressedStart(1));
            Assert.False(ControlManager.PressedStart(0));
            // An index below 0 is out of range and presses nothing.
            Assert.False(ControlManager.PressedStart(-1));

            // Still held: not pressed again, so the menu does not open.
            F.Step(16);
            Assert.Equal(-1, ControlManager.DetectInput());
            Assert.False(F.Menu.Showing);
        });
    }

    [Fact]
    public void ChangingTheDesignWrapsScrollsTheStripAndLocksTrialRows()
    {
        F.Run(() =>
        {
            F.Press(Buttons.A);
            List<int> rows = Field<List<int>>("partVerticalIndexes");
            List<RenderSprite> pieces = Field<List<RenderSprite>>("bodyPartPumpkinPieces");
            RenderSprite strip = Field<List<RenderSprite>>("bodyPartMenuPieces")[0];
            // Each design row is 146 pixels tall on the strip texture; a 1460-pixel strip would
            // hold 10 rows.
            int count = (int)(strip.Texture.Height / 146);

            // Up from row 0 wraps to the last row, so the strip window scrolls down to show it.
            F.Press(Buttons.DPadUp);
            Assert.Equal(count - 1, rows[0]);
            Assert.True(strip.GetSpriteImage().Y > 0);
            AssertHighlightInStrip(0);

            F.Press(Buttons.DPadDown);
            Assert.Equal(0, rows[0]);
            Assert.Equal(0, strip.GetSpriteImage().Y);

            // Each A moves down one row: three give row 3, and the part's image window moves to 3
            // × 146 on its design texture.
            for (int i = 0; i < 3; i++)
            {
                F.Press(Buttons.A);
            }
            Assert.Equal("images/pumpkinPieces/leftEye", pieces[0].Texture.Name);
            Assert.Equal(3 * 146, pieces[0].GetSpriteImage().Y);

            // Past row 3 the trial shows the lock, and the strip scrolls to keep the row in view.
            for (int i = 0; i < 3; i++)
            {
                F.Press(Buttons.A);
            }
            Assert.Equal(6, rows[0]);
            Assert.Equal("images/notTrial", pieces[0].Texture.Name);
            Assert.True(strip.GetSpriteImage().Y > 0);
            AssertHighlightInStrip(0);

            // Once the game is bought, the locked design shows.
            Guide.IsTrialMode = false;
            // One step after the flag turns off, the row-6 design replaces the lock;
            // Guide.IsTrialMode is static, so it stays false for later tests unless the reset sets
            // it back.
            F.Step(16);
            Assert.Equal("images/pumpkinPieces/leftEye", pieces[0].Texture.Name);
            Assert.Equal(6 * 146, pieces[0].GetSpriteImage().Y);

            // B moves back one row.
            F.Press(Buttons.B);
            Assert.Equal(5, rows[0]);
            AssertHighlightInStrip(0);
        });
    }

    [Fact]
    public void ChangingThePartWrapsAndMovesBothHighlights()
    {
        F.Run(() =>
        {
            F.Press(Buttons.A);
            List<RenderSprite> pieces = Field<List<RenderSprite>>("bodyPartPumpkinPieces");
            RenderSprite onPumpkin = Field<RenderSprite>("m_pumpkinHighlight");
            RenderSprite onStrip = Field<RenderSprite>("m_selectorHighlight");

            // Right and Y each move one part right, from 0 to 2; the strip highlight keeps the
            // pumpkin highlight's shape at width 128, so 90 × 128 / 208 ≈ 55.4 tall.
            F.Press(Buttons.DPadRight);
            F.Press(Buttons.Y);
            Assert.Equal(pieces[2].Position, onPumpkin.Position);
            Assert.Equal(new Vector2(208, 90), onPumpkin.SurfaceScale);
            Assert.Equal(new Vector2(128, 90 * 128 / 208f), onStrip.SurfaceScale);

            // Left, LeftShoulder and Left go to parts 1 and 0, then wrap to 3.
            F.Press(Buttons.DPadLeft);
            F.Press(Buttons.LeftShoulder);
            F.Press(Buttons.DPadLeft);
            Assert.Equal(pieces[3].Position, onPumpkin.Position);
            AssertHighlightInStrip(3);

            // RightShoulder wraps from the last part back to 0, and DPadDown then changes only
            // part 0's row.
            F.Press(Buttons.RightShoulder);
            Assert.Equal(pieces[0].Position, onPumpkin.Position);
            F.Press(Buttons.DPadDown);
            Assert.Equal(new List<int> { 1, 0, 0, 0 }, Field<List<int>>("partVerticalIndexes"));
        });
    }

    [Fact]
    public void HidingTheControlsStopsDesignChangesUntilShownAgain()
    {
        F.Run(() =>
        {
            F.Press(Buttons.A);
            List<int> rows = Field<List<int>>("partVerticalIndexes");

            // X hides the controls, and while they are hidden the D-pad leaves the design alone;
            // Back shows them again.
            F.Press(Buttons.X);
            Assert.False(F.Menu.ShowControls);
            F.Press(Buttons.DPadDown);
            Assert.Equal(0, rows[0]);

            F.Press(Buttons.Back);
            Assert.True(F.Menu.ShowControls);
            F.Press(Buttons.DPadDown);
            Assert.Equal(1, rows[0]);
        });
    }
}
