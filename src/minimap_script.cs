/*
 * Shows the minimap camera object only while the M key is held.
 */
using UnityEngine;

public class minimap_script : MonoBehaviour
{
	public GameObject the_cam;

	void Start()
	{
		the_cam.SetActive(false);
	}

	void Update()
	{
		if (Input.GetKey(KeyCode.M))
		{
			the_cam.SetActive(true);
			return;
		}
		the_cam.SetActive(false);
	}
}
