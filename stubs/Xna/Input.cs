// Stand-in for XNA Game Studio 3.1's Microsoft.Xna.Framework.Input (keyboard and four connected pads),
// which can't be had here. Their state is what the current line of standard input presses (see Game.Run).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// Members here are numbered from zero in order, so casting a key to int gives a different
    /// number than in XNA, whose key values follow the Windows virtual-key codes (A is 65).
    /// </summary>
    public enum Keys
    {
        None, Back, Tab, Enter, Escape, Space, PageUp, PageDown, End, Home, Left, Up, Right, Down, Delete,
        D0, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt
    }

    public enum ButtonState { Released, Pressed }

    [Flags]
    public enum Buttons
    {
        DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, Start = 16, Back = 32, LeftStick = 64, RightStick = 128,
        LeftShoulder = 256, RightShoulder = 512, BigButton = 2048, A = 4096, B = 8192, X = 16384, Y = 32768
    }

    internal static class InputState
    {
        internal static HashSet<Keys> Keys = new HashSet<Keys>();
        internal static Buttons[] PadButtons = new Buttons[4];
        internal static float[,] PadAxes = new float[4, 4];
        // the strongest rumble of each pad since the screen was last printed
        internal static float[,] Vibration = new float[4, 2];

        private static readonly string[] AxisNames = { "LeftTrigger", "RightTrigger", "LeftStickX", "LeftStickY" };

        internal static void Release()
        {
            Keys.Clear();
            Array.Clear(PadButtons, 0, 4);
            Array.Clear(PadAxes, 0, PadAxes.Length);
        }

        // "Down", "Pad1.A", "Pad1.DPadUp", "Pad2.LeftTrigger=0.3"
        internal static bool Press(string token)
        {
            if (token.StartsWith("Pad", StringComparison.OrdinalIgnoreCase) && token.Length > 5 && token[4] == '.')
            {
                int pad = token[3] - '1';
                if (pad < 0 || pad > 3)
                    return false;
                string name = token.Substring(5);
                int eq = name.IndexOf('=');
                if (eq >= 0)
                {
                    int axis = Array.FindIndex(AxisNames, a => string.Equals(a, name.Substring(0, eq), StringComparison.OrdinalIgnoreCase));
                    float value;
                    if (axis < 0 || !float.TryParse(name.Substring(eq + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                        return false;
                    PadAxes[pad, axis] = MathHelper.Clamp(value, axis < 2 ? 0 : -1, 1);
                    return true;
                }
                Buttons button;
                if (!Enum.TryParse(name, true, out button))
                    return false;
                PadButtons[pad] |= button;
                return true;
            }
            Keys key;
            if (!Enum.TryParse(token, true, out key) || int.TryParse(token, out _))
                return false;
            Keys.Add(key);
            return true;
        }
    }

    public struct KeyboardState
    {
        private Keys[] m_down;
        internal KeyboardState(Keys[] down) { m_down = down; }
        public bool IsKeyDown(Keys key) { return m_down != null && Array.IndexOf(m_down, key) >= 0; }
        public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
    }

    public static class Keyboard
    {
        public static KeyboardState GetState() { return new KeyboardState(new List<Keys>(InputState.Keys).ToArray()); }
    }

    public struct GamePadButtons
    {
        private Buttons m_b;
        internal GamePadButtons(Buttons b) { m_b = b; }
        private ButtonState S(Buttons b) { return (m_b & b) != 0 ? ButtonState.Pressed : ButtonState.Released; }
        public ButtonState A { get { return S(Buttons.A); } }
        public ButtonState B { get { return S(Buttons.B); } }
        public ButtonState X { get { return S(Buttons.X); } }
        public ButtonState Y { get { return S(Buttons.Y); } }
        public ButtonState Start { get { return S(Buttons.Start); } }
    }

    public struct GamePadDPad
    {
        private Buttons m_b;
        internal GamePadDPad(Buttons b) { m_b = b; }
        private ButtonState S(Buttons b) { return (m_b & b) != 0 ? ButtonState.Pressed : ButtonState.Released; }
        public ButtonState Up { get { return S(Buttons.DPadUp); } }
        public ButtonState Down { get { return S(Buttons.DPadDown); } }
        public ButtonState Left { get { return S(Buttons.DPadLeft); } }
        public ButtonState Right { get { return S(Buttons.DPadRight); } }
    }

    public struct GamePadTriggers
    {
        public GamePadTriggers(float left, float right) : this() { Left = left; Right = right; }
        public float Left { get; private set; }
        public float Right { get; private set; }
    }

    public struct GamePadThumbSticks
    {
        public GamePadThumbSticks(Vector2 left) : this() { Left = left; }
        public Vector2 Left { get; private set; }
    }

    public struct GamePadState
    {
        private Buttons m_buttons;

        internal GamePadState(int pad) : this()
        {
            m_buttons = InputState.PadButtons[pad];
            // Every pad reports as connected in this stub, whereas XNA reports false for a pad
            // that is not plugged in.
            IsConnected = true;
            Triggers = new GamePadTriggers(InputState.PadAxes[pad, 0], InputState.PadAxes[pad, 1]);
            // Only the left stick exists here, and no dead zone is applied, whereas XNA's
            // GetState(PlayerIndex) runs both sticks through its default dead zone.
            ThumbSticks = new GamePadThumbSticks(new Vector2(InputState.PadAxes[pad, 2], InputState.PadAxes[pad, 3]));
        }

        public bool IsConnected { get; private set; }
        public GamePadButtons Buttons { get { return new GamePadButtons(m_buttons); } }
        public GamePadDPad DPad { get { return new GamePadDPad(m_buttons); } }
        public GamePadTriggers Triggers { get; private set; }
        public GamePadThumbSticks ThumbSticks { get; private set; }
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex player) { return new GamePadState((int)player); }

        /// <summary>
        /// Keeps the largest speed asked of each motor instead of setting it, so a later lower
        /// value does not replace it, and always returns true; XNA sets the motors to the given
        /// speeds.
        /// </summary>
        public static bool SetVibration(PlayerIndex player, float leftMotor, float rightMotor)
        {
            InputState.Vibration[(int)player, 0] = Math.Max(InputState.Vibration[(int)player, 0], leftMotor);
            InputState.Vibration[(int)player, 1] = Math.Max(InputState.Vibration[(int)player, 1], rightMotor);
            return true;
        }
    }
}

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One, Two, Three, Four }
}
