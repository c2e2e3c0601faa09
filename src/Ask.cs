/*
 * Shows script-driven choice prompts on a UI canvas: a column of up to four labelled buttons for
 * Exec, or a window for Confirm (Yes/No) and Tips (single OK). Awake builds the pooled choice
 * buttons and wires every listener once through the static singleton; the static entry points
 * forward to it. Each prompt activates its objects, sets this component enabled and starts a
 * slide-in coroutine. A click writes the chosen number into SRF.SELECT, plays a sound, and runs a
 * closing animation that hides the prompt and disables the component again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ASK命令とCONFIRME命令の処理
/// </summary>
public class Ask : MonoBehaviour {
    // singleton
    public static Ask singleton = null;
    // Main Canvasの設定
    [SerializeField]
    private Canvas mainCanvas = null;
    // 確認ウィンドウのGameObject
    [SerializeField]
    private GameObject confirmWindow = null;
    // 確認ウィンドウのラベル
    [SerializeField]
    private Text confirmLabel = null;
    // 確認ウィンドウのテキスト
    [SerializeField]
    private Text confirmText = null;
    // Yesボタンのテキスト
    [SerializeField]
    private Text yesText = null;
    // Noボタンのテキスト
    [SerializeField]
    private Text noText = null;
    // OKボタンのテキスト
    [SerializeField]
    private Text okText = null;
    // Yesボタン
    [SerializeField]
    private Button yesButton = null;
    // Noボタン
    [SerializeField]
    private Button noButton = null;
    // OKボタン
    [SerializeField]
    private Button okButton = null;
    /// <summary>
    /// Askで表示する選択肢用のボタン
    /// </summary>
    [SerializeField]
    private GameObject askButtonPrefab = null;
    // Askボタンの親
    private GameObject askButtonFolder = null;
    // ボタン管理用クラス
    class _Button {
        /// <summary>
        /// Index in ButtonList, from 0; the selection value comes from the GameObject name instead.
        /// </summary>
        public int ID;
        public GameObject Obj;
        public RectTransform Rect;
        public Button Btn;
        public Text Text;

        /// <summary>
        /// The prefab must have a child named "Text" carrying a Text component, or the lookup below
        /// fails.
        /// </summary>
        public _Button(int id, GameObject btn) {
            this.ID = id;
            this.Obj = btn;
            Rect = btn.GetComponent<RectTransform>();
            Btn = btn.GetComponent<Button>();
            Text = btn.transform.FindChild("Text").GetComponent<Text>();
        }
    }
    // Askボタンのリスト
    private List<_Button> ButtonList = new List<_Button>();
    // Askボタンの数
    private const int NUM_BUTTON = 5;

    // コンストラクタ
    Ask() {
    }

    /// <summary>
    /// Only the first instance registers itself and builds the UI; any later instance skips all
    /// setup.
    /// </summary>
    void Awake() {
        if (Ask.singleton == null) {
            Ask.singleton = this;
            // 確認ウィンドウを非表示設定
            confirmWindow.SetActive(false);
            // リスナー登録
            this.okButton.onClick.AddListener(() => {
                this._OnConfirmClick(1);
            });
            this.yesButton.onClick.AddListener(() => {
                this._OnConfirmClick(1);
            });
            this.noButton.onClick.AddListener(() => {
                this._OnConfirmClick(0);
            });
            // Askボタン用の箱生成
            this.askButtonFolder = new GameObject("AskButtons");
            // Passing false keeps local coordinates, so the positions set later are relative to
            // the canvas.
            this.askButtonFolder.transform.SetParent(this.mainCanvas.transform, false);
            if (this.askButtonPrefab == null) {
                Debug.LogError("ボタン用のプレハブがないよ。 指定してあるか確認してケロ");
            }
            for (int i = 0; i < Ask.NUM_BUTTON; ++i) {
                // Every button is created from askButtonPrefab, so a missing prefab reported above
                // still breaks this loop.
                GameObject btn = Instantiate(this.askButtonPrefab, Vector3.zero, Quaternion.identity);
                btn.transform.SetParent(this.askButtonFolder.transform, false);
                // The name is i + 1, so choices are numbered from 1; OnClick parses this name into
                // SRF.SELECT.
                btn.name = (i + 1).ToString();
                Button button = btn.GetComponent<Button>();
                // btn is declared inside the loop body, so each listener captures its own button.
                button.onClick.AddListener(() => {
                    this.OnClick(btn);
                });
                btn.SetActive(false);
                this.ButtonList.Add(new _Button(i, btn));
            }
            // 無効化しておく
            this.enabled = false;
        }
    }

    /// <summary>
    /// Ask命令
    /// </summary>
    /// <param name="args"></param>
    public static void Exec(string[] args) {
        Ask.singleton._Exec(args);
    }

    /// <summary>
    /// Reads choice labels from args[1] to args[4]; args[0] is not read and an empty string leaves
    /// that slot hidden.
    /// </summary>
    private void _Exec(string[] args) {
        int count = 0;
        for (int i = 1; i < Ask.NUM_BUTTON; i++) {
            if (args[i] != string.Empty) {
                // Re-enables interaction, since _OnClickAnime turns it off on every button after a
                // click.
                this.ButtonList[i - 1].Btn.interactable = true;
                this.ButtonList[i - 1].Text.text = args[i];
                this.ButtonList[i - 1].Obj.SetActive(true);
                count++;
            }
        }

        // 順番に出現していくように位置を計算
        float y = -50 + 60 * count;
        // Stacks buttons 60 units apart from the top down; with count = 3, y = 130 and the buttons
        // sit at 130, 70 and 10, all starting off-screen at x = -1200.
        for (int i = 0; i < count; ++i) {
            this.ButtonList[i].Rect.localPosition = new Vector2(-1200, y - i * 60);
        }

        // Stays enabled until _OnClickAnime finishes.
        this.enabled = true;
        StartCoroutine(this._ExecAskMotion(count));
    }

    
    /// <summary>
    /// 選択肢が出現するモーション
    /// </summary>
    private IEnumerator _ExecAskMotion(int num) {
        // 時間
        float time = 0.15f;
        float currentTime = 0;
        // Buttons slide in one after another, each taking 0.15 s to move from x = -1200 to 0 and
        // keeping its y.
        for (int i = 0; i < num; ++i) {
            currentTime = 0;
            while (currentTime < time) {
                currentTime += Time.deltaTime;
                // Clamp01 caps the ratio at 1, so the last frame lands exactly on x = 0 even if
                // deltaTime overshoots.
                this.ButtonList[i].Rect.localPosition = new Vector2(-1200 + 1200 * Mathf.Clamp01(currentTime / time), this.ButtonList[i].Rect.localPosition.y);
                yield return null;
            }
        }
    }

    /// <summary>
    /// Askのボタンが押された時の処理
    /// </summary>
    /// <param name="btn"></param>
    private void OnClick(GameObject btn) {
        // SRF.SELECTに値を入れる
        SRF.SELECT = int.Parse(btn.name);
        Debug.Log("選択 = " + SRF.SELECT);
        Sound.PlaySE("kettei-02");
        StartCoroutine(_OnClickAnime(btn));
    }

    /// <summary>
    /// ボタン押したときのアニメーション
    /// </summary>
    /// <param name="btn"></param>
    /// <returns></returns>
    private IEnumerator _OnClickAnime(GameObject btn) {
        // Locks every button first so a second click during the animation cannot overwrite
        // SRF.SELECT.
        for (int i = 0; i < Ask.NUM_BUTTON; ++i) {
            this.ButtonList[i].Btn.interactable = false;
        }
        RectTransform rt = btn.GetComponent<RectTransform>();
        float time = 0.2f;
        float currentTime = 0;
        float width = rt.sizeDelta.x;
        float height = rt.sizeDelta.y;
        float currentWidth = rt.sizeDelta.x;
        float currentHeight = rt.sizeDelta.y;
        while (currentTime < time) {
            currentTime += Time.deltaTime;
            // Over 0.2 s the clicked button stretches to twice its width while its height shrinks
            // to 0.
            width = (1 + Mathf.Clamp01(currentTime / time)) * currentWidth;
            height = (1 - Mathf.Clamp01(currentTime / time)) * currentHeight;
            Vector2 size = rt.sizeDelta;
            size.x = width;
            size.y = height;
            rt.sizeDelta = size;
            yield return new WaitForSeconds(0);
        }
        // All buttons are hidden, then the clicked one gets its original size back so it is ready
        // for the next prompt.
        for (int i = 0; i < Ask.NUM_BUTTON; ++i) {
            this.ButtonList[i].Obj.SetActive(false);
        }
        rt.sizeDelta = new Vector2(currentWidth, currentHeight);
        this.enabled = false;
    }

    /// <summary>
    /// 確認ウィンドウの表示
    /// </summary>
    /// <param name="args"></param>
    public static void Confirm(string[] args) {
        Ask.singleton._Confirm(args);
    }
    /// <summary>
    /// Expects args[1] body text, args[2] title, args[3] Yes label and args[4] No label; empty
    /// labels fall back to the defaults below.
    /// </summary>
    private void _Confirm(string[] args) {
        this.okButton.gameObject.SetActive(false);
        this.yesButton.interactable = true;
        this.yesButton.gameObject.SetActive(true);
        this.noButton.interactable = true;
        this.noButton.gameObject.SetActive(true);

        if (args[3] != string.Empty) {
            this.yesText.text = args[3];
        } else {
            this.yesText.text = "ＯＫ";
        }
        if (args[4] != string.Empty) {
            this.noText.text = args[4];
        } else {
            this.noText.text = "キャンセル";
        }
        this.confirmLabel.text = args[2];
        // A semicolon in the script text marks a line break.
        string tips = args[1].Replace(";", System.Environment.NewLine);
        this.confirmText.text = tips;

        // ウィンドウの表示
        this.confirmWindow.transform.localPosition = new Vector2(0, 450);
        this.confirmWindow.SetActive(true);
        this.enabled = true;
        StartCoroutine(_ExecConfirmMotion());
    }

    /// <summary>
    /// ヒントの表示
    /// </summary>
    /// <param name="args"></param>
    public static void Tips(string[] args) {
        Ask.singleton._Tips(args);
    }
    /// <summary>
    /// Same layout as _Confirm but with only the OK button; args[3] is the OK label.
    /// </summary>
    private void _Tips(string[] args) {
        this.okButton.interactable = true;
        this.okButton.gameObject.SetActive(true);
        this.yesButton.gameObject.SetActive(false);
        this.noButton.gameObject.SetActive(false);
        
        if (args[3] != string.Empty) {
            this.okText.text = args[3];
        } else {
            this.okText.text = "ＯＫ";
        }
        
        this.confirmLabel.text = args[2];
        string tips = args[1].Replace(";", System.Environment.NewLine);
        this.confirmText.text = tips;

        // ウィンドウの表示
        this.confirmWindow.transform.localPosition = new Vector2(0, 450);
        this.confirmWindow.SetActive(true);
        this.enabled = true;
        StartCoroutine(_ExecConfirmMotion());
    }

    /// <summary>
    /// 確認ウィンドウを表示する動き
    /// </summary>
    /// <returns></returns>
    private IEnumerator _ExecConfirmMotion() {
        // First phase moves y from 450 down to -20 in 0.2 s (450 - 470), overshooting a little.
        float time = 0.2f;
        float currentTime = 0;
        while (currentTime < time) {
            currentTime += Time.deltaTime;
            this.confirmWindow.transform.localPosition = new Vector2(0, 450 - Mathf.Clamp01(currentTime / time) * 470);
            yield return null;
        }
        time = 0.2f;
        currentTime = 0;
        // Second phase moves y from -20 back to 0 in 0.2 s, so the window ends at rest at y = 0.
        while (currentTime < time) {
            currentTime += Time.deltaTime;
            this.confirmWindow.transform.localPosition = new Vector2(0, -20 + Mathf.Clamp01(currentTime / time) * 20);
            yield return null;
        }
    }

    /// <summary>
    /// 確認ウィンドウのボタンが押された時の処理
    /// </summary>
    /// <param name="num"></param>
    private void _OnConfirmClick(int num) {
        // Set before the animation, so the value is already there while the window closes.
        SRF.SELECT = num;
        Debug.Log("選択 = " + SRF.SELECT);
        Sound.PlaySE("kettei-02");
        // ボタン無効化
        this.okButton.interactable = false;
        this.yesButton.interactable = false;
        this.noButton.interactable = false;
        StartCoroutine(_OnConfirmClickMotion());
    }

    /// <summary>
    /// 確認ウィンドウのボタンが押された時のアニメーション
    /// </summary>
    /// <returns></returns>
    private IEnumerator _OnConfirmClickMotion() {
        float time = 0.2f;
        float currentTime = 0;
        while (currentTime < time) {
            currentTime += Time.deltaTime;
            // Reverses the opening: dips from 0 to -20, then rises 470 to y = 450 before the
            // window is hidden.
            this.confirmWindow.transform.localPosition = new Vector2(0, 0 - Mathf.Clamp01(currentTime / time) * 20);
            yield return null;
        }
        time = 0.2f;
        currentTime = 0;
        while (currentTime < time) {
            currentTime += Time.deltaTime;
            this.confirmWindow.transform.localPosition = new Vector2(0, -20 + Mathf.Clamp01(currentTime / time) * 470);
            yield return null;
        }
        // ウィンドウ非表示
        this.confirmWindow.SetActive(false);
        // Disabled only after the window is hidden, matching the enable in _Confirm and _Tips.
        this.enabled = false;
    }

}
