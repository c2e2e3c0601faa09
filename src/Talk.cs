/*
 * Shows dialogue one line at a time: Exec stores the line, adds it to a backlog of up to 80
 * entries, turns the component on, and Update reveals the line over time. It then ends the line by
 * turning the component off again, so enabled doubles as the "talk in progress" flag that every
 * button handler checks. The mode (normal, auto, skip) decides whether a line ends on a left
 * click, after a countdown, or at once. A click cancels auto or skip, and Update ignores input
 * until that click is released. Option and backlog windows slide in and out through shared
 * coroutines, and Update pauses while either is open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Talk : MonoBehaviour
{
	// 会話モード
	private enum tMode
	{
		Nomal,  // 通常
		Auto,   // オート送り
		Skip,   // スキップ
	};
	
	public static Talk singleton = null;
	
	private Talk() { }
	
	[SerializeField] private GameObject mainCanvas;
	[SerializeField] private GameObject talkWindow;
	[SerializeField] private Text talkText;
	
	private string _currentText;			// 今表示しようとしているテキスト
	[SerializeField, Range(0.001f, 0.3f)] 
	private float IntervalForCharacterDisplay = 0.02f;	// 次の一文字を表示するのにかかる時間

	private float _timeUntilDisplay = 0;	// テキスト全体の表示にかかる時間
	private float _timeElapsed = 0;			// 文字列の表示を開始した時間
	/// <summary>
	/// -1 means the current line has not been drawn yet. The first _UpdateDispleayLine after Exec
	/// sees this and starts the reveal clock.
	/// </summary>
	private int _displayedCharacter = -1;
	
	[SerializeField] private GameObject faceWindow;
	[SerializeField] private Image faceImage;
	[SerializeField] private Text nameLabel;
	
	[SerializeField] private GameObject clickCursor;
	
	private tMode _mode = tMode.Nomal;
	[SerializeField, Range(0.1f, 10.0f)] private float _autoWait = 5.0f;
	private float _autoCountTime = 0.0f;
	/// <summary>
	/// While true, Update does nothing, so the click that cancelled auto or skip cannot also
	/// advance the line.
	/// </summary>
	private bool _isCancelClick = false;	// オート／スキップを解除したクリックを離すまで
	
	[SerializeField] private GameObject optionWindow;
	[SerializeField] private Slider messageSpeedSlider;
	[SerializeField] private Slider autoSpeedSlider;
	
	[SerializeField] private GameObject backLogWindow;
	List<string> backLog = new List<string>();
	
	[SerializeField] private GameObject backLogPanel;
	[SerializeField] private Text backLogText;
	[SerializeField] private Scrollbar backLogScrollBar;
	
	private bool _isCompleteDisplayText{
		// Goes by clock time, not by characters shown, so it turns true on time even on frames
		// where Update does not run.
		get{ return Time.time - _timeElapsed > _timeUntilDisplay;}
	}

	private Vector3 defaultPosition;

	// Use this for initialization
	void Awake(){
		// Only the first instance becomes the singleton and sets up the UI. Later instances skip
		// this setup.
		if(singleton == null){
			singleton = this;
			
			// アクティブ状態の初期化
			talkText.text = string.Empty;
			nameLabel.text     = string.Empty;
			faceWindow.SetActive(false);
			talkWindow.SetActive(false);
			optionWindow.SetActive(false);
			backLogWindow.SetActive(false);
			clickCursor.SetActive(false);
			mainCanvas.SetActive(true);
			backLogScrollBar.value = 0;
			
			// The slide coroutines for the talk window move relative to this stored position.
			defaultPosition = talkWindow.transform.localPosition;

			// 自身を無効化
			enabled = false;
		}
	}
	
	
	// 顔画像をセット
	public static void SetFace(string name){
		singleton._SetFace (name);
	}
	private void _SetFace(string name){
		// The speaker "システム" hides the face window. Any other name only swaps the sprite and
		// leaves the window's visibility to FaceSetActive.
		if(name == "システム")
			faceWindow.SetActive (false);
		else
			faceImage.sprite = Bitmap.GetSprite(name);
	}
	
	
	// 名前をセット
	public static void SetName(string name){
		singleton._SetName(name);
	}
	private void _SetName(string name){
		nameLabel.text = name;
		// An empty name adds just a line break to the backlog. Otherwise the name is added as a
		// heading in 【】 on its own line.
		if(name == string.Empty)
			backLog.Add(System.Environment.NewLine);
		else
			backLog.Add(System.Environment.NewLine + "【" + name + "】" + System.Environment.NewLine);
	}
	
	// 立ち絵の有効化
	public static void FaceSetActive(bool stat){
		singleton._FaceSetActive (stat);
	}
	private void _FaceSetActive(bool stat){
		faceWindow.SetActive (stat);
	}
	
	
	// テキストウィンドウの有効化
	public static void WindowSetActive(bool stat){
		singleton._WindowSetActive (stat);
	}
	private void _WindowSetActive(bool stat){
		talkWindow.SetActive(stat);
	}

	void _TalkWindowOpen(){
		StartCoroutine(TalkWindowOpenMotion());
	}

	IEnumerator TalkWindowOpenMotion(){
		if (talkWindow.activeInHierarchy) yield break;
		
		// The window starts 450 below its rest position and rises 470 in 0.2 s, so it ends 20
		// above rest. It then settles down 20 in another 0.2 s. The x position is set to 0
		// throughout.
		Vector3 firstPosition = defaultPosition + new Vector3(0, -450);
		talkWindow.transform.localPosition = firstPosition;
		talkWindow.SetActive(true);
		
		{
			float time = 0.2f;
			float currentTime = 0.0f;

			while(currentTime < time){
				currentTime += Time.deltaTime;
				talkWindow.transform.localPosition = new Vector3(0, firstPosition.y + Mathf.Clamp01(currentTime / time) * 470);
				yield return null;
			}

			time = 0.2f;
			currentTime = 0.0f;
			
			while(currentTime < time){
				currentTime += Time.deltaTime;
				talkWindow.transform.localPosition = new Vector3(0, defaultPosition.y + 20 - Mathf.Clamp01(currentTime / time) * 20);
				yield return null;
			}
		}
	}

	void _TalkWindowClose(){
		StartCoroutine(TalkWindowCloseMotion());
	}
	
	IEnumerator TalkWindowCloseMotion(){
		if (!talkWindow.activeInHierarchy) yield break;

		float time = 0.2f;
		float currentTime = 0.0f;
		while(currentTime < time){
			currentTime += Time.deltaTime;
			// Rises 20 over 0.2 s, then drops 450 over 0.2 s, ending 430 below rest before it is
			// hidden.
			talkWindow.transform.localPosition = new Vector2(0, defaultPosition.y + Mathf.Clamp01(currentTime / time) * 20);
			yield return null;
		}
		
		time = 0.2f;
		currentTime = 0.0f;
		while(currentTime < time){
			currentTime += Time.deltaTime;
			talkWindow.transform.localPosition = new Vector2(0, defaultPosition.y + 20 - Mathf.Clamp01(currentTime / time) * 450);
			yield return null;
		}
		talkWindow.SetActive(false);
	}
	
	/// <summary>
	/// テキスト表示を有効化して、1文字ずつメッセージが表示される
	/// </summary>
	/// <param name="line">表示するテキスト</param>
	public static void Exec(string line){
		singleton._Exec (line);
	}
	private void _Exec(string line){
		_currentText = line;
		
		// バックログに追加
		if(backLog.Count >= 80)
			for(int i=backLog.Count-80; i>=0; i--)
				backLog.RemoveAt(i);
		backLog.Add(line + System.Environment.NewLine);
		
		// Skip gives almost no reveal time. Otherwise the time is the per-character interval times
		// the length: 50 chars at 0.02 s take 1.0 s. The 0.001 floor keeps an empty line from
		// giving a zero divisor.
		if(_mode == tMode.Skip)
			_timeUntilDisplay = 0.001f;
		else
			_timeUntilDisplay = Mathf.Max(0.001f, IntervalForCharacterDisplay * _currentText.Length);
		_displayedCharacter = -1;
		
		_autoCountTime = _autoWait;
		
		talkText.text = string.Empty;
		// Turning the component on starts Update, which drives the reveal until the line is
		// finished.
		enabled = true;
		
		_WindowSetActive (true);
	}

	// Update is called once per frame
	void Update(){
		// オプション表示中は処理しない
		if(optionWindow.activeInHierarchy == true)return;
		
		// バックログ表示中はクリックしない
		if(backLogWindow.activeInHierarchy == true)return;
		
		// オート／スキップモード中にクリックで解除
		if(_mode == tMode.Auto || _mode == tMode.Skip){
			if(Input.GetMouseButton(0) || Input.GetMouseButton(1)){
				Debug.Log("Talk：オート／スキップを解除しました");
				_mode = tMode.Nomal;
				// Returning here, and until this click is released, keeps it from also advancing
				// or completing the line.
				_isCancelClick = true;
				return;
			}
		}
		if(_isCancelClick){
			// Stays true until a frame on which either button is released.
			_isCancelClick = !Input.GetMouseButtonUp(0) && !Input.GetMouseButtonUp(1);
			return;
		}
		
		// ウィンドウの操作
		if(_isCompleteDisplayText){
			// 右クリックでウィンドウの表示・非表示の切り替え
			if(Input.GetMouseButtonUp(1) == true && talkWindow.activeInHierarchy == true){
				_WindowSetActive(false);
				return;
			}
			if(talkWindow.activeInHierarchy == false){
				if(Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1)){
					_WindowSetActive(true);
					return;
				}
			}
		}
		
		
		if(talkWindow.activeInHierarchy){
			_UpdateDispleayLine();
			
			// 文章の表示が終わっていればそのメッセ−ジの処理
			if(_isCompleteDisplayText){
				switch(_mode){
				// SKIPは即行く
				case tMode.Skip:
					// Skip ends the line as soon as it is fully shown.
					enabled = false;
					break;
					
				// AUTOは指定時間でつぎ
				case tMode.Auto:
					// The auto countdown starts only after the text is complete and runs from
					// _autoWait.
					if(_autoCountTime > 0.0f){
						_autoCountTime -= Time.deltaTime;
					}else{
						enabled = false;
					}
					break;
					
				// NOMALはクリック待ち
				case tMode.Nomal:
					clickCursor.SetActive(true);
					if(Input.GetMouseButtonUp(0)){
						clickCursor.SetActive(false);
						enabled = false;
					}
					break;
				}
			}else{
				// 文章の表示途中であってクリックすると即時表示
				if(Input.GetMouseButtonUp(0)){
					_ForceNoWaitDisplayLine();
				}
			}
		}
	}
	
	/// <summary>
	/// 次の事象の表示
	/// </summary>
	void _UpdateDispleayLine(){
		// The clock starts on the first frame the line is drawn, not in Exec.
		if(_displayedCharacter < 0)
			_timeElapsed = Time.time;

		// The fraction of elapsed time is scaled to a character count. With 50 chars over 1.0 s,
		// at 0.5 s this gives 25. The text is only rebuilt when the count grows. Time spent with
		// the option or backlog window open still counts, so the hidden characters appear at once
		// on return.
		int displayed = (int)(Mathf.Clamp01((Time.time - _timeElapsed) / _timeUntilDisplay) * _currentText.Length);
		if(displayed > _displayedCharacter){
			talkText.text = _currentText.Substring(0, displayed);
			_displayedCharacter = displayed;
		}
	}
	
	
	/// <summary>
	/// 表示の強制終了
	/// </summary>
	void _ForceNoWaitDisplayLine(){
		// With so small a duration, the clamped fraction reaches 1 on the next update, so the full
		// text shows and the line counts as complete.
		_timeUntilDisplay = 0.001f;
	}
	
	//__________________________________________
	// talk ボタン
	// オート送り　　：左クリック・右クリック連続で解除
	// スキップ　　　：左クリック・右クリック連続で解除
	// ウィンドウ隠し：クリックで再表示
	
	
	// 『オート送り』ボタンが押された
	public void PushAutoButton(GameObject obj)
	{
		// トーク中でなければ処理しない
		if(enabled == false) return;
		
		// オプション表示中は処理しない
		if(optionWindow.activeInHierarchy == true)return;
		
		// バックログ表示中はクリックしない
		if(backLogWindow.activeInHierarchy == true)return;
		
		// すでにオートモード中は処理しない
		if(_mode == tMode.Auto) return;
		
		Debug.Log("Talk：オートモード");
		Sound.PlaySE("kettei-02");
		
		_mode = tMode.Auto;
		// Restarts the countdown so auto mode waits the full time even on a line already shown.
		_autoCountTime = _autoWait;
		clickCursor.SetActive(false);
		
		StartCoroutine(PushButtonMotion(obj));
	}
	
	// 『ボタンスキップ』ボタンが押された
	public void PushSkipButton(GameObject obj)
	{
		// トーク中でなければ処理しない
		if(enabled == false) return;
		
		// オプション表示中は処理しない
		if(optionWindow.activeInHierarchy == true)return;
		
		// バックログ表示中はクリックしない
		if(backLogWindow.activeInHierarchy == true)return;
		
		// すでにスキップモード中は処理しない
		if(_mode == tMode.Skip) return;
		
		Debug.Log("Talk：スキップモード");
		Sound.PlaySE("kettei-02");
			
		_mode = tMode.Skip;
		clickCursor.SetActive(false);
		
		StartCoroutine(PushButtonMotion(obj));
	}
	
	// 『ウィンドウ隠し』ボタンが押された
	public void PushHideButton(GameObject obj){
		// トーク中でなければ処理しない
		if(enabled == false) return;
		
		// オプション表示中は処理しない
		if(optionWindow.activeInHierarchy == true)return;
		
		// バックログ表示中はクリックしない
		if(backLogWindow.activeInHierarchy == true)return;
		
		Sound.PlaySE("kettei-02");
		
		StartCoroutine(PushButtonMotion(obj));
		_WindowSetActive(false);
	}
	
	// talk ボタンの動作を見せる演出
	IEnumerator PushButtonMotion(GameObject obj){
		Button btn = obj.GetComponent<Button>();
		// The button stays unusable through the 0.2 s shrink from 1.5× to 1× and the 0.3 s wait
		// after it, about 0.5 s in all.
		btn.interactable = false;
		
		{
			float time = 0.2f;
			float currentTime = 0.0f;
			
			while(currentTime < time){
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
	
	// 『オプション』ボタンが押された
	public void PushOptionButton(GameObject obj){
		// トーク中でなければ処理しない
		if(enabled == false) return;
		
		// オプション表示中は処理しない
		if(optionWindow.activeInHierarchy == true)return;
		
		// バックログ表示中はクリックしない
		if(backLogWindow.activeInHierarchy == true)return;
		
		Sound.PlaySE("kettei-02");
		
		StartCoroutine(PushButtonMotion(obj));
		StartCoroutine(OpenWindowMotion (optionWindow));
	}
	
	IEnumerator OpenWindowMotion(GameObject window){
		{
			float time = 0.2f;
			float currentTime = 0.0f;
			
			// Drops from y=450 to -20 in 0.2 s, then rises to 0 in another 0.2 s.
			window.transform.localPosition = new Vector2(0, 450);
			window.SetActive(true);
			
			while(currentTime < time){
				currentTime += Time.deltaTime;
				window.transform.localPosition = new Vector2(0, 450 - Mathf.Clamp01(currentTime / time) * 470);
				yield return null;
			}
			
			time = 0.2f;
			currentTime = 0.0f;
			
			while(currentTime < time){
				currentTime += Time.deltaTime;
				window.transform.localPosition = new Vector2(0, -20 + Mathf.Clamp01(currentTime / time) * 20);
				yield return null;
			}
		}
	}
	
	// 『ウィンドウ閉じる』ボタンが押された
	public void PushCloseOptionButton(GameObject obj){
		// トーク中でなければ処理しない
		if(enabled == false) return;
		
		Sound.PlaySE("cancel-02");
		
		StartCoroutine(PushButtonMotion(obj));
		StartCoroutine(CloseWindowMotion (optionWindow));
	}
	
	IEnumerator CloseWindowMotion(GameObject window){
		// Waits 0.1 s, dips from 0 to -20, then rises 470 to y=450 before the window is hidden.
		yield return new WaitForSeconds (0.1f);
		{
			float time = 0.2f;
			float currentTime = 0.0f;
			
			while(currentTime < time){
				currentTime += Time.deltaTime;
				window.transform.localPosition = new Vector2(0, 0 - Mathf.Clamp01(currentTime / time) * 20);
				yield return null;
			}
			
			time = 0.2f;
			currentTime = 0.0f;
			
			while(currentTime < time){
				currentTime += Time.deltaTime;
				window.transform.localPosition = new Vector2(0, -20 + Mathf.Clamp01(currentTime / time) * 470);
				yield return null;
			}
		}
		window.SetActive(false);
	}
	
	// メッセージ再生スピードの変更
	public void OnChangeMessageSpeed()
	{
		// Only lines started after this change use the new speed, since Exec computes the reveal
		// time when a line begins.
		IntervalForCharacterDisplay = messageSpeedSlider.value;
	}
	
	// オートモードのクリック待ち時間の変更
	public void OnChangeAutoSpeed()
	{
		_autoWait = autoSpeedSlider.value;
	}
	
	// 『バックログ』ボタンが押された
	public void PushBackLogButton(GameObject obj)
	{
		// トーク中でなければ処理しない
		if(enabled == false) return;
		
		// オプション表示中は処理しない
		if(optionWindow.activeInHierarchy == true)return;
		
		// バックログ表示中はクリックしない
		if(backLogWindow.activeInHierarchy == true)return;
		
		Sound.PlaySE("kettei-02");
		
		// The text is rebuilt from the whole list on each open, so it includes names and lines
		// added since the last open.
		backLogText.text = string.Empty;
		foreach(string s in backLog)
			backLogText.text += s;
		
		backLogScrollBar.value = 0f;
		backLogPanel.GetComponent<ScrollRect>().verticalNormalizedPosition = -5.0f;
		
		StartCoroutine(PushButtonMotion(obj));
		StartCoroutine(OpenWindowMotion(backLogWindow));
	}
	
	// 『バックログ閉じる』ボタンが押された
	public void PushCloseBackLogButton(GameObject obj)
	{
		// トーク中でなければ処理しない
		if(enabled == false) return;
		
		Sound.PlaySE("cancel-02");
		
		StartCoroutine(PushButtonMotion(obj));
		StartCoroutine(CloseWindowMotion (backLogWindow));
	}
}
