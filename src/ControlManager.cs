using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

/// <summary>
/// Polls the four controllers once a step. Every Pressed call means newly pressed in this step
/// on the controller at that index, so one press acts once; an index below 0 presses nothing.
/// </summary>
static class ControlManager
{
    // What a controller reports. Tests hand in their own reader here.
    public static Func<PlayerIndex, GamePadState> ReadController = KeyboardGamePad.GetState;

    static GamePadState[] m_current;
    static GamePadState[] m_previous;

    // The controller that joined, -1 until someone does.
    static int m_iActiveMenuIndex;

    public static int ActiveMenuIndex
    {
        get
        {
            return m_iActiveMenuIndex;
        }

        set
        {
            m_iActiveMenuIndex = value;
        }
    }

    public static void Initialize()
    {
        m_iActiveMenuIndex = -1;
        m_current = new GamePadState[4];
        m_previous = new GamePadState[4];
    }

    public static void UpdateInput(GameTime gameTime)
    {
        for (int i = 0; i < 4; i++)
        {
            m_previous[i] = m_current[i];
            m_current[i] = ReadController((PlayerIndex)i);
        }
    }

    /// <summary>
    /// The first controller that newly pressed A or Start, else -1. It only reads this step's
    /// states, so two calls in one step agree.
    /// </summary>
    public static int DetectInput()
    {
        for (int i = 0; i < 4; i++)
        {
            if (PressedActivate(i) || PressedStart(i))
            {
                return i;
            }
        }

        return -1;
    }

    public static PlayerIndex GetPlayerIndex(int index)
    {
        return (PlayerIndex)index;
    }

    public static bool PressedButton(int index, Buttons button)
    {
        if (index < 0 || index > 3)
        {
            return false;
        }

        return m_current[index].IsButtonDown(button) && !m_previous[index].IsButtonDown(button);
    }

    public static bool PressedUp(int index)
    {
        return PressedButton(index, Buttons.DPadUp) || PressedButton(index, Buttons.LeftThumbstickUp);
    }

    public static bool PressedDown(int index)
    {
        return PressedButton(index, Buttons.DPadDown) || PressedButton(index, Buttons.LeftThumbstickDown);
    }

    public static bool PressedLeft(int index)
    {
        return PressedButton(index, Buttons.DPadLeft) || PressedButton(index, Buttons.LeftThumbstickLeft);
    }

    public static bool PressedRight(int index)
    {
        return PressedButton(index, Buttons.DPadRight) || PressedButton(index, Buttons.LeftThumbstickRight);
    }

    public static bool PressedActivate(int index)
    {
        return PressedButton(index, Buttons.A);
    }

    public static bool PressedStart(int index)
    {
        return PressedButton(index, Buttons.Start);
    }

    public static bool PressedBackButton(int index)
    {
        return PressedButton(index, Buttons.Back);
    }

    public static bool PressedLeftTrigger(int index)
    {
        return PressedButton(index, Buttons.LeftTrigger);
    }

    public static bool PressedRightTrigger(int index)
    {
        return PressedButton(index, Buttons.RightTrigger);
    }
}
