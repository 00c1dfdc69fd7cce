/*
 * Drives a tank hull from WASD, or from inputs a bot sets directly. Each Update checks whether the
 * hull is upside down, reads inputs, and moves the parent tank_stats transform by a custom
 * velocity. It also scrolls the track textures, handles righting with R, and awards score near a
 * touched cart. Speed, acceleration and turn rate are copied from tank_stats at Start. Enabling a
 * non-bot driver requests Photon ownership of tank_view, or of the stats view when tank_view is
 * unset.
 */
using UnityEngine;
using Photon.Pun;

public class tank_driving_script : MonoBehaviour
{
	public bool bot;
	[HideInInspector]
	public tank_stats stats;
	public gun_script GUNNER_CTRLS;
	public PhotonView tank_view;
	[HideInInspector]
	public float max_speed;
	[HideInInspector]
	public float acc;
	[HideInInspector]
	public float traverse_speed;
	[HideInInspector]
	public float tracks_offset_speed;
	public Vector3 vel;
	
	[HideInInspector]
	public Rigidbody rb;
	[HideInInspector]
	public int forward_input;
	[HideInInspector]
	public int side_input;

	[HideInInspector]
	public bool flipped_over;
	[HideInInspector]
	public bool orienting;
	[HideInInspector]
	public Vector3 float_pos;
	[HideInInspector]
	public Quaternion float_rot;

	public Material track_mat;
	[HideInInspector]
	public Material right_track_mat;
	[HideInInspector]
	public Material left_track_mat;
	public MeshRenderer[] track_right;
	public MeshRenderer[] track_left;

	[HideInInspector]
	public float offset_right;
	[HideInInspector]
	public float offset_left;

	public GameObject press_r_image;

	[HideInInspector]
	public cart_script cart;

	void Awake()
	{
		// Stats is fetched in Awake because OnEnable runs before Start and needs stats.view.
		stats = GetComponentInParent<tank_stats>();
	}

	void OnEnable()
	{
		if (!cart)
		{
			cart = FindObjectOfType<cart_script>();
		}
		orienting = false;
		// Re-enabling clears any interrupted righting and turns gravity back on.
		if (rb)
		{
			rb.useGravity = true;
		}

		if (bot == true)
		{
			return;
		}
		if (tank_view)
		{
			tank_view.RequestOwnership();
			return;
		}
		if (stats)
		{
			stats.view.RequestOwnership();
		}
	}

	void Start()
	{
		vel = Vector3.zero;
		stats = GetComponentInParent<tank_stats>();
		max_speed = stats.max_speed;
		acc = stats.acc;
		traverse_speed = stats.traverse_speed;
		if (!rb)
		{
			rb = GetComponentInParent<Rigidbody>();
		}
		// Each side gets its own material copy so the two tracks can scroll independently. The
		// loop indexes track_left by track_right's length, so both arrays must be the same size.
		right_track_mat = new Material(track_mat);
		left_track_mat = new Material(track_mat);
		for (int i = 0; i < track_right.Length; i++)
		{
			track_right[i].material = right_track_mat;
			track_left[i].material = left_track_mat;
		}
		tracks_offset_speed = 1;
	}

	void Update()
	{
		// The hull counts as upside down when its up vector points below horizontal.
		flipped_over = stats.transform.up.y < 0;
		get_inputs();
		movement();
		movement_anims();
		reorient();
		give_points_for_cart();
	}

	public void get_inputs()
	{
		if (bot == true)
		{
			return;
		}
		forward_input = 0;
		if (Input.GetKey(KeyCode.W))
		{
			forward_input++;
		}
		if (Input.GetKey(KeyCode.S))
		{
			forward_input--;
		}
		side_input = 0;
		if (Input.GetKey(KeyCode.D))
		{
			side_input++;
		}
		if (Input.GetKey(KeyCode.A))
		{
			side_input--;
		}

		// Driving input is zeroed while the hull is flipped or being righted.
		if (flipped_over || orienting)
		{
			forward_input = 0;
			side_input = 0;
		}
	}

	public void movement()
	{
		if (flipped_over || orienting)
		{
			forward_input = 0;
			side_input = 0;
		}

		// From near standstill, under 0.1, thrust is quadrupled for a quicker start.
		float vel_speedup = 1;
		if (vel.magnitude < 0.1f)
		{
			vel_speedup = 4;
		}
		// Drag removes acc per second. Speeds under 0.1 snap to zero so the vector cannot jitter
		// around rest.
		vel -= vel.normalized * acc * Time.deltaTime;
		if (vel.magnitude < 0.1f)
		{
			vel = Vector3.zero;
		}
		// Thrust adds 2*acc per second along the hull's forward. With input held, the net gain
		// after drag is acc per second; with acc 4, speed rises 4 units per second each second.
		vel += stats.transform.forward * acc * Time.deltaTime * forward_input * vel_speedup * 2;
		if (vel.magnitude > max_speed)
		{
			vel = vel.normalized * max_speed;
		}
		stats.transform.position += vel * Time.deltaTime;
		Vector3 hull_euler = stats.transform.rotation.eulerAngles;

		float forward_rot = 1;
		if (forward_input >= 0)
		{
			forward_rot = 1;
			if (forward_input != 0 && side_input != 0)
			{
				// Turning while driving forward scales the turn rate by (speed/max)^0.75*2, so
				// half speed gives about 1.19. It also bleeds off half the velocity per second.
				forward_rot = Mathf.Pow(vel.magnitude / max_speed, 0.75f) * 2;
				vel -= vel * Time.deltaTime / 2;
			}

		}
		else
		{
			forward_rot = -1;
		}
		if (forward_input != -1)
		{
			// Except in reverse, velocity is steered toward the hull's facing, so the tank follows
			// its turns rather than sliding sideways.
			vel = Vector3.Lerp(vel, stats.transform.forward * vel.magnitude, Time.deltaTime * 2);
		}

		hull_euler.y += forward_rot * traverse_speed * Time.deltaTime * side_input;
		stats.transform.rotation = Quaternion.Euler(hull_euler);

		if (side_input != 0 && GUNNER_CTRLS)
		{
			GUNNER_CTRLS.unjitter_cam();
		}

	}

	public void movement_anims()
	{
		// Scrolls the track textures at 1 unit per second. Driving forward moves both tracks
		// except the one on the inside of a turn, a turn in place runs them in opposite
		// directions, and reverse mirrors forward.
		switch (forward_input)
		{
			case 1:
				if (side_input != 1) { offset_right += Time.deltaTime * tracks_offset_speed; }
				if (side_input != -1) { offset_left += Time.deltaTime * tracks_offset_speed; }
				break;
			case 0:
				if (side_input == 1)
				{
					offset_right -= Time.deltaTime * tracks_offset_speed;
					offset_left += Time.deltaTime * tracks_offset_speed;
				}
				if (side_input == -1)
				{
					offset_right += Time.deltaTime * tracks_offset_speed;
					offset_left -= Time.deltaTime * tracks_offset_speed;
				}
				break;
			case -1:
				if (side_input != 1) { offset_right -= Time.deltaTime * tracks_offset_speed; }
				if (side_input != -1) { offset_left -= Time.deltaTime * tracks_offset_speed; }
				break;
		}
		right_track_mat.mainTextureOffset = new Vector2(0, offset_right);
		left_track_mat.mainTextureOffset = new Vector2(0, offset_left);
	}

	public void reorient()
	{
		if (flipped_over)
		{
			if (press_r_image)
			{
				press_r_image.SetActive(true);
			}
		}
		else
		{
			if (press_r_image)
			{
				press_r_image.SetActive(false);
			}
		}
		if (orienting)
		{
			// While righting, the hull floats toward a point 2 units above where it started, with
			// gravity off and spin cancelled, until finish_reorienting runs a second later.
			stats.transform.position = Vector3.Lerp(stats.transform.position, float_pos, Time.deltaTime * 2);
			rb.useGravity = false;
			rb.angularVelocity = Vector3.zero;
		}

		if (orienting == false && Input.GetKeyDown(KeyCode.R) && bot == false)
		{
			start_reorienting();
		}

	}

	public void start_reorienting()
	{
		// The guard stops a second R press from scheduling another finish_reorienting.
		if (orienting == false)
		{
			float_pos = stats.transform.position;
			float_pos.y += 2;
			// Assigning forward rebuilds the rotation with world up, which rights the hull while
			// keeping its heading.
			stats.transform.forward = stats.transform.forward;
			orienting = true;
			Invoke("finish_reorienting", 1);
		}
	}

	public void finish_reorienting()
	{
		orienting = false;
		rb.useGravity = true;
	}

	public void give_points_for_cart()
	{
		if (bot == true) return;
		if (!cart) return;
		if (cart.touching && Vector3.Distance(cart.transform.position, transform.position) < 20)
		{
			// Adds 0.4 points per second while the cart is touched and this tank is within 20
			// units of it.
			AAA.SCORE += 0.4f * Time.deltaTime;
		}
	}
}
