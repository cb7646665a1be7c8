// Stands in for Spine's Unity components: a skeleton whose AnimationState runs on the engine clock.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        SkeletonData skeletonData;
        AnimationStateData stateData;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            // With no skeleton file read, empty data named after the asset is made and quiet is
            // ignored, where Spine's asset loads its JSON or binary and can give null.
            if (skeletonData == null)
            {
                skeletonData = new SkeletonData(name);
            }
            return skeletonData;
        }

        public AnimationStateData GetAnimationStateData()
        {
            if (stateData == null)
            {
                stateData = new AnimationStateData(GetSkeletonData(false));
            }
            return stateData;
        }
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        protected bool valid;
        Skeleton _skeleton;

        // Without a data asset (a blank placeholder) the skeleton is built over empty data named
        // after the object, so its animations still run.
        public Skeleton skeleton
        {
            get
            {
                Initialize(false);
                return _skeleton;
            }
            set { _skeleton = value; }
        }

        public Skeleton Skeleton
        {
            get { return skeleton; }
        }

        public virtual void Awake()
        {
            Initialize(false);
        }

        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            valid = true;
            _skeleton = new Skeleton(skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData(name));
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public bool loop;
        public float timeScale = 1f;
        [SerializeField]
        string _animationName;
        AnimationState _state;

        public AnimationState state
        {
            get
            {
                Initialize(false);
                return _state;
            }
            set { _state = value; }
        }

        public AnimationState AnimationState
        {
            get { return state; }
        }

        // Setting a new name plays it on track 0 with the current loop flag; an empty name clears
        // the track.
        public string AnimationName
        {
            get
            {
                TrackEntry entry = state.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
            set
            {
                if (_animationName == value)
                {
                    return;
                }
                _animationName = value;
                if (string.IsNullOrEmpty(value))
                {
                    state.ClearTrack(0);
                }
                else
                {
                    state.SetAnimation(0, value, loop);
                }
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
            {
                return;
            }
            base.Initialize(overwrite);
            Skeleton s = skeleton;
            _state = new AnimationState(skeletonDataAsset != null ? skeletonDataAsset.GetAnimationStateData() : new AnimationStateData(s.Data));
            if (!string.IsNullOrEmpty(_animationName))
            {
                _state.SetAnimation(0, _animationName, loop);
            }
        }

        public virtual void Update()
        {
            // Only track times and listeners advance; the skeleton is not posed, unlike Spine's
            // SkeletonAnimation, which also applies the state and updates world transforms.
            state.Update(Time.deltaTime * timeScale);
        }
    }

    // Places its object at a bone of the skeleton each frame.
    public class BoneFollower : MonoBehaviour
    {
        public SkeletonRenderer skeletonRenderer;
        public string boneName;
        public bool followZPosition = true;
        public bool followBoneRotation = true;

        void LateUpdate()
        {
            if (skeletonRenderer == null || string.IsNullOrEmpty(boneName))
            {
                return;
            }
            Bone bone = skeletonRenderer.skeleton.FindBone(boneName);
            if (bone == null)
            {
                return;
            }
            Vector3 p = skeletonRenderer.transform.TransformPoint(new Vector3(bone.worldX, bone.worldY, 0f));
            // followBoneRotation is never read, so the object's rotation is left alone, where
            // Spine's BoneFollower also turns it with the bone.
            transform.position = followZPosition ? p : new Vector3(p.x, p.y, transform.position.z);
        }
    }
}

namespace Spine.Unity.Modules
{
    public class SkeletonGhost : MonoBehaviour
    {
        public bool ghostingEnabled = true;
    }
}
