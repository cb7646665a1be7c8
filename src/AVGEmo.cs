/*
 * Holds the local x and y offset that AVGCharacter.AddEMO applies to a spawned emotion.
 */
using UnityEngine;

public class AVGEmo : MonoBehaviour
{
    public float x, y;
}
