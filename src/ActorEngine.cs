using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Fields.Actors;

namespace Fields
{
    /// <summary>
    /// One placement in a level's actor list (Levels/&lt;level&gt;/actors).
    /// </summary>
    public class LevelActor
    {
        [XmlAttribute]
        public string Class;
        [XmlAttribute]
        public float X;
        [XmlAttribute]
        public float Y;
        [XmlAttribute]
        public float Z;
        [XmlAttribute]
        public string Behaviour;
    }

    /// <summary>
    /// Holds a template per actor class and the level's actors, cloned from those templates, and
    /// answers hits, blasts and calls across all of them. Actors refer to each other by index.
    /// </summary>
    public class ActorEngine
    {
        public Dictionary<string, Actor> actorClasses = new Dictionary<string, Actor>();
        public List<Actor> Actors;
        FieldsGame game;

        public ActorEngine(FieldsGame game)
        {
            this.game = game;
        }

        public void LoadContent()
        {
            actorClasses.Add("Player", new Player("models/Player", game));
            actorClasses.Add("Comrade", new Comrade("models/Comrade", game));
            actorClasses.Add("Enemy", new Enemy("models/Enemy", game));
            actorClasses.Add("Gunner", new Gunner("models/Gunner", game));
            actorClasses.Add("Commander", new Commander("models/Commander", game));
            actorClasses.Add("JunglePatrol", new JunglePatrol("models/JunglePatrol", game));
            actorClasses.Add("JungleBoss", new JungleBoss("models/JungleBoss", game));
            actorClasses.Add("Ninja", new Ninja("models/Ninja", game));
            actorClasses.Add("RedNinja", new RedNinja("models/RedNinja", game));
            actorClasses.Add("NinjaBoss", new NinjaBoss("models/NinjaBoss", game));
            actorClasses.Add("DesertBoss", new DesertBoss("models/DesertBoss", game));
            actorClasses.Add("RocketBoss", new RocketBoss("models/RocketBoss", game));
            actorClasses.Add("Bomb", new Bomb("models/Bomb", game));
            actorClasses.Add("BigBomb", new BigBomb("models/BigBomb", game));
            actorClasses.Add("GunBoat", new GunBoat("models/GunBoat", game));
            actorClasses.Add("CampFire", new CampFire("models/CampFire", game));
            actorClasses.Add("Sunflower", new Sunflower("models/Sunflower", game));
            actorClasses.Add("Worm", new Worm("models/Worm", game));
            actorClasses.Add("Tree", new Tree("models/Tree", game));
            actorClasses.Add("TerraCotta", new TerraCotta("models/TerraCotta", game));
            actorClasses.Add("Contraption", new Contraption("models/Contraption", game));
        }

        /// <summary>
        /// Player one comes first in the list and the boss last, as the level classes expect.
        /// </summary>
        public void LoadLevelContent(string level)
        {
            List<LevelActor> placements = game.graphicsEngine.LevelContent.Load<List<LevelActor>>("Levels/" + level + "/actors");
            Actors = new List<Actor>();
            for (int i = 0; i < placements.Count; i++)
            {
                LevelActor placement = placements[i];
                Vector3 position = new Vector3(placement.X, 0, placement.Z);
                position.Y = game.terrain.GetFineHeight(position) + placement.Y;
                Actor actor = AddActor(placement.Class, position);
                if (placement.Behaviour != null)
                    actor.Automation.SetBehaviour(placement.Behaviour);
            }
            game.Players.Clear();
            game.Players.Add(Actors[0]);
            game.Controllers[0].Player = Actors[0];
        }

        public Actor AddActor(string className, Vector3 position)
        {
            Actor actor = actorClasses[className].Clone();
            actor.position = position;
            Actors.Add(actor);
            return actor;
        }

        public void Update()
        {
            // Counted on every pass, since an actor may add others during its own update.
            for (int i = 0; i < Actors.Count; i++)
            {
                Actor actor = Actors[i];
                if (actor is Player)
                    actor.Update(game.Fields.GetPlayerElapsedTime(actor.position));
                else
                    actor.Update(game.Fields.GetElapsedTime(ref actor.position));
            }
        }

        /// <summary>
        /// Removes dead actors, moving every target index onto its actor's new index, or to -1
        /// when the targeted actor is the one removed.
        /// </summary>
        public void ClearDead()
        {
            for (int dead = Actors.Count - 1; dead >= 0; dead--)
            {
                if (!Actors[dead].Dead)
                    continue;
                Actors.RemoveAt(dead);
                for (int i = 0; i < Actors.Count; i++)
                {
                    if (Actors[i].TargetedActor == dead)
                        Actors[i].TargetedActor = -1;
                    else if (Actors[i].TargetedActor > dead)
                        Actors[i].TargetedActor--;
                }
            }
        }

        // Collide and Explosion are also called from the particle worker threads, hence index
        // loops that stay valid while the main thread adds actors, such as the ninja boss's
        // helpers. The list counts an added actor before it stores it, so its slot can read as
        // null for a moment.
        public Actor Collide(Vector3 pos, Vector3 dir, Actor ignore, float force)
        {
            for (int i = 0; i < Actors.Count; i++)
            {
                Actor actor = Actors[i];
                if (actor != null && actor != ignore && actor.Collision(pos, dir, force))
                    return actor;
            }
            return null;
        }

        public void Explosion(Vector3 pos, Vector3 dir, float force, Explosion source)
        {
            for (int i = 0; i < Actors.Count; i++)
            {
                Actor actor = Actors[i];
                if (actor != null)
                    actor.Explosion(pos, dir, force, source);
            }
        }

        public void BroadcastEvent(string evt, string detail, string alignment, Vector3 origin, float radius)
        {
            for (int i = 0; i < Actors.Count; i++)
            {
                Actor actor = Actors[i];
                if (actor.Automation.Alignment == alignment && Vector3.Distance(actor.position, origin) < radius)
                    actor.Automation.ReportEvent(evt, detail);
            }
        }
    }
}
