// Stand-in for the Spine runtime (Spine, Spine.Unity): skeleton components; setting a skin or the setup pose does nothing.
using System;
using UnityEngine;

namespace Spine
{
    public class Skeleton
    {
        public void SetSkin(string skinName) { }
        public void SetToSetupPose() { }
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
