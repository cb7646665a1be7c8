using UnityEngine;

public class SplashScene : MonoBehaviour
{
	void Start()
	{
        // Called by name through Invoke, so renaming gotoLogin silently stops the move to Login.
        this.Invoke("gotoLogin", 0.1f);
    }

    void gotoLogin()
    {
        Application.LoadLevel("Login");
	}

	// Update is called once per frame
	void Update () 
	{
	
	}
}
