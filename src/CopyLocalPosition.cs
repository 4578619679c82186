/*
 * Every frame, including in the editor, copies _master's local position onto this object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CopyLocalPosition : MonoBehaviour {
	
	public GameObject _master;

	public void LateUpdate () {
		transform.localPosition = _master.transform.localPosition;
	}

}
