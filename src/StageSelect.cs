/*
 * Runs the stage select screen, where stages sit 1.5 units apart along x and are found by a
 * downward box cast at each slot. Arrow keys, arrow buttons and horizontal mouse drags step the
 * selection. Each step shows the stage's name, tips and clear mark, sets which arrows work and
 * slides a camera base to the stage. Only stages passing IsOpenedStage can be selected. The start
 * button's interactable flag gates starting. isCameraMoving blocks arrow keys and buttons until
 * the 0.2 s camera move ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class StageSelect : MonoBehaviour {
	private int selectNum;
	private StageData selectStage;
	private Vector3 currentMousePos = Vector3.zero;
	public static StageSelect singleton = null;

	[SerializeField] GameObject cameraBase;
	[SerializeField] private Button leftButton;
	[SerializeField] private Button rightButton;
	[SerializeField] private Text stageText;
	[SerializeField] private Text clearLabel;
	[SerializeField] private Text tipsText;
	[SerializeField] private Button startButton;
	[SerializeField] private Button returnButton;
	bool isCameraMoving;


	private void Awake() {

		//　有効なインスタンスがシーン上に存在するか？
		if (singleton == null) {
			//　自身のインスタンスを設定
			singleton = this;
		}
		//　有効なインスタンスがシーン上に存在する（自分以外がすでにインスタンスだった）のなら
		else if (singleton != this) {
			//　自身のゲームオブジェクトを破棄
			Destroy(this.gameObject);
		}

		Sound.PlayBGM("minareta");
		// Restores the chapter stored in PlayerData. If that stage is not open, SelectChapter
		// returns early and selectNum stays 0.
		SelectChapter(PlayerData.singleton.selectedChapter);
	}

	void Update() {
		if (Input.GetMouseButtonDown(0)) {
			currentMousePos = Input.mousePosition;
		} else if (Input.GetMouseButton(0)) {
			OnFlick();
		}

		// GetKey is true on each frame a key is held, so holding an arrow steps one stage each
		// time the camera move ends. The return skips the rest of Update while the camera moves.
		if (Input.GetKey(KeyCode.RightArrow)) {
			if (isCameraMoving) return;
			SelectChapter(selectNum + 1);
			StartCoroutine(PushArrowButtonMotion(rightButton.gameObject));
			currentMousePos = Input.mousePosition;
		} else if (Input.GetKey(KeyCode.LeftArrow)) {
			if (isCameraMoving) return;
			SelectChapter(selectNum - 1);
			StartCoroutine(PushArrowButtonMotion(leftButton.gameObject));
			currentMousePos = Input.mousePosition;
		} else if (Input.GetKey(KeyCode.Space)) {
			StageStart();
		} else if (Input.GetKey(KeyCode.Escape)) {
			OnClickReturnButton(returnButton.gameObject);
		}
	}

	/// <summary>
	/// A drag of more than 60 px to the left selects the next stage and to the right the previous
	/// one (press at x 300 and drag to 230: -70, next). The anchor is reset after each step, so one
	/// long drag can step several times.
	/// </summary>
	private void OnFlick() {
		var mousePos = Input.mousePosition;
		var disX = mousePos.x - currentMousePos.x;
		if (disX < -60f) {
			SelectChapter(selectNum + 1);
			StartCoroutine(PushArrowButtonMotion(rightButton.gameObject));
			currentMousePos = Input.mousePosition;
		} else if (disX > 60f) {
			SelectChapter(selectNum - 1);
			StartCoroutine(PushArrowButtonMotion(leftButton.gameObject));
			currentMousePos = Input.mousePosition;
		}
	}

	private void SelectChapter(int num) {
		// Negative or unopened slots return before any sound or state change.
		if (num < 0)			return;
		if (GetStageData(num) == null)	return;

		Sound.PlaySE("kachi05");
		selectNum = num;
		PlayerData.singleton.selectedChapter = num;

		selectStage = GetStageData(num);
		ShowStageData(selectStage);
		if (selectNum == 0) {
			leftButton.interactable = false;
		} else {
			leftButton.interactable = true;
		}
		if (GetStageData(selectNum + 1) == null) {
			rightButton.interactable = false;
		} else {
			rightButton.interactable = true;
		}
		// Stage n sits at x = n * 1.5, so chapter 2 moves the camera to x 3.
		CameraMove(num * 1.5f);
	}

	// 空きセルをnull、開けてないステージもnullを返す
	private StageData GetStageData(int num) {
		// The box is 0.9 wide, narrower than the 1.5 spacing, so the cast only meets the stage in
		// this slot. It has no layer mask, so any collider counts, and a hit without StageData
		// yields null through IsOpenedStage.
		var startPos = new Vector3(num * 1.5f, 20f, 0f);
		Vector3 halfExtents = Vector3.one * 0.45f;
		
		RaycastHit hitInfo;
		if (Physics.BoxCast(
			startPos,
			halfExtents,
			Vector3.down,
			out hitInfo,
			Quaternion.identity,
			Mathf.Infinity
		)) {
			var stage = hitInfo.transform.GetComponent<StageData>();
			if (IsOpenedStage(stage)) {
				return stage;
			}
		}
		return null;
	}

	private bool IsOpenedStage(StageData stage) {
		if (stage == null) return false;

		// keyがnull or stageがclearしてたら「プレイ可能ステージ」
		if (string.IsNullOrEmpty(stage.keyStageName) || PlayerData.IsStageCleared(stage.keyStageName)) {
			// A stage also needs enough total clears: with keyStageCount 3 and 2 clears it stays
			// locked even when its key stage is cleared.
			if (PlayerData.StageClearCount >= stage.keyStageCount) {
				return true;
			}
		}
		return false;
	}

	private void ShowStageData(StageData stage) {
		if (stage == null)	return;

		stageText.text = stage.name;
		if (PlayerData.Language == "ENG") {
			stageText.text = stage.englishStageName;
			tipsText.text = stage.tipsTextENG;
		}
		else {
			stageText.text = stage.name;
			tipsText.text = stage.tipsText;
		}
		// Clear state is looked up by evePath, while unlocking uses keyStageName.
		clearLabel.gameObject.SetActive(PlayerData.IsStageCleared(stage.evePath));
		startButton.interactable = IsOpenedStage(stage);
	}

	private void CameraMove(float px) {
		StartCoroutine(SmoothCameraMove(px));
	}

	private IEnumerator SmoothCameraMove(float px) {
		isCameraMoving = true;
		float time = 0.2f;
		{
			float currentTime = 0f;
			var pos = cameraBase.transform.localPosition;
			float disX = px - pos.x;
			while (currentTime < time) {
				currentTime += Time.deltaTime;
				cameraBase.transform.localPosition = pos + new Vector3(disX, 0f, 0f) * Mathf.Clamp01(currentTime / time);
				yield return null;
			}
		}
		// Sets the final position with y and z at 0, then lets arrow input through again.
		cameraBase.transform.localPosition = new Vector3(px, 0f, 0f);
		isCameraMoving = false;
	}

	//ボタンの関数
	public void OnClickLeftButton(GameObject btn) {
		if (isCameraMoving) return;
		SelectChapter(selectNum - 1);
		StartCoroutine(PushArrowButtonMotion(btn));
	}

	public void OnClickRightButton(GameObject btn) {
		if (isCameraMoving) return;
		SelectChapter(selectNum + 1);
		StartCoroutine(PushArrowButtonMotion(btn));
	}

	private IEnumerator PushArrowButtonMotion(GameObject obj) {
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
		// The pulse disabled this button, so both arrows are re-checked by the same rule
		// SelectChapter uses instead of being re-enabled. This keeps the left arrow off at stage 0
		// and the right arrow off at the last open stage.
		obj.transform.localScale = Vector2.one;

		if (selectNum == 0) {
			leftButton.interactable = false;
		} else {
			leftButton.interactable = true;
		}

		if (GetStageData(selectNum + 1) == null) {
			rightButton.interactable = false;
		} else {
			rightButton.interactable = true;
		}
	}

	public void OnClickDicisionButton(GameObject btn) {
		StageStart();
	}

	private void StageStart() {
		// Blocks locked stages and repeat starts: the 3 s disableTime keeps the button off for 3.3
		// s after a start, so holding Space starts only once.
		if (startButton.interactable == false) return;
		Sound.PlaySE("kettei-01");
		StartCoroutine(PushButtonMotion(startButton.gameObject, 3f));

		SRF.UpdateScenario(selectStage.evePath);
		SceneMgr.LoadSceneAnync("Game", 1f);
	}


	public void OnClickReturnButton(GameObject btn) {
		if (returnButton.interactable == false) return;

		Sound.PlaySE("kettei-01");
		StartCoroutine(PushButtonMotion(btn, 3f));
		SceneMgr.LoadSceneAnync("Title", 0.5f, true);
	}

	/// <summary>
	/// Pulses the button over 0.3 s, then waits disableTime more before enabling it again.
	/// </summary>
	private IEnumerator PushButtonMotion(GameObject obj, float disableTime = 0f) {
		var btn = obj.GetComponent<Button>();
		btn.interactable = false;
		{
			float time = 0.3f;
			float currentTime = 0f;
			while (currentTime < time) {
				currentTime += Time.deltaTime;
				float scale = 1.5f - Mathf.Clamp01(currentTime / time) * 0.5f;
				obj.transform.localScale = new Vector2(scale, scale);
				yield return null;
			}
		}
		obj.transform.localScale = Vector2.one;
		yield return new WaitForSeconds(disableTime);
		btn.interactable = true;
	}
}
