/*
 * A one-second smoke puff. It detaches from its parent and faces the camera. It fades from half
 * alpha at 0.5 per second and grows by nine times its starting scale per second, reaching about
 * ten times that size before it is destroyed.
 */
using UnityEngine;

public class smoke_script : MonoBehaviour
{
	[HideInInspector]
	public float current_alpha;
	[HideInInspector]
	public float size_mult;
	[HideInInspector]
	public SpriteRenderer costume;
	[HideInInspector]
	public float og_size;

	void Start()
	{
		// Uses a default starting scale when the spawner set none.
		if (og_size == 0) og_size = 0.1f;
		transform.parent = null;
		costume = GetComponent<SpriteRenderer>();
		size_mult = 1;
		current_alpha = 0.5f;
		transform.localScale = Vector3.one * og_size;
		Invoke("die", 1);
	}

	void Update()
	{
		transform.LookAt(Camera.main.transform.position);
		if (current_alpha > 0.5f)
		{
			current_alpha -= Time.deltaTime * 1.5f;
		}
		else
		{
			current_alpha -= Time.deltaTime * 0.5f;
		}
		costume.color = new Color(1, 1, 1, current_alpha);
		size_mult += 9 * Time.deltaTime;
		transform.localScale = Vector3.one * og_size * size_mult;
	}

	public void die()
	{
		Destroy(gameObject);
	}
}
