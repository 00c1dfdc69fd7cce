/*
 * Swings a turret about its local Y axis between two fixed angles. After a random 3 to 29 second
 * wait it sweeps out, holds for three seconds, sweeps back, and then starts the wait again.
 */
using UnityEngine;

public class mainmen_turret : MonoBehaviour
{
	public float angle1;
	public float angle2;
	public float timer;
	public bool turned;

	void Start()
	{
		timer = 3;
		angle1 = -52.52f;
		angle2 = 22.7f;
		Invoke("turn_turret", Random.Range(3, 30));
	}

	void Update()
	{
		timer += Time.deltaTime;
		if (turned)
		{
			// Lerp clamps timer/2.25, so each sweep takes 2.25 seconds and then holds. Because
			// timer starts at 3, the first frames already sit at the rest angle.
			transform.localEulerAngles = new Vector3(0, Mathf.Lerp(angle1, angle2, timer/2.25f), 0);
		}
		else
		{
			transform.localEulerAngles = new Vector3(0, Mathf.Lerp(angle2, angle1, timer/2.25f), 0);
		}
	}

	public void turn_turret()
	{
		timer = 0;
		turned = true;
		Invoke("turn_back", 3);
	}

	public void turn_back()
	{
		timer = 0;
		turned = false;
		Invoke("turn_turret", Random.Range(3, 30));
	}
}
