using UnityEngine;

//this script makes an object move in a spiral path

public class Spiral : MonoBehaviour 
{
    
	/// <summary>
	/// Must be assigned; Update reads its position every frame.
	/// </summary>
	public GameObject point;		//central spiral point
	/// <summary>
	/// Applied per frame, not scaled by deltaTime, so the turn rate depends on frame rate while the
	/// inward speed does not.
	/// </summary>
	public float angle;				//angle per update
	public float speed;				//speed towards spiral point

    void Update()
    {

		//rotate around spiral point
		transform.RotateAround(point.transform.position, Vector3.forward, angle);

		//move towards spiral point
		transform.position = Vector3.MoveTowards(transform.position, point.transform.position, speed * Time.deltaTime);

	}
}
