/*
 * Animates one pooled sprite over a fixed life counted in milliseconds. Initialize builds a fresh
 * RenderSprite and applies the start look at once, so a particle drawn before its first Update
 * already shows its start colour and width. Each Update ages it, moves it by velocity and
 * acceleration scaled to seconds, then sets colour, width and alpha from the share of life gone.
 * Once age reaches the life, Alive turns false and ParticleManager stops updating and drawing it
 * and may hand it out again.
 */
using System;
using Microsoft.Xna.Framework;

namespace Renderer
{
    /// <summary>
    /// A short-lived sprite. Over its life its colour and width go from start to end and, with
    /// fade-out, its alpha falls to 0. Velocity, acceleration and rotation speed are per second.
    /// </summary>
    public class Particle
    {
        RenderSprite m_sprite;
        int m_iLifeMilli;
        int m_iAgeMilli;
        Vector2 m_vVelocity;
        Vector2 m_vAcceleration;
        bool m_bFadeOut;
        Color m_startColor;
        Color m_endColor;
        float m_fStartWidth;
        float m_fEndWidth;
        float m_fRotationSpeed;

        /// <summary>
        /// True while the age is below the life; a life of 0 or less makes the particle dead from
        /// the start.
        /// </summary>
        public bool Alive
        {
            get
            {
                return m_iAgeMilli < m_iLifeMilli;
            }
        }

        public void Initialize(SpriteImage image, Vector2 position, float depth, int lifeMilli, Vector2 velocity, bool fadeOut, Color startColor, Color endColor, float startWidth, float endWidth)
        {
            Initialize(image, position, depth, lifeMilli, velocity, fadeOut, startColor, endColor, startWidth, endWidth, false, Vector2.Zero);
        }

        /// <summary>
        /// The two shorter overloads fill in defaults: no additive blending, zero acceleration, and
        /// zero rotation and spin.
        /// </summary>
        public void Initialize(SpriteImage image, Vector2 position, float depth, int lifeMilli, Vector2 velocity, bool fadeOut, Color startColor, Color endColor, float startWidth, float endWidth, bool additive, Vector2 acceleration)
        {
            Initialize(image, position, depth, lifeMilli, velocity, fadeOut, startColor, endColor, startWidth, endWidth, additive, acceleration, 0, 0);
        }

        public void Initialize(SpriteImage image, Vector2 position, float depth, int lifeMilli, Vector2 velocity, bool fadeOut, Color startColor, Color endColor, float startWidth, float endWidth, bool additive, Vector2 acceleration, float rotation, float rotationSpeed)
        {
            // A new sprite on each call, so a particle taken back from the pool keeps nothing of
            // its last use.
            m_sprite = new RenderSprite(image, position, depth);
            m_sprite.BlendAdditive = additive;
            m_sprite.Rotation = rotation;

            m_iLifeMilli = lifeMilli;
            m_iAgeMilli = 0;
            m_vVelocity = velocity;
            m_vAcceleration = acceleration;
            m_bFadeOut = fadeOut;
            m_startColor = startColor;
            m_endColor = endColor;
            m_fStartWidth = startWidth;
            m_fEndWidth = endWidth;
            m_fRotationSpeed = rotationSpeed;

            Apply(0);
        }

        public void Update(TimeTracker gameTime)
        {
            m_iAgeMilli += gameTime.ElapsedMilli;
            // Velocity changes before position, so this step's acceleration already moves the
            // sprite in this step.
            m_vVelocity += m_vAcceleration * gameTime.FractionOfSecond;
            m_sprite.Position += m_vVelocity * gameTime.FractionOfSecond;
            m_sprite.Rotation += m_fRotationSpeed * gameTime.FractionOfSecond;

            // Example: life 800 ms and age 200 give t 0.25, so alpha 0.75 with fade-out; an age
            // past the life clamps t to 1.
            Apply(Math.Min(1, (float)m_iAgeMilli / m_iLifeMilli));
        }

        public void Draw(TimeTracker gameTime)
        {
            m_sprite.Draw(gameTime);
        }

        /// <summary>
        /// Sets colour, width and alpha for the part t (0..1) of the life that has passed.
        /// </summary>
        void Apply(float t)
        {
            m_sprite.Color = Color.Lerp(m_startColor, m_endColor, t);
            m_sprite.WidthScale = MathHelper.Lerp(m_fStartWidth, m_fEndWidth, t);
            m_sprite.Alpha = m_bFadeOut ? 1 - t : 1;
        }
    }
}
