/*
 * Plain value structs hold one snapshot of gamepad state, with no logic of their own: buttons and
 * direction pad as ButtonState, both thumbsticks as Vector2, and both triggers as floats.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Fields
{
    public struct CustomGamePadButtons
    {
        public ButtonState A;
        public ButtonState B;
        public ButtonState X;
        public ButtonState Y;
        public ButtonState Back;
        public ButtonState Start;
        public ButtonState LeftShoulder;
        public ButtonState RightShoulder;
    }

    public struct CustomGamePadDPad
    {
        public ButtonState Left;
        public ButtonState Right;
        public ButtonState Up;
        public ButtonState Down;
    }

    public struct CustomGamePadThumbSticks
    {
        public Vector2 Left;
        public Vector2 Right;
    }

    public struct CustomGamePadTriggers
    {
        public float Left;
        public float Right;
    }

}
