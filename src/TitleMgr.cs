/*
 * Runs the title screen. Awake hides the confirm window and overlay, plays titleBgm and fades in.
 * Start loads the Stage scene. The language button flips PlayerData.Language, saves and reloads
 * Title. Delete opens a confirm window that needs three decision clicks before PlayerData.Delete
 * runs. Closing the window, by cancel or by the final decision, resets it to its first message.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TitleMgr : MonoBehaviour {
	public string titleBgm;

	[SerializeField] private Button startButtom;
	[SerializeField] private Button deleteButton;
	[SerializeField] private GameObject confirmWindow;
	[SerializeField] private Image braindImage;
	[SerializeField] private Button okButton;
	[SerializeField] private Button cancelButton;
	[SerializeField] private Text confirmText;
	[SerializeField] private Text confirmText2;
	[SerializeField] private Text confirmText3;

	private void Awake() {
		confirmWindow.SetActive(false);
		braindImage.gameObject.SetActive(false);

		Sound.PlayBGM(titleBgm);
		FadeScreen.FadeIn(2f);
	}

	public void OnClickStart(GameObject btn) {
		Sound.PlaySE("kettei-01");
		StartCoroutine(PushButtonMotion(btn));
		SceneMgr.LoadSceneAnync("Stage", 0.5f, true);
	}

	public void OnClickLunguageButton(GameObject btn) {
		Sound.PlaySE("kettei-01");
		// Any value other than JPN, including an unset one, becomes JPN.
		if( PlayerData.Language == "JPN") {
			PlayerData.Language = "ENG";
		} else {
			PlayerData.Language = "JPN";
		}
		PlayerData.Save();
		StartCoroutine(PushButtonMotion(btn));
		SceneMgr.LoadSceneAnync("Title", 0.5f, true);
	}

	public void OnClickDeleteButton(GameObject btn) {
		Sound.PlaySE("kettei-01");
		braindImage.gameObject.SetActive(true);
		StartCoroutine(PushButtonMotion(btn));
		StartCoroutine(OpenWindowMotion(confirmWindow));
	}

	public void OnClickDicisionButton(GameObject btn) {
		// The three texts act as steps. The first two clicks swap the visible text. The third,
		// when neither earlier text is active, deletes the save and closes the window.
		if (confirmText.gameObject.activeInHierarchy) {
			Sound.PlaySE("kettei-02");
			StartCoroutine(PushButtonMotion(btn));
			confirmText.gameObject.SetActive(false);
			confirmText2.gameObject.SetActive(true);
		} else if (confirmText2.gameObject.activeInHierarchy) {
			Sound.PlaySE("kettei-02");
			StartCoroutine(PushButtonMotion(btn));
			confirmText2.gameObject.SetActive(false);
			confirmText3.gameObject.SetActive(true);
		} else {
			Sound.PlaySE("bom30");
			StartCoroutine(CloseWindowMotion(confirmWindow));
			PlayerData.Delete();

			FadeScreen.WhiteIn(1f);
		}
	}

	public void OnClickCancelButton(GameObject btn) {
		Sound.PlaySE("cancel-02");
		StartCoroutine(PushButtonMotion(btn));
		StartCoroutine(CloseWindowMotion(confirmWindow));
	}

	/// <summary>
	/// Shrinks the button from 1.5 to 1 over 0.2 s and leaves it off 0.3 s longer, so one press
	/// cannot register twice in a row.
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
		yield return new WaitForSeconds(0.3f);
		btn.interactable = true;
	}

	/// <summary>
	/// Slides the window from y 450 to -20, then settles it at 0, with each leg taking 0.2 s.
	/// </summary>
	private IEnumerator OpenWindowMotion(GameObject obj) {
		float time = 0.2f;
		{
			float currentTime = 0f;
			obj.transform.localPosition = new Vector2(0f, 450f);
			obj.SetActive(true);
			while (currentTime < time) {
				currentTime += Time.deltaTime;
				obj.transform.localPosition = new Vector2(0f, 450f - Mathf.Clamp01(currentTime / time) * 470f);
				yield return null;
			}
			time = 0.2f;
			currentTime = 0f;
			while (currentTime < time) {
				currentTime += Time.deltaTime;
				obj.transform.localPosition = new Vector2(0f, -20f + Mathf.Clamp01(currentTime / time) * 20f);
				yield return null;
			}
		}
		// OK and cancel turn on only when the window has finished sliding to y 0.
		okButton.interactable = true;
		cancelButton.interactable = true;
	}

	private IEnumerator CloseWindowMotion(GameObject obj) {
		// Turned off first so neither can fire again while the window leaves.
		okButton.interactable = false;
		cancelButton.interactable = false;

		yield return new WaitForSeconds(0.1f);

		float time = 0.2f;
		{
			float currentTime = 0f;
			while (currentTime < time) {
				currentTime += Time.deltaTime;
				obj.transform.localPosition = new Vector2(0f, 0f - Mathf.Clamp01(currentTime / time) * 20f);
				yield return null;
			}
			time = 0.2f;
			currentTime = 0f;
			while (currentTime < time) {
				currentTime += Time.deltaTime;
				obj.transform.localPosition = new Vector2(0f, -20f + Mathf.Clamp01(currentTime / time) * 470f);
				yield return null;
			}
		}
		obj.SetActive(false);
		braindImage.gameObject.SetActive(false);
		// Resets to the first of the three steps, so the next open starts the confirmation from
		// the beginning.
		confirmText.gameObject.SetActive(true);
		confirmText2.gameObject.SetActive(false);
		confirmText3.gameObject.SetActive(false);
	}
}
