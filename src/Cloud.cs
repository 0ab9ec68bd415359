/*
 * Moves this UI element left at cloudSpeed units per second, and once its local x passes -1300 it
 * jumps to x 8600.
 */
using UnityEngine;

public class Cloud : MonoBehaviour {

	public float cloudSpeed;

	private RectTransform rectTrans;

	void Awake () {
		rectTrans = GetComponent <RectTransform> ();
	}
	
	void Update () {

		rectTrans.localPosition -= Vector3.right * cloudSpeed * Time.deltaTime;

		if (rectTrans.localPosition.x < -1300) {
			rectTrans.localPosition = new Vector3 (8600, rectTrans.localPosition.y, rectTrans.localPosition.z);
		
		}
	}
}
