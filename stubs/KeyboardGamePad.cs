// Stand-in for controller 0's gamepad on machines that have none: while no pad is connected
// there, the keyboard is read as that pad. Arrows = D-pad, A/B/X/Y = the same buttons,
// Enter = Start, Backspace = Back, Q/E = left/right shoulder, PageUp/PageDown = left/right trigger.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

/// <summary>
/// Reads one controller the way ControlManager expects, with the keyboard standing in for pad 0.
/// </summary>
static class KeyboardGamePad
{
    static readonly Keys[] m_keys = { Keys.Up, Keys.Down, Keys.Left, Keys.Right, Keys.A, Keys.B, Keys.X, Keys.Y, Keys.Enter, Keys.Back, Keys.Q, Keys.E };
    static readonly Buttons[] m_buttons = { Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight, Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Start, Buttons.Back, Buttons.LeftShoulder, Buttons.RightShoulder };

    public static GamePadState GetState(PlayerIndex index)
    {
        GamePadState pad = GamePad.GetState(index);
        if (index != PlayerIndex.One || pad.IsConnected)
        {
            return pad;
        }

        KeyboardState keys = Keyboard.GetState();
        List<Buttons> down = new List<Buttons>();
        for (int i = 0; i < m_keys.Length; i++)
        {
            if (keys.IsKeyDown(m_keys[i]))
            {
                down.Add(m_buttons[i]);
            }
        }

        return new GamePadState(Vector2.Zero, Vector2.Zero, keys.IsKeyDown(Keys.PageUp) ? 1 : 0, keys.IsKeyDown(Keys.PageDown) ? 1 : 0, down.ToArray());
    }
}
