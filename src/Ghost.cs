/*
 * Animates one translucent ghost sprite drifting across the screen. The constructor cuts seven
 * frames from one sheet, and Initialize picks a frame, randomizes placement, speed, bob height and
 * peak opacity, and resets the clock. Update then moves and fades the ghost, and Expired reports
 * when it is past either side edge. Calling Initialize again restarts the same object with new
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Renderer;

class Ghost
{
    /// <summary>
    /// m_image refers to one of these list entries, so anything set on it persists into a later
    /// Initialize that picks the same frame.
    /// </summary>
    List<RenderSprite> m_ghosts;

    RenderSprite m_image;

    int direction;

    float fadeSpeed;
    float bounceHeight;
    float moveSpeed;

    Vector2 m_vStartPos;
    float liveTime;
    
    float maxAlpha;

    public Ghost()
    {
        m_ghosts = new List<RenderSprite>();
        m_ghosts.Add(SpriteManager.GetSprite(@"images/ghosts", new Rectangle(7, 0, 326, 410), new Vector2(0, 0), -8));
        m_ghosts.Add(SpriteManager.GetSprite(@"images/ghosts", new Rectangle(350, 0, 384, 411), new Vector2(0, 0), -8));
        m_ghosts.Add(SpriteManager.GetSprite(@"images/ghosts", new Rectangle(745, 4, 412, 424), new Vector2(0, 0), -8));
        m_ghosts.Add(SpriteManager.GetSprite(@"images/ghosts", new Rectangle(1158, 113, 190, 156), new Vector2(0, 0), -8));
        m_ghosts.Add(SpriteManager.GetSprite(@"images/ghosts", new Rectangle(0, 417, 325, 357), new Vector2(0, 0), -8));
        m_ghosts.Add(SpriteManager.GetSprite(@"images/ghosts", new Rectangle(334 , 441, 520, 350), new Vector2(0, 0), -8));
        m_ghosts.Add(SpriteManager.GetSprite(@"images/ghosts", new Rectangle(864, 438, 394, 366), new Vector2(0, 0), -8));
       
        direction = 1;
        m_image = m_ghosts[0];
    }

    public void Initialize()
    {
        maxAlpha = SceneRenderer.GetRand(.3f,.6f);
        m_image = m_ghosts[(int)SceneRenderer.GetRand(0, m_ghosts.Count)];
        m_image.Rotation = SceneRenderer.GetRand(-.3f, .3f);
        m_image.BlendAdditive = true;
        m_image.Alpha = 0;
        m_image.Position = new Vector2(SceneRenderer.GetRand(0, SceneRenderer.GetScreenDim().X),SceneRenderer.GetRand(0,SceneRenderer.GetScreenDim().Y));
        m_image.Depth = SceneRenderer.GetRand(0, 1);

        if (m_image.Depth < .7f)
        {
            m_image.Depth = -9.5f;

        }
        else
        {
            m_image.Depth = -6f;
        }

            m_vStartPos = m_image.Position;


        // Math.Sign gives -1, 0 or 1; with 0 the horizontal step in Update is zero. The X scale is
        // rebuilt from its absolute value, so a frame flipped on an earlier flight gets the right
        // sign again.
        direction = Math.Sign(SceneRenderer.GetRand(-1,1));
        if (direction < 0)
        {
            m_image.SurfaceScale = new Vector2(Math.Abs(m_image.SurfaceScale.X), m_image.SurfaceScale.Y);
        }
        else
        {
            m_image.SurfaceScale = new Vector2(-Math.Abs(m_image.SurfaceScale.X), m_image.SurfaceScale.Y);
        }


        fadeSpeed = SceneRenderer.GetRand(.5f,2);
        moveSpeed = SceneRenderer.GetRand(100,300);
        bounceHeight = SceneRenderer.GetRand(100f, 300f);

        liveTime = 0;


    }

    public void Update(TimeTracker gameTime)
    {
        liveTime += gameTime.FractionOfSecond;

        // Alpha follows (1 - cos)/2, rising from 0 to maxAlpha at liveTime = fadeSpeed and back to
        // 0 at twice that, then repeating. For example, fadeSpeed 1, maxAlpha .5 and liveTime .5
        // give .25.
        m_image.Alpha = (float)(maxAlpha * ((-Math.Cos(Math.PI * (liveTime / fadeSpeed)) + 1) / 2));

        m_image.Position += new Vector2(direction * moveSpeed * gameTime.FractionOfSecond, 0);

        // Y is recomputed from the stored start rather than accumulated, so the bob never drifts.
        // It swings ±bounceHeight with a 2π-second period, independent of fadeSpeed and moveSpeed.
        m_image.Position = new Vector2(m_image.Position.X, m_vStartPos.Y + (float)(Math.Sin(liveTime)*bounceHeight));
    }

    public void Draw(TimeTracker gameTime)
    {
        m_image.Draw(gameTime);
    }
    

    /// <summary>
    /// Half the X scale magnitude serves as a margin past each edge. For example, with screen width
    /// 1280 and scale 326 the ghost expires once X exceeds 1443 or drops below -163.
    /// </summary>
    public bool Expired()
    {
        if (m_image.Position.X > SceneRenderer.GetScreenDim().X + Math.Abs(m_image.SurfaceScale.X) / 2)
        {
            return true;
        }
        if (m_image.Position.X < -Math.Abs(m_image.SurfaceScale.X) / 2)
        {
            return true;
        }

        return false;
    }
}
