/*
 * Runs a settings panel whose window slides in and out from above and whose two sliders set BGM
 * and SE volume through Sound. An open click pulses the pressed button and shows an overlay image
 * along with the window. A close click runs the reverse motion and hides both the window and the
 * overlay at its end.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ImConfig : MonoBehaviour {
	[SerializeField] private GameObject configWindow;
	[SerializeField] private Slider bgmVolumeSlider;
	[SerializeField] private Slider seVolumeSlider;
	[SerializeField] private Image braindImage;


	/// <summary>
	/// Hidden at start, so OpenWindowMotion is what first shows the window.
	/// </summary>
	private void Awake() {
		configWindow.SetActive(false);
	}

	public void OnClickConfigButton(GameObject obj) {
		Sound.PlaySE("kettei-01");
		StartCoroutine(PushButtonMotion(obj));
		StartCoroutine(OpenWindowMotion());
	}

	/// <summary>
	/// Scales the button from 1.5 down to 1 over 0.2 s (at 0.1 s the scale is 1.25) and keeps it
	/// non-interactable meanwhile, so repeat clicks during the pulse are ignored.
	/// </summary>
	private IEnumerator PushButtonMotion(GameObject obj) {
		var btn = obj.GetComponent<Button>();
		btn.interactable = false;
		{
			float time = 0.2f;
			float currentTime = 0f;
			while (currentTime < time) {
				currentTime += Time.deltaTime;
				float scale = 1.5f - Mathf.Clamp01(currentTime / time) * 0.5f;
				obj.transform.localScale = new Vector2(scale, scale);
				yield return null;
			}
		}
		obj.transform.localScale = Vector2.one;
		btn.interactable = true;
	}

	/// <summary>
	/// Drops the window from y 450 to -20 in 0.2 s, then raises it to rest at 0. Clamp01 keeps the
	/// last frame's extra time from carrying the window past either end.
	/// </summary>
	private IEnumerator OpenWindowMotion() {
		braindImage.gameObject.SetActive(true);
		float time = 0.2f;
		{
			float currentTime = 0f;
			configWindow.transform.localPosition = new Vector2(0f, 450f);
			configWindow.SetActive(true);
			while (currentTime < time) {
				currentTime += Time.deltaTime;
				configWindow.transform.localPosition = new Vector2(0f, 450f - Mathf.Clamp01(currentTime / time) * 470f);
				yield return null;
			}
			time = 0.2f;
			currentTime = 0f;
			while (currentTime < time) {
				currentTime += Time.deltaTime;
				configWindow.transform.localPosition = new Vector2(0f, -20f + Mathf.Clamp01(currentTime / time) * 20f);
				yield return null;
			}
		}
	}

	public void OnClickCloseConfigButton(GameObject obj) {
		// UI events still reach a disabled component, so this check makes clicks do nothing while
		// it is disabled.
		if (enabled == false) return;

		Sound.PlaySE("cancel-02");
		StartCoroutine(PushButtonMotion(obj));
		StartCoroutine(CloseWindowMotion());
	}


	/// <summary>
	/// Waits 0.1 s, then dips the window from 0 to -20 and slides it up to 450 before deactivating
	/// it and the overlay.
	/// </summary>
	private IEnumerator CloseWindowMotion() {

		yield return new WaitForSeconds(0.1f);

		float time = 0.2f;
		{
			float currentTime = 0f;
			while (currentTime < time) {
				currentTime += Time.deltaTime;
				configWindow.transform.localPosition = new Vector2(0f, 0f - Mathf.Clamp01(currentTime / time) * 20f);
				yield return null;
			}
			time = 0.2f;
			currentTime = 0f;
			while (currentTime < time) {
				currentTime += Time.deltaTime;
				configWindow.transform.localPosition = new Vector2(0f, -20f + Mathf.Clamp01(currentTime / time) * 470f);
				yield return null;
			}
		}
		configWindow.SetActive(false);
		braindImage.gameObject.SetActive(false);
	}

	public void OnChangeBgmVolume() {
		Sound.SetBgmVolume(bgmVolumeSlider.value);
	}

	public void OnChangeSeVolume() {
		Sound.SetSeVolume(seVolumeSlider.value);
	}
}
