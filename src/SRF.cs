/*
 * Runs a line-based event script read from a text asset under Resources/Event, one logical line
 * per frame, from a single object kept alive across scene loads. Loading joins continued lines,
 * turns semicolons into line breaks and indexes every line starting with "*" as a jump label.
 * While the component is enabled and in Main mode, Update runs the next line unless the Talk or
 * Ask singleton is enabled. A line is dispatched to the matching _Call_ handler by its first word,
 * skipped if it is a label or wrapped in angle brackets, and otherwise passed to Talk.Exec.
 * Handlers can pause the runner through Wait, move the line pointer, or store script variables in
 * three typed dictionaries that outlive scenario changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;

public class SRF : MonoBehaviour
{
    /// <summary>
    /// Set by the first SRF to run Awake; the static accessors read it directly or create it
    /// through GetInstance.
    /// </summary>
    public static SRF singleton;

    /// <summary>
    /// Name of the scenario loaded in Awake, given as a path under Resources/Event without the file
    /// extension, because Resources.Load takes names that way.
    /// </summary>
    [SerializeField, Tooltip("最初に読み込むイベントファイル")]
    string LoadFileName;
    /// <summary>
    /// Holds the filename passed to the last _UpdateScenario, even when that file failed to load.
    /// </summary>
    public static string STAGE = string.Empty;
    public static string NextSTAGE = string.Empty;
    /// <summary>
    /// Index into M_scenarios of the next line to run, not a line number in the source file.
    /// </summary>
    int M_currentLine=0;
    /// <summary>
    /// One entry per logical line, after comment and blank lines are dropped and continuation lines
    /// are joined.
    /// </summary>
    List<string> M_scenarios = new List<string>();
    string M_currentText = string.Empty;

    //イベント
    Dictionary<string, Event> M_eventList = new Dictionary<string, Event>();
    /// <summary>
    /// A jump label found while loading. Line is the M_scenarios index of the label line itself, so
    /// a jump lands on the label and the following frame skips it.
    /// </summary>
    class Event
    {
        public int Line;
        public bool isActive;
        public string Label;
        public List<string> Args = new List<string>();
        public Event(string label,int line,bool active=true)
        {
            Label = label;
            Line = line;
            isActive = active;
            // Splitting on single spaces means a label such as "battle 2" yields Args "battle" and
            // "2", while the dictionary key stays the whole text "battle 2".
            string[] arg = label.Split(' ');
            for (int i = 0; i < arg.Length; i++)
            {
                Args.Add(arg[i]);
            }
        }
    }

    /* モードステート */
    enum mState
    {
        /// <summary>
        /// Runs one script line per frame.
        /// </summary>
        Main,
        /// <summary>
        /// Runs nothing; used while ContinueAsync changes scenes, and left until the next Play.
        /// </summary>
        Idle,
        /// <summary>
        /// Counts WaitTime down, or waits for a click when WaitTime is -1.
        /// </summary>
        Wait,
    }
    mState Mode = mState.Main;                   //自作システムのモード変数

    //stringディクショナリ
    Dictionary<string, string> stringDictionary = new Dictionary<string, string>();
    //floatディクショナリ
    Dictionary<string, float> floatDictionary = new Dictionary<string, float>();
    //boolディクショナリ
    Dictionary<string, bool> boolDictionary = new Dictionary<string, bool>();

    /// <summary>
    /// Compared with the numbers on Answer and ElseAns lines to pick which answer block runs.
    /// </summary>
    public static int SELECT;             //がんばるーーん  と押したかどうか
    /// <summary>
    /// Seconds left in Wait mode; the exact value -1 means wait for a left mouse button release.
    /// </summary>
    float WaitTime = 3f;                  //待つ時間
    Talk talkComponent;
    Ask askComponent;
    string currentSceneName;
    /// <summary>
    /// The map instance made by _ChangeMap; _ReloadMap rebuilds it from this object's name.
    /// </summary>
    GameObject currentMap;          //現在のマップ

    /// <summary>
    /// Kept as a field so the coroutine in ContinueAsync can poll the scene load across frames.
    /// </summary>
    AsyncOperation _async;

    /// <summary>
    /// Unity calls this before the first scene loads, so the runner exists from startup. It works
    /// because Awake on the new instance runs inside Instantiate and sets singleton before it is
    /// returned.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    public static SRF GetInstance()
    {
        if (!singleton)
        {
            GameObject prefab = Resources.Load<GameObject>("Prefabs/System/SRF");
            Instantiate(prefab, Vector3.zero, Quaternion.identity);
        }
        return singleton;
    }

    /// <summary>
    /// A second copy is destroyed and stops here, so it loads no script and leaves STAGE as it is.
    /// </summary>
    void Awake () {
        Debug.Log("SRF起動");
        //Singletonの初期化
        if (!singleton)
        {
            singleton = this;
        }
        else if (singleton != this)
        {
            Destroy(this.gameObject);
            return;
        }
        // Keeps the runner, its variables and any running coroutine alive through scene loads such
        // as the one in ContinueAsync.
        DontDestroyOnLoad(this.gameObject);
        this.gameObject.name = "SRF";
        talkComponent = this.GetComponent<Talk>();
        askComponent = this.GetComponent<Ask>();
        currentSceneName = SceneManager.GetActiveScene().name;
        // The first scenario is loaded here but does not run until Play enables the component,
        // because enabled is cleared on the next line.
        _UpdateScenario(LoadFileName);
        enabled = false;
	}

    /// <summary>
    /// Public entry point; creating the instance on demand lets scene code switch scenarios before
    /// anything else has touched SRF.
    /// </summary>
    public static void UpdateScenario(string filename)
    {
        GetInstance()._UpdateScenario(filename);
    }
    void _UpdateScenario(string filename)
    {
        // Clearing before loading means a failed load leaves an empty script, which _CallNextLine
        // treats as already finished.
        M_currentLine = 0;
        M_currentText = string.Empty;
        M_scenarios.Clear();
        M_eventList.Clear();
        //シナリオファイルを読み込む
        _LoadScenario(filename);
        //スタートイベントを探す
        if (M_eventList.ContainsKey("スタート"))
        {
            // A scenario with a label "スタート" starts on that label's line; otherwise it starts at
            // index 0.
            M_currentLine = M_eventList["スタート"].Line;
        }
        STAGE = filename;
    }
    /// <summary>
    /// Returns false only when the asset is missing, and M_scenarios and M_eventList are already
    /// empty at that point.
    /// </summary>
    bool _LoadScenario(string filename)
    {
        TextAsset txt = Resources.Load("Event/" + filename, typeof(TextAsset)) as TextAsset;
        if (!txt)
        {
            Debug.LogError("Resources/Event/ に指定のシナリオテキストが見つかりません。");
            return false;
        }
        // Splits on both CRLF and LF, so a script reads the same whatever line endings it was saved with.
        string[] scns = txt.text.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.None);//改行ごとにセリフを分割して、格納する。
        string str = string.Empty;
        for (int i = 0; i < scns.Length; i++)
        {
            str = scns[i];
            // Only leading whitespace is removed, so a trailing "_" must be the very last
            // character of the raw line, and "EndAns" must have no trailing spaces to be matched
            // by _Call_Answer.
            str = str.TrimStart();

            //空白、コメント文スキップ
            if (string.IsNullOrEmpty(str) || str.StartsWith("//") || str.StartsWith("#")) continue;
            //続きの行を検索
            while (str.EndsWith("_"))
            {
                // Only the trailing marker goes; underscores in names and text stay.
                str = str.Remove(str.Length - 1);
                // The next raw line is appended after TrimStart without any blank or comment
                // check, and i++ consumes it. For example "Hello _" followed by "world" becomes
                // "Hello world".
                if (i + 1 < scns.Length) str += scns[i + 1].TrimStart();
                i++;
            }
            //セミコロン改行文字に変換
            str = str.Replace(";", System.Environment.NewLine);
            // Semicolons became Environment.NewLine just above, so "A;B" is shown by Talk as two
            // lines and, in a command, the line break acts as a separator for the \S+ split.
            M_scenarios.Add(str);
        }

        // The lines are already held as strings in M_scenarios, so the asset is released as soon
        // as parsing ends.
        Resources.UnloadAsset(txt);

        //イベント探索
        for (int i = 0; i < M_scenarios.Count; i++)
        {
            // Labels are found in a second pass over the logical lines, so each Event.Line refers
            // to an M_scenarios index.
            string label = M_scenarios[i].Trim();
            if (label.IndexOf("*") == 0)
            {
                // Every "*" is removed, not just the first, so "*a*b" is stored under the key
                // "ab".
                label = label.Replace("*", string.Empty);
                if (M_eventList.ContainsKey(label))
                {
                    // With duplicate labels the later one wins; two "*start" lines leave the index
                    // of the second.
                    M_eventList.Remove(label);
                }
                M_eventList.Add(label, new Event(label, i));
            }
        }

        return true;
    }

    /// <summary>
    /// Starts or resumes the runner. With no label it continues from M_currentLine, so it also
    /// resumes after Stop or Exit.
    /// </summary>
    public static void Play(string label = "")
    {
        GetInstance()._Play(label);
    }
    void _Play(string label = "")
    {
        //ラベルが指定されている場合はそのラベルへジャンプ
        if (label != string.Empty)
        {
            if (M_eventList.ContainsKey(label))
            {
                if (M_eventList[label].isActive)
                {
                    // A label that exists but is inactive causes no jump, yet the runner is still
                    // enabled below and continues from its current line.
                    M_currentLine = M_eventList[label].Line;
                }
            }
            else
            {
                // An unknown label logs an error and leaves the runner disabled.
                Debug.LogError(label + "というイベントラベルはありません。");
                return;
            }
        }
        // Mode is reset to Main, so Play also cancels any pending Wait or Idle state.
        enabled = true;
        Mode = mState.Main;
    }

    /// <summary>
    /// Reads singleton directly, so it does not create the runner; true only for a label that
    /// exists and is active.
    /// </summary>
    public static bool IsExistLabel(string label)
    {
        return singleton._IsExistLabel(label);
    }
    bool _IsExistLabel(string label)
    {
        if (singleton.M_eventList.ContainsKey(label) && singleton.M_eventList[label].isActive)
            return true;
        return false;
    }

    /// <summary>
    /// Only disables Update; the line position, Mode and variables are kept for a later Play.
    /// </summary>
    public static void Stop()
    {
        GetInstance()._Stop();
    }
    void _Stop()
    {
        enabled = false;
    }

    /// <summary>
    /// Sets the pause that Update honours; the handler that calls it still starts its own action in
    /// the same frame.
    /// </summary>
    void Wait(float time)
    {
        WaitTime = time;
        Mode = mState.Wait;
    }

    void Update()
    {
        switch(Mode)
        {
            // Returning while Talk or Ask is enabled holds the script on its current line until
            // that dialogue or question closes.
            case mState.Main:
                //トーク中はシナリオ進めない
                if (Talk.singleton.enabled) return;
                
                if (Ask.singleton.enabled) return;

                // One line per frame: labels, skipped lines and commands that set no wait each
                // still use up a frame.
                _CallNextLine();
                break;

            //停止中。
            case mState.Idle:
                break;

            //待ち時間
            case mState.Wait:
                // Any negative value other than exactly -1 falls to the final branch and resumes
                // on the next frame.
                if (WaitTime == -1)
                {
                    if (Input.GetMouseButtonUp(0))
                    {
                        Mode = mState.Main;
                    }
                }
                else if (WaitTime > 0)
                {
                    // For example, Wait 0.5 at 60 frames per second counts down for about 30
                    // frames, then the following frame switches back to Main.
                    WaitTime -= Time.deltaTime;
                }
                else
                {
                    Mode = mState.Main;
                }
                break;
        }
    }

    //シナリオを進める
    //終了したらtrue
    bool _CallNextLine()
    {
        //最後までいったら終了
        if (M_currentLine>=M_scenarios.Count)
        {
            // At the end it returns false without changing any state, so the runner stays enabled
            // and idles until another Play, Goto or scenario update.
            return false;
        }

        M_currentText = M_scenarios[M_currentLine];
        // The pointer moves past the line before the line runs, so Goto, Answer and UpdateScenario
        // can set M_currentLine themselves without it being advanced again.
        M_currentLine++;

        //ラベル(飛ばす)
        if (M_currentText.IndexOf("*") == 0)
        {
            // A label line is consumed as a no-op; reaching it by jump or by running straight
            // through costs one frame.
            return true;
        }

        //コマンドの呼び出し
        if (_CommandCall(M_currentText)) return true;

        //フラグを含んでいたらいったん飛ばす
        if(M_currentText.StartsWith("<") && M_currentText.EndsWith(">"))
        {
            // Checked only after command dispatch, so a bracketed line whose first word is a
            // command name still runs as that command.
            return true;
        }

        //何にも引っかからなければトーク
        Talk.Exec(M_currentText);

        // Any line whose first word matches a command name in any case runs as that command
        // instead of being shown, so dialogue cannot start with words such as "wait" or "set".
        return false;
    }

    //コマンドの呼び出し
    bool _CommandCall(string line)
    {
        //引数を受け取る用の変数
        string[] args = new string[32];
        // Unused slots are filled with string.Empty so every handler can test an optional argument
        // with == string.Empty instead of checking the array length.
        for (int i = 0; i < args.Length; i++)
        {
            args[i] = string.Empty;
        }
        //空白で区切る
        MatchCollection match = Regex.Matches(line, @"(\S+)");
        // Tokens are runs of non-whitespace, so quoting does not group words: "Ask q Hello world"
        // gives args[2] "Hello" and args[3] "world".
        int counter = 0;
        //コマンド呼び出し
        foreach (Match data in match)
        {
            // Tokens past the 32nd are dropped.
            if (counter >= args.Length) break;
            args[counter] = data.ToString();
            counter++;
        }

        // Only the command word is lowercased; arguments keep their case, so labels, tags and
        // variable names are case-sensitive.
        switch (args[0].ToLower())
        {
            //ゲームを抜ける
            case "quit":
                Application.Quit();
                return true;

            //自作システムを抜ける
            case "exit":
                _Stop();
                return true;

            //トーク---------------
            //キャラクター名を設定
            //Talk [名前]
            case "talk":
                _Call_Talk(args);
                return true;

            //トーク(省略形)
            //Name [名前]
            case "name":
                _Call_Name(args);
                return true;

            //ウインドウ閉じる
            //End
            case "end":
                _Call_TalkEnd(args);
                return true;

            //質問-----------------
            //Ask ラベル名 文章 選択肢１[.選択肢２..]
            case "ask":
                _Call_Ask(args);
                return true;

            //Confirm ラベル名 [文章]
            case "confirm":
                _Call_Confirm(args);
                return true;

            //Tips-----------------
            //Tips ラベル名 文章 [OK]
            case "tips":
                _Call_Tips(args);
                return true;

            //Answer--------------
            //Answer [番号] ～ EndAns
            case "answer":
            case "elseans":
                _Call_Answer(args);
                return true;

            //Answerの終点
            case "endans":
                return true;

            //画像系-------------
            case "paintpicture":            // Img [ファイル名] [ラベル名] [x位置] [y位置] [画像サイズ調整] [透明度] [整列]
            case "img":
                _Call_PaintPicture(args);
                return true;

            case "changepicture":           // ChangePicture [ラベル名] [新しいファイル名]
            case "changeimg":
                _Call_ChangePicture(args);
                return true;

            case "movelayerlast":           // MoveLayerLast [ラベル名]
                _Call_MoveLayerLast(args);
                return true;

            case "movelayerfirst":          // MoveLayerFirst [ラベル名]
                _Call_MoveLayerFirst(args);
                return true;

            case "movelayer":               // MoveLayer [ラベル名] [値]
                _Call_MoveLayer(args);
                return true;

            case "clearpicture":            // ClearPicture [ラベル名]
            case "clearimg":
                _Call_ClearPicture(args);
                return true;

            case "movepicture":             // MovePicture [ラベル名] [x移動量] [y移動量] [秒数]
            case "moveimg":
                _Call_MovePicture(args);
                return true;

            case "shakepicture":            // Shake [ラベル名] [秒数]
            case "shakeimg":
                _Call_ShakePicture(args);
                return true;

            //サウンド系-----------
            case "startbgm":                // StartBGM [ラベル名]
            case "bgm":
                _Call_PlayBGM(args);
                return true;

            case "stopbgm":                 // StopBGM
                _Call_StopBGM();
                return true;

            case "playsound":               // PlaySound [ラベル名] [ループ回数]
            case "se":
                _Call_PlaySound(args);
                return true;

            //エフェクト
            case "playeffect":
                _Call_PlayEffect(args);
                return true;

            //スプライトアニメーション
            case "playemitter":
                _Call_PlayEmitter(args);
                return true;

            case "hide":                    // Hide [r] [g] [b]
                _Call_Hide(args);
                return true;

            case "show":                    // Show
                _Call_Show();
                return true;

            //フェードアウト
            case "fadeout":
                _Call_FadeOut(args);
                return true;
            //フェードイン
            case "fadein":
                _Call_FadeIn(args);
                return true;

            //ホワイトアウト
            case "whiteout":
                _Call_WhiteOut(args);
                return true;
            //ホワイトイン
            case "whitein":
                _Call_WhiteIn(args);
                return true;

            //シェイク
            case "shake":
            case "shakescreen":
                _Call_Shake(args);
                return true;

            //シナリオ系-----------
            //指定秒数の間待つ Wait [float]
            case "wait":
                _Call_Wait(args);
                return true;

            //指定ラベル名にジャンプ Goto [string]
            case "goto":
                _Call_Goto(args);
                return true;

            //シナリオを更新する UpdateScenario [Filename]
            case "updatescenario":
                _Call_UpdateScenario(args);
                return true;

            //シーンロード LoadScene [SceneName]
            case "loadscene":
                _Call_LoadScene(args);
                return true;

            ///戦闘画面から中間画面を挟んでミッション続行
            case "continue":
                _Call_Continue();
                return true;

            //変数をセットする。
            case "set":
                _Call_SetVar(args);
                return true;

            //float変数をインクリメントする
            case "incr":
                _Call_IncrFloat(args);
                return true;

            //ユニットを生成*-----
            //create ["プレイヤー" or "敵"] [グループ名] [番号] [x] [z]
            case "create":
                _Call_CreateUnit(args);
                return true;

            //ユニットを動かす(今は2D)
            //move 移動名 [x] [z] [スピード]
            case "move":                    //単純移動
                _Call_MoveUnit(args);
                return true;

            //move3d 移動名 [x] [y] [z] [スピード]
            case "move3d":
                _Call_MoveUnit3D(args);
                return true;

            //振り向く
            // look 移動名 [x] [z]
            // look 移動名 [direction]
            case "look":
                _Call_LookAtUnit(args);
                return true;

            //向きを直接指定
            //setangle [1] [x] [y] [z]
            case "setangle":
                _Call_SetAngleUnit(args);
                return true;

            //ユニットを逃がす
            //escape グループ名
            case "escape":
                _Call_EscapeUnit(args);
                return true;

            //ユニットを消去する
            //destroy グループ名
            case "destroy":
                _Call_DestroyUnit(args);
                return true;

            //ユニットの行動
            //action グループ名 パラメータ
            case "action":
            case "settrigger":
                _Call_SetTriggerUnit(args);
                return true;

            //マップ変更
            //changemap zip名
            case "changemap":
                _Call_ChangeMap(args);
                return true;

            //エネミーウェーブの設定
            //wave  [Enemywave名] [Num] [Level] [行動チェンジ/Optional]
            case "wave":
            case "enemywave":
                _Call_EnemyWave(args);
                return true;

            //ユニットを出撃させる
            //launch グループ名 [x] [z]
            case "launch":
                _Call_LaunchUnit(args);
                return true;

        }

        // False tells _CallNextLine to try the bracket check and then Talk.
        return false;
    }

    //トーク名設定
    void _Call_Talk(string[] args)
    {
        // Passing the name "システム", or no name, clears the name and hides the face; any other name
        // is set while the face is left as it is.
        string tkname = args[1];
        if (tkname == "システム" || tkname == string.Empty)
        {
            Talk.SetName(string.Empty);
            Talk.FaceSetActive(false);
        }
        else
        {
            Talk.SetName(tkname);
        }
    }

    //トーク名設定2
    void _Call_Name(string[] args)
    {
        // Unlike Talk, this always hides the face, including when a name is given.
        string tkname = args[1];
        Talk.SetName(tkname);
        Talk.FaceSetActive(false);
    }

    //トーク終了
    void _Call_TalkEnd(string[] args)
    {
        // Clears the name and face and hides the window.
        Talk.SetName(string.Empty);
        Talk.FaceSetActive(false);
        Talk.WindowSetActive(false);
    }

    //アスク
    void _Call_Ask(string[] args)
    {
        // A label and a text are both required; the whole array, with its empty tail, goes to
        // Ask.Exec.
        if (args[1] == string.Empty || args[2] == string.Empty) return;
        Ask.Exec(args);
    }

    
    //Confirm
    void _Call_Confirm(string[] args)
    {
        if (args[1] == string.Empty) return;
        // The array is changed in place, so Ask.Confirm receives "Confirm" as the text when none
        // was written.
        if (args[2] == string.Empty) args[2] = "Confirm";
        Ask.Confirm(args);
    }

    //Tips
    void _Call_Tips(string[] args)
    {
        if (args[1] == string.Empty) return;
        // Same default as Confirm, with "Tips" as the text.
        if (args[2] == string.Empty) args[2] = "Tips";
        Ask.Tips(args);
    }

    //アンサー
    void _Call_Answer(string[] args)
    {
        if (args[1] == string.Empty) return;
        //なかったらそのままやり過ごす
        if (SELECT == int.Parse(args[1])) return;

        // On a mismatch it scans ahead for the first "EndAns" or for an "ElseAns n" with n equal
        // to SELECT. For example, with SELECT 2, "Answer 1" jumps to "ElseAns 2", which then
        // matches and falls through into its block, while the block after "Answer 1" is skipped.
        for (int i = M_currentLine; i < M_scenarios.Count; i++)
        {
            string sline = M_scenarios[i];
            // A whole-line, case-insensitive match, so "EndAns" must stand alone; it runs next as
            // a no-op command.
            if(sline.ToLower()=="endans")
            {
                M_currentLine = i;
                break;
            }
            
            if(sline.ToLower().StartsWith("elseans"))
            {
                // The number is read from the second space-separated field, so ElseAns must be
                // followed by exactly one space and an integer.
                string[] spl= sline.Split(' ');     // elseans 2"
                if(SELECT==int.Parse(spl[1]))
                {
                    M_currentLine = i;
                    break;
                }
            }
            
        }
        
    }


    //画像描画
    void _Call_PaintPicture(string[] args)
    {
        // File and label are taken as given; x, y, scale and alpha default to 0 and align to -1
        // when omitted.
        string file = args[1];
        string label = args[2];

        float x = 0f;
        if (args[3] != string.Empty) x = float.Parse(args[3]);

        float y = 0f;
        if (args[4] != string.Empty) y = float.Parse(args[4]);

        float scale = 0f;
        if (args[5] != string.Empty) scale = float.Parse(args[5]);

        float alfa = 0f;
        if (args[6] != string.Empty) alfa = float.Parse(args[6]);

        int align = -1;
        if (args[7] != string.Empty) align = int.Parse(args[7]);

        Picture.Paint(label, file, x, y, scale, alfa, align);
    }

    //画像ファイルの差し替え
    void _Call_ChangePicture(string[] args)
    {
        string label = args[1];
        string newfile = args[2];

        Picture.Change(label, newfile);
    }

    //描画階層変更
    void _Call_MoveLayerLast(string[] args)
    {
        string label = args[1];
        Picture.MoveLayerLast(label);
    }

    void _Call_MoveLayerFirst(string[] args)
    {
        string label = args[1];
        Picture.MoveLayerFirst(label);
    }

    void _Call_MoveLayer(string[] args)
    {
        string label = args[1];
        // The value must be integer text, or int.Parse throws.
        int value = int.Parse(args[2]);
        Picture.MoveLayer(label, value);
    }

    //Clear
    void _Call_ClearPicture(string[] args)
    {
        string label = args[1];
        // With no label, every picture is cleared.
        if (label == string.Empty ) Picture.ClearAll();
        else Picture.Clear(label);
    }

    //Move
    void _Call_MovePicture(string[] args)
    {
        string label = args[1];

        // Both offsets are required; only the duration (default 0.5 s) is optional.
        float x_vec = float.Parse(args[2]);

        float y_vec = float.Parse(args[3]);

        float time = 0.5f;
        if (args[4] != string.Empty) time = float.Parse(args[4]);

        // The runner pauses for the same time the move is given, so the next line starts when the
        // move should be done.
        Wait(time);
        Picture.Move(label, x_vec, y_vec, time);
    }

    //Shake
    void _Call_ShakePicture(string[] args)
    {
        string label = args[1];

        float power = 1f;
        if (args[2] != string.Empty) power = float.Parse(args[2]);

        // The power value doubles as the pause length in seconds, default 1.
        Wait(power);
        Picture.Shake(label, power);
    }


    //ＢＧＭ
    void _Call_PlayBGM(string[] args)
    {
        string label = args[1];
        Sound.PlayBGM(label);
    }

    //ＢＧＭ停止
    void _Call_StopBGM()
    {
        Sound.StopBGM();
    }

    //SE再生
    void _Call_PlaySound(string[] args)
    {
        string label = args[1];
        // Without a loop count, -1 is passed to Sound.PlaySE.
        if(args[2]!=string.Empty)
        {
            int loop = int.Parse(args[2]);
            Sound.PlaySE(label, loop);
        }
        else
        {
            Sound.PlaySE(label, -1);
        }
        
    }

    //エフェクト再生
    void _Call_PlayEffect(string[] args)
    {
        // Defaults when an argument is omitted: x and z 0, alpha and scale 1, wait 0; the wait
        // goes to Effect.Play and does not pause the runner.
        string label = args[1];
        float x = 0f;
        float z = 0f;
        float alpha = 1f;
        float scale = 1f;
        float wait = 0f;

        if (args[2] != string.Empty)
            x = float.Parse(args[2]);
        if (args[3] != string.Empty)
            z = float.Parse(args[3]);
        if (args[4] != string.Empty)
            alpha = float.Parse(args[4]);
        if (args[5] != string.Empty)
            scale = float.Parse(args[5]);
        if (args[6] != string.Empty)
            wait = float.Parse(args[6]);

        Effect.Play(label, x, z, alpha, scale, wait);
    }

    //スプライトアニメーション
    //emitter [label] [z or x] [角度 or z] []
    void _Call_PlayEmitter(string[] args)
    {
        string label = args[1];
        // Two forms: with no third argument, args[2] is passed raw as a string, which may be
        // empty; otherwise args[2], args[3] and args[4] are parsed as x, z and direction, the last
        // defaulting to 0. For example "playemitter spark 1.5 2 90" gives x 1.5, z 2 and direction
        // 90.
        if (args[3] == string.Empty)
        {
            Emitter.Play(label, args[2]);
        }
        else
        {
            float x = 0f;
            float z = 0f;
            float direction = 0f;

            if (args[2] != string.Empty)
                x = float.Parse(args[2]);
            if (args[3] != string.Empty)
                z = float.Parse(args[3]);
            if (args[4] != string.Empty)
                direction = float.Parse(args[4]);

            Emitter.Play(label, x, z, direction);
        }
    }

    //待ち
    void _Call_Wait(string[] args)
    {
        // No argument waits 3 seconds; "click" in any case waits for a mouse release; anything
        // else must parse as a float.
        float time = 3f;
        if (args[1].ToLower() == "click") time = -1f;
        else if (args[1] != string.Empty) time = float.Parse(args[1]);

        Wait(time);
    }

    //ジャンプ
    void _Call_Goto(string[] args)
    {
        string label = args[1];
        if (M_eventList.ContainsKey(label))
        {
            // Unlike Play, this ignores isActive. An unknown label only logs an error, and the
            // script continues with the next line.
            M_currentLine = M_eventList[label].Line;
        }
        else
        {
            Debug.LogError(label + " という名前のラベルはありません。");
        }
    }

    //シナリオアップデート
    void _Call_UpdateScenario(string[] args)
    {
        string filename = args[1];
        _UpdateScenario(filename);
    }

    //シーンロード
    void _Call_LoadScene(string[] args)
    {
        string name = args[1];
        // The runner keeps going on the next frame; it is not paused here and survives the load
        // because of DontDestroyOnLoad.
        SceneMgr.LoadSceneAnync(name, 0.5f, true);
    }

    //ミッションコンティニュー
    void _Call_Continue()
    {
        // Idle stops line execution while the coroutine changes scenes; Mode stays Idle until a
        // later Play sets it back to Main.
        Mode = mState.Idle;
        //中間画面に戻ってシナリオ続行
        StartCoroutine(ContinueAsync("InterMission", 1f));
    }

    /// <summary>
    /// The order matters: fade out and wait, close the talk window, withdraw and heal allies,
    /// remove enemies, then load the scene, fade in and finally disable the runner.
    /// </summary>
    IEnumerator ContinueAsync(string sceneName, float fadeTime = 1f)
    {
        //フェードアウト
        FadeScreen.FadeOut(fadeTime);
        //フェードアウトまで待機
        yield return new WaitForSeconds(fadeTime);
        //トークを閉じる
        Talk.WindowSetActive(false);
        //Ally全員撤退させて回復させる
        UnitMgr.EscapeAll(Unit3D.uParty.Ally);
        UnitMgr.FullRecoverAll(Unit3D.uParty.Ally);
        //Enemy全員削除
        UnitMgr.DestroyAll(Unit3D.uParty.Enemy);

        _async = SceneManager.LoadSceneAsync(sceneName);
        _async.allowSceneActivation = false;
        // With allowSceneActivation off, Unity holds progress at 0.9, so waiting for 1.0 would
        // never end; activation is turned back on only once loading reaches that point.
        while (_async.progress < 0.9f)
        {
            yield return 0;
        }
        _async.allowSceneActivation = true;
        // Waiting on the operation lets the new scene become active before the fade-in starts.
        yield return _async;

        //フェードイン開始
        FadeScreen.FadeIn(fadeTime);
        //フェードインまで待機
        yield return new WaitForSeconds(fadeTime);
        //戻ったら終了
        enabled = false;
    }

    //隠す
    // hide [r] [g] [b]
    void _Call_Hide(string[] args)
    {
        // With no arguments the colour is black; otherwise r, g and b are all required and passed
        // as written, with alpha 1.
        if(args[1]==string.Empty)
        {
            FadeScreen.Hide(0f, 0f, 0f, 1f);
        }
        else
        {
            float r = float.Parse(args[1]);
            float g = float.Parse(args[2]);
            float b = float.Parse(args[3]);
            FadeScreen.Hide(r, g, b, 1f);
        }
    }

    //表示
    void _Call_Show()
    {
        FadeScreen.Show();
    }

    //フェードアウト
    void _Call_FadeOut(string[] args)
    {
        // Each of the four fade commands defaults to 1 second and pauses the runner for the same
        // time.
        float fadeTime = 1f;
        if (args[1] != string.Empty) fadeTime = float.Parse(args[1]);
        Wait(fadeTime);
        FadeScreen.FadeOut(fadeTime);
    }

    //フェードイン
    void _Call_FadeIn(string[] args)
    {
        float fadeTime = 1f;
        if (args[1] != string.Empty) fadeTime = float.Parse(args[1]);

        Wait(fadeTime);
        FadeScreen.FadeIn(fadeTime);
    }


    //ホワイトアウト
    void _Call_WhiteOut(string[] args)
    {
        float fadeTime = 1f;
        if (args[1] != string.Empty) fadeTime = float.Parse(args[1]);
        Wait(fadeTime);
        FadeScreen.WhiteOut(fadeTime);
    }

    //ホワイトイン
    void _Call_WhiteIn(string[] args)
    {
        float fadeTime = 1f;
        if (args[1] != string.Empty) fadeTime = float.Parse(args[1]);
        Wait(fadeTime);
        FadeScreen.WhiteIn(fadeTime);
    }

    //せん断
    void _Call_Shake(string[] args)
    {
        // Power defaults to 2 and is used as the number of seconds the runner pauses.
        float power = 2.0f;
        if (args[1] != string.Empty) power = float.Parse(args[1]);

        Wait(power);
    }

    //変数セット
    void _Call_SetVar(string[] args)
    {
        //数値キャスト
        float result = 0f;
        // The type of the variable comes from the value: "set hp 10" stores a float, "set flag
        // True" a bool (bool.TryParse ignores case), and "set who Bob" a string. Only the first
        // word of the value is used, and one name can exist in all three dictionaries at once.
        bool isDigi = float.TryParse(args[2], out result);

        //数値だったら
        if (isDigi)
        {
            _Call_SetFloat(args);
        }
        else
        {
            bool result2 = false;
            bool isBool = bool.TryParse(args[2], out result2);
            if (isBool)
            {
                _Call_SetBoolen(args);
            }
            else
            {
                _Call_SetString(args);
            }

        }
    }

    //文字列
    void _Call_SetString(string[] args)
    {
        // Adds the name or overwrites its value; a missing value stores an empty string.
        if (stringDictionary.ContainsKey(args[1]))
        {
            stringDictionary[args[1]] = args[2];
        }
        else
        {
            stringDictionary.Add(args[1], args[2]);
        }
    }

    //数値
    void _Call_SetFloat(string[] args)
    {
        if (floatDictionary.ContainsKey(args[1]))
        {
            floatDictionary[args[1]] = float.Parse(args[2]);
        }
        else
        {
            floatDictionary.Add(args[1], float.Parse(args[2]));
        }
    }

    //数値＋＋
    void _Call_IncrFloat(string[] args)
    {
        if (floatDictionary.ContainsKey(args[1]))
        {
            // An existing value is increased by the amount; a new name starts at the amount, as if
            // from 0. The amount must parse as a float.
            floatDictionary[args[1]] += float.Parse(args[2]);
        }
        else
        {
            floatDictionary.Add(args[1], float.Parse(args[2]));
        }
    }
    //真偽値
    void _Call_SetBoolen(string[] args)
    {
        if (boolDictionary.ContainsKey(args[1]))
        {
            boolDictionary[args[1]] = bool.Parse(args[2]);
        }
        else
        {
            boolDictionary.Add(args[1], bool.Parse(args[2]));
        }
    }

    //文字列のゲット
    public static string GetString(string key)
    {
        // The three getters read singleton without creating it. A missing name logs a message and
        // returns null, 0 or false. The dictionaries are never cleared when a scenario changes.
        if (singleton.stringDictionary.ContainsKey(key))
        {
            return singleton.stringDictionary[key];
        }
        Debug.Log("string型の " + key + "という変数は設定されていません。");
        return null;
    }
    //数値のゲット
    public static float GetFloat(string key)
    {
        if (singleton.floatDictionary.ContainsKey(key))
        {
            return singleton.floatDictionary[key];
        }
        Debug.Log("float型の " + key + "という変数は設定されていません。");
        return 0f;
    }
    //ブール値のゲット
    public static bool GetBool(string key)
    {
        if (singleton.boolDictionary.ContainsKey(key))
        {
            return singleton.boolDictionary[key];
        }
        Debug.Log("bool型の " + key + "という変数は設定されていません。");
        return false;

    }

    //ユニット生成
    //create [味方][敵][中立] [グループ名] [UnitID]
    //create 敵 ゴースト1＞3☆ 4 1.2 1.2
    void _Call_CreateUnit(string[] args)
    {
        // The party is chosen by the exact words "味方", "敵" or "中立"; any other word, including an
        // empty one, gives NPC.
        Unit3D.uParty uparty = Unit3D.uParty.NPC;
        if (args[1] == "味方")
        {
            uparty = Unit3D.uParty.Ally;
        }
        else if (args[1] == "敵")
        {
            uparty = Unit3D.uParty.Enemy;
        }
        else if (args[1] == "中立")
        {
            uparty = Unit3D.uParty.Neutral;
        }
        else
        {
            uparty = Unit3D.uParty.NPC;
        }
        string tag = args[2];
        // Number, x and z are all required; in "create 敵 ゴースト1＞3☆ 4 1.2 1.2" the tag is
        // "ゴースト1＞3☆", the number 4, and x and z 1.2.
        int num = int.Parse(args[3]);
        float x = float.Parse(args[4]);
        float z = float.Parse(args[5]);

        UnitMgr.Create(uparty,tag,num, x, z);
    }

    //エネミウェーブ
    //　wave 名前 出現数 レベル [行動]
    void _Call_EnemyWave(string[] args)
    {
        string id = args[1];
        // The script gives count before level, but UnitMgr.EnamyWaveCreate receives level before
        // count.
        int num = int.Parse (args[2]);
        int level = int.Parse(args[3]);
        // Defaults to 6 when the fourth argument is omitted.
        int action = 6;
        if (args[4] != string.Empty) action = int.Parse(args[4]);

        UnitMgr.EnamyWaveCreate(id, level, num, action);
    }

    void _Call_LaunchUnit(string[] args)
    {
        string tag = args[1];
        // Both coordinates are required.
        float x = float.Parse(args[2]);
        float z = float.Parse(args[3]);

        UnitMgr.Launch(tag, x, z);
    }

    //ユニット移動
    //move コードネーム x z
    void _Call_MoveUnit(string[] args)
    {
        string tag = args[1];
        float x = float.Parse(args[2]);
        float z = float.Parse(args[3]);
        // Speed defaults to 0.2; the runner does not wait for the move, and the same applies to
        // move3d.
        float spd = 0.2f;
        if (args[4] != string.Empty) spd = float.Parse(args[4]);

        UnitMgr.Move(tag, x, z, spd);
    }

    void _Call_MoveUnit3D(string[] args)
    {
        string tag = args[1];
        float x = float.Parse(args[2]);
        float y = float.Parse(args[3]);
        float z = float.Parse(args[4]);

        float spd = 0.2f;
        if (args[5] != string.Empty) spd = float.Parse(args[5]);

        UnitMgr.Move3D(tag, x, y,z, spd);
    }

    void _Call_LookAtUnit(string[] args)
    {
        string tag = args[1];
        //x,zで指定
        float num;
        // If the first argument after the tag is a number, only that one number is passed and any
        // further argument is ignored; otherwise it is passed as a direction word.
        if (float.TryParse(args[2],out num))
        {
            UnitMgr.Look(tag, num);
        }
        //方向で指定
        else
        {
            UnitMgr.Look(tag, args[2]);
        }
    }

    void _Call_SetAngleUnit(string[] args)
    {
        string tag = args[1];
        float x = float.Parse(args[2]);
        float y = float.Parse(args[3]);
        float z = float.Parse(args[4]);
        UnitMgr.SetAngle(tag, x, y, z);
    }

    //ユニット逃亡
    //escape [グループ名][味方or敵or空白]
    void _Call_EscapeUnit(string[] args)
    {
        string tag = args[1];
        // "味方" withdraws all allies, "敵" all enemies, any other word a single tag, and no argument
        // both parties.
        if (tag == "味方")
        {
            UnitMgr.EscapeAll(Unit3D.uParty.Ally);
        }
        else if (tag == "敵")
        {
            UnitMgr.EscapeAll(Unit3D.uParty.Enemy);
        }
        else if (tag != string.Empty)
        {
            UnitMgr.Escape(tag);
        }
        else if (tag == string.Empty)
        {
            UnitMgr.EscapeAll(Unit3D.uParty.Ally);
            UnitMgr.EscapeAll(Unit3D.uParty.Enemy);
        }
    }

    //ユニット削除
    void _Call_DestroyUnit(string[] args)
    {
        string tag = args[1];
        //敵削除
        if (tag == "敵")
        {
            // Only "敵" is a whole-party case; "味方" is passed to UnitMgr.Destroy as an ordinary
            // tag, and no argument does nothing.
            UnitMgr.DestroyAll(Unit3D.uParty.Enemy);
        }
        //指定オブジェクト削除
        else if (tag != string.Empty)
        {
            //コードネーム指定
            UnitMgr.Destroy(tag);
        }
    }

    //行動値の変更
    void _Call_SetTriggerUnit(string[] args)
    {
        string tag = args[1];
        string word = args[2];

        // The word is passed as written, empty if omitted.
        UnitMgr.SetTrigger(tag, word);
    }

    public static void ChangeMap(string mapPath)
    {
        GetInstance()._ChangeMap(mapPath);
    }

    void _ChangeMap(string mapPath)
    {
        // The old map is removed before the new one is loaded. Destroy takes effect at the end of
        // the frame, so for that frame both maps briefly exist.
        if (currentMap != null)
        {
            Destroy(currentMap);
        }
        GameObject prefab = Resources.Load<GameObject>("Prefabs/Map/" + mapPath);
        // Each map is placed at the origin, lowered by 0.1 on the y axis.
        currentMap = Instantiate(prefab, new Vector3(0, -0.1f, 0), Quaternion.identity);
        // Activated explicitly so a prefab saved inactive still appears.
        currentMap.SetActive(true);
        // Unity adds "(Clone)" to instantiated objects; removing it leaves the prefab's own name,
        // which _ReloadMap depends on.
        currentMap.name = currentMap.name.Replace("(Clone)", string.Empty);
    }
    
    void _Call_ChangeMap(string[] args)
    {
        string mapPath = args[1];
        _ChangeMap(mapPath);
    }

    
    public static void ReloadMap()
    {
        GetInstance()._ReloadMap();
    }

    void _ReloadMap()
    {
        // After a scene change the map object is destroyed, and Unity's overloaded == makes
        // currentMap compare equal to null, so reloading does nothing.
        if (currentMap==null)
        {
            return;
        }
        // The path is rebuilt from the object's name alone, so a reload finds the prefab only when
        // it sits directly under Prefabs/Map rather than in a subfolder.
        string curMap = currentMap.name;
        Destroy(currentMap);
        GameObject prefab = Resources.Load<GameObject>("Prefabs/Map/" + curMap);
        currentMap = Instantiate(prefab, new Vector3(0, -0.1f, 0), Quaternion.identity);
        currentMap.SetActive(true);
        currentMap.name = currentMap.name.Replace("(Clone)", string.Empty);
    }
}
