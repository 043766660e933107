using Microsoft.Xna.Framework;

/// <summary>
/// Holds the length of the last step, so every screen paces itself by the same clock whatever
/// the frame rate.
/// </summary>
public class TimeTracker
{
    GameTime m_gameTime;
    int m_iElapsedMilli;
    float m_fFractionOfSecond;

    public void Update(GameTime gameTime)
    {
        m_gameTime = gameTime;
        m_iElapsedMilli = (int)gameTime.ElapsedGameTime.TotalMilliseconds;
        m_fFractionOfSecond = (float)gameTime.ElapsedGameTime.TotalSeconds;
    }

    public GameTime GameTime
    {
        get
        {
            return m_gameTime;
        }
    }

    public int ElapsedMilli
    {
        get
        {
            return m_iElapsedMilli;
        }
    }

    public float FractionOfSecond
    {
        get
        {
            return m_fFractionOfSecond;
        }
    }
}
