// Replacement for the skinned-model library, written from the game's callers: clips and keyframes.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    /// <summary>
    /// One named animation. Keyframes are sorted by time once SkinningData is first used.
    /// </summary>
    public class AnimationClip
    {
        [XmlAttribute]
        public string Name;
        [XmlAttribute("Duration")]
        public double Milliseconds;
        [XmlElement("Keyframe")]
        public List<Keyframe> Keyframes = new List<Keyframe>();

        public TimeSpan Duration
        {
            get { return TimeSpan.FromMilliseconds(Milliseconds); }
        }
    }

    /// <summary>A bone's local transform from a time in the clip on.</summary>
    public class Keyframe
    {
        [XmlAttribute]
        public int Bone;
        [XmlAttribute("Time")]
        public double Milliseconds;
        [XmlAttribute("Transform")]
        public string TransformText;
        [XmlIgnore]
        public Matrix Transform;

        public TimeSpan Time
        {
            get { return TimeSpan.FromMilliseconds(Milliseconds); }
        }
    }
}
