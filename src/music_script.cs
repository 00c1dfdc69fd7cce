/*
 * Sets an audio source's volume from the shared music setting every frame. A menu copy survives
 * scene loads, destroys itself if another music_script already exists, and is removed once
 * SampleScene becomes active.
 */
using UnityEngine;
using Photon.Pun;

public class music_script : MonoBehaviour
{
	public bool for_menu;
	public AudioSource sound;

	void Start()
	{
		if (sound == null)
		{
			sound = GetComponent<AudioSource>();
		}
		if (for_menu)
		{
			if (FindObjectsOfType<music_script>().Length > 1)
			{
				Destroy(gameObject);
			}
			DontDestroyOnLoad(gameObject);
		}
	}

	void Update()
	{
		sound.volume = AAA.music_vol;
		if (for_menu)
		{
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "SampleScene")
			{
				Destroy(gameObject);
			}
		}
	}
}
