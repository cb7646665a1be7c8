/*
 * Shakes a camera by jittering its local position around the spot recorded when the component is
 * enabled. startShaking stores the parameters and starts a coroutine that enables the component
 * after the delay and disables it after the duration. Disabling restores the recorded position.
 * Start disables the component so that no shake runs until one is requested.
 */
using UnityEngine;
using System.Collections;

public class CameraShake : MonoBehaviour
{
	public Transform camTransform;  
	private Vector3 originalPos;
	public float shakeAmount = 0.2f;
	public float decreaseFactor = 2;

    private float delay;
	private float duration;
    [Range(0, 1)]
    [SerializeField]public float xUnit = 0.5f;
    [Range(0, 1)]
    [SerializeField]public float yUnit = 0.5f;
    void Awake()
    {
		if (camTransform == null)
		{
			camTransform = GetComponent(typeof(Transform)) as Transform;
		}
    }
	void OnEnable()
	{
		originalPos = camTransform.localPosition;
	}

    void Start()
    {
        enabled = false;
    }

	void OnDisable()
	{
		camTransform.localPosition = originalPos;
		duration = 0;
	}

	void Update()
	{
		if (duration > 0)
		{
            // With amount 0.2 and x 0.5, each frame's horizontal offset falls in -0.1..0.1.
            camTransform.localPosition = originalPos + new Vector3(Random.Range(-1f * xUnit, xUnit), Random.Range(-1f * yUnit, yUnit), 0)*shakeAmount;
		}
	}

    public void updateOriginalPosition(float pos){
    }

    public void startShaking(float d, float time, float amount, float x, float y)
    {
        delay = d;
        duration = time;
        shakeAmount = amount;
        xUnit = x;
        yUnit = y;
        StartCoroutine("play");
    }

    IEnumerator play()
    {
        yield return new WaitForSeconds(delay);
        this.enabled = true;
        yield return new WaitForSeconds(duration);
        this.enabled = false;
    }
}
