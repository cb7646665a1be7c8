/*
 * Provides a MonoBehaviour that is created on first access on a new "server_sender" GameObject and
 * kept across scene loads, so callers such as the server list panel can run coroutines on it that
 * survive scene changes.
 */
using UnityEngine;
using System.Security.Cryptography;
using CommandDataObjects;

/// <summary>
/// 留守にできないclassらしい
/// </summary>
public class ServerSender : MonoBehaviour
{
	private static ServerSender instance;
	public static ServerSender Instance
	{
		get
		{
			if (instance == null)
			{

				var obj = new GameObject("server_sender");
				instance = obj.AddComponent<ServerSender>();

			}
			return instance;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	public void test()
	{
		Debug.Log("hi");
	}

	void OnApplicationPause(bool paused)
	{
        if (paused)
        {
            return;
        }
	}
}
