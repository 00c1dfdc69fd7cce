/*
 * Runs a foot soldier. The owner, or the offline copy, targets the nearest tank from the opposing
 * team's list and either walks toward it or along a random flat heading. It re-rolls between those
 * two modes every 1 to 19 seconds. Heavy moving bodies damage it on collision, and it is destroyed
 * when hp reaches zero or it falls below y = -10.
 */
using UnityEngine;
using System.Collections.Generic;
using Photon.Pun;

public class person_script : MonoBehaviour
{
	public bool friendly;
	public PhotonView view;
	public Rigidbody rb;
	public hp_script hp;
	public GameObject target;
	public bool following_closest;
	[HideInInspector]
	public Vector3 random_dir = Vector3.zero;

	void Start()
	{
		if (!view)
		{
			view = GetComponent<PhotonView>();
		}
		if (!rb)
		{
			rb = GetComponent<Rigidbody>();
		}
		if (!hp)
		{
			hp = GetComponent<hp_script>();
		}
		following_closest = false;
		find_closest();
		switch_modes();
	}

	void Update()
	{
		if (view.IsMine || PhotonNetwork.IsConnected == false)
		{
			movement();
		}
		if (hp.hp <= 0 || transform.position.y <= -10)
		{
			if (PhotonNetwork.IsConnected == false)
			{
				Destroy(gameObject);
			}
			if (view.IsMine)
			{
				PhotonNetwork.Destroy(gameObject);
			}
		}
		find_closest();
	}

	public void switch_modes()
	{
		if (view.IsMine || PhotonNetwork.IsConnected == false)
		{
			// Random.Range(0, 3) returns 0, 1 or 2. About two thirds of rolls therefore follow the
			// target, and one third pick a random heading.
			int rand = Random.Range(0, 3);
			if (rand >= 2)
			{
				following_closest = false;
				random_dir = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f));
			}
			else
			{
				following_closest = true;
			}
		}
		Invoke("switch_modes", Random.Range(1, 20));
	}

	void OnCollisionEnter(Collision other)
	{
		if (other.gameObject.isStatic) return;
		Rigidbody rb_other = other.transform.GetComponentInParent<Rigidbody>();
		// Only bodies more than twice this one's mass can cause damage.
		if (rb_other && rb_other.mass > rb.mass * 2)
		{
			if (Vector3.Magnitude(rb_other.velocity - rb.velocity) > 0)
			{
				// Damage is the other body's kinetic energy at the relative speed, scaled down.
				// For example, 1000 kg closing at 10 m/s gives 0.5*1000*100/10000 = 5, which is
				// then truncated to an int.
				float damage = 0.5f * rb_other.mass * Mathf.Pow(Vector3.Magnitude(rb_other.velocity - rb.velocity), 2);
				damage /= 10000;
				hp.take_damage((int)damage);
			}
		}
	}

	public void movement()
	{
		if (following_closest && target)
		{
			// Walks at 2 units per second. The euler reset at the end keeps the soldier upright
			// after LookAt tilts it toward a higher or lower target.
			transform.position += (target.transform.position - transform.position).normalized * 2 * Time.deltaTime;
			transform.LookAt(target.transform);
		}
		else
		{
			transform.position += random_dir.normalized * 2 * Time.deltaTime;
			if (target)
			{
				transform.LookAt(target.transform);
			}
			else if (random_dir != Vector3.zero)
			{
				// A zero heading gives no direction to face, so it is skipped.
				transform.forward = random_dir;
			}
		}
		Vector3 ogy = transform.eulerAngles;
		transform.eulerAngles = new Vector3(0, ogy.y, 0);
	}

	public void find_closest()
	{
		if (view.IsMine || PhotonNetwork.IsConnected == false)
		{
			List<tank_stats> enemies = new List<tank_stats>();
			if (friendly == false)
			{
				enemies = enable_controls.FRIENDLY_TANKS;
			}
			if (friendly == true)
			{
				enemies = enable_controls.RED_TANKS;
			}
			
			// The large starting value lets the first enemy win. An empty list leaves the previous
			// target in place.
			float closestdist = 999999;
			for (int i = 0; i < enemies.Count; i++)
			{
				if (Vector3.Distance(transform.position, enemies[i].transform.position) < closestdist)
				{
					target = enemies[i].gameObject;
					closestdist = Vector3.Distance(transform.position, enemies[i].transform.position);
				}
			}
		}
		Invoke("find_closest", Random.Range(1, 10));
	}
}
