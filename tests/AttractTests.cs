/*
 * Checks the start screen's attract mode: the state right after launch, the face shuffle, the
 * title timeline and the candle flicker. The fixture is shared by the "game" collection, so each
 * test resets it first. The strings handed to GameFixture.Field name StartScreen's private
 * members, so they must follow those fields' names.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Renderer;
using Screens;
using Xunit;

[Collection("game")]
public class AttractTests
{
    readonly GameFixture F;

    public AttractTests(GameFixture fixture)
    {
        F = fixture;
        F.Reset();
    }

    [Fact]
    public void GameStartsInTrialOnTheStartScreenWithNobodyJoinedAndTrackZeroPlaying()
    {
        Assert.True(F.StartTrial);
        Assert.IsType<StartScreen>(F.StartTop);
        Assert.Equal(-1, F.StartActiveIndex);
        Assert.Equal(MediaState.Playing, F.StartMusic);
        Assert.Equal("The Dread", F.StartSong);
    }

    [Fact]
    public void AttractModeShufflesTheFacesAndRunsTheTitleTimeline()
    {
        F.Run(() =>
        {
            StartScreen start = F.Start;
            List<RenderSprite> pieces = GameFixture.Field<List<RenderSprite>>(start, "bodyPartPumpkinPieces");
            RenderSprite title = GameFixture.Field<RenderSprite>(start, "m_title");
            RenderSprite prompt = GameFixture.Field<RenderSprite>(start, "m_pressA");
            Ghost ghost = GameFixture.Field<List<Ghost>>(start, "m_ghosts")[0];
            Vector2 ghostStart = GameFixture.Field<RenderSprite>(ghost, "m_image").Position;

            // 16 ms have passed since the reset; the faces change once 400 ms have.
            RenderSprite face = pieces[0];
            // F.Step(ms, n) takes n steps of ms each: 16 + 300 = 316 ms is still short of 400, and
            // one more step reaches 416.
            F.Step(100, 3);
            Assert.Same(face, pieces[0]);
            F.Step(100);
            Assert.NotSame(face, pieces[0]);

            // By 416 ms the ghost has left its start position and the emitters have live particles
            // in the pool.
            Assert.NotEqual(ghostStart, GameFixture.Field<RenderSprite>(ghost, "m_image").Position);
            Assert.True(GameFixture.LiveParticles() > 0);

            // 295 more steps bring 29.916 s: the title is fully shown and the faces still change
            // every 400 ms.
            F.Step(100, 295);
            Assert.Equal(1, title.Alpha);
            Assert.Equal(400, GameFixture.Field<float>(start, "switchTime"));

            // 32.5 s: half faded out.
            F.Step(100, 26);
            Assert.Equal(0.5f, title.Alpha, 0.01f);
            Assert.Equal(title.Alpha, prompt.Alpha);

            // 37.5 s: the small prompt is half in, lower right.
            F.Step(100, 50);
            Assert.Equal(0, title.Alpha);
            Assert.Equal(0.5f, prompt.Alpha, 0.01f);
            Assert.Equal(350, prompt.WidthScale);
            Assert.Equal(SceneRenderer.GetScreenDim() / 2 + new Vector2(200, 250), prompt.Position);

            // 2.5 s more brings 40.016 s: the prompt is fully in and the faces now change about
            // every 1.4 s.
            F.Step(100, 25);
            Assert.Equal(1, prompt.Alpha);
            Assert.InRange(GameFixture.Field<float>(start, "switchTime"), 1350, 1450);
        });
    }

    [Fact]
    public void CandleFlickerMovesEveryFaceLightTowardOneTargetAndNeverAboveOne()
    {
        F.Run(() =>
        {
            StartScreen start = F.Start;
            List<RenderSprite> lights = GameFixture.Field<List<RenderSprite>>(start, "bodyPartPumpkinPiecesLight");
            int newTargets = 0;

            // 100 steps of 16 ms cover 1.6 s; with a new target about every 100 ms that gives 15
            // or 16, depending on where the first one falls.
            for (int i = 0; i < 100; i++)
            {
                float alpha = lights[0].Alpha;
                float target = GameFixture.Field<float>(start, "targetAlpha");
                F.Step(16);
                float newTarget = GameFixture.Field<float>(start, "targetAlpha");

                // A new target sets the pace to reach it in 100 ms: 16% of the way in 16 ms.
                if (newTarget != target)
                {
                    newTargets++;
                    Assert.InRange(newTarget, 0.5f, 1);
                    Assert.Equal((newTarget - alpha) * 0.16f, lights[0].Alpha - alpha, 0.0001f);
                }

                // In every step all face lights must match the first one and stay at or below 1.
                foreach (RenderSprite light in lights)
                {
                    Assert.Equal(lights[0].Alpha, light.Alpha);
                    Assert.True(light.Alpha <= 1);
                }
            }

            Assert.InRange(newTargets, 15, 16);
        });
    }
}
