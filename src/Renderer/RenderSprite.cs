using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Renderer
{
    /// <summary>
    /// One drawable image in world space: centred on Position, drawn SurfaceScale large, turned
    /// by Rotation and ordered by Depth (higher on top). Draw only queues it for the frame.
    /// </summary>
    public class RenderSprite
    {
        SpriteImage m_image;

        public RenderSprite(SpriteImage image, Vector2 position, float depth)
        {
            m_image = image;
            Position = position;
            Depth = depth;
            SurfaceScale = new Vector2(image.Width, image.Height);
            Alpha = 1;
            Color = Color.White;
        }

        public Vector2 Position { get; set; }

        // A negative X mirrors the image.
        public Vector2 SurfaceScale { get; set; }

        public float Rotation { get; set; }

        public float Depth { get; set; }

        public float Alpha { get; set; }

        public Color Color { get; set; }

        public bool BlendAdditive { get; set; }

        /// <summary>
        /// The drawn width. Setting it scales the height by the same amount, so the aspect ratio
        /// stays.
        /// </summary>
        public float WidthScale
        {
            get
            {
                return SurfaceScale.X;
            }

            set
            {
                SurfaceScale = new Vector2(value, SurfaceScale.Y * value / SurfaceScale.X);
            }
        }

        public Texture2D Texture
        {
            get
            {
                return m_image.GetSpritePage();
            }
        }

        public SpriteImage GetSpriteImage()
        {
            return m_image;
        }

        public void Draw(TimeTracker gameTime)
        {
            SpriteManager.Queue(this);
        }
    }
}
