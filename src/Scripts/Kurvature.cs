/*
 * Each frame places every listed object at this transform's position plus the shared curvature
 * offset scaled by the square of the scaled z distance to the main camera. It also tilts each
 * object by the offset's y and x when `rotation` is set.
 */
using UnityEngine;

public class Kurvature : MonoBehaviour {

	public Transform[] kurvedObjects;
	public float dist = 200.0f;
	public float meshScale = 0.01f;
    public bool rotation = true;
	void Start () {
		if(kurvedObjects == null)
			Debug.LogError("Podepnij co? tu!");

		// Larger `dist` flattens the bend: the defaults give 0.01/(200/100) = 0.005.
		meshScale = meshScale / (dist / 100);
		
		Kurve();
		
	}
	
	void Update () {
		Kurve();
	}
	
	void Kurve()
	{
		foreach(Transform kurved in kurvedObjects) {
			// Measured from this transform rather than from each object, so every listed object
			// gets the same displacement.
			float deltaZ = (transform.position.z - Camera.main.transform.position.z) * meshScale;
			kurved.position = transform.position + (Vector3)(CurvatureManager.instance.offset * (deltaZ*deltaZ));
            if(rotation)
            {
			kurved.rotation = Quaternion.Euler(transform.rotation.eulerAngles + new Vector3(CurvatureManager.instance.offset.y, CurvatureManager.instance.offset.x, 0) * deltaZ / 2);
            }
			
			Debug.DrawRay(kurved.position - kurved.up, kurved.up * 2);
		}
		
	}
}
