/*
 * Checks the sprite queue: sprites are queued with Draw(null) in an order that is not their depth
 * order, drawn by the next frame sorted by depth, blended additively where flagged, and gone the
 * frame after.
 */
using Microsoft.Xna.Framework;
using Renderer;
using Xunit;

[Collection("game")]
public class RendererTests
{
    readonly GameFixture F;

    public RendererTests(GameFixture fixture)
    {
        F = fixture;
        F.Reset();
    }

    RenderSprite Square(Vector2 position, float depth, Color color)
    {
        RenderSprite sprite = SpriteManager.GetSprite("images/whitesquare", position, depth);
        sprite.SurfaceScale = new Vector2(40, 40);
        sprite.Color = color;
        return sprite;
    }

    [Fact]
    public void QueuedSpritesDrawByDepthWithTheirBlend()
    {
        F.Run(() =>
        {
            RenderSprite top = Square(new Vector2(100, 100), 501, Color.Red);
            RenderSprite under = Square(new Vector2(120, 100), 500, Color.Blue);
            RenderSprite light = Square(new Vector2(100, 130), 502, new Color(0, 255, 0));
            light.BlendAdditive = true;
            light.Alpha = 0.5f;

            light.Draw(null);
            top.Draw(null);
            under.Draw(null);
            F.Step(16);

            // At (110, 100) the red and blue squares overlap, and red, with the higher depth, is
            // expected on top.
            Assert.Equal(Color.Red, F.Pixel(110, 100));
            Assert.Equal(Color.Blue, F.Pixel(130, 100));
            Color lit = F.Pixel(100, 115);
            Assert.Equal(255, lit.R);
            // Half-alpha additive green over red keeps red at 255 and gives green near 128.
            Assert.InRange(lit.G, 120, 135);

            // The queue is emptied by the frame that drew it.
            F.Step(16);
            Assert.NotEqual(Color.Red, F.Pixel(110, 100));
        });
    }
}
