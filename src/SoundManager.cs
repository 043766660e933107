using Microsoft.Xna.Framework.Content;

/// <summary>
/// Keeps the content manager that sound effects would load from. The game plays none yet, so
/// there is nothing to advance each step; the music is Game1's.
/// </summary>
static class SoundManager
{
    static ContentManager m_content;

    public static void Initialize(ContentManager content)
    {
        m_content = content;
    }

    public static void Update(TimeTracker gameTime)
    {
    }
}
