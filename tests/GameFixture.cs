using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using PumpkinBuilder;
using Renderer;
using Screens;
using Xunit;

/// <summary>
/// Game1 with a step of a given length: its own Update and Draw, as the game loop calls them.
/// </summary>
public class TestGame : Game1
{
    TimeSpan m_total;

    public void Step(int milli)
    {
        m_total += TimeSpan.FromMilliseconds(milli);
        GameTime time = new GameTime(m_total, TimeSpan.FromMilliseconds(milli));
        Update(time);
        Draw(time);
    }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}

/// <summary>
/// One game for the whole run, on a thread of its own: MonoGame's GL device belongs to the thread
/// that made the game, so every game call goes through Run. Controllers report what Pads holds.
/// </summary>
public sealed class GameFixture : IDisposable
{
    readonly BlockingCollection<Action> m_work = new BlockingCollection<Action>();
    readonly Thread m_thread;

    public readonly GamePadState[] Pads = new GamePadState[4];
    public TestGame Game;
    public bool Exiting;

    // What the game showed right after its own start.
    public Screen StartTop;
    public int StartActiveIndex;
    public MediaState StartMusic;
    public string StartSong;
    public bool StartTrial;

    public GameFixture()
    {
        m_thread = new Thread(() =>
        {
            foreach (Action action in m_work.GetConsumingEnumerable())
            {
                action();
            }
        });
        m_thread.Start();

        Run(() =>
        {
            ControlManager.ReadController = index => Pads[(int)index];
            Game = new TestGame();
            Game.Exiting += (sender, args) => Exiting = true;
            Game.RunOneFrame();

            StartTop = Game1.PeekScreen();
            StartActiveIndex = ControlManager.ActiveMenuIndex;
            StartMusic = MediaPlayer.State;
            StartSong = MediaPlayer.Queue.ActiveSong.Name;
            StartTrial = Game1.IsTrial();
        });
    }

    public void Run(Action action)
    {
        Exception error = null;
        using (ManualResetEventSlim done = new ManualResetEventSlim())
        {
            m_work.Add(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
                done.Set();
            });
            done.Wait();
        }

        if (error != null)
        {
            ExceptionDispatchInfo.Capture(error).Throw();
        }
    }

    /// <summary>
    /// Back to a fresh start screen with nobody joined, in trial, nobody signed in.
    /// </summary>
    public void Reset()
    {
        Run(() =>
        {
            while (!(Game1.PeekScreen() is StartScreen))
            {
                Game1.PopScreen("");
            }
            Game1.PopScreen("");

            Array.Clear(Pads);
            ControlManager.Initialize();
            Guide.IsTrialMode = true;
            Gamer.SignedInGamers.Clear();
            new StartScreen();
            Game.Step(16);
        });
    }

    // The helpers below run on the game thread: call them inside Run.

    public void Step(int milli, int count = 1)
    {
        for (int i = 0; i < count; i++)
        {
            Game.Step(milli);
        }
    }

    /// <summary>
    /// Holds the buttons on one controller for a step, then lets go for a step.
    /// </summary>
    public void Press(int controller, params Buttons[] buttons)
    {
        Pads[controller] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons);
        Game.Step(16);
        Pads[controller] = new GamePadState();
        Game.Step(16);
    }

    public void Press(params Buttons[] buttons)
    {
        Press(0, buttons);
    }

    internal StartScreen Start
    {
        get
        {
            return (StartScreen)Game1.PeekScreen();
        }
    }

    /// <summary>
    /// Particles that are alive in the pool.
    /// </summary>
    public static int LiveParticles()
    {
        List<Particle> pool = (List<Particle>)typeof(ParticleManager).GetField("m_particles", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        return pool.Count(p => p.Alive);
    }

    /// <summary>
    /// One pixel of what the last Draw put in the back buffer.
    /// </summary>
    public Color Pixel(int x, int y)
    {
        Color[] pixel = new Color[1];
        Game.GraphicsDevice.GetBackBufferData(new Rectangle(x, y, 1, 1), pixel, 0, 1);
        return pixel[0];
    }

    internal MenuDrawer Menu
    {
        get
        {
            return Field<MenuDrawer>(Start, "menu");
        }
    }

    /// <summary>
    /// Reads a private field of the game's own classes, which tests only look at.
    /// </summary>
    public static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    public void Dispose()
    {
        Run(() => Game.Dispose());
        m_work.CompleteAdding();
        m_thread.Join();
    }
}
