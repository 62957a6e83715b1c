// Stand-in for spine-unity's skeleton components (the Spine runtime is not here: nothing is drawn).
using UnityEngine;

namespace Spine.Unity
{
    public class MeshGenerator
    {
    }

    public class SkeletonDataAsset : ScriptableObject
    {
    }

    public class SkeletonRenderer : MonoBehaviour
    {
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public AnimationState state;
        public float timeScale = 1;
        // Set with the scene: the animation that starts at Awake, and whether it loops.
        internal string animationName;
        internal bool loop;

        public AnimationState AnimationState { get { return state; } }

        public string AnimationName
        {
            set
            {
                if (animationName == value) return;
                animationName = value;
                if (state == null) return;
                if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
                else state.SetAnimation(0, value, loop);
            }
        }

        void Awake()
        {
            state = new AnimationState();
            if (!string.IsNullOrEmpty(animationName)) state.SetAnimation(0, animationName, loop);
        }

        void Update()
        {
            state.Update(Time.deltaTime * timeScale);
        }
    }
}
