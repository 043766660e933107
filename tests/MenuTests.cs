/*
 * Tests drive the start screen's menu through the shared fixture: every check runs on the game
 * thread inside Run, and each Press becomes one held step and one released step before flags, the
 * screen stack, music or pixels are read. xUnit builds a new instance per test, so the
 * constructor's Reset gives each test a fresh start screen in trial mode. Menu items are reached
 * by counting DPad presses from the first item, so these tests depend on the menu's item order.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using PumpkinBuilder;
using Renderer;
using Screens;
using Xunit;

/// <summary>
/// Sharing the "game" collection gives every test class the same GameFixture, and xUnit does not
/// run tests in one collection in parallel.
/// </summary>
[Collection("game")]
public class MenuTests
{
    readonly GameFixture F;

    public MenuTests(GameFixture fixture)
    {
        F = fixture;
        F.Reset();
    }

    // Joins on controller 0, opens the menu and moves the highlight.
    MenuDrawer OpenMenu(Buttons move, int presses)
    {
        // A on controller 0 joins and Start opens the menu. Because each press holds for 16 ms and
        // then releases for 16 ms, every move is seen as one fresh press.
        F.Press(Buttons.A);
        F.Press(Buttons.Start);
        for (int i = 0; i < presses; i++)
        {
            F.Press(move);
        }
        return F.Menu;
    }

    [Fact]
    public void MenuTogglesGhostsFogAndControlsAndClosesWithB()
    {
        F.Run(() =>
        {
            MenuDrawer menu = OpenMenu(Buttons.DPadDown, 0);
            Assert.True(menu.Showing);
            // The first ghost's sprite is read through private fields, so its position can show
            // whether ghosts still move.
            RenderSprite ghost = GameFixture.Field<RenderSprite>(GameFixture.Field<List<Ghost>>(F.Start, "m_ghosts")[0], "m_image");

            F.Press(Buttons.A);
            Assert.False(menu.Ghosts);
            Vector2 still = ghost.Position;
            F.Press(Buttons.DPadDown);
            // Right also flips a toggle, as A does, so fog goes off here with the highlight on the
            // item below ghosts.
            F.Press(Buttons.DPadRight);
            Assert.False(menu.Fog);
            // The position is unchanged after four 16 ms steps, which shows the ghosts stopped
            // when they were turned off.
            Assert.Equal(still, ghost.Position);

            // Fog puffs live 4 s at most, and no new ones come.
            F.Step(100, 41);
            // 41 steps of 100 ms are 4.1 s, just past the longest puff life, so the pool is empty
            // only if no new fog was spawned.
            Assert.Equal(0, GameFixture.LiveParticles());

            F.Press(Buttons.DPadDown);
            F.Press(Buttons.DPadDown);
            F.Press(Buttons.DPadDown);
            // Three Downs from fog pass sounds and track and reach the controls item, which Left
            // turns off.
            F.Press(Buttons.DPadLeft);
            Assert.False(menu.ShowControls);

            // Design keys belong to the menu while it is open.
            Assert.Equal(0, GameFixture.Field<List<int>>(F.Start, "partVerticalIndexes")[0]);
            F.Press(Buttons.B);
            Assert.False(menu.Showing);
        });
    }

    [Fact]
    public void PurchaseIsSkippedWhenNotTrialAndReturnClosesTheMenu()
    {
        F.Run(() =>
        {
            // With trial off, the purchase item is skipped, so the five Downs that reach purchase
            // in trial land on credits instead.
            Guide.IsTrialMode = false;
            OpenMenu(Buttons.DPadDown, 5);
            F.Press(Buttons.A);
            Assert.IsType<CreditScreen>(Game1.PeekScreen());
        });

        // Reset pops the credit screen, so the second half starts again from the plain start
        // screen.
        F.Reset();
        F.Run(() =>
        {
            // One Up from the first item wraps to the last item, the return entry, which closes
            // the menu.
            MenuDrawer menu = OpenMenu(Buttons.DPadUp, 1);
            F.Press(Buttons.A);
            Assert.False(menu.Showing);
        });
    }

    [Fact]
    public void TrackChangeWrapsAndTurnsTheMusicBackOn()
    {
        F.Run(() =>
        {
            MenuDrawer menu = OpenMenu(Buttons.DPadDown, 2);
            F.Press(Buttons.A);
            Assert.False(menu.Sounds);

            F.Press(Buttons.DPadDown);
            // Left on the track item moves back, and from the starting song it is expected to wrap
            // to the last song.
            F.Press(Buttons.DPadLeft);
            Assert.Equal("The Voices", MediaPlayer.Queue.ActiveSong.Name);
            Assert.True(menu.Sounds);
            // 11 steps of 100 ms give the fade-in time to finish at full volume.
            F.Step(100, 11);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            Assert.Equal(1, MediaPlayer.Volume);

            // A on the track item moves forward, back to the starting song.
            F.Press(Buttons.A);
            Assert.Equal("The Dread", MediaPlayer.Queue.ActiveSong.Name);
        });
    }

    [Fact]
    public void MusicOffFadesOutAndPausesAndOnResumesTheSameSong()
    {
        F.Run(() =>
        {
            OpenMenu(Buttons.DPadDown, 2);
            Song song = MediaPlayer.Queue.ActiveSong;

            F.Press(Buttons.A);
            // The press lasts only 32 ms, so the fade-out has just begun and the volume is a
            // little under 1 while the song still plays.
            Assert.InRange(MediaPlayer.Volume, 0.9f, 0.99f);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            F.Step(100, 10);
            Assert.Equal(0, MediaPlayer.Volume);
            Assert.Equal(MediaState.Paused, MediaPlayer.State);

            F.Press(Buttons.A);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            // The same Song object shows the player resumed from pause and did not start another
            // track.
            Assert.Same(song, MediaPlayer.Queue.ActiveSong);
            F.Step(100, 10);
            Assert.Equal(1, MediaPlayer.Volume);

            // Unpausing after a finished fade-out must resume the paused player too.
            Game1.PauseSong();
            // 1.1 s lets the fade-out end, and the player pauses, before UnpauseSong is called.
            F.Step(100, 11);
            Assert.Equal(MediaState.Paused, MediaPlayer.State);
            Game1.UnpauseSong();
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
        });
    }

    [Fact]
    public void QuitAsksFirstAndOnlyYesEndsTheGame()
    {
        F.Run(() =>
        {
            MenuDrawer menu = OpenMenu(Buttons.DPadUp, 2);

            // NO, and B, only close the prompt.
            F.Press(Buttons.A);
            Assert.True(GameFixture.Field<bool>(menu, "confirmExit"));
            // The prompt opens on NO, so a second A answers it and only closes it.
            F.Press(Buttons.A);
            Assert.False(GameFixture.Field<bool>(menu, "confirmExit"));
            F.Press(Buttons.A);
            F.Press(Buttons.B);
            Assert.False(GameFixture.Field<bool>(menu, "confirmExit"));
            Assert.True(menu.Showing);
            Assert.False(F.Exiting);

            F.Press(Buttons.A);
            F.Press(Buttons.DPadDown);
            F.Press(Buttons.A);
            // Step calls only Update and Draw, so one full frame runs through the game loop before
            // Exiting is checked.
            F.Game.RunOneFrame();
            Assert.True(F.Exiting);
        });
    }

    [Fact]
    public void CreditsFadeInOverBlackAndLeaveAfterFadingOut()
    {
        F.Run(() =>
        {
            MenuDrawer menu = OpenMenu(Buttons.DPadUp, 3);
            F.Press(Buttons.A);
            CreditScreen credits = Assert.IsType<CreditScreen>(Game1.PeekScreen());
            RenderSprite backdrop = GameFixture.Field<RenderSprite>(credits, "m_bg");

            // 0.3 s of steps plus the 32 ms press puts the fade-in about a third of the way
            // through.
            F.Step(100, 3);
            Assert.InRange(backdrop.Alpha, 0.3f, 0.4f);
            F.Step(100, 8);
            Assert.Equal(1, backdrop.Alpha);

            // The backdrop covers the start screen, and the text stands over it.
            Assert.Equal(Color.Black, F.Pixel(50, 650));
            bool text = false;
            // The row is scanned from 380 to 899, and one white pixel anywhere on it is enough.
            for (int x = 380; x < 900; x++)
            {
                text |= F.Pixel(x, 135) == Color.White;
            }
            Assert.True(text);

            F.Press(Buttons.B);
            F.Step(100, 5);
            // After B, the fade-out has run about 0.53 s, so the credits are still on top. Six
            // more steps finish it.
            Assert.Same(credits, Game1.PeekScreen());
            F.Step(100, 6);
            Assert.IsType<StartScreen>(Game1.PeekScreen());
            Assert.True(menu.Showing);
        });
    }

    [Fact]
    public void PurchaseInTrialShowsTheErrorBoxUnlessALiveGamerMayBuy()
    {
        F.Run(() =>
        {
            MenuDrawer menu = OpenMenu(Buttons.DPadDown, 5);
            F.Press(Buttons.A);
            Assert.IsType<GenericErrScreen>(Game1.PeekScreen());

            // Only the controller that asked closes it.
            F.Press(1, Buttons.A);
            Assert.IsType<GenericErrScreen>(Game1.PeekScreen());
            F.Press(0, Buttons.Start);
            Assert.IsType<StartScreen>(Game1.PeekScreen());
            Assert.True(menu.Showing);

            // With a signed-in gamer on controller one, A no longer brings up the error box. Trial
            // stays on because no purchase is made.
            Gamer.SignedInGamers.Add(new SignedInGamer(PlayerIndex.One, true, true));
            F.Press(Buttons.A);
            Assert.IsType<StartScreen>(Game1.PeekScreen());
            Assert.True(Game1.IsTrial());
        });
    }
}
