using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Renderer
{
    /// <summary>
    /// Hands out sprites and images by texture name, and draws the sprites queued in a frame.
    /// Every call gives a new sprite and a new image, so callers may change them freely; the
    /// content manager loads each texture only once.
    /// </summary>
    public static class SpriteManager
    {
        static ContentManager m_content;
        static List<RenderSprite> m_queue;

        public static void Initialize(GraphicsDevice device, ContentManager content)
        {
            m_content = content;
            m_queue = new List<RenderSprite>();
        }

        public static SpriteImage GetImage(string name)
        {
            Texture2D page = m_content.Load<Texture2D>(name);
            return new SpriteImage(page, page.Bounds);
        }

        public static SpriteImage GetImage(string name, Rectangle source)
        {
            return new SpriteImage(m_content.Load<Texture2D>(name), source);
        }

        public static RenderSprite GetSprite(string name, Vector2 position, float depth)
        {
            return new RenderSprite(GetImage(name), position, depth);
        }

        public static RenderSprite GetSprite(string name, Rectangle source, Vector2 position, float depth)
        {
            return new RenderSprite(GetImage(name, source), position, depth);
        }

        public static void Queue(RenderSprite sprite)
        {
            m_queue.Add(sprite);
        }

        /// <summary>
        /// Draws everything queued since the last call, lowest Depth first, then empties the queue.
        /// </summary>
        public static void Draw(GameTime gameTime)
        {
            // OrderBy is stable, so sprites of equal depth keep the order they were queued in.
            foreach (RenderSprite sprite in m_queue.OrderBy(s => s.Depth))
            {
                SceneRenderer.DrawRenderSprite(sprite);
            }

            m_queue.Clear();
        }
    }
}
