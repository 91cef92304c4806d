using UnityEngine;

/*
 This camera smoothes out rotation around the y-axis and height.
 Horizontal Distance to the target is always fixed.
 
 There are many different ways to smooth the rotation but doing it this way gives you a lot of control over how the camera behaves.
 
 For every of those smoothed values we calculate the wanted value and the current value.
 Then we smooth it using the Lerp function.
 Then we apply the smoothed values to the transform's position.
*/
public class SmoothFollowCSharp : MonoBehaviour
{
	// The target we are following
	public Transform target;
	// The distance in the x-z plane to the target
	public float distance = 10.0f;
	// the height we want the camera to be above the target
	public float height = 5.0f;
	
	/// <summary>
	/// Larger values catch up faster; the lerp factor is damping times frame time, so 2 at 0.02 s
	/// moves 4% of the gap per frame.
	/// </summary>
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;
	
	void LateUpdate()
	{
		// Early out if we don't have a target
		if (!target)
			return;
		// Calculate the current rotation angles
		float wantedRotationAngle = target.eulerAngles.y;
		// Height is damped separately from rotation, so a climbing target is followed more slowly
		// than it turns.
		float wantedHeight = target.position.y + height;

		float currentRotationAngle = transform.eulerAngles.y;
		float currentHeight = transform.position.y;
		
		// Damp the rotation around the y-axis
		currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);

		// Damp the height
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		// Convert the angle into a rotation
		Quaternion currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
		// Set the position of the camera on the x-z plane to:
		// distance meters behind the target
		transform.position = target.position;
		// Uses the damped yaw only, so the camera sits behind the target's heading without its
		// pitch or roll.
		transform.position -= currentRotation * Vector3.forward * distance;
		// Set the height of the camera
		transform.position = new Vector3(transform.position.x,currentHeight,transform.position.z);
		
		// Always look at the target
		transform.LookAt (target);
	}

}
