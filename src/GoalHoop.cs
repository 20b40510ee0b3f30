using UnityEngine;

/// <summary>
/// Builds the hoop rim from small sphere colliders at run time.
/// </summary>
public class GoalHoop : MonoBehaviour {
	
	public PhysicMaterial hoopMaterial;
	
	// Use this for initialization
	void Start () {
		float R = 1.3f; // Scale factor
		Vector3 c = new Vector3(0.088f, 2.75f, 1.15f); // Circle Center
		// Angles 45, 72 and so on up to 315 give 11 spheres, leaving a gap near 0 degrees.
		for( int angle = 45; angle < 330; angle += 27 ) { // Iterates through angle
			float theta = angle * Mathf.PI / 180;
			SphereCollider sc = gameObject.AddComponent<SphereCollider>();
			sc.center = new Vector3( c.x + R * Mathf.Sin(theta), c.y, c.z + R * Mathf.Cos(theta));
			sc.material = hoopMaterial;
			sc.radius = 0.142f;
		}
	}
}
