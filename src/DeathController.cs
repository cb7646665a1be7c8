/*
 * Plays a trap-death effect for heroes on this object's side. While enabled it listens for
 * Battle_DeathForTrap. It acts when the dead hero's isSelf matches whether this object sits left
 * of its parent's origin. senderCount tracks deaths whose animation is still running, and the
 * effect stops when the last one ends.
 */
using UnityEngine;

public class DeathController : MonoBehaviour
{
    [SetProperty("isTrigger")]
    [SerializeField]
    bool _isTrigger = true;
    /// <summary>
    /// The setter ignores the value, so the serialized field decides.
    /// </summary>
    public bool isTrigger
    {
        get
        {
            return _isTrigger;
        }
        set
        {

        }
    }
    public bool isLoop = false;

    public GameObject animationNode;
    public DeathAction action;
    private int senderCount = 0;
    // Use this for initialization
    void OnEnable()
    {
        EventMgr.Ins.RegistEvent(EvtType.Battle_DeathForTrap, SomeoneDead);
    }

    void OnDisable()
    {
        EventMgr.Ins.UnRegistEvent(EvtType.Battle_DeathForTrap, SomeoneDead);
    }
    void Start()
    {
        // Falls back to the first child when no node was assigned.
        if (animationNode == null)
        {
            animationNode = transform.GetChild(0).gameObject;
        }
        animationNode.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
    }

	public void Init() {
		if (animationNode != null) {
			animationNode.gameObject.SetActive (false); 
		}
	}

    private bool isleft { get { return transform.localPosition.x < 0; } }

    void SomeoneDead(params object[] args)
    {
        try
        {
            HeroController target = args[0] as HeroController;
            // The arguments must be a HeroController and a bool. Any other shape throws and is
            // logged by the catch.
            bool isLose = (bool)args[1];
            if (target.isSelf == isleft)
            {
                senderCount++;
                // senderCount is at least 1 after the increment, so the node is shown exactly when
                // isLose is true.
                animationNode.gameObject.SetActive(senderCount <= 0 && !isLoop ? false : isLose);
                var parts = transform.GetComponentsInChildren<ParticleSystem>();
                if (isLoop)
                {
                    foreach (var part in parts)
                    {
                        part.loop = true;
                        part.Play();
                    }
                }
                else
                {
                    foreach (var part in parts)
                    {
                        part.Play();
                    }
                }
                // A loss plays the configured action, otherwise the Normal action. The completion
                // callback balances the earlier increment.
                target.DeathAnimation(!isLose ? DeathAction.Normal:action,new HeroController.HandlerForDeath(() => { }),() =>
                {
                    senderCount--;
                    Debug.Log("end?" + senderCount);
                    // Only the last pending death stops the effect. Looping particles stop looping
                    // and end their current cycle, while others hide the node.
                    if (senderCount == 0)
                    {
                        Debug.Log("stop ani?");
                        if (isLoop)
                        {
                            foreach (var part in parts)
                            {
                                part.loop = false;
                            }
                        }
                        else
                        {
                            animationNode.gameObject.SetActive(false);
                        }
                    }
                });
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex);
        }
    }

}
