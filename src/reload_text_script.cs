/*
 * Counts a reload down on a text label once per second from the whole reload time. The label hides
 * when the count passes below zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class reload_text_script : MonoBehaviour
{
	public Text text;
	public float time_left;

	void Start()
	{
		time_left = 0;
		if (!text)
		{
			text = GetComponent<Text>();
		}
		text.enabled = false;
	}

	public void reload(float reload_time)
	{
		// The +1 is used up by the first show_reload call, which subtracts one before displaying.
		time_left = reload_time+1;
		CancelInvoke();
		show_reload();
		return;
	}

	public void show_reload()
	{
		time_left -= 1;
		if (time_left >= 0)
		{
			text.text = "RELOADING..."+((int)time_left).ToString();
			// At zero the label reads READY, unless the fire button is being held.
			if (time_left == 0 && Input.GetKey(KeyCode.Mouse0) == false)
			{
				text.text = "READY";
			}
			text.enabled = true;
			Invoke("show_reload", 1);
		}
		else
		{
			text.enabled = false;
		}
		
	}
}
