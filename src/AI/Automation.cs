/*
 * Holds an actor's AI state: its alignment, which other actors it may target, and the one
 * behaviour it currently runs. Owners pick a behaviour by name with SetBehaviour and call
 * StartBehaviour once to initialise it. After that, Update passes frame time to the behaviour and
 * ReportEvent passes game events to it; both do nothing while no behaviour is set. Targeting scans
 * every actor in the actor engine, keeps the nearest one that CanTarget allows, and writes its
 * list index, or -1, into the actor's TargetedActor.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Fields.AI
{
    /// <summary>
    /// An actor's AI: its alignment, its target, and the behaviour it runs, chosen by name.
    /// </summary>
    public class Automation
    {
        /// <summary>
        /// Targets further away than this are not legal.
        /// </summary>
        const float TargetRange = 1000;

        /// <summary>
        /// CanTarget matches this as an exact string, and only "friendly" and "enemy" count, so
        /// with this default the actor neither targets anyone nor is targeted.
        /// </summary>
        public string Alignment = "nuetral";
        public Behaviour currentBehaviour;
        Actor actor;
        FieldsGame game;
        /// <summary>
        /// Set by StartBehaviour; it decides whether SetBehaviour initialises a newly chosen
        /// behaviour itself.
        /// </summary>
        bool started;

        public Automation(Actor actor, FieldsGame game)
        {
            this.actor = actor;
            this.game = game;
        }

        /// <summary>
        /// Only the alignment is copied from the template; the clone has no behaviour until
        /// SetBehaviour is called on it.
        /// </summary>
        public Automation(Actor clone, FieldsGame game, Actor template)
            : this(clone, game)
        {
            Alignment = template.Automation.Alignment;
        }

        /// <summary>
        /// Before StartBehaviour the last name set wins and is initialised there; after it a
        /// switch initialises the new behaviour at once.
        /// </summary>
        public void SetBehaviour(string name)
        {
            // Each behaviour is built for this automation, actor and game; the previous behaviour
            // is dropped without any call on it.
            switch (name)
            {
                case "cut_scene": currentBehaviour = new CutScene(this, actor, game); break;
                case "hold_ground": currentBehaviour = new HoldGround(this, actor, game); break;
                case "support": currentBehaviour = new Support(this, actor, game); break;
                case "statue": currentBehaviour = new Statue(this, actor, game); break;
                case "sword_attack": currentBehaviour = new SwordAttack(this, actor, game); break;
                case "jungle_patrol": currentBehaviour = new WonderPatrol(this, actor, game); break;
                case "flee": currentBehaviour = new Flee(this, actor, game); break;
                case "run_fire_rocket": currentBehaviour = new RunFireRocket(this, actor, game); break;
                case "ninja_swarm": currentBehaviour = new NinjaSwarm(this, actor, game); break;
                case "red_swarm": currentBehaviour = new RedSwarm(this, actor, game); break;
                case "ninja_boss": currentBehaviour = new NinjaBoss(this, actor, game); break;
                case "jungle_boss": currentBehaviour = new JungleBoss(this, actor, game); break;
                case "desert_boss": currentBehaviour = new DesertBoss(this, actor, game); break;
                case "added": currentBehaviour = new Added(this, actor, game); break;
                case "duck_plague": currentBehaviour = new DuckPlague(this, actor, game); break;
                case "patrol": currentBehaviour = new Patrol(this, actor, game); break;
                // An unknown name throws before currentBehaviour is assigned, so the old behaviour
                // stays in place.
                default: throw new ArgumentException("Unknown behaviour: " + name);
            }
            if (started)
                currentBehaviour.Initialize();
        }

        public void StartBehaviour()
        {
            started = true;
            if (currentBehaviour != null)
                currentBehaviour.Initialize();
        }

        public void ReportEvent(string eventName, string detail)
        {
            if (currentBehaviour != null)
                currentBehaviour.ReportEvent(eventName, detail);
        }

        public void Update(float dt)
        {
            if (currentBehaviour != null)
                currentBehaviour.Update(dt);
        }

        public bool InFront(Vector3 pos)
        {
            // A positive dot product with the direction Helper.Rot2Dir3 gives for rotationY puts
            // pos ahead of the actor; a point exactly beside it (dot 0) is not in front.
            return Vector3.Dot(pos - actor.position, Helper.Rot2Dir3(actor.rotationY)) > 0;
        }

        public void NextTarget()
        {
            NextTarget(false);
        }

        /// <summary>
        /// Targets the nearest legal actor within range (only those in front when inFront), or -1.
        /// </summary>
        public void NextTarget(bool inFront)
        {
            actor.TargetedActor = Nearest(inFront, false);
        }

        /// <summary>
        /// As NextTarget, but only actors inside slowed time.
        /// </summary>
        public void NextSlowTarget()
        {
            actor.TargetedActor = Nearest(false, true);
        }

        /// <summary>
        /// Returns an index into game.actorEngine.Actors, not an actor; because the comparison is
        /// strict, the earlier index wins when two actors are equally near.
        /// </summary>
        int Nearest(bool inFront, bool slow)
        {
            int best = -1;
            float bestDistance = float.MaxValue;
            List<Actor> actors = game.actorEngine.Actors;
            for (int i = 0; i < actors.Count; i++)
            {
                Actor a = actors[i];
                float distance = Vector3.Distance(a.position, actor.position);
                // The distance test runs first, so CanTarget, which measures again, only runs for
                // closer candidates; with slow set, actors for which InRealTime is true are
                // skipped.
                if (distance < bestDistance && CanTarget(a) && (!inFront || InFront(a.position)) &&
                    (!slow || !game.Fields.InRealTime(a.position)))
                {
                    best = i;
                    bestDistance = distance;
                }
            }
            return best;
        }

        /// <summary>
        /// Friendlies target enemies and targetable props, enemies target friendlies, and every
        /// other alignment targets nothing; always within range.
        /// </summary>
        internal bool CanTarget(Actor a)
        {
            // Self, shot, dead and untargetable actors are rejected first, then anything 1000
            // units away or further; an enemy 999.9 away can be targeted, one at 1000 cannot.
            if (a == actor || a.shot || a.Dead || !a.Targetable ||
                Vector3.Distance(a.position, actor.position) >= TargetRange)
                return false;
            // Reads the other actor's Automation, so every actor in the list must have one.
            string other = a.Automation.Alignment;
            if (Alignment == "friendly")
                return other == "enemy" || other == "targetable";
            return Alignment == "enemy" && other == "friendly";
        }
    }
}
