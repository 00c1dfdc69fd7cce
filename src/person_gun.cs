/*
 * Fires a soldier's gun at its target. Every 2.5 to 4 seconds try_fire raycasts up to 100 units
 * toward the target and shoots only if the first hit has armor or belongs to a tank. A shot plays
 * its sound here and on other clients, spawns a networked fake bullet, and spawns a local real
 * bullet with slight spread, damage 3 and penetration 3.
 */
using UnityEngine;
using Photon.Pun;

public class person_gun : MonoBehaviour
{
	public GameObject shot_loc;
	public GameObject bullet;
	public person_script person;
	public AudioSource sound;
	[HideInInspector]
	public enable_controls enbl;

	void Start()
	{
		if (person == null)
		{
			person = GetComponent<person_script>();
		}
		if (sound == null)
		{
			sound = GetComponent<AudioSource>();
		}
		enbl = FindAnyObjectByType<enable_controls>();
		try_fire();
	}

	void Update()
	{
		if (person.target)
		{
			// Keeps the muzzle pointed at the target each frame; with no target it returns to the
			// parent's facing.
			shot_loc.transform.LookAt(person.target.transform);
		}
		else
		{
			shot_loc.transform.localRotation = Quaternion.Euler(0, 0, 0);
		}
	}

	public void fire()
	{
		sound.Play();
		enbl.view.RPC("PLAY_SOUND", RpcTarget.Others, sound.clip.name, transform.position.x, transform.position.y, transform.position.z, (int)sound.minDistance, false);
		PhotonNetwork.Instantiate("bullet fake", shot_loc.transform.position, shot_loc.transform.rotation, 0);
		GameObject shot = Instantiate(bullet, shot_loc.transform.position, shot_loc.transform.rotation);
		// Adds up to one degree of random spread on each axis.
		shot.transform.Rotate(new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)));
		shot.GetComponent<bullet_script>().trail_size = 0.05f;
		shot.GetComponent<bullet_script>().damage = 3;
		shot.GetComponent<bullet_script>().pen = 3;
		shot.GetComponent<bullet_script>().isFake = false;
	}

	public void try_fire()
	{
		// Only the owning client, or offline play, aims and fires, but the reschedule below runs
		// on every copy, so the loop never stops.
		if (person.view.IsMine || PhotonNetwork.IsConnected == false)
		{
			if (person.target)
			{
				shot_loc.transform.forward = person.target.transform.position - shot_loc.transform.position;
				RaycastHit hit;
				if (Physics.Raycast(shot_loc.transform.position, shot_loc.transform.forward, out hit, 100f))
				{
					if (hit.transform.GetComponent<armor>() || hit.transform.GetComponentInParent<tank_stats>())
					{
						fire();
					}
				}
			}
		}
		Invoke("try_fire", Random.Range(2.5f, 4f));
	}
}
