// Replacement for the skinned-model library, written from the game's callers: plays clips on a skeleton.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SkinnedModel
{
    /// <summary>
    /// Plays one clip at a time and keeps the skin transforms of the last Update.
    /// </summary>
    public class AnimationPlayer
    {
        /// <summary>
        /// Pre-multiplies one bone's local pose in the next Update only.
        /// </summary>
        public class BoneManipulator
        {
            public string BoneName;
            public Matrix Transform;

            public BoneManipulator(string boneName, Matrix transform)
            {
                BoneName = boneName;
                Transform = transform;
            }
        }

        public List<BoneManipulator> BoneManipulators = new List<BoneManipulator>();

        SkinningData skinningData;
        AnimationClip currentClip;
        TimeSpan currentTime;
        int currentKeyframe;
        Matrix[] boneTransforms;
        // Manipulators go on this copy, so they never compound from frame to frame.
        Matrix[] posedTransforms;
        Matrix[] worldTransforms;
        Matrix[] skinTransforms;

        public AnimationPlayer(SkinningData skinningData)
        {
            this.skinningData = skinningData;
            int count = skinningData.BindPose.Count;
            boneTransforms = new Matrix[count];
            posedTransforms = new Matrix[count];
            worldTransforms = new Matrix[count];
            skinTransforms = new Matrix[count];
            skinningData.BindPose.CopyTo(boneTransforms, 0);
            for (int i = 0; i < count; i++)
            {
                skinTransforms[i] = Matrix.Identity;
            }
        }

        public AnimationClip CurrentClip
        {
            get { return currentClip; }
        }

        public TimeSpan CurrentTime
        {
            get { return currentTime; }
        }

        /// <summary>The skin transforms of the last Update; the same array every time.</summary>
        public Matrix[] GetSkinTransforms()
        {
            return skinTransforms;
        }

        public void StartClip(AnimationClip clip)
        {
            currentClip = clip;
            currentTime = TimeSpan.Zero;
            currentKeyframe = 0;
            skinningData.BindPose.CopyTo(boneTransforms, 0);
        }

        public void Update(TimeSpan time, bool relativeToCurrentTime, Matrix rootTransform)
        {
            if (currentClip != null)
            {
                UpdateBoneTransforms(time, relativeToCurrentTime);
            }

            boneTransforms.CopyTo(posedTransforms, 0);
            foreach (BoneManipulator manipulator in BoneManipulators)
            {
                int bone;
                // Rigs without the named bone (a gun, say) just skip it.
                if (skinningData.BoneIndices.TryGetValue(manipulator.BoneName, out bone))
                {
                    posedTransforms[bone] = manipulator.Transform * posedTransforms[bone];
                }
            }
            BoneManipulators.Clear();

            IList<int> parents = skinningData.SkeletonHierarchy;
            IList<Matrix> inverseBindPose = skinningData.InverseBindPose;
            for (int bone = 0; bone < posedTransforms.Length; bone++)
            {
                Matrix parent = parents[bone] < 0 ? rootTransform : worldTransforms[parents[bone]];
                worldTransforms[bone] = posedTransforms[bone] * parent;
                skinTransforms[bone] = inverseBindPose[bone] * worldTransforms[bone];
            }
        }

        void UpdateBoneTransforms(TimeSpan time, bool relativeToCurrentTime)
        {
            if (relativeToCurrentTime)
            {
                time += currentTime;
            }
            TimeSpan duration = currentClip.Duration;
            if (time >= duration)
            {
                time = TimeSpan.FromTicks(time.Ticks % duration.Ticks);
            }
            // Going back in time, on a wrap or an absolute jump, replays from the bind pose.
            if (time < currentTime)
            {
                currentKeyframe = 0;
                skinningData.BindPose.CopyTo(boneTransforms, 0);
            }
            currentTime = time;

            IList<Keyframe> keyframes = currentClip.Keyframes;
            while (currentKeyframe < keyframes.Count && keyframes[currentKeyframe].Time <= currentTime)
            {
                Keyframe keyframe = keyframes[currentKeyframe];
                boneTransforms[keyframe.Bone] = keyframe.Transform;
                currentKeyframe++;
            }
        }
    }
}
