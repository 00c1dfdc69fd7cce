/*
 * Slides a message up from y -50 to 100 over its first second and holds it there until five
 * seconds. It then slides back down during the sixth second and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class single_message : MonoBehaviour
{
	public Text text;
	public RectTransform rect;
	public AudioSource sound;
	public float timer;

	void Start()
	{
		if (text == null)
		{
			text = GetComponent<Text>();
		}
		if (rect == null)
		{
			rect = GetComponent<RectTransform>();
		}
		if (sound == null)
		{
			sound = GetComponent<AudioSource>();
		}
		sound.volume = AAA.sfx_vol;
		timer = 0;
	}

	void Update()
	{
		timer += Time.deltaTime;
		if (timer < 5)
		{
			// Lerp clamps its factor, so the message stays at 100 from one to five seconds.
			rect.anchoredPosition = new Vector2(0, Mathf.Lerp(-50, 100, timer));
		}
		else
		{
			rect.anchoredPosition = new Vector2(0, Mathf.Lerp(100, -50, timer-5));
		}

		if (timer >= 6)
		{
			Destroy(gameObject);
		}
	}
}
