/*
 * Shows a credits panel. Awake fills its text from a resource and hides it. An open click pulses
 * the pressed button and slides the window down from above with an overlay image, and a close
 * click slides it back up and hides both.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ImCredit : MonoBehaviour {
	[SerializeField] private Text creditText;
	[SerializeField] private GameObject creditWindow;
	[SerializeField] private Image braindImage;


	private void Awake() {
		creditWindow.SetActive(false);
		LoadCreditText();
	}

	/// <summary>
	/// Requires a TextAsset at Resources/Data/credit; if none is found, Load returns null and
	/// reading its text throws.
	/// </summary>
	void LoadCreditText() {
		TextAsset textAsset = Resources.Load<TextAsset>("Data/credit");
		creditText.text = textAsset.text;
	}

	public void OnClickCreditButton(GameObject obj) {
		Sound.PlaySE("kettei-01");
		StartCoroutine(PushButtonMotion(obj));
		StartCoroutine(OpenWindowMotion());
	}

	/// <summary>
	/// Shrinks the pressed button from 1.5 to 1 in 0.2 s while it is non-interactable, then sets
	/// the scale to exactly 1 and enables it again.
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
	/// The window moves from y 450 to -20 (at 0.1 s it is at 215), then back up to 0, giving a
	/// small bounce.
	/// </summary>
	private IEnumerator OpenWindowMotion() {
		braindImage.gameObject.SetActive(true);
		float time = 0.2f;
		{
			float currentTime = 0f;
			creditWindow.transform.localPosition = new Vector2(0f, 450f);
			creditWindow.SetActive(true);
			while (currentTime < time) {
				currentTime += Time.deltaTime;
				creditWindow.transform.localPosition = new Vector2(0f, 450f - Mathf.Clamp01(currentTime / time) * 470f);
				yield return null;
			}
			time = 0.2f;
			currentTime = 0f;
			while (currentTime < time) {
				currentTime += Time.deltaTime;
				creditWindow.transform.localPosition = new Vector2(0f, -20f + Mathf.Clamp01(currentTime / time) * 20f);
				yield return null;
			}
		}
	}

	public void OnClickCloseCreditButton(GameObject obj) {
		// Ignores clicks while this component is disabled, since button events still call it then.
		if (enabled == false) return;

		Sound.PlaySE("cancel-02");
		StartCoroutine(PushButtonMotion(obj));
		StartCoroutine(CloseWindowMotion());
	}


	/// <summary>
	/// After 0.1 s the window dips to -20, rises to 450 and is deactivated along with the overlay.
	/// </summary>
	private IEnumerator CloseWindowMotion() {

		yield return new WaitForSeconds(0.1f);

		float time = 0.2f;
		{
			float currentTime = 0f;
			while (currentTime < time) {
				currentTime += Time.deltaTime;
				creditWindow.transform.localPosition = new Vector2(0f, 0f - Mathf.Clamp01(currentTime / time) * 20f);
				yield return null;
			}
			time = 0.2f;
			currentTime = 0f;
			while (currentTime < time) {
				currentTime += Time.deltaTime;
				creditWindow.transform.localPosition = new Vector2(0f, -20f + Mathf.Clamp01(currentTime / time) * 470f);
				yield return null;
			}
		}
		creditWindow.SetActive(false);
		braindImage.gameObject.SetActive(false);
	}
}
