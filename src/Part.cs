/*
 * A ragdoll body part. It holds positions and an accumulated force, stored as a unit direction
 * plus a magnitude that AddForce combines as vectors.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Fields
{
    public class Part
    {
        public Vector3 RelPosition;
        public Vector3 Position;
        public Vector3 WantedPosition;
        public float Radius;
        public Vector3 ForceDirection;
        /// <summary>
        /// Actor.Update sums this value over the first three parts and lets the actor get up once
        /// the total falls below 20.
        /// </summary>
        public float Magnitude;
        public Vector3 Movement;
        public List<string> BoneNames;
        public float Length;
        public bool Grounded;
        public Vector3 PosAdjust;
        public float RotationX;
        public float RotationZ;

        /// <summary>
        /// Clears the force direction but leaves Magnitude unchanged.
        /// </summary>
        public void Initialize(Vector3 relPosition, float radius)
        {
            ForceDirection = new Vector3(0, 0, 0);
            RelPosition = relPosition;
            Radius = radius;
            BoneNames = new List<string>();
        }

        /// <summary>
        /// Adds the new push to the existing force as vectors. For example, (1, 0, 0) × 3 plus (0,
        /// 1, 0) × 4 gives a magnitude of 5 and a direction of (0.6, 0.8, 0). A zero total is not
        /// normalized, since normalizing a zero vector yields NaN.
        /// </summary>
        public void AddForce(Vector3 direction, float magnitude)
        {
            Vector3 total = ForceDirection * Magnitude;
            total += direction * magnitude;
            Magnitude = total.Length();
            if (total != Vector3.Zero)
            {
                total.Normalize();
            }
            ForceDirection = total;
        }

        public Part()
        {
        }
    }
}
