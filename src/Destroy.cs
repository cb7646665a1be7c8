/*
 * Removes its GameObject lifetime seconds after Awake, or at once when disabled.
 */
using UnityEngine;

public class Destroy : MonoBehaviour
{
    public float lifetime = 2;
    void Awake()
    {
        Destroy(gameObject, lifetime);
    }

    void OnDisable()
    {
        Destroy(gameObject);
    }
}
