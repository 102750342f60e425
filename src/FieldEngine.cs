/*
 * Holds at most one temporal, speed and immune field plus lists of shield cubes and portal fields,
 * updates and draws them, and answers time and shield-hit queries for other objects. Update scales
 * dt by GlobalSpeed and stores it in elapsedTime, and every elapsed-time query reads that stored
 * value. So those queries reflect the most recent Update. Inside the temporal field time runs at
 * 7% and inside the speed field it doubles for GetNinjaElapsedTime. Single fields are removed by
 * ClearDead once Dead, while shields and portals are pruned inside Update.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Fields.Fields;
#endregion

namespace Fields {
    public class FieldEngine {

        #region Declarations

        /// <summary>
        /// Each single field has one slot, so creating a new one replaces whatever was there.
        /// </summary>
        TemporalField temporalField;
        SpeedField speedField;
        ImmuneField immuneField;

        List<ShieldCube> shieldCubes = new List<ShieldCube>();
        List<PortalField> portalFields = new List<PortalField>();

        FieldsGame game;
        float elapsedTime;
        /// <summary>
        /// A value of 0.5 halves every elapsed time returned here; portal fields get unscaled dt
        /// and ignore it.
        /// </summary>
        public float GlobalSpeed = 1f;

        #endregion

        #region Initialization

        public FieldEngine(FieldsGame g)
        {
            this.game = g;
        }

        /// <summary>
        /// A field that is dying but not yet Dead stays in its slot and keeps updating and drawing.
        /// </summary>
        public void ClearDead()
        {
            if (this.temporalField != null && this.temporalField.Dead)
            {
                this.temporalField = null;
            }

            if (speedField != null && speedField.Dead)
            {
                speedField = null;
            }

            if (immuneField != null && immuneField.Dead)
            {
                immuneField = null;
            }
        }

        public void Restart()
        {
            temporalField = null;
            speedField = null;
            immuneField = null;

            shieldCubes.Clear();
            portalFields.Clear();
        }


        #endregion

        #region Update / Draw

        public void Update(float dt)
        {
            elapsedTime = dt * GlobalSpeed;
            if (temporalField != null)
            {
                temporalField.Update(elapsedTime);
            }
            if (speedField != null)
            {
                speedField.Update(elapsedTime);
            }
            if (immuneField != null)
            {
                immuneField.Update(elapsedTime);
            }

            // Walking backwards keeps Remove from shifting unvisited items. Each cube gets the
            // time at its own center, so a cube inside the temporal field runs at 7%.
            for (int shield = shieldCubes.Count - 1; shield >= 0; shield--)
            {
                shieldCubes[shield].Update(GetElapsedTime(ref shieldCubes[shield].Center));

                if (shieldCubes[shield].Dead)
                {
                    shieldCubes.Remove(shieldCubes[shield]);
                }
            }

            for (int pField = portalFields.Count - 1; pField >= 0; pField--)
            {                
                // Portals get raw dt, unaffected by GlobalSpeed and the temporal field.
                portalFields[pField].Update(dt);

                if (portalFields[pField].Dead)
                {
                    portalFields.Remove(portalFields[pField]);
                }
            }
        }

        /// <summary>
        /// Shields and portals draw before the single fields.
        /// </summary>
        public void Draw()
        {
            for (int shield = shieldCubes.Count - 1; shield >= 0; shield--)
            {
                shieldCubes[shield].Draw();
            }

            for (int pField = portalFields.Count - 1; pField >= 0; pField--)
            {
                portalFields[pField].Draw();
            }

            if (temporalField != null)
            {
                temporalField.Draw();
            }

            if (speedField != null)
            {
                speedField.Draw();
            }

            if (immuneField != null)
            {
                immuneField.Draw();
            }
        }

        #endregion

        #region Add Field

        /// <summary>
        /// Returns true only when it creates a field. An existing field is told to Die once its
        /// LifeTime passes 500, and is otherwise left alone. Either way false is returned.
        /// </summary>
        public bool ToggleTemporal(Vector3 position)
        {
            if (temporalField == null)
            {
                temporalField = new TemporalField(position, game);
                return true;
            }
            else if (temporalField.LifeTime > 500)
            {
                temporalField.Die();
                return false;
            }
            return temporalField == null;
        }

        /// <summary>
        /// A dying field is replaced at once rather than waiting for ClearDead.
        /// </summary>
        public bool StartTemporal(Vector3 position)
        {
            if (temporalField == null || temporalField.Dying)
            {
                temporalField = new TemporalField(position, game);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false when there is no field or it is already dying, so repeated calls are
        /// harmless.
        /// </summary>
        public bool EndTemporal()
        {
            if (temporalField != null && !temporalField.Dying)
            {
                temporalField.Die();
                return true;
            }

            return false;
        }

        public SpeedField MakeSpeed(Vector3 position)
        {
            speedField = new SpeedField(500f, position, game);
            return speedField;
        }

        public ImmuneField MakeImmune(Vector3 position)
        {
            immuneField = new ImmuneField(100f, position, game);
            return immuneField;
        }

        public void RemoveSpeed()
        {
            speedField = null;
        }

        public void AddShieldCube(ShieldCube shieldCube)
        {
            shieldCubes.Add(shieldCube);
        }

        public void AddPortalField(PortalField portalField)
        {
            portalFields.Add(portalField);
        }

        #endregion

        #region Collision Detection

        /// <summary>
        /// Returns at the first cube whose radius contains the point. A cube with Rotation below
        /// 0.5 always blocks. Otherwise the point is outside the shield when its horizontal bearing
        /// from the center lies close to RotationY.
        /// </summary>
        public bool HitShield(ref Vector3 position)
        {
            for (int shield = 0; shield < shieldCubes.Count; shield++)
            {
                ShieldCube cube;
                try
                {
                    cube = shieldCubes[shield];
                }
                catch (IndexOutOfRangeException)
                {
                    continue;
                }

                // Only cubes more than 700 units ahead in +X are skipped. Cubes far behind are
                // still tested.
                if (cube.Center.X - position.X > 700)
                {
                    continue;
                }

                if ((position - cube.Center).Length() < cube.Radius)
                {
                    if (cube.Rotation < 0.5)
                    {
                        return true;
                    }
                    else
                    {
                        Vector3 difference = position - cube.Center;
                        float angleBetween = (float)Math.Atan2(difference.X, difference.Z);
                        // Example: difference (0,0,1) gives angle 0; with RotationY 0, cos is 1 >
                        // 0.7, so false is returned and later cubes are not checked.
                        if (Math.Cos(angleBetween - cube.RotationY) > 0.7)
                        {
                            return false;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        #region Elapsed Time

        public bool InRealTime(Vector3 position)
        {
            if (temporalField != null && Vector3.Distance(position, temporalField.Center) < temporalField.Radius)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same result as the overload below, but slowed tells the caller whether the temporal
        /// field applied.
        /// </summary>
        public float GetElapsedTime(ref Vector3 position, out bool slowed)
        {
            slowed = false;
            if (temporalField == null)
            {
                return elapsedTime;
            }

            if (Vector3.Distance(position, temporalField.Center) < temporalField.Radius)
            {
                slowed = true;
                // Example: 16 outside becomes 1.12 inside the field.
                return elapsedTime * 0.07f;
            }

            return elapsedTime;
        }

        public float GetElapsedTime(ref Vector3 position)
        {
            if (temporalField == null)
            {
                return elapsedTime;
            }

            if (Vector3.Distance(position, temporalField.Center) < temporalField.Radius)
            {
                return elapsedTime * 0.07f;
            }

            return elapsedTime;
        }

        /// <summary>
        /// Both branches return the unslowed time, so the player is never affected by the temporal
        /// field.
        /// </summary>
        public float GetPlayerElapsedTime(Vector3 position)
        {
            if (InRealTime(position))
            {
                return elapsedTime;
            }
            return elapsedTime;
        }

        /// <summary>
        /// Applies the temporal scaling first, then doubles inside the speed field: 16 inside both
        /// gives 1.12 × 2 = 2.24.
        /// </summary>
        public float GetNinjaElapsedTime(Vector3 position)
        {

            float elapsedTime = GetElapsedTime(ref position);
            
            if (speedField != null && Vector3.Distance(position, speedField.Center) < speedField.Radius)
            {
                elapsedTime *= 2f;

            }

            return elapsedTime;
        }

        /// <summary>
        /// The GlobalSpeed-scaled time, ignoring all field positions.
        /// </summary>
        public float GetRealElapsedTime()
        {
            return elapsedTime;
        }

        #endregion
    }
}
