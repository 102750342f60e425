// Replacement for the skinned-model library, written from the game's callers: a model's skeleton and clips.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    /// <summary>
    /// Read with XmlSerializer from a model's Tag. The runtime views are built on first use,
    /// since the serializer gives no hook after reading.
    /// </summary>
    public class SkinningData
    {
        [XmlElement("Bone")]
        public List<SkinBone> Bones = new List<SkinBone>();
        [XmlElement("Clip")]
        public List<AnimationClip> Clips = new List<AnimationClip>();

        Dictionary<string, AnimationClip> animationClips;
        List<Matrix> bindPose;
        List<Matrix> inverseBindPose;
        List<int> skeletonHierarchy;
        Dictionary<string, int> boneIndices;

        [XmlIgnore]
        public IDictionary<string, AnimationClip> AnimationClips { get { Build(); return animationClips; } }
        /// <summary>Each bone's local transform.</summary>
        [XmlIgnore]
        public IList<Matrix> BindPose { get { Build(); return bindPose; } }
        /// <summary>Inverse of each bone's absolute bind transform.</summary>
        [XmlIgnore]
        public IList<Matrix> InverseBindPose { get { Build(); return inverseBindPose; } }
        /// <summary>Parent index of each bone, -1 for a root.</summary>
        [XmlIgnore]
        public IList<int> SkeletonHierarchy { get { Build(); return skeletonHierarchy; } }
        /// <summary>Bone name to index, for the bone manipulators.</summary>
        [XmlIgnore]
        public IDictionary<string, int> BoneIndices { get { Build(); return boneIndices; } }

        void Build()
        {
            if (animationClips != null)
            {
                return;
            }
            bindPose = new List<Matrix>();
            inverseBindPose = new List<Matrix>();
            skeletonHierarchy = new List<int>();
            boneIndices = new Dictionary<string, int>();
            List<Matrix> absolute = new List<Matrix>();
            foreach (SkinBone bone in Bones)
            {
                Matrix local = ParseMatrix(bone.Transform);
                Matrix world = bone.Parent < 0 ? local : local * absolute[bone.Parent];
                boneIndices[bone.Name] = bindPose.Count;
                bindPose.Add(local);
                absolute.Add(world);
                inverseBindPose.Add(Matrix.Invert(world));
                skeletonHierarchy.Add(bone.Parent);
            }
            Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
            foreach (AnimationClip clip in Clips)
            {
                clip.Keyframes = clip.Keyframes.OrderBy(k => k.Milliseconds).ToList();
                foreach (Keyframe keyframe in clip.Keyframes)
                {
                    keyframe.Transform = ParseMatrix(keyframe.TransformText);
                }
                clips[clip.Name] = clip;
            }
            animationClips = clips;
        }

        /// <summary>16 floats, row-major; none means identity.</summary>
        static Matrix ParseMatrix(string text)
        {
            if (text == null)
            {
                return Matrix.Identity;
            }
            float[] v = Array.ConvertAll(text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries),
                s => float.Parse(s, CultureInfo.InvariantCulture));
            return new Matrix(v[0], v[1], v[2], v[3], v[4], v[5], v[6], v[7],
                v[8], v[9], v[10], v[11], v[12], v[13], v[14], v[15]);
        }
    }

    /// <summary>A skin bone as written in the model file.</summary>
    public class SkinBone
    {
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public int Parent;
        [XmlAttribute]
        public string Transform;
    }
}
