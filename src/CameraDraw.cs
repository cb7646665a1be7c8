/*
 * Sets the camera's field of view from its aspect ratio in fixed bands, narrower for wider
 * screens: 4:3 (1.33) gets 57.8 and 16:9 (1.78) gets 45.
 */
using UnityEngine;

public class CameraDraw : MonoBehaviour
{
    void Start ()
    {
        float ss = gameObject.GetComponent<Camera>().aspect;
        if(ss < 1.4f){
            gameObject.GetComponent<Camera>().fieldOfView = 57.8f;
        }else if(ss>1.4f&&ss<1.6f){
            gameObject.GetComponent<Camera>().fieldOfView = 52.0f;
        }else if(ss>=1.6f&&ss<1.61f){
            gameObject.GetComponent<Camera>().fieldOfView = 49.41f;
        }else if(ss>1.66&&ss<1.67){
            gameObject.GetComponent<Camera>().fieldOfView = 47.72f;
        }else{
            // Also reached at exactly 1.4 and for aspects from 1.61 through 1.66.
            gameObject.GetComponent<Camera>().fieldOfView = 45.0f;
        }
    }
}
