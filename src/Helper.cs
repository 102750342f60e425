/*
 * Static math and text helpers. Heading conversions use direction = (sin, cos) in X and Z, so
 * angle 0 points along +Z and halfPi along +X. WrapText inserts line breaks so a string fits a
 * pixel width for a given font.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Fields
{
    class Helper
    {
        public const float pi = (float)Math.PI;
        public const float halfPi = (float)Math.PI / 2;

        public static float Dir2Rot(Vector3 dir)
        {
            float rot = (float)Math.Atan2(dir.X, dir.Z);
            // Atan2 returns NaN only for NaN input, and such directions map to heading 0.
            if (float.IsNaN(rot)) return 0;

            return rot;
        }

        public static float Dir2RotY(Vector3 dir)
        {
            Vector2 d = new Vector2(dir.X, dir.Z);
            // Pitch comes from Y against the horizontal length and is negated, so (0, 1, 0) gives
            // -halfPi.
            return -(float)Math.Atan2(dir.Y, d.Length());
        }

        public static float Dir2Rot(Vector2 dir)
        {
            return (float)Math.Atan2(dir.X, dir.Y);
        }
        
        public static Vector3 Rot2Dir3(float rot)
        {
            return new Vector3((float)Math.Sin(rot), 0,
                               (float)Math.Cos(rot));
        }

        public static Vector2 Rot2Dir2(float rot)
        {
            return new Vector2((float)Math.Sin(rot),
                               (float)Math.Cos(rot));
        }
        
        public static Vector3 Rot2Dir(float hRot, float vRot)
        {
            // hRot is shifted by 1.6 and vRot is passed as roll before Vector3.Left is rotated.
            Quaternion quat = Quaternion.CreateFromYawPitchRoll(hRot + 1.6f, 
                                                          0, vRot);

            return Vector3.Transform(Vector3.Left, quat);
        }

        public static string WrapText(string text, SpriteFont font, float maxWidth)
        {
            string newString = "";
            int i;
            // -1 while the line has no space left to break at.
            int lastSpace = -1;
            for (i = 0; i < text.Length; i++)
            {
                newString = newString + text[i];
                if (text[i] == ' ') lastSpace = newString.Length - 1;
                // When the text exceeds maxWidth, the most recent space becomes a line break. With
                // no space since the last break, the line is left to overflow. For example, "ab
                // cd" that gets too wide at "ab c" becomes "ab", a break, then "c".
                if (font.MeasureString(newString).X > maxWidth && lastSpace >= 0)
                {
                    newString = newString.Remove(lastSpace, 1);
                    newString = newString.Insert(lastSpace, "\r\n");
                    lastSpace = -1;
                }
            }
            return newString;
        }

    }
}
