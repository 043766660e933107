// Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in, trial state and
// marketplace). MonoGame does not have it and the LIVE service cannot be reached here, so this
// answers as an unpaid machine that nobody is signed in to: the game stays in trial.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The component Game1 registers for Guide and Gamer; here it has nothing to pump.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    /// <summary>
    /// The system overlay. It never opens here, and nothing is ever bought.
    /// </summary>
    public static class Guide
    {
        static bool m_bIsTrialMode = true;

        public static bool IsVisible
        {
            get
            {
                return false;
            }
        }

        // Only a test's own call sets this; nothing in the game does.
        public static bool IsTrialMode
        {
            get
            {
                return m_bIsTrialMode;
            }

            set
            {
                m_bIsTrialMode = value;
            }
        }

        /// <summary>
        /// There is no marketplace to open, so the game stays in trial.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }

    /// <summary>
    /// Nobody is signed in here; only a test adds a gamer.
    /// </summary>
    public class Gamer
    {
        public static readonly List<SignedInGamer> SignedInGamers = new List<SignedInGamer>();
    }

    public class SignedInGamer : Gamer
    {
        public SignedInGamer(PlayerIndex playerIndex, bool isSignedInToLive, bool allowPurchaseContent)
        {
            PlayerIndex = playerIndex;
            IsSignedInToLive = isSignedInToLive;
            Privileges = new GamerPrivileges(allowPurchaseContent);
        }

        public PlayerIndex PlayerIndex { get; private set; }

        public bool IsSignedInToLive { get; private set; }

        public GamerPrivileges Privileges { get; private set; }
    }

    public class GamerPrivileges
    {
        public GamerPrivileges(bool allowPurchaseContent)
        {
            AllowPurchaseContent = allowPurchaseContent;
        }

        public bool AllowPurchaseContent { get; private set; }
    }
}
