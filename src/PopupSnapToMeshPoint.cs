using UnityEngine;

public class PopupSnapToMeshPoint : MonoBehaviour {

    public GameObject snap;
	

	
	// Update is called once per frame
	private void Update ()
	{
	    if (snap != null) 
	        transform.position = snap.transform.position;

	    // Rotation is reset every frame so the popup stays upright whatever the snap target's
	    // rotation.
	    transform.rotation = Quaternion.Euler(0, 0, 0);
	}
}
