// Stand-in for the Spine runtime (Spine, Spine.Unity): skeleton components that hold the skin name only.
using System;
using UnityEngine;

namespace Spine
{
    public class Skeleton
    {
        public string SkinName { get; private set; }
        public int SetupPoseCount { get; private set; }

        public void SetSkin(string skinName) { SkinName = skinName; }
        public void SetToSetupPose() { SetupPoseCount++; }
    }
}

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        [NonSerialized] Skeleton m_skeleton;
        public Skeleton skeleton { get { return m_skeleton ?? (m_skeleton = new Skeleton()); } }
    }

    public class SkeletonAnimator : SkeletonRenderer
    {
    }

    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
        [NonSerialized] Skeleton m_skeleton;
        public Skeleton Skeleton { get { return m_skeleton ?? (m_skeleton = new Skeleton()); } }
    }
}
