using UnityEngine;

public class TextFilter : MonoBehaviour 
{
	/// <summary>
	/// Empty placeholder; attaching it changes nothing at runtime.
	/// </summary>
	void Start()
	{
	
	}

	// Update is called once per frame
	void Update () 
	{
	
	}
}
