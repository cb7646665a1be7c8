/*
 * Empty UI component whose Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using CommandDataObjects;

public class PhoneNumberBindPanel : MonoBehaviour {
    void Start () {
	
	}
	
	void Update () {
	
	}
}
