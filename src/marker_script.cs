/*
 * Turns a marker to face the main camera and scales its X and Y with distance so it keeps a steady
 * on-screen size. It hides the marker at zero scale when there is no main camera or the field of
 * view is neither 60 nor 80. It is destroyed outright in a networked room named sandbox.
 */
using UnityEngine;

public class marker_script : MonoBehaviour
{
	public Camera cam;
	public Vector3 ogsize;

	void Start()
	{
		ogsize = transform.localScale;
		if (Photon.Pun.PhotonNetwork.IsConnected == true && Photon.Pun.PhotonNetwork.CurrentRoom.Name == "sandbox")
		{
			Destroy(gameObject);
			return;
		}
	}

	void Update()
	{
		cam = Camera.main;
		if (cam)
		{
			if (cam.fieldOfView == 60 || cam.fieldOfView == 80)
			{
				transform.forward = cam.transform.forward;
				// At 10 units away dist is 1, so the original scale is kept; at 30 units the scale
				// is tripled.
				float dist = Vector3.Distance(transform.position, cam.transform.position) * 0.1f;
				transform.localScale = new Vector3(ogsize.x * dist, ogsize.y * dist, ogsize.z);
			}
			else
			{
				transform.localScale = Vector3.zero;
			}
		}
		else
		{
			transform.localScale = Vector3.zero;
		}
	}
}
