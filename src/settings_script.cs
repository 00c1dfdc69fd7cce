/*
 * Toggles the settings panel with Escape in every scene except the join room. The cursor is freed
 * while the panel is open, and its earlier lock state is restored on close. Opening loads the
 * sliders and sensitivity label from the shared AAA values, and the slider callbacks write
 * straight back to them. Closing the panel or going home saves them through AAA.write_data.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class settings_script : MonoBehaviour
{
	public static bool settings_active;
	public GameObject everything;
	public CursorLockMode mouselock_before_settings;
	public Text current_sens;

	public Slider sliderSens;
	public Slider sliderMaster;
	public Slider sliderMusic;
	public Slider sliderSfx;

	void Start()
	{
		settings_active = false;
		everything.SetActive(false);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (SceneManager.GetActiveScene().name != "join room")
			{
				esc_pressed();
			}
		}
	}

	public void esc_pressed()
	{
		settings_active = !settings_active;
		everything.SetActive(settings_active);
		if (settings_active)
		{
			mouselock_before_settings = Cursor.lockState;
			Cursor.lockState = CursorLockMode.None;
			// Clears the UI selection so no previously focused control stays selected while the
			// panel is open.
			EventSystem.current.SetSelectedGameObject(null);
			// Truncates to one decimal, so 2.37 shows as 2.3. A whole number would print with no
			// decimal, so a fractional part under 0.1 rebuilds the label as, for example, 2.0.
			// That form is also what the default check below matches.
			current_sens.text = ((int)(AAA.mouse_sens * 10) / 10f)+"";
			if (AAA.mouse_sens%1 < 0.1f)
			{
				current_sens.text = ((int)AAA.mouse_sens) + ".0";
			}
			if (current_sens.text == "2.0")
			{
				current_sens.text += " (default)";
			}
			sliderSens.value = AAA.mouse_sens;
			sliderMaster.value = AAA.master_vol;
			sliderMusic.value = AAA.music_vol;
			sliderSfx.value = AAA.sfx_vol;
		}
		else
		{
			AAA.write_data();
			Cursor.lockState = mouselock_before_settings;
			// Outside a tank the cursor stays free, whatever lock state was saved.
			if (FindObjectOfType<enable_controls>() && FindObjectOfType<enable_controls>().inTank == false)
			{
				Cursor.lockState = CursorLockMode.None;
			}
		}
	}

	public void go_home()
	{
		AAA.write_data();
		if (PhotonNetwork.IsConnected)
		{
			PhotonNetwork.LeaveRoom();
		}
		// Settings are saved before leaving the room and loading the join room scene.
		SceneManager.LoadScene("join room");
	}

	public void quit()
	{
		Application.Quit();
	}

	public void set_sens(float new_sens)
	{
		AAA.mouse_sens = new_sens;
		current_sens.text = ((int)(AAA.mouse_sens * 10) / 10f) + "";
		if (AAA.mouse_sens % 1 < 0.1f)
		{
			current_sens.text = ((int)AAA.mouse_sens) + ".0";
		}
		if (current_sens.text == "2.0")
		{
			current_sens.text += " (default)";
		}
	}

	public void set_master_vol(float new_vol)
	{
		AAA.master_vol = new_vol;
	}

	public void set_music_vol(float new_music)
	{
		AAA.music_vol = new_music;
	}

	public void set_sfx_vol(float new_sfx)
	{
		AAA.sfx_vol = new_sfx;
	}
}
