/*
 * Moves this object to the BottomBar's x and y at start, with z set to 0.
 */
using UnityEngine;

public class BottomFix : MonoBehaviour {
	
	public GameObject BottomBar;
	
	void Start () {
		transform.position = new Vector3(BottomBar.transform.position.x, BottomBar.transform.position.y, 0.0f);
	}
}
