/*
 * Coroutine that waits the given scaled-time seconds, then invokes the action once.
 */
using UnityEngine;
using System.Collections;

public class DelayToInvoke : MonoBehaviour {

	public static IEnumerator DelayDo(System.Action action, float delaySeconds) {
		yield return new WaitForSeconds(delaySeconds);
		action ();
	}
}
