/*
 * Plays a named Animator clip and, on the first play, binds a BoneFollower to the parent
 * HeroController's skeleton so the effect tracks a bone, using root when the named bone is absent.
 * FrameAniBehaviour calls the parameterless Play to replay the stored clip when looping.
 */
using Spine.Unity;
using UnityEngine;

public class FrameAniController : MonoBehaviour {
    
    public bool loop;
    public string clipName;
    public string follow;
    /// <summary>
    /// The bone binding happens only once; later plays store a new follow value but keep the bone
    /// chosen first.
    /// </summary>
    private bool binit = false;
    public int count = 1;

    private BoneFollower follower;

    void Start () {
        
	}

    void Update () {
	
	}

    public void Play(string clip,string follow,bool loop = false)
    {
        this.loop = loop;

        clipName = clip;
        this.follow = follow;

        GetComponent<Animator>().Play(clip);

        if (!binit)
        {
            binit = true;

            string boneName = follow;
            follower = GetComponent<BoneFollower>();

            GameObject go = gameObject;
            
            var tf = go.transform.parent;


            follower.skeletonRenderer = tf.gameObject.GetComponent<HeroController>().skeletonAnimation;
            
            if (follower.skeletonRenderer.skeleton.FindBone(boneName) != null)
                follower.boneName = boneName;
            else
                follower.boneName = "root";

            follower.followZPosition = false;
        }
    }

    public void Play()
    {
        Play(clipName, follow, loop);
    }
}
