/*
 * Gives the camera a 73 degree field of view on screens with an aspect below 1.4 and 60 otherwise.
 */
using UnityEngine;

public class CameraMainCity : MonoBehaviour
{

	void Start ()
	{
        if (gameObject.GetComponent<Camera>().aspect < 1.4f)
        {
            gameObject.GetComponent<Camera>().fieldOfView = 73f;
        }
        else
        {
            gameObject.GetComponent<Camera>().fieldOfView = 60;
        }
	}
}
