using PumpkinBuilder;

namespace Screens
{
    /// <summary>
    /// Base of every screen. A new screen puts itself on top of Game1's stack; the three flags
    /// say whether the screen beneath it still updates, draws and gets input.
    /// </summary>
    public abstract class Screen
    {
        bool m_bUpdateParent;
        bool m_bDrawParent;
        bool m_bHandleInputParent;

        public Screen(bool updateParent, bool drawParent, bool handleInputParent)
        {
            m_bUpdateParent = updateParent;
            m_bDrawParent = drawParent;
            m_bHandleInputParent = handleInputParent;

            Game1.PushScreen(this);
        }

        public bool UpdateParent
        {
            get
            {
                return m_bUpdateParent;
            }
        }

        public bool DrawParent
        {
            get
            {
                return m_bDrawParent;
            }
        }

        public bool HandleInputParent
        {
            get
            {
                return m_bHandleInputParent;
            }
        }

        public abstract void Update(TimeTracker gameTime);

        public abstract void Draw(TimeTracker gameTime);

        public abstract void HandleInput(TimeTracker gameTime);

        /// <summary>
        /// Called when the screen above is popped, with the string it handed to PopScreen.
        /// </summary>
        public virtual void OnRegainFocus(string s)
        {
        }
    }
}
