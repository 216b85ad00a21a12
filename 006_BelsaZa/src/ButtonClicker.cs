using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays mouseClickSound when the button on this object is clicked or the toggle changes; an empty
/// name plays nothing.
/// </summary>
public class ButtonClicker : MonoBehaviour
{
	public string mouseClickSound;

	private void Awake()
	{
		Button button = GetComponent<Button>();
		if (button != null)
		{
			button.onClick.AddListener(PlayClick);
		}

		Toggle toggle = GetComponent<Toggle>();
		if (toggle != null)
		{
			toggle.onValueChanged.AddListener(isOn => PlayClick());
		}
	}

	private void PlayClick()
	{
		if (!string.IsNullOrEmpty(mouseClickSound))
		{
			MasterAudio.PlaySoundAndForget(mouseClickSound);
		}
	}
}
