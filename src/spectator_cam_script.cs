/*
 * Spectator camera. While either mouse button is held, mouse motion changes its yaw and pitch.
 * Each frame it eases toward a point five units behind the spectated tank along its own view
 * direction. With no tank set, it snaps to a fixed overview pose.
 */
using UnityEngine;

public class spectator_cam_script : MonoBehaviour
{
	[HideInInspector]
	public float angleInDegrees;
	[HideInInspector]
	public float updown;
	[HideInInspector]
	public GameObject spectating_tank;

	void OnEnable()
	{
		spectating_tank = null;
	}

	void Update()
	{
		set_rot();
		set_pos();
	}

	public void set_rot()
	{
		if (Input.GetKey(KeyCode.Mouse1) || Input.GetKey(KeyCode.Mouse0))
		{
			float xDistance = Input.GetAxis("Mouse X") * AAA.mouse_sens;
			float yDistance = Input.GetAxis("Mouse Y") * AAA.mouse_sens;
			updown += yDistance;
			// Pitch is clamped to plus or minus 90 degrees so the view cannot flip over.
			if (Mathf.Abs(updown) > 90)
			{
				updown = 90 * Mathf.Sign(updown);
			}
			angleInDegrees += xDistance;
			transform.rotation = Quaternion.Euler(-updown, angleInDegrees, 0);
		}
	}

	public void set_pos()
	{
		if (spectating_tank == null)
		{
			angleInDegrees = 0f;
			updown = 0;
			transform.rotation = Quaternion.Euler(0, 0, 0);
			transform.position = new Vector3(0, 11.77f, -26.8f);
			return;
		}
		Vector3 dest = spectating_tank.transform.position;
		// A factor of deltaTime*5 closes about 5% of the remaining gap per frame at 100 fps.
		transform.position = Vector3.Lerp(transform.position, dest - transform.forward * 5, Time.deltaTime * 5);
	}
}
