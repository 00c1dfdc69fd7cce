/*
 * Plays a one-shot clip at its own position with either the music or the sfx volume. Once playback
 * stops, it destroys its object.
 */
using UnityEngine;

public class sound_obj_script : MonoBehaviour
{
	public AudioClip sound;
	public int min_distance;
	public bool isMusic;
	private AudioSource source;

	void Start()
	{
		source = GetComponent<AudioSource>();
		source.clip = sound;
		source.minDistance = min_distance;
		source.Play();
		if (isMusic)
		{
			source.volume = AAA.music_vol;
		}
		else
		{
			source.volume = AAA.sfx_vol;
		}
	}

	void Update()
	{
		if (source.isPlaying == false)
		{
			Destroy(gameObject);
		}
	}
}
