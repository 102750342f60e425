// Stand-in for XNA 3.1: game pads, set by the pad script's commands instead of hardware.
using System;
using System.Globalization;

namespace Microsoft.Xna.Framework.Input
{
    [Flags]
    public enum Buttons
    {
        DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, Start = 16, Back = 32,
        LeftShoulder = 256, RightShoulder = 512, A = 4096, B = 8192, X = 16384, Y = 32768
    }

    public enum ButtonState { Released, Pressed }

    public struct GamePadButtons
    {
        Buttons down;
        internal GamePadButtons(Buttons down) { this.down = down; }
        ButtonState Get(Buttons b) { return (down & b) != 0 ? ButtonState.Pressed : ButtonState.Released; }
        public ButtonState A { get { return Get(Buttons.A); } }
        public ButtonState B { get { return Get(Buttons.B); } }
        public ButtonState Back { get { return Get(Buttons.Back); } }
        public ButtonState Start { get { return Get(Buttons.Start); } }
        public ButtonState RightShoulder { get { return Get(Buttons.RightShoulder); } }
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left { get; internal set; }
        public Vector2 Right { get; internal set; }
    }

    public struct GamePadTriggers
    {
        public float Left { get; internal set; }
        public float Right { get; internal set; }
    }

    // The default value is a disconnected pad with nothing pressed.
    public struct GamePadState
    {
        internal Buttons down;
        internal GamePadThumbSticks sticks;
        internal GamePadTriggers triggers;
        public bool IsConnected { get; internal set; }
        public GamePadButtons Buttons { get { return new GamePadButtons(down); } }
        public GamePadThumbSticks ThumbSticks { get { return sticks; } }
        public GamePadTriggers Triggers { get { return triggers; } }
        public bool IsButtonDown(Buttons button) { return (down & button) == button; }
    }

    public static class GamePad
    {
        static GamePadState[] pads = new GamePadState[4];

        public static GamePadState GetState(PlayerIndex index) { return pads[(int)index]; }
        /// <summary>
        /// No vibration is stored; the result only reports whether the pad counts as connected.
        /// </summary>
        public static bool SetVibration(PlayerIndex index, float left, float right) { return pads[(int)index].IsConnected; }

        internal static void Reset()
        {
            pads = new GamePadState[4];
            // Pad One always starts connected, and the other pads start disconnected until a
            // script command names them.
            pads[0].IsConnected = true;
        }

        // One pad-script command; runFrames runs that many frames. False when not understood.
        internal static bool Command(string[] w, Action<int> runFrames)
        {
            string cmd = w[0];
            int frames, pad = 0;
            float x, y;
            Buttons b;
            if (cmd == "wait")
            {
                if (w.Length != 2 || !int.TryParse(w[1], out frames))
                    return false;
                runFrames(frames);
                return true;
            }
            int args = cmd == "press" || cmd == "hold" || cmd == "release" ? 1 : 2;
            if (w.Length < args + 1 || w.Length > args + 2 || (w.Length == args + 2 && !(int.TryParse(w[args + 1], out pad) && pad >= 0 && pad < 4)))
                return false;
            if (args == 1)
            {
                if (!Enum.TryParse(w[1], out b) || !Enum.IsDefined(b))
                    return false;
                pads[pad].IsConnected = true;
                if (cmd == "release")
                    pads[pad].down &= ~b;
                else
                    pads[pad].down |= b;
                if (cmd == "press")
                {
                    runFrames(1);
                    pads[pad].down &= ~b;
                }
                return true;
            }
            if (!float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                return false;
            if (cmd == "trigger" && w[1] == "left")
                pads[pad].triggers.Left = y;
            else if (cmd == "trigger" && w[1] == "right")
                pads[pad].triggers.Right = y;
            else if ((cmd == "stick" || cmd == "rstick") && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x))
            {
                if (cmd == "stick")
                    pads[pad].sticks.Left = new Vector2(x, y);
                else
                    pads[pad].sticks.Right = new Vector2(x, y);
            }
            else
                return false;
            pads[pad].IsConnected = true;
            return true;
        }
    }
}
