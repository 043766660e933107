using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Renderer
{
    /// <summary>
    /// A source window into a loaded texture (its page). The window may reach past the texture's
    /// edges; the sampler wraps, so a strip can scroll by moving Y.
    /// </summary>
    public class SpriteImage
    {
        Texture2D m_page;

        public SpriteImage(Texture2D page, Rectangle source)
        {
            m_page = page;
            X = source.X;
            Y = source.Y;
            Width = source.Width;
            Height = source.Height;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        /// <summary>
        /// The content manager names each texture after the asset it was loaded as.
        /// </summary>
        public Texture2D GetSpritePage()
        {
            return m_page;
        }
    }
}
