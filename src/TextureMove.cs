/*
 * Scrolls the attached UITexture horizontally by 0.02 UV units per second.
 */
using UnityEngine;

public class TextureMove : MonoBehaviour
{

    private float offset_x;

    void Update()
    {
        offset_x += Time.deltaTime * 0.02f;
        gameObject.GetComponent<UITexture>().uvRect = new Rect(offset_x, 0, 1, 1);

    }
}
