/*
 * Hosts the XNA game loop around a static list of screens used as a stack, whose end is the top.
 * Startup picks a back buffer, sets up an orthographic camera 1280 virtual units wide, starts the
 * static managers and loads four looping songs. Each Update reads input, fades the music toward
 * its playing or paused state, then runs input and update for the top screen and the chain of
 * parents below it. Draw renders that parent chain, then particles, then the top screen in one
 * sprite batch. Static helpers let screens push and pop screens, switch songs, exit and open the
 * Marketplace.
 */
#region Using Statements
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Renderer;
using MathTools;
using Screens;
#endregion

namespace PumpkinBuilder
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        //
        // TIME INSTANCE
        #region Time Instance

        TimeTracker m_tUpdateTracker;
        TimeTracker m_tDrawTracker;



        #endregion


        //
        // LOCAL VARIABLE DECLERATIONS
        #region Local Variable Declerations

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        static List<Screen> m_stkScreens;
        static BasicEffect basicEffect;
        VertexDeclaration positionColorVertexDeclaration;

        Matrix worldMatrix;
        Matrix viewMatrix;
        static Rectangle projectionRect;
        static Matrix projectionMatrix;
        Vector2 cameraOffset;
        static bool m_bExit = false;

        static List<Song> m_lSongs = new List<Song>();
        static int songIndex;

        static bool m_bIsPlaying;


        #endregion

        //
        // SPRITES
        #region Sprites

        RenderSprite screenSprite;

        #endregion

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);

            // The Guide and Gamer calls used for trial checks, purchases and the guide-visible
            // freeze depend on this component.
            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));

            #region Check for Wide-screen compatible Display, Resize as necessary.

            // Widescreen adapters get 1280x720 and others get 1024x768; the projection in
            // Initialize fits either one into the same 1280-wide space.
            if (GraphicsAdapter.DefaultAdapter.IsWideScreen)
            {
                graphics.PreferredBackBufferHeight = 720;
                graphics.PreferredBackBufferWidth = 1280;
            }
            else
            {
                graphics.PreferredBackBufferHeight = 768;
                graphics.PreferredBackBufferWidth = 1024;
            }

            #endregion


            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {

            #region Initialize Update/Draw Time Trackers

            m_tUpdateTracker = new TimeTracker();
            m_tDrawTracker = new TimeTracker();

            #endregion

            #region Basic Initializers

            ControlManager.Initialize();
            MathTools.VectorTools.Initialize();
            m_stkScreens = new List<Screen>();

            #endregion

            #region Set Vertex Declarations

            positionColorVertexDeclaration = VertexPositionColor.VertexDeclaration;

            #endregion

            #region Basic Effect - Quad Initialization

            basicEffect = new BasicEffect(graphics.GraphicsDevice);
            basicEffect.VertexColorEnabled = true;

            #endregion

            #region Camera initializations

            viewMatrix = Matrix.CreateLookAt(new Vector3(0,0,1f), Vector3.Zero, Vector3.Up);
            // Keeps the viewport aspect ratio at a fixed width of 1280: 1280x720 gives 720, and
            // 1024x768 gives 1280/1024*768 = 960.
            float viewportHeight = 1280f / GraphicsDevice.Viewport.Width * GraphicsDevice.Viewport.Height;
            // Centers that height on the real viewport height, so 1024x768 yields top -96 and a
            // 1280x960 area, while 1280x720 yields top 0.
            projectionRect = new Rectangle(0, (int)((GraphicsDevice.Viewport.Height - viewportHeight) / 2f), 1280, (int)viewportHeight);
            // Passing Bottom as bottom and Top as top maps larger Y values lower on screen.
            projectionMatrix = Matrix.CreateOrthographicOffCenter(
                projectionRect.Left, //left of screen
                projectionRect.Right, //right of screen
                 projectionRect.Bottom, //bottom of screen (reverse y +down)
                 projectionRect.Top, //top of screen 
                1f, 1000); //depth info

            SceneRenderer.SetProjectionRectSpace(projectionRect);
            cameraOffset = new Vector2(0, 0);

            // Geometry shifts to z = -1, two units in front of the eye at z = 1 and inside the 1
            // to 1000 clip range.
            worldMatrix = Matrix.CreateTranslation(0, 0, -1f);


            #endregion

            basicEffect.World = worldMatrix;
            basicEffect.View = viewMatrix;
            basicEffect.Projection = projectionMatrix;

            m_stkScreens = new List<Screen>();

            SoundEffect.MasterVolume = .7f;

            base.Initialize();
        }


        protected override void LoadContent()
        {
            // With repeat on, a song loops until PrevSong, NextSong or PlaySong(true) changes it.
            MediaPlayer.IsRepeating = true;


            spriteBatch = new SpriteBatch(GraphicsDevice);
            // Needs the sprite batch created just above and the effect from Initialize, so this
            // order must hold.
            SceneRenderer.SetGraphicsDevice(GraphicsDevice, basicEffect, spriteBatch, Content);

            SpriteManager.Initialize(GraphicsDevice, Content);

            SoundManager.Initialize(Content);

            new StartScreen();

            ParticleManager.Initialize();

            #region Song Management Code

            m_lSongs.Add(Content.Load<Song>(@"music/incompetech/The Dread"));
            m_lSongs.Add(Content.Load<Song>(@"music/incompetech/Land of the Dead"));
            m_lSongs.Add(Content.Load<Song>(@"music/incompetech/Heart of the Beast"));
            m_lSongs.Add(Content.Load<Song>(@"music/incompetech/The Voices"));

            // songIndex still holds its default 0 here, so the first listed song starts.
            PlaySong(true);
            #endregion

            screenSprite = SpriteManager.GetSprite(@"images/whitesquare", new Rectangle(50, 50, 2, 2), new Vector2(0, 0), 20f);
            screenSprite.Alpha = .3f;

        }

        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Screens can call these static helpers without a Game1 reference.
        /// </summary>
        public static void PushScreen(Screen s)
        {
            m_stkScreens.Add(s);
        }

        /// <summary>
        /// Removes the top screen and passes s to the newly exposed screen's OnRegainFocus. Like
        /// PeekScreen, this throws on an empty stack because Last() does.
        /// </summary>
        public static void PopScreen(string s)
        {
            m_stkScreens.Remove(m_stkScreens.Last());

            if (m_stkScreens.Count > 0)
            {
                m_stkScreens.Last().OnRegainFocus(s);
            }
        }

        public static Screen PeekScreen()
        {
            return m_stkScreens.Last();
        }

        /// <summary>
        /// Only sets a flag; Exit runs at the next Update, after the music fade step and before any
        /// screen updates.
        /// </summary>
        public static void ExitGame()
        {
            m_bExit = true;
        }

        protected override void Update(GameTime gameTime)
        {
            m_tUpdateTracker.Update(gameTime);


            ControlManager.UpdateInput(gameTime);


            #region Music Fading Code

            // Volume steps by the tracker's FractionOfSecond each update, clamped to 0..1.
            // Reaching zero pauses the player, which PlaySong and UnpauseSong later resume.
            if (m_bIsPlaying)
            {
                if (MediaPlayer.Volume < 1)
                {
                    MediaPlayer.Volume += m_tUpdateTracker.FractionOfSecond;
                    if (MediaPlayer.Volume > 1)
                    {
                        MediaPlayer.Volume = 1;
                    }
                }
            }
            else
            {
                if (MediaPlayer.Volume > 0)
                {
                    MediaPlayer.Volume -= m_tUpdateTracker.FractionOfSecond;
                    if (MediaPlayer.Volume <= 0)
                    {
                        MediaPlayer.Volume = 0;
                        MediaPlayer.Pause();
                    }
                }
            }
            #endregion

            if (m_bExit) Exit();

          

            #region Update Game Screens

            // While the system Guide overlay is shown, sounds, screens and particles are frozen,
            // but input is still polled and the music fade continues.
            if (!Guide.IsVisible)
            {
                SoundManager.Update(m_tUpdateTracker);

                // The top screen always handles input. Then, while the screen at i has
                // HandleInputParent set, the screen below it handles input too, walking down the
                // chain. The stack must not be empty, and the bottom screen must not set the flag,
                // or i reaches -1. Update follows the same pattern with UpdateParent.
                m_stkScreens.Last().HandleInput(m_tUpdateTracker);

                int i = m_stkScreens.Count - 1;
                while (m_stkScreens[i].HandleInputParent == true)
                {
                    i--;
                    m_stkScreens[i].HandleInput(m_tUpdateTracker);
                }

                m_stkScreens.Last().Update(m_tUpdateTracker);

                i = m_stkScreens.Count - 1;
                while (m_stkScreens[i].UpdateParent == true)
                {
                    i--;
                    m_stkScreens[i].Update(m_tUpdateTracker);
                }

                ParticleManager.Update(m_tUpdateTracker);
            }
            #endregion
          

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {


            m_tDrawTracker.Update(gameTime);


            GraphicsDevice.Clear(Color.CornflowerBlue);
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

            #region Render Setup

            SceneRenderer.SetActiveTexture(null);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            SceneRenderer.IniFrame(false);

            #endregion


            #region Render Screens

            SceneRenderer.GetEffect();

            // Unlike in Update, the top screen is not drawn here. The loop draws only parents,
            // starting just below the top and moving down, and the top screen is drawn last, after
            // particles.
            int i = m_stkScreens.Count - 1;
            while (m_stkScreens[i].DrawParent == true)
            {
                i--;
                m_stkScreens[i].Draw(m_tDrawTracker);
            }

           
            #region Render Particles

            ParticleManager.Draw(m_tDrawTracker);

            #endregion

            #region Credits and error Exceptions

            // For credit and error screens, SpriteManager.Draw runs and the batch ends, then
            // restarts with the frame-start setup. The top screen's drawing therefore goes into a
            // fresh batch after everything queued for lower screens and particles.
            if (m_stkScreens.Last() is CreditScreen || m_stkScreens.Last() is GenericErrScreen)
            {
                SpriteManager.Draw(gameTime);

                spriteBatch.End();

                SceneRenderer.SetActiveTexture(null);

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

                SceneRenderer.IniFrame(false);
            }



			#endregion


            m_stkScreens.Last().Draw(m_tDrawTracker);

            #endregion

            SpriteManager.Draw(gameTime);

            #region End Rendering

            spriteBatch.End();


            #endregion

            base.Draw(gameTime);
        }


        #region Song Management Methods

        /// <summary>
        /// Steps back with wraparound: with four songs, index 0 becomes 3. The new song restarts
        /// through PlaySong(true), and its index is returned.
        /// </summary>
        public static int PrevSong()
        {
            songIndex--;
            if (songIndex < 0) songIndex = m_lSongs.Count - 1;
            PlaySong(true);
            return songIndex;
        }

        /// <summary>
        /// Steps forward the same way, so index 3 of four wraps to 0.
        /// </summary>
        public static int NextSong()
        {
            songIndex++;
            if (songIndex > m_lSongs.Count - 1) songIndex = 0;
            PlaySong(true);
            return songIndex;
        }

        /// <summary>
        /// With force set or a stopped player, songIndex plays from its beginning. A paused player
        /// resumes, and a playing player without force is left alone. Setting m_bIsPlaying makes
        /// Update fade the volume back up to 1.
        /// </summary>
        public static void PlaySong(bool force)
        {

            if (MediaPlayer.State == MediaState.Stopped || force == true)
            {
                MediaPlayer.Play(m_lSongs[songIndex]);
            }
            else if (MediaPlayer.State == MediaState.Paused)
            {
                MediaPlayer.Resume();
            }

            m_bIsPlaying = true;
        }

        /// <summary>
        /// Only clears the flag, so Update fades the volume down and pauses the player once it
        /// reaches zero.
        /// </summary>
        public static void PauseSong()
        {
            m_bIsPlaying = false;
        }

        public static void UnpauseSong()
        {
            m_bIsPlaying = true;
            // A finished fade-out paused the player, so resume it for the fade-in to be heard.
            if (MediaPlayer.State == MediaState.Paused)
            {
                MediaPlayer.Resume();
            }


        }


        #endregion

        #region MarketPlace Management Methods

        public static bool IsTrial()
        {
            return Guide.IsTrialMode;

        }

        /// <summary>
        /// controlIndex is turned into a PlayerIndex and matched against the signed-in gamers. If
        /// no gamer is on that controller, or the gamer is not on Live or lacks purchase
        /// privileges, an error screen is created and the Marketplace stays closed. The null check
        /// comes first, so the later property reads always have a gamer.
        /// </summary>
        public static void ShowPurchaseScreen(int controlIndex)
        {
            PlayerIndex ind = ControlManager.GetPlayerIndex(controlIndex);

            SignedInGamer s = null;
            foreach (SignedInGamer sig in Gamer.SignedInGamers)
            {
                if (sig.PlayerIndex == ind)
                {
                    s = sig;
                }
            }
            if (s == null || s.IsSignedInToLive == false || s.Privileges.AllowPurchaseContent == false)
            {
                new GenericErrScreen(controlIndex, "        The controller you are trying to use is not using\n"+
                    "     an account that can purchase XBox Indie Games.\n"+
                    "             Please use an XBox Live account\n"+
                    "              capable of purchasing content.");

                return;
            }

            Guide.ShowMarketplace(ind);

        }

        #endregion

    }
}
