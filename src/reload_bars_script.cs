/*
 * Animates a UI bar refilling: reload drops the rect's top offset to -2, and Update raises it back
 * to 0 over the given reload time.
 */
using UnityEngine;

public class reload_bars_script : MonoBehaviour
{
	[HideInInspector]
	public RectTransform rect;
	[HideInInspector]
	public float reload_time;

	void Start()
	{
		rect = GetComponent<RectTransform>();
		setTop(0);
	}

	void Update()
	{
		if (rect.offsetMax.y < 0)
		{
			// The top rises 2 units per reload_time seconds, so a 3-second reload refills in 3
			// seconds.
			setTop(rect.offsetMax.y + (Time.deltaTime / reload_time) * 2);
		}
		else
		{
			setTop(0);
		}
	}

	public void setTop(float topamt)
	{
		rect.offsetMax = new Vector2(rect.offsetMax.x, topamt);
	}

	public void reload(float time)
	{
		reload_time = time;
		setTop(-2);
	}
}
