using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#if XBOX
using Microsoft.Xna.Framework.GamerServices;
#endif


namespace Fields.Menus
{
    public class SelectorControl
    {
        protected FieldsGame game;
        GamePadState[] current;
        GamePadState[] previous;

        public SelectorControl(FieldsGame game)
        {
            this.game = game;
            current = new GamePadState[4];
            previous = new GamePadState[4];
            UpdateControls();
        }

        protected void UpdateControls()
        {
            for (int i = 0; i < 4; i++)
            {
                previous[i] = current[i];
                current[i] = GamePad.GetState((PlayerIndex)i);
            }
        }

        
        protected int WhoJustPressed(Buttons button)
        {
            int who = -1;
            for (int i = 0; i < 4; i++)
            {
                if (current[i].IsButtonDown(button) && !previous[i].IsButtonDown(button))
                    who = i;
            }
            return who;
        }

        protected bool JustPressed(Buttons button)
        {
            return (WhoJustPressed(button) != -1);            
        }

        protected bool IsPressedUp()
        {
            for (int i = 0; i < 4; i++)
            {
                //pressed up on left or right stick
                if (current[i].ThumbSticks.Left.Y > 0.5f)
                    return true;
                if (current[i].ThumbSticks.Right.Y > 0.5f)
                    return true;

                //pressed up on dpad
                if (current[i].IsButtonDown(Buttons.DPadUp))
                    return true;
            }
            return false;
        }

        protected bool IsPressedDown()
        {
            for (int i = 0; i < 4; i++)
            {
                //pressed down on left or right stick
                if (current[i].ThumbSticks.Left.Y < -0.5f)
                    return true;
                if (current[i].ThumbSticks.Right.Y < -0.5f)
                    return true;

                //pressed down on dpad
                if (current[i].IsButtonDown(Buttons.DPadDown))
                    return true;
            }
            return false;
        }

        protected bool JustPressedUp()
        {
            for (int i = 0; i < 4; i++)
            {
                //pressed up on left or right stick
                if (JustPressedDirection(current[i].ThumbSticks.Left.Y, previous[i].ThumbSticks.Left.Y, 1))
                    return true;
                if (JustPressedDirection(current[i].ThumbSticks.Right.Y, previous[i].ThumbSticks.Right.Y, 1))
                    return true;

                //pressed up on dpad
                if (JustPressed(Buttons.DPadUp))
                    return true;
            }
            return false;
        }

        protected bool JustPressedDown()
        {
            for (int i = 0; i < 4; i++)
            {
                //pressed down on left or right stick
                if (JustPressedDirection(current[i].ThumbSticks.Left.Y, previous[i].ThumbSticks.Left.Y, -1))
                    return true;
                if (JustPressedDirection(current[i].ThumbSticks.Right.Y, previous[i].ThumbSticks.Right.Y, -1))
                    return true;

                //pressed down on dpad
                if (JustPressed(Buttons.DPadDown))
                    return true;
            }
            return false;
        }

        protected bool JustPressedLeft()
        {
            for (int i = 0; i < 4; i++)
            {
                //pressed left on left or right stick
                if (JustPressedDirection(current[i].ThumbSticks.Left.X, previous[i].ThumbSticks.Left.X, -1))
                    return true;
                if (JustPressedDirection(current[i].ThumbSticks.Right.X, previous[i].ThumbSticks.Right.X, -1))
                    return true;

                //pressed left on dpad
                if (JustPressed(Buttons.DPadLeft))
                    return true;
            }
            return false;
        }

        protected bool JustPressedRight()
        {
            for (int i = 0; i < 4; i++)
            {
                //pressed right on left or right stick
                if (JustPressedDirection(current[i].ThumbSticks.Left.X, previous[i].ThumbSticks.Left.X, 1))
                    return true;
                if (JustPressedDirection(current[i].ThumbSticks.Right.X, previous[i].ThumbSticks.Right.X, 1))
                    return true;

                //pressed right on dpad
                if (JustPressed(Buttons.DPadRight))
                    return true;
            }
            return false;
        }

        protected bool JustPressedDirection(float newValue, float oldValue, int dir)
        {
            if (oldValue * dir < 0.5f && newValue*dir > 0.5f)
                return true;
            return false;
        }
    }
}
