using System.Collections.Generic;

namespace Renderer
{
    /// <summary>
    /// A pool of particles that are reused once their life is over. The pool grows when every
    /// particle in it is alive.
    /// </summary>
    public static class ParticleManager
    {
        static List<Particle> m_particles;

        public static void Initialize()
        {
            m_particles = new List<Particle>();
        }

        public static Particle GetParticle()
        {
            foreach (Particle p in m_particles)
            {
                if (!p.Alive)
                {
                    return p;
                }
            }

            Particle particle = new Particle();
            m_particles.Add(particle);
            return particle;
        }

        public static void Update(TimeTracker gameTime)
        {
            foreach (Particle p in m_particles)
            {
                if (p.Alive)
                {
                    p.Update(gameTime);
                }
            }
        }

        public static void Draw(TimeTracker gameTime)
        {
            foreach (Particle p in m_particles)
            {
                if (p.Alive)
                {
                    p.Draw(gameTime);
                }
            }
        }
    }
}
