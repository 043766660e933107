using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Renderer
{
    /// <summary>
    /// Knows the 1280-wide world rectangle that Game1's projection shows, and draws in it: sprites
    /// as textured quads through Game1's effect, strings into Game1's SpriteBatch, which lays them
    /// over the sprites when the frame ends it.
    /// </summary>
    public static class SceneRenderer
    {
        static Rectangle m_projectionRect;
        static GraphicsDevice m_device;
        static BasicEffect m_effect;
        static SpriteBatch m_spriteBatch;
        static SpriteFont[] m_fonts;
        static Random m_rand = new Random();
        static VertexPositionColorTexture[] m_quad = new VertexPositionColorTexture[4];

        public static void SetProjectionRectSpace(Rectangle rect)
        {
            m_projectionRect = rect;
        }

        public static Rectangle GetProjectionRect()
        {
            return m_projectionRect;
        }

        public static Vector2 GetScreenDim()
        {
            return new Vector2(m_projectionRect.Width, m_projectionRect.Height);
        }

        /// <summary>
        /// The middle 80% of the screen, which every television shows.
        /// </summary>
        public static Rectangle GetScreenSafeArea()
        {
            Vector2 dim = GetScreenDim();
            return new Rectangle((int)(dim.X * .1f), (int)(dim.Y * .1f), (int)(dim.X * .8f), (int)(dim.Y * .8f));
        }

        public static void SetGraphicsDevice(GraphicsDevice device, BasicEffect effect, SpriteBatch spriteBatch, ContentManager content)
        {
            m_device = device;
            m_effect = effect;
            m_spriteBatch = spriteBatch;

            string[] names = Enum.GetNames(typeof(fonts));
            m_fonts = new SpriteFont[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                m_fonts[i] = content.Load<SpriteFont>("fonts/" + names[i]);
            }
        }

        public static BasicEffect GetEffect()
        {
            return m_effect;
        }

        public static void SetActiveTexture(Texture2D texture)
        {
            m_effect.Texture = texture;
            m_effect.TextureEnabled = texture != null;
        }

        /// <summary>
        /// Sets the device up for sprite quads: no depth test, no culling (the projection flips y,
        /// and with it the winding), and alpha or additive blending.
        /// </summary>
        public static void IniFrame(bool additive)
        {
            m_device.BlendState = additive ? BlendState.Additive : BlendState.AlphaBlend;
            m_device.DepthStencilState = DepthStencilState.None;
            m_device.RasterizerState = RasterizerState.CullNone;
        }

        public static float GetRand(float min, float max)
        {
            return min + (float)m_rand.NextDouble() * (max - min);
        }

        public static float GetStringWidth(fonts font, string text)
        {
            return m_fonts[(int)font].MeasureString(text).X;
        }

        /// <summary>
        /// The text is laid over the sprites when Game1 ends its SpriteBatch. The batch draws in
        /// pixels, so the world position and size are scaled to the screen; the colour comes
        /// unpremultiplied, as the game's code gives it.
        /// </summary>
        public static void DrawString(fonts font, string text, Vector2 topLeft, Color color)
        {
            float scale = m_device.Viewport.Width / (float)m_projectionRect.Width;
            Vector2 position = (topLeft - new Vector2(m_projectionRect.X, m_projectionRect.Y)) * scale;
            m_spriteBatch.DrawString(m_fonts[(int)font], text, position, Color.FromNonPremultiplied(color.ToVector4()), 0, Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Draws one sprite now, as a quad through the effect.
        /// </summary>
        public static void DrawRenderSprite(RenderSprite sprite)
        {
            SpriteImage image = sprite.GetSpriteImage();
            Texture2D texture = image.GetSpritePage();
            SetActiveTexture(texture);
            IniFrame(sprite.BlendAdditive);

            // Alpha blending takes premultiplied colour; additive blending multiplies by alpha itself.
            Color color = sprite.BlendAdditive ? new Color(sprite.Color, sprite.Alpha) : sprite.Color * sprite.Alpha;
            float cos = (float)Math.Cos(sprite.Rotation);
            float sin = (float)Math.Sin(sprite.Rotation);
            Vector2 half = sprite.SurfaceScale / 2;

            // Corners in strip order: top-left, top-right, bottom-left, bottom-right. A negative X
            // scale swaps left and right, which mirrors the image.
            for (int i = 0; i < 4; i++)
            {
                float x = (i % 2 == 0) ? -half.X : half.X;
                float y = (i < 2) ? -half.Y : half.Y;
                m_quad[i].Position = new Vector3(sprite.Position.X + x * cos - y * sin, sprite.Position.Y + x * sin + y * cos, 0);
                m_quad[i].Color = color;
                m_quad[i].TextureCoordinate = new Vector2((image.X + ((i % 2 == 0) ? 0 : image.Width)) / texture.Width, (image.Y + ((i < 2) ? 0 : image.Height)) / texture.Height);
            }

            m_effect.CurrentTechnique.Passes[0].Apply();
            m_device.DrawUserPrimitives(PrimitiveType.TriangleStrip, m_quad, 0, 2);
        }
    }
}
