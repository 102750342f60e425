/*
 * Simulates a three-sphere rag doll for an actor: a root Part between a leg Part below it and a
 * torso Part above it. While Relax is false the spheres just follow the actor's position.
 * Collision with a positive force sets a part moving and switches Relax on. Each relaxed Update
 * applies gravity and ground contact per part and moves the parts along their velocity. It then
 * spreads the limbs, holds them at their set distance from the root, blends the result back into
 * each part's velocity, bends the thigh and torso bones to match, and moves the actor to the root.
 * AtRest stops the simulation once every part has slowed below 30.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using SkinnedModel;
using Fields.Actors;
#endregion

namespace Fields
{
    public class RagDoll
    {
        private FieldsGame Game;
        private Actor Actor;

        /// <summary>
        /// When true the parts are simulated; when false they are pinned to the actor on every
        /// Update.
        /// </summary>
        public bool Relax;
        /// <summary>
        /// Set once all three parts are below 30 while relaxed. Update then returns at once until
        /// Relax is cleared or Collision hits again.
        /// </summary>
        public bool AtRest;
        public Part[] Parts = new Part[3];

        float scale;
        float timer;

        public RagDoll(Actor actor, FieldsGame game, float scale)
        {
            this.Actor = actor;
            this.Game = game;
            this.scale = scale;

            CreateParts();
        }

        private void CreateParts()
        {
            for (int i = 0; i < 3; i++)
            {
                Parts[i] = new Part();
            }

            float radius = 16;
            float height = 37;

            // With scale 1 the root sits 53 above the actor origin, the legs at 16 and the torso
            // at 90. Both limbs end up 37 from the root, the Length that later constraints keep.
            Parts[0].Initialize(new Vector3(0,(radius + height) * scale,0),radius * scale);
            Parts[1].Initialize(new Vector3(0,radius * scale,0),radius * scale);
            Parts[1].Length = Vector3.Distance(Parts[1].RelPosition, Parts[0].RelPosition);
            Parts[1].BoneNames.Add("man:Lthigh");
            Parts[1].BoneNames.Add("man:Rthigh");
            Parts[2].Initialize(new Vector3(0,(radius + height*2) * scale,0),radius*scale);
            Parts[2].Length = Vector3.Distance(Parts[2].RelPosition, Parts[0].RelPosition);
            Parts[2].BoneNames.Add("man:torso");
        }

        /// <summary>
        /// Puts every part back at its rest offset from the actor with no motion, and switches the
        /// simulation off.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < 3; i++)
            {
                Parts[i].Magnitude = 0;
                Parts[i].ForceDirection = Vector3.Zero;
                Parts[i].Movement = Vector3.Zero;
                Parts[i].PosAdjust = Vector3.Zero;
                Parts[i].Position = Actor.position + Parts[i].RelPosition;
                Parts[i].WantedPosition = Parts[i].Position;
                Parts[i].Grounded = false;
            }
            Relax = false;
            AtRest = false;
        }

        public void Update(float dt)
        {
            if (!Relax)
            {
                AtRest = false;
            }

            if (AtRest) return;

            if (!Relax)
            {
                float reduceHeight;
                // Ducking and rolling squash the offsets; with scale 1 the root drops from 53 to
                // about 31.2.
                if (Actor.CurrentAction == "duck" || Actor.CurrentAction == "roll")
                {
                    reduceHeight = 1.7f;
                } else 
                {
                    reduceHeight = 1f;
                }

                for (int i = 0; i < 3; i++)
                {
                    Parts[i].Position = Actor.position + Parts[i].RelPosition / reduceHeight;
                }
                
                return;
            }

            // A zero step stops here because the velocity blend below divides by dt.
            if (dt == 0) return;

            Part root = Parts[0];

            for (int i = 0; i < 3; i++)
            {
                Part p = Parts[i];
                // Gravity, scaled by the frame time.
                p.AddForce(Vector3.Down, dt/4);
                
                // Work out how much the body elevation influences radius 
                float influence = (float)Math.Abs(Math.Sin(p.RotationX)) + (float)Math.Abs(Math.Sin(p.RotationZ));
                // An upright part (both rotations 0) gets 0, while a part tipped fully onto its
                // side gets 1.
                if (influence > 1) influence = 1;

                // The effective radius is influenced by body positioning
                // this allows us to bring 'pieces' closer to the ground when they fall flat
                float effectiveRadius = p.Radius - p.Radius * ((float)Math.Pow(0.9, dt/16) * influence);

                // At dt 16 and influence 1 the effective radius is 0.1 × Radius, so a flat part
                // lies almost on the ground; at influence 0 the part keeps its full radius.
                Vector3 groundPos = p.Position;
                groundPos.Y -= effectiveRadius;

                if (Game.terrain.IsUnderFine(groundPos))
                {
                    p.Grounded = true;
                    
                    // Determine how close the part is to the terrain
                    float depth = Game.terrain.GetFineHeight(p.Position) + effectiveRadius - p.Position.Y;

                    // IsUnderFine means the sphere bottom is below ground, so depth is how deep the
                    // part sits. Up to 10 units it is lifted out and bounced. Any deeper and it
                    // stays put and loses its speed.
                    if (depth < 10)
                    {
                        // Bring the part closer to the terrain elevation
                        p.PosAdjust = new Vector3(0, depth, 0);
                        // PosAdjust is kept so that the velocity blend later can leave this lift
                        // out of the measured movement.
                        p.Position += p.PosAdjust;

                        // Add upward impulse
                        p.AddForce(Vector3.Up, -p.ForceDirection.Y * p.Magnitude);
                    }
                    else
                    {
                        p.Magnitude = 0;
                    }
                }

                // If part is close to the ground, or already in contact, apply upward impulse on other parts
                float heightAboveGround = groundPos.Y - Game.terrain.GetFineHeight(groundPos);
                if (heightAboveGround < 1 || p.Grounded)
                {
                    // Grounded is cleared after use, so it only marks contact for the current
                    // step.
                    p.Grounded = false;

                    for (int k = 0; k < 3; k++)
                    {
                        if (k != i)
                        {
                            Vector3 between = Parts[k].Position - p.Position;
                            if (between != Vector3.Zero) between.Normalize();

                            // above is positive when the other part is higher, and falling is
                            // positive when it moves down. A higher, falling part is pushed up by
                            // a fifth of its speed times both factors, while a lower or rising one
                            // gets a negative amount.
                            float above = -Vector3.Dot(-between, Vector3.Up);
                            float falling = -Vector3.Dot(Parts[k].ForceDirection, Vector3.Up);

                            float impulse = Parts[k].Magnitude * above * falling;                             

                            Parts[k].AddForce(Vector3.Up, impulse * 0.2f);

                        }
                    }

                    // Reduce overall elevation 
                    p.Magnitude *= (float)(Math.Pow(0.8,dt/16));

                    // At dt 16 the damping above keeps 80 percent of the speed; whatever is left
                    // under 30 snaps to zero.
                    if (p.Magnitude < 30)
                        p.Magnitude = 0;
                }
                
            }

            for (int i = 0; i < 3; i++)
            {
                Part p = Parts[i];
                // Speed is applied as distance per 500 dt units.
                p.WantedPosition = p.Position + p.ForceDirection * p.Magnitude * (dt/500f);

                if (float.IsNaN(p.WantedPosition.X))
                {
                    // A NaN abandons the rest of the step, leaving the parts partly updated; the
                    // other NaN checks below do the same.
                    return;
                }
                    
            }

            // Work out unit vector between root and end parts
            Vector3 u1 = Parts[1].Position - root.Position;
            Vector3 u2 = Parts[2].Position - root.Position;
            if (u1 != Vector3.Zero) u1.Normalize();
            if (u2 != Vector3.Zero) u2.Normalize();

            // Stop the rag doll becoming 'straight'
            float limbDot = Vector3.Dot(u1,u2);
            // Unless the limbs already point almost opposite ways (a dot of -0.9 or less, about
            // 154 degrees apart), legs and torso are each moved dt/2 further from the other.
            if (limbDot > -0.9)
            {
                Vector3 push = Parts[2].WantedPosition - Parts[1].WantedPosition;
                if (push != Vector3.Zero) push.Normalize();

                for (int i = 1; i < 3; i++)
                {
                    Part p = Parts[i];
                    p.WantedPosition -= push * (dt/2);
                    
                    if (float.IsNaN(p.WantedPosition.X))
                    {
                        return;
                    }
                    
                    push = -push;
                }
            }

            // Ensure parts maintain a healthy distance from the root
            // The correction is applied half to the root, half to other parts
            Vector3 rootShift = Vector3.Zero;
            for (int i = 1; i < 3; i++)
            {
                Part p = Parts[i];
                Vector3 between = p.WantedPosition - root.WantedPosition;
                // Half of each limb's stretch past its Length. A torso 47 from the root with
                // Length 37 gives 5, so if the legs are exactly at length, the root moves 2.5
                // toward the torso.
                float change = (between.Length() - p.Length) / 2;

                if (between != Vector3.Zero) between.Normalize();
                
                rootShift += between * change;
            }

            root.WantedPosition += rootShift/2;

            if (float.IsNaN(root.WantedPosition.X))
            {
                return;
            }

            for (int i = 1; i < 3; i++)
            {
                Part p = Parts[i];

                Vector3 between = p.WantedPosition - root.WantedPosition;
                if (between != Vector3.Zero) between.Normalize();

                // Children are re-pinned Length away from where the root is moving to.
                p.WantedPosition = root.WantedPosition + between * p.Length;

                if (float.IsNaN(p.WantedPosition.X))
                {
                    return;
                }
            }

            // Interpolate force vector and magnitude
            for (int i = 0; i < 3; i++)
            {
                Part p = Parts[i];
                // Movement leaves out PosAdjust, so lifting a part out of the ground does not
                // count as velocity.
                p.Movement = p.WantedPosition - p.Position - p.PosAdjust;

                if (float.IsNaN(p.Movement.X))
                {
                    return;
                }

                Vector3 velocity = p.ForceDirection * p.Magnitude;
                // Converts movement to a velocity: 1 unit in a step of 20 gives 50.
                Vector3 measuredVelocity = p.Movement * 50 * (20 / dt);
                // At dt 30 the new velocity is 15 percent measured and 85 percent old.
                float lerpVal = 0.15f * (dt/30);
                Vector3 forceDir = Vector3.Lerp(velocity, measuredVelocity, lerpVal);
                float forceLength = forceDir.Length();
                if (float.IsNaN(forceLength))
                {
                    return;
                }

                if (forceDir != Vector3.Zero) forceDir.Normalize();
                p.ForceDirection = forceDir;
                if (float.IsNaN(p.ForceDirection.X))
                {
                    return;
                }

                p.Magnitude = forceLength;
                p.Position = p.WantedPosition;                
            }

            // Move limbs to suit position
            for (int i = 1; i < 3; i++)
            {
                Part p = Parts[i];
                // Forward and right on the ground plane, from the actor's yaw.
                Vector3 forward = new Vector3((float)Math.Sin(Actor.rotationY), 0, (float)Math.Cos(Actor.rotationY));
                float rightRotation = Actor.rotationY + Helper.halfPi;
                Vector3 right = new Vector3((float)Math.Sin(rightRotation), 0, (float)Math.Cos(rightRotation));
                Vector3 between = p.Position - root.Position;
                
                Vector3 flat = between;
                flat.Y = 0;

                // Gives the limb's tilt from vertical. A leg above the root or a torso below it is
                // shifted by pi to turn it over.
                float rotX = (float)Math.Atan(flat.Length() / between.Y);
                if (between.Y > 0 && i == 1) rotX = -Helper.pi + rotX;
                else if (between.Y < 0 && i == 2) rotX += Helper.pi;

                if (flat != Vector3.Zero) flat.Normalize();
                if (forward != Vector3.Zero) forward.Normalize();
                if (right != Vector3.Zero) right.Normalize();

                // The tilt is split between X and Z rotations by how the limb's horizontal
                // direction lines up with the actor's right and forward.
                float zDot = -Vector3.Dot(forward,flat);
                float xDot = -Vector3.Dot(right,flat);

                p.RotationX = rotX * xDot;
                p.RotationZ = rotX * zDot; 

                Matrix manipulation = Matrix.CreateRotationX(p.RotationX) * Matrix.CreateRotationZ(p.RotationZ);
                
                foreach (string bone in p.BoneNames)
                {
                    // A manipulator is added for every named bone on each relaxed step.
                    Actor.animationPlayer.BoneManipulators.Add(new SkinnedModel.AnimationPlayer.BoneManipulator(bone,manipulation));
                }
            }
            if (Parts[0].Magnitude == float.NaN)
            {
                return;
            }
            // The root copies the leg rotations, which set its effective radius on the next step.
            Parts[0].RotationX = Parts[1].RotationX;
            Parts[0].RotationZ = Parts[1].RotationZ;

            // Places the actor origin the root's rest height below the root sphere.
            Actor.position = root.Position;
            Actor.position.Y -= root.RelPosition.Y;

            int count = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Parts[i].Magnitude < 30)
                {
                    count++;
                }
            }
            if (count == 3)
            {
                AtRest = true;
            }

        }

        /// <summary>
        /// Builds a rotation whose first row is an axis perpendicular to up and to p1 − p2; the
        /// other two rows complete the frame using up.
        /// </summary>
        private Matrix RotateToFace(Vector3 p1, Vector3 p2, Vector3 up)
        {
            Vector3 toTarg = p1 - p2;
            Vector3 vX  = Vector3.Cross(up, toTarg); Vector3.Normalize(ref vX, out vX);
            Vector3 vY  = Vector3.Cross(vX, up); Vector3.Normalize(ref vY, out vY);
            Vector3 vZ  = Vector3.Cross(vY, vX); 

            return new Matrix(vX.X, vX.Y, vX.Z, 0,
                              vZ.X, vZ.Y, vZ.Z, 0,
                              vY.X, vY.Y, vY.Z, 0,
                              0   , 0   , 0   , 1);
        }

        /// <summary>
        /// Tests the parts in order and handles only the first whose sphere contains pos, returning
        /// true. A positive force gives that part dir and force as its motion and starts the
        /// simulation, while zero or negative force only reports the hit.
        /// </summary>
        public bool Collision(Vector3 pos, Vector3 dir, float force)
        {
            for (int i = 0; i < 3; i++)
            {
                if ((Parts[i].Position - pos).Length() < Parts[i].Radius)
                {
                    if (force > 0)
                    {
                        Parts[i].ForceDirection = dir;
                        Parts[i].Magnitude = force;
                        Relax = true;
                        AtRest = false;
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
