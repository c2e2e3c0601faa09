/*
 * Models one grid unit: its stats, a timed action cycle, attacks, damage, status conditions,
 * experience, and launching or retreating. Each call to UpdateAction adds frame time to
 * ActiveTimer; once it reaches Interval, UnitActionCorutine heals, snaps the unit to the grid and
 * calls AttackInsideRange. A target found there goes to Attack, whose motion coroutine ends in
 * DamageFlow and DamageCalc. Non-ally units then step forward, and all conditions decay. HP, the
 * Conditions dictionary and the isMoving/isAttacking/isTakeDownning flags are shared by these
 * paths, and by the property getters that derive ATK, DEF, MDF and Interval from them. Awake needs
 * shotBullte and elementImage assigned, and Start registers the unit with UnitMgr for the position
 * lookups used in targeting and movement.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

//----------------------------------------
// Unit3D Class
//----------------------------------------
[RequireComponent(typeof(SphereCollider))]
public class Unit3D : Token3D {
  //プロパティ
  public enum uParty {
    Ally, //味方
    Enemy, //敵
    Neutral, //中立
    NPC //ＮＰＣ
  }
  //クラス
  public enum uClass {
    Fighter, //戦士？
    Paladin, //パラディン
    Shooter, //射手
    Wizard, //魔術師
    Traper, //罠師
    Princess //姫
  }

  public string Key; //ユニットキー
  public string NickName; //渾名
  [SerializeField, Range(1, 30)]
  public int Level = 1;//レベル
  [Range(30, 99)]
  public int MaxLevel = 30;//最大レベル
  public uParty Party; //所属
  public uClass UnitClass; //クラス
  /// <summary>
  /// Index shared by ElementList, the rows and columns of ElementComptibility and GetElementIcon;
  /// the Range attribute only keeps Inspector values inside the six entries.
  /// </summary>
  [SerializeField, Range(0, 5)]
  public int Element; //属性
  /// <summary>
  /// Element names in index order 0 to 5. The matrix below uses the same order, attacker as row and
  /// defender as column: element 1 against 3 gives 1.5, 1 against 2 gives 0.75, and row and column
  /// 0 are all 1.
  /// </summary>
  List<string> ElementList = new List<string>() {
    "無", //無
    "火", //火
    "水", //水
    "木", //木
    "光", //光
    "闇" //闇
  };
  //属性補正マトリクス
  public float[,] ElementComptibility = new float[,] {
    {1, 1, 1, 1, 1, 1},
    {1, 1, 0.75f, 1.5f, 1, 1},
    {1, 1.5f, 1, 0.75f, 1, 1},
    {1, 0.75f, 1.5f, 1, 1, 1},
    {1, 1, 1, 1, 0.75f, 1.5f},
    {1, 1, 1, 1, 1.5f, 0.75f}
  };
  /// <summary>
  /// DamageCalc reads value 1 for 水棲特効 and value 2 for 飛行特効; MoveTypeList holds the names in the
  /// same order.
  /// </summary>
  [SerializeField, Range(0, 2)]
  public int MoveType;// 移動タイプ
  List<string> MoveTypeList = new List<string>() {
    "陸", //陸
    "水", //水
    "空", //空
  };
  /// <summary>
  /// DamageCalc appends 特効 to the target's value and looks for that string in the attacker's Skill
  /// list.
  /// </summary>
  public string RaceType; //種族
  [SerializeField, Range(100, 500)]
  public int Cost = 100; //コスト
  /// <summary>
  /// ExpCalc scales this value when another unit passes this one as its target.
  /// </summary>
  [SerializeField, Range(0, 100)]
  public int EXP; //かくとく経験値
  /// <summary>
  /// Progress toward the next level; GetExp levels up at 100 and carries the remainder over.
  /// </summary>
  [Range(0, 100)]
  public int TotalEXP = 0; //現在の経験値
  /// <summary>
  /// Launch raises this to at least 1; DamageFlow subtracts from it directly while DamageHP clamps
  /// it at 0.
  /// </summary>
  [Range(0, 999)]
  public int HP = 999;
  /// <summary>
  /// Base value only; the MaxHP property scales it by level and by Scale squared.
  /// </summary>
  [SerializeField, Range(1, 100)]
  public int _MaxHP = 100;
  [SerializeField, Range(0, 40)]
  public int _ATK = 20;
  [SerializeField, Range(0, 40)]
  public int _DEF = 10;
  [SerializeField, Range(0, 40)]
  public int _MDF = 10;
  /// <summary>
  /// Base seconds between actions; the Interval property applies conditions and skills to it.
  /// </summary>
  [SerializeField, Range(1, 3)]
  public float _interval = 2f; //攻撃速度
  /// <summary>
  /// In soft targeting, the number of grid cells checked per direction; in box-cast targeting, the
  /// cast distance.
  /// </summary>
  [SerializeField, Range(1, 5)]
  public int Range = 1; //射程
  public string SkillName = "スキル名"; //特殊能力名
  [TextArea(3, 5)]
  public string SkillText = "スキルの説明です"; //特殊能力解説
  [TextArea(5, 8)]
  public string TipsText = "ユニットの紹介文です"; //解説
  /// <summary>
  /// Every skill test in this class is an exact string match through Contains.
  /// </summary>
  public List<string> Skill = new List<string>(); //特殊能力
  /// <summary>
  /// Maps a condition name to its remaining strength; a condition counts only while its value is
  /// above 0, and each action lowers all values by 0.1 × Scale².
  /// </summary>
  public Dictionary<string, float> Conditions = new Dictionary<string, float>(); //状態異常

  /// <summary>
  /// Seconds since the last action. DamageFlow sets a カウンター target's timer to 5; with _interval
  /// inside its Inspector range of 1 to 3, Interval is at most 3.75, so that target acts on its
  /// next UpdateAction.
  /// </summary>
  float ActiveTimer = 0;

  [Space(32), Header("▼ステータスＵＩ")]
  [SerializeField] GameObject shotBullte;
  [SerializeField] Canvas unitCanvas;
  /// <summary>
  /// Filled with HP / MaxHP clamped to 0..1 by DamageHP, RecoverHP and every UpdateAction.
  /// </summary>
  [SerializeField] Slider hpSlider;
  [SerializeField] Image hpFillImage;
  [SerializeField] Image elementImage;

  /// <summary>
  /// Update swaps MeshModel between these two meshes for units with 半減時変身.
  /// </summary>
  [Space(8), Header("▼変身能力用設定")]
  [SerializeField] Mesh defaultMesh;
  [SerializeField] Mesh changedMesh;

  /// <summary>
  /// True while DestroyDelay waits before the unit is removed.
  /// </summary>
  [HideInInspector]
  public bool isTakeDownning = false; //大破中
  /// <summary>
  /// Set for the whole of MoveAnimation; Move and Move3D drop new requests while it is true.
  /// </summary>
  [HideInInspector]
  public bool isMoving = false; //移動中
  /// <summary>
  /// True during the motion coroutines, before DamageFlow runs.
  /// </summary>
  [HideInInspector]
  public bool isAttacking = false; //攻撃中

  //属性名
  public Sprite GetElementIcon(int type) {
    // Icons follow the Element index order; any value outside 0 to 5 falls back to the same icon
    // as 0.
    switch (type) {
      case 0: return Bitmap.GetSprite("UI_attack");
      case 1: return Bitmap.GetSprite("UI_fire");
      case 2: return Bitmap.GetSprite("UI_water");
      case 3: return Bitmap.GetSprite("UI_leaf");
      case 4: return Bitmap.GetSprite("UI_light");
      case 5: return Bitmap.GetSprite("UI_darkness");
      default: return Bitmap.GetSprite("UI_attack");
    }
  }
  //次のレベルまでに必要な経験値
  public int NextEXP {
    // Every level costs a flat 100, so TotalEXP 30 gives 70; a unit at MaxLevel reports 0.
    get {
      if (Level < MaxLevel) {
        return 100 - TotalEXP;
      } else {
        return 0;
      }
    }
  }
  //最大ＨＰ（レベルとスケールに依存）
  public int MaxHP {
    get {
      // Level adds 10% per level and Scale counts squared: _MaxHP 100 at Level 5 gives 150 with
      // Scale 1 and 600 with Scale 2.
      return (int)(_MaxHP * (1.0 + Level * 0.1) * Scale * Scale);
    }
  }
  //ダメージ率
  public float Damage {
    get {
      // Fraction of MaxHP lost; HP 25 of 100 gives 0.75, which meets both the 0.5 and 0.75 skill
      // thresholds. A level-up raises MaxHP and so lowers this value without any HP change.
      return 1f - (float)HP / MaxHP;
    }
  }
  //最終攻撃力（レベルと状態異常を依存）
  public int ATK {
    // Factors add rather than multiply. At 80% damage, a unit with 攻撃ＵＰ, 半減時攻撃ＵＰ and 瀕死時攻撃ＵＰ gets
    // 1 + 0.25 + 0.25 + 0.5 = 2.0; with _ATK 20 at Level 10 (power 2.0) that yields 80.
    get {
      //状態補正
      float condition = 1f;
      //攻撃力上昇
      if (IsCondition("攻撃ＵＰ") == true) {
        condition += 0.25f;
      }
      //攻撃力減少
      if (IsCondition("攻撃ＤＯＷＮ") == true) {
        condition -= 0.25f;
      }
      //半減時攻撃ＵＰ
      if (Skill.Contains("半減時攻撃ＵＰ") == true && Damage >= 0.5f) {
        condition += 0.25f;
      }
      //瀕死時攻撃ＵＰ
      if (Skill.Contains("瀕死時攻撃ＵＰ") == true && Damage >= 0.75f) {
        condition += 0.5f;
      }
      //パワー補正
      double power = 1.0 + Level * 0.1;
      return (int)(_ATK * condition * power);
    }
  }
  //最終防御力（レベルと状態異常を依存）
  public int DEF {
    // Same additive scheme as ATK; DamageCalc halves it against physical attacks.
    get {
      //状態補正
      float condition = 1f;
      //防御力上昇
      if (IsCondition("防御ＵＰ") == true) {
        condition += 0.25f;
      }
      //防御力減少
      if (IsCondition("防御ＤＯＷＮ") == true) {
        condition -= 0.25f;
      }
      //半減時防御ＵＰ
      if (Skill.Contains("半減時防御ＵＰ") == true && Damage >= 0.5f) {
        condition += 0.25f;
      }
      //瀕死時防御ＵＰ
      if (Skill.Contains("瀕死時防御ＵＰ") == true && Damage >= 0.75f) {
        condition += 0.5f;
      }
      //防御補正
      double power = 1.0 + Level * 0.1;
      return (int)(_DEF * condition * power);
    }
  }
  //最終魔防（レベルと状態異常を依存）
  public int MDF {
    // Same additive scheme as ATK; DamageCalc uses it in place of DEF when the attacker is a
    // Wizard or has 魔法攻撃.
    get {
      //状態補正
      float condition = 1f;
      //魔防上昇
      if (IsCondition("魔防ＵＰ") == true) {
        condition += 0.25f;
      }
      //魔防減少
      if (IsCondition("魔防ＤＯＷＮ") == true) {
        condition -= 0.25f;
      }
      //半減時魔防ＵＰ
      if (Skill.Contains("半減時魔防ＵＰ") == true && Damage >= 0.5f) {
        condition += 0.25f;
      }
      //瀕死時魔防ＵＰ
      if (Skill.Contains("瀕死時魔防ＵＰ") == true && Damage >= 0.75f) {
        condition += 0.5f;
      }
      //防御補正
      double power = 1.0 + Level * 0.1;
      return (int)(_MDF * condition * power);
    }
  }
  //最終攻撃速度（状態異常を依存）
  public float Interval {
    // A lower result means more frequent actions; ファスト alone on a base of 2 gives 1.5 seconds.
    get {
      //状態補正
      float condition = 1f;
      //ファスト
      if (IsCondition("ファスト") == true) {
        condition -= 0.25f;
      }
      //スロウ
      if (IsCondition("スロウ") == true) {
        condition += 0.25f;
      }
      //半減時速度ＵＰ
      if (Skill.Contains("半減時速度ＵＰ") == true && Damage >= 0.5f) {
        condition -= 0.25f;
      }
      //瀕死時速度ＵＰ
      if (Skill.Contains("瀕死時速度ＵＰ") == true && Damage >= 0.75f) {
        condition -= 0.5f;
      }
      // With 半減時速度ＵＰ and 瀕死時速度ＵＰ plus ファスト the factor would reach 0; it stops at 0.25, the
      // smallest step above, so the unit never acts every frame.
      return _interval * Mathf.Max(condition, 0.25f);
    }
  }

  /// <summary>
  /// Runs before Start and before the object is first launched.
  /// </summary>
  public void Awake(){
    shotBullte.SetActive(false);
    //ゲーム画面の属性表示
    elementImage.sprite = GetElementIcon(this.Element);
  }

  //初期化
  void Start () {
    // Start runs once per object, so registration and the bar colour are set on the first
    // activation only; Escape re-enables the canvas itself.
    UnitMgr.AddUnitList(this);
    //味方はカラーを緑に
    if (Party == uParty.Ally) {
      hpFillImage.color = new Color32(20, 255, 50, 150);
    }
    //敵はカラーを赤に
    else if (Party == uParty.Enemy) {
      hpFillImage.color = new Color32(255, 20, 0, 150);
    }
    //中立はカラーを黄色に
    else if (Party == uParty.Neutral) {
      hpFillImage.color = new Color32(255, 250, 20, 150);
    }
    //ＮＰＣはＨＰ無し
    else if (Party == uParty.NPC) {
      unitCanvas.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Checked every frame, so the mesh follows HP both ways: HP 49 of 100 shows changedMesh, and
  /// healing above half restores defaultMesh.
  /// </summary>
  void Update() {
    //変身機能
    if (Skill.Contains("半減時変身") == true) {
      if (Damage >= 0.5f) {
        MeshModel = changedMesh;
      }
      else {
        MeshModel = defaultMesh;
      }
    }
  }

  //ユニット更新
  public void UpdateAction() {
    //ゲーム停止中は無視
    if (Time.timeScale == 0) return;
    //起動中のみ
    if (isAlive == false) return;
    //攻撃タイマー計測
    ActiveTimer += Time.deltaTime;
    //攻撃タイマー間隔
    if (ActiveTimer >= Interval && isAlive == true) {
      //ユニットの行動
      UnitAction();
      //タイマーリセット
      ActiveTimer = 0;
    }
    //HpGageの更新
    hpSlider.value = Mathf.Clamp01((float)HP / MaxHP);
  }

  //ＨＰが変化する場合はこのメソッドを使用のこと
  public void DamageHP(int dam) {
    // Returning when HP is already 0 keeps a second hit from calling Death again.
    if (HP <= 0) return;
    //マイナスダメージを出ないようにする
    dam = Mathf.Max(dam, 0);
    //ＨＰを減らす
    HP = Mathf.Max((HP - dam), 0);
    //HpGageの更新
    hpSlider.value = Mathf.Clamp01((float)HP / MaxHP);
    //ＨＰが最低値になら死亡
    if (HP <= 0) {
      Death();
    }
  }
  /// <summary>
  /// Has no alive check; RecoverHpWithEffect adds one.
  /// </summary>
  public void RecoverHP(int recover) {
    //回復できないように上限を追加
    HP = Mathf.Min((HP + recover), MaxHP);
    //HpGageの更新
    hpSlider.value = Mathf.Clamp01((float)HP / MaxHP);
  }
  /// <summary>
  /// The large amount is capped by RecoverHP, so HP ends exactly at MaxHP.
  /// </summary>
  public void FullRecover() {
    RecoverHP(99999);
    //状態異常も回復
    Conditions.Clear();
  }
  public void RecoverHpWithEffect(int recover) {
    if (isAlive == false) return;
    //回復
    RecoverHP(recover);
    //エフェクト
    Sound.PlaySE("kaifuku", 2);
    HeartParticle.Play(this.transform.position);
    PopString.Exec(recover.ToString(), this.transform.localPosition, "green");
  }
  /// <summary>
  /// A single call levels up at most once. For example, TotalEXP 90 plus 150 reaches 240, gives one
  /// level and leaves 140.
  /// </summary>
  public void GetExp(int exp) {
    //最大レベルだったら貰わない
    if (Level >= MaxLevel) return;
    //EXP獲得
    TotalEXP += exp;
    //文字
    if (this.gameObject.activeInHierarchy == true) {
      PopString.Exec("EXP+" + exp, this.transform.position, "");
    }
    //レベルアップ
    if (TotalEXP >= 100) {
      LevelUP(1);
      //経験値引き継ぎ
      TotalEXP -= 100;
    }
  }
  //レベルアップする場合はこのメソッドを使用のこと
  public void LevelUP(int lv) {
    //最大レベルを超えないようにする(足し算だけどマイナスも出来る為)
    if (Level >= MaxLevel) return;
    // A negative lv lowers Level, since only the upper bound is clamped; Level 29 with lv 5 and
    // MaxLevel 30 ends at 30.
    Level = Mathf.Min((Level + lv), MaxLevel);

    //生きているときはエフェクト
    if (isAlive == true) {
      //エフェクト
      Emitter.Play("PS_Aura", this.transform.position);
      PopString.Exec("Level UP!", this.transform.position + Vector3.up, "yellow");
    }
  }
  //指定位置に出撃
  public void Launch(Vector3 pos){
    // Only x and z are used; Launch always places the unit at height 0.
    Launch(pos.x, pos.z);
  }
  /// <summary>
  /// An already active unit is left where it is.
  /// </summary>
  public void Launch(float px, float pz) {
    if (this.gameObject.activeInHierarchy) {
      Debug.Log(name + "は既に出撃しています");
      return;
    }
    // A unit removed with HP 0 comes back with 1 HP. HP is set before activation because isAlive
    // needs HP above 0.
    HP = Mathf.Max(1, HP);
    this.transform.position = new Vector3(px, 0 , pz);
    this.gameObject.SetActive(true);
  }
  //退却
  public void Escape() {
    // Conditions do not carry over to a later Launch.
    Conditions.Clear();
    this.gameObject.SetActive(false);
    // The canvas is switched on again for a relaunch, except for an NPC, which Start leaves
    // without one.
    unitCanvas.gameObject.SetActive(Party != uParty.NPC);
  }
  //戦闘不能
  public void Death() {
    //死んでる時は反応しない
    if (this.gameObject.activeInHierarchy == false) {
      // StartCoroutine below needs an active object, which this check guarantees.
      Debug.Log(name + "は既に倒されています。");
      return;
    }
    //撃破モーションでゲームオーバー処理はここ
    GetAnimator.SetTrigger("Down");
    // The half-second delay lets the Down animation play before DestroyDelay removes the unit.
    StartCoroutine(DestroyDelay(0.5f));
  }
  //大破表現
  IEnumerator DestroyDelay(float time) {
    //大破演出中フラグ有効化
    isTakeDownning = true;
    //行動停止、表示部分以外の停止
    this.enabled = false;
    //時間待ち
    yield return new WaitForSeconds(time);
    //撃破演出
    Sound.PlaySE("gekiha", 3);
    // The lines after Escape run in the same step, so the unit goes inactive with enabled true and
    // isTakeDownning false, ready for Launch.
    Emitter.Play("PS_BatBreak", transform.position);
    //退却
    Escape();
    //行動再開
    this.enabled = true;
    //大破演出中フラグリセット
    isTakeDownning = false;
    yield break;
  }

  //ユニットが生きてるかどうか
  public bool isAlive {
    // A unit whose HP DamageFlow has just set to 0 already reads as not alive, before DestroyDelay
    // deactivates it.
    get {
      if (this.gameObject.activeInHierarchy == false) {
        return false;
      }
      if (HP <= 0) {
        return false;
      }
      return true;
    }
  }
  //状態異常を持っているかどうか
  public bool IsCondition(string condition) {
    // A missing key and a value of 0 or below both mean the condition is absent.
    if (Conditions.ContainsKey(condition) == false) return false;
    if (Conditions[condition] > 0.0f) return true;
    return false;
  }
  //状態異常を変化させる（-されたら状態異常を治せる）
  public void IncrCondition(string condition, float value) {
    //状態異常無効のユニットには付与しない
    if (Skill.Contains("状態異常無効") == true) {
      return;
    }
    //状態異常無効のユニットには付与しない
    if (Skill.Contains(condition + "無効") == true) {
      // Immunity to a single condition is a skill named after it plus 無効; for example, 毒無効 blocks
      // 毒.
      return;
    }
    //既に存在してたらそこに状態異常を＋－する
    if (Conditions.ContainsKey(condition) == true) {
      // Values above 1 are frozen, so stacking stops once a condition passes 1; a negative value
      // still cures it.
      if (Conditions[condition] <= 1.0f || value < 0.0f) {
        // 毒 at 0.9 plus 0.3 becomes 1.2. Further hits are ignored until decay brings it back to
        // 1.0 or below.
        Conditions[condition] += value;
      }
      //マイナスしたら状態異常を削除する
      if (Conditions[condition] <= 0.0f) {
        // A cure that reaches 0 or below removes the key, so IsCondition and the per-action
        // effects stop at once.
        Conditions.Remove(condition);
      }
    }
    //ない場合は辞書に加えておく
    else {
      // A new value is stored as given; a negative one reads as absent in IsCondition, and the
      // next IncrAllCondition removes it.
      Conditions.Add(condition, value);
    }
  }
  //全ての状態異常を変化させる（-されたら状態異常を治せる）
  public void IncrAllCondition(float value) {
    //状態異常無効のユニットには付与しない
    if (Skill.Contains("状態異常無効") == true) {
      return;
    }
    if (Conditions.Count > 0) {
      // The keys are copied first because the loop changes and removes dictionary entries, which
      // enumerating Conditions.Keys directly does not allow.
      List<string> conditionsKeys = new List<string>(Conditions.Keys);
      foreach (string key in conditionsKeys) {
        // Unlike IncrCondition, this adds the value even to conditions above 1.
        Conditions[key] += value;
        //マイナスしたら状態異常を削除する
        if (Conditions[key] <= 0.0f) {
          Conditions.Remove(key);
        }
      }
    }
  }
  //指定した特殊能力を持っている隣接ユニットの数
  int AdjacentCount(string skillname="") {
    // Looks up the four cells one unit away through UnitMgr.GetUnit and counts living units of the
    // same party; an empty skillname counts all of them. DamageCalc calls it on both attacker and
    // target, so two neighbours with 隣接攻撃ＵＰ add 0.5 to tokko.
    Unit3D otonari = null;
    //隣接ユニット
    Vector3[] vecs = new Vector3[] {
      Vector3.forward,
      Vector3.left,
      Vector3.right,
      Vector3.back
    };
    //ユニット数
    int count = 0;
    for (int i = 0; i < vecs.Length; i++) {
      otonari = UnitMgr.GetUnit(this.transform.position + vecs[i]);
      if (otonari !=  null) {
        if(skillname != string.Empty){
          if (otonari.Party == this.Party && otonari.Skill.Contains(skillname) && otonari.isAlive) {
            count++;
          }
        }
        else  if (otonari.Party == this.Party && otonari.isAlive) {
          count++;
        }
      }
    }
    return count;
  }
  /// <summary>
  /// Same four-cell lookup as AdjacentCount, but returns the living same-party units for the
  /// healing skills.
  /// </summary>
  List<Unit3D> GetAdjacentUnits() {
    Unit3D otonari = null;
    //隣接ユニット
    Vector3[] vecs = new Vector3[] {
      Vector3.forward,
      Vector3.left,
      Vector3.right,
      Vector3.back
    };
    //ユニット配列
    List<Unit3D> units = new List<Unit3D>();
    for (int i = 0; i < vecs.Length; i++) {
      otonari = UnitMgr.GetUnit(this.transform.position + vecs[i]);
      if (otonari != null && otonari.Party == this.Party && otonari.isAlive) {
        units.Add(otonari);
      }
    }
    return units;
  }
  //ユニットを移動「させる」（見栄えが良いようにしただけ）
  public void Move(Vector3 pos, float time = 0.2f) {
    // The y value is dropped; the unit keeps its current height.
    Move(pos.x, pos.z, time);
  }
  public void Move(float px, float pz, float time = 0.2f) {
    //アクティブで無ければ終わる
    if (!this.gameObject.activeInHierarchy) {
      Debug.Log("Move：" + this.name + " はアクティブではありません。");
      return;
    }
    //重複して動かないように
    if (isMoving == false) {
      // A request made while a move is running is dropped, not queued.
      Vector3 end = new Vector3(px, this.Y, pz);
      // Turning happens at once; only the position is animated.
      this.transform.LookAt(end);
      StartCoroutine(MoveAnimation(end, time));
    }
  }
  //ユニットを移動「させる」（見栄えが良いようにしただけ）
  public void Move3D(Vector3 pos, float time = 0.2f) {
    Move3D(pos.x, pos.y, pos.z, time);
  }
  /// <summary>
  /// Keeps the current facing and takes the given height.
  /// </summary>
  public void Move3D(float px, float py, float pz, float time = 0.2f) {
    //アクティブで無ければ終わる
    if (!this.gameObject.activeInHierarchy) {
      Debug.Log("Move：" + this.name + " はアクティブではありません。");
      return;
    }
    //重複して動かないように
    if (isMoving == false) {
      Vector3 end = new Vector3(px, py, pz);
      StartCoroutine(MoveAnimation(end, time));
    }
  }
  //前進
  public void MoveFoward(float time = 0.2f) {
    // Targets the cell one unit ahead along the current facing, and moves when that cell is empty
    // or holds this unit. There is no isMoving or active check here.
    Vector3 foward = this.transform.position + this.transform.TransformDirection(Vector3.forward);
    Unit3D target = UnitMgr.GetUnit(foward);
    if (target == null || target == this) {
      //移動
      StartCoroutine(MoveAnimation(foward, time));
    }
  }
  //移動アニメーション
  IEnumerator MoveAnimation(Vector3 pos, float time = 0.2f) {
    //移動開始
    isMoving = true;
    Vector3 start = transform.position;
    Vector3 end = pos;
    Vector3 distance = end - start;
    //移動時間が0秒のときはアニメーションを無視
    if (time > 0.0f) {
      //経過時間
      float currentTime = 0.0f;
      // Clamp01 keeps the final frame from overshooting, and the line after the loop sets the
      // exact end.
      while (currentTime <= time) {
        //次のフレームが呼ばれるまでの時間を経過時間に加算する
        currentTime += Time.deltaTime;
        //Lerp
        transform.position = start + distance * Mathf.Clamp01(currentTime / time);
        yield return null;
      }
    }
    // A time of 0 or less skips the loop and jumps straight to the end.
    transform.position = end;
    //移動終了
    isMoving = false;
  }

  //攻撃
  //---------------------------------------------------
  public void Attack(Unit3D target) {
    //自分が死んでいたら攻撃しない
    if (isAlive == false) {
      return;
    }
    //死んでいるユニットを攻撃しない
    if (target.isAlive == false) {
      return;
    }
    //視線をターゲットへ
    transform.LookAt(target.transform);

    //タイプによっ攻撃モーションが違う
    switch (UnitClass) {
      // Each branch starts a coroutine that calls DamageFlow only after its 0.25-second motion.
      // Every class other than Shooter and Wizard uses AttackMotion.
      case uClass.Shooter:
        //射手は銃を撃つ
        StartCoroutine(ShootMotion(target));
        break;
      case uClass.Wizard:
        //魔術師
        StartCoroutine(MagicMotion(target));
        break;
      default:
        //それ以外は前に飛ばす
        StartCoroutine(AttackMotion(target));
        break;
    }
  }
  //通常攻撃
  IEnumerator AttackMotion(Unit3D target, float time = 0.25f) {
    //攻撃アニメーション開始
    isAttacking = true;
    // Faces the target every frame so the turn stays correct while the animation runs.
    GetAnimator.SetTrigger("Attack");
    //経過時間
    float currentTime = 0.0f;
    //変身の見た目がおかしかったので修正
    while (currentTime < time) {
      //次のフレームが呼ばれるまでの時間を経過時間に加算する
      currentTime += Time.deltaTime;
      //視線をターゲットへ
      transform.LookAt(target.transform);
      yield return null;
    }
    //攻撃アニメーション修了
    isAttacking = false;

    //攻撃終了
    DamageFlow(target);
  }
  //射手の攻撃
  IEnumerator ShootMotion(Unit3D target, float time = 0.25f) {
    //攻撃アニメーション開始
    isAttacking = true;
    GetAnimator.SetTrigger("Recoil");
    //弾を撃つ
    shotBullte.SetActive(true);
    shotBullte.transform.LookAt(target.transform);
    float angleY = shotBullte.transform.eulerAngles.y;

    // The shot starts a quarter unit ahead of the projectile's position.
    Vector3 start = shotBullte.transform.position + transform.TransformDirection(Vector3.forward) * 0.25f;
    // The shot aims half a unit above the target's base, pulled half a unit back toward the
    // shooter.
    Vector3 end = target.transform.position + Vector3.up * 0.5f - transform.TransformDirection(Vector3.forward) * 0.5f;
    Vector3 distance = end - start;
    //Y軸の最高移動距離
    Vector3 high = Vector3.zero;
    float currentTime = 0.0f;
    while (currentTime < time) {
      //次のフレームが呼ばれるまでの時間を経過時間に加算する
      currentTime += Time.deltaTime;
      // Adds height to the straight path: 0.5 at a quarter of the time, 1 at the midpoint (second
      // branch, 2 − 1), and back to 0 at the end.
      if (currentTime < time * 0.5f) {
        high = new Vector3(0.0f, 2.0f * (currentTime / time), 0.0f);
      }
      else {
        high = new Vector3(0.0f, 2.0f - 2.0f * (currentTime / time), 0.0f);
      }
      //視線をターゲットへ
      shotBullte.transform.LookAt(target.transform);
      //放物線に飛んで行く
      shotBullte.transform.position = start + high + distance * Mathf.Clamp01(currentTime / time);
      yield return null;
    }
    //弾を戻して
    shotBullte.SetActive(false);
    // Resetting the local position makes the next shot start from the same point relative to the
    // parent.
    shotBullte.transform.localPosition = Vector3.zero;
    //攻撃アニメーション修了
    isAttacking = false;

    //攻撃終了
    DamageFlow(target);
  }
  //魔術師の攻撃
  IEnumerator MagicMotion(Unit3D target, float time = 0.25f) {
    //攻撃アニメーション開始
    isAttacking = true;
    GetAnimator.SetTrigger("Recoil");
    //弾を撃つ
    shotBullte.SetActive(true);
    shotBullte.transform.LookAt(target.transform);
    // Unlike ShootMotion, the path is a straight line to half a unit short of the target's base,
    // with no arc and no height offset.
    Vector3 start = shotBullte.transform.position;
    Vector3 end = target.transform.position - transform.TransformDirection(Vector3.forward) * 0.5f;
    Vector3 distance = end - start;
    float currentTime = 0.0f;
    while (currentTime < time) {
      //次のフレームが呼ばれるまでの時間を経過時間に加算する
      currentTime += Time.deltaTime;
      //まっすぐ飛んで行く
      shotBullte.transform.position = start + distance * Mathf.Clamp01(currentTime / time);
      yield return null;
    }
    //弾を戻して
    shotBullte.SetActive(false);
    shotBullte.transform.localPosition = Vector3.zero;
    //攻撃アニメーション修了
    isAttacking = false;

    //攻撃終了
    DamageFlow(target);
  }
  //ダメージの適用
  public void DamageFlow(Unit3D target) {
    //威力補正の入れ物
    float aisyo;
    //ダメージ計算
    int damage = DamageCalc(target, out aisyo);
    //ダメージ適用
    target.HP -= Mathf.Max(damage, 0);
    //攻撃時のステータス異常
    if (this.Skill.Contains("毒攻撃")) {
      // Each on-hit skill adds 0.3, so repeated hits reach 0.6, 0.9 and 1.2, after which
      // IncrCondition stops stacking. Target immunities are checked inside IncrCondition.
      target.IncrCondition("毒", 0.3f);
    }
    //攻撃時のステータス異常
    if (this.Skill.Contains("スロウ攻撃")) {
      target.IncrCondition("スロウ", 0.3f);
    }
    //攻撃時のステータス異常
    if (this.Skill.Contains("攻撃ＤＯＷＮ")) {
      target.IncrCondition("攻撃ＤＯＷＮ", 0.3f);
    }
    //攻撃時のステータス異常
    if (this.Skill.Contains("防御ＤＯＷＮ")) {
      target.IncrCondition("防御ＤＯＷＮ", 0.3f);
    }
    //攻撃時のステータス異常
    if (this.Skill.Contains("魔防ＤＯＷＮ")) {
      target.IncrCondition("魔防ＤＯＷＮ", 0.3f);
    }
    //生命力吸収
    if (Skill.Contains("生命力奪取")) {
      // Drains a quarter of the computed damage: 40 damage heals 10, even when the target had less
      // HP left.
      RecoverHpWithEffect((int)(damage * 0.25f));
    }
    //カウンター攻撃
    if (target.HP > 0 && target.Skill.Contains("カウンター")) {
      //タイマーリセット
      target.ActiveTimer = 5;
    }
    //SE
    if (Party == uParty.Ally) {
      Sound.PlaySE("damage01", 0);
    }
    else {
      Sound.PlaySE("damage02", 1);
    }
    //ヒットエフェクト
    HitParticle.Play(target.X, target.Y + 0.5f, target.Z);
    //有効かどうかの表示
    if (aisyo >= 1.5f) {
      // The matrix holds only 0.75, 1 and 1.5, so these tests pick out strong and weak element
      // matchups.
      PopString.Exec("↑" + damage.ToString(), target.transform.localPosition, "Red");
    }
    else if (aisyo <= 0.75f) {
      PopString.Exec("↓" + damage.ToString(), target.transform.localPosition, "Blue");
    }
    else {
      PopString.Exec(damage.ToString(), target.transform.localPosition, "");
    }
    target.GetAnimator.SetTrigger("Damage");

    //敵対象に倒されたら終わる
    if (target.HP <= 0) {
      // HP was lowered directly rather than through DamageHP, so Death is called here; the
      // target's HP bar catches up on its next UpdateAction.
      target.Death();
    }
  }
  //ダメージ計算
  public int DamageCalc(Unit3D target, out float aisyo) {
    //自分の攻撃力
    float playerATK = ATK;
    //自分の特性によって防御方法を変える
    float targetDEF;
    //魔術師や魔力攻撃の能力をもっている場合は魔防を使う
    if (UnitClass == uClass.Wizard || Skill.Contains("魔法攻撃")) {
      // Magic attacks are defended by MDF, all others by DEF.
      targetDEF = target.MDF;
    }
    else {
      targetDEF = target.DEF;
    }
    //防御力適用
    float damage = playerATK - targetDEF * 0.5f;
    //特効補正
    float tokko = 1f;
    //隣接するユニットの補正
    tokko += AdjacentCount("隣接攻撃ＵＰ") * 0.25f;
    // tokko starts at 1. Each of the attacker's neighbours with 隣接攻撃ＵＰ adds 0.25, and each of the
    // target's neighbours with 隣接防御ＵＰ removes 0.25. Four such neighbours bring it to 0, and the
    // floor of 1 below still applies.
    tokko -= target.AdjacentCount("隣接防御ＵＰ") * 0.25f;
    if (Skill.Contains("水棲特効") && target.MoveType == 1) {
      tokko += 0.5f;
    }
    if (Skill.Contains("飛行特効") && target.MoveType == 2) {
      tokko += 0.5f;
    }
    if (Skill.Contains(target.RaceType + "特効")) {
      tokko += 0.5f;
    }
    //補正を与える
    damage *= tokko;
    //属性による補正倍率
    aisyo = ElementComptibility[this.Element, target.Element];
    //属性補正を適用
    damage *= aisyo;
    //ダメージをランダムでばらつかせる
    damage *= Mathf.Clamp01(Random.Range(0.86f, 1f) / 1.0f);
    //0ダメージは出ないようにする
    damage = Mathf.Max(damage, 1f);
    // Example: ATK 40 against DEF 20 gives 40 − 10 = 30. 飛行特効 against MoveType 2 makes tokko 1.5,
    // giving 45; aisyo 1.5 gives 67.5; the 0.86–1 roll leaves about 58 to 67.5, which is then
    // rounded. A negative or zero result becomes 1.
    return (int)(Mathf.Round(damage));
  }
  //経験値の受け渡し
  public int ExpCalc(Unit3D target) {
    // Each neighbour with 隣接経験値ＵＰ adds 20% to the target's EXP.
    float exp = target.EXP * (1f + AdjacentCount("隣接経験値ＵＰ") * 0.2f);
    //レベル違いのユニット討伐の場合補正を加える
    float moto = target.Level - Level;
    //より高いレベルを倒した場合経験値ＵＰ
    float mottainai = 1;
    if (moto > 0f) {
      // Target Level 8 against own Level 5 gives 1.6. The reverse gives 1/(3+1) = 0.25, so EXP 50
      // becomes 12. The cap of 100 equals what GetExp needs for one level.
      mottainai = 1f + moto * 0.2f;
    }
    //より低いレベルを倒した場合経験値ＤＯＷＮ
    else if (moto < 0f) {
      mottainai = 1f / (Mathf.Abs(moto) + 1f);
    }
    return (int)Mathf.Min(exp * mottainai, 100f);
  }
  //攻撃のとしてのレイキャスト処理
  public bool AttackInsideRange() {
    // Looks for enemies in the four directions relative to the current facing and calls Attack on
    // them. It uses box casts for ワイド攻撃, 貫通攻撃 or Scale 2 and above, and grid lookups otherwise. It
    // returns whether any attack was started.
    Unit3D target = null;
    //ビットシフトした数字しかLayerMaskに出来ない
    int layerMask = 1 << LayerMask.NameToLayer("Unit");
    //Foward X rayの原点
    Vector3 start = transform.position + new Vector3(0f, 0.5f, 0f);
    //Foward X rayのサイズ
    Vector3 size = transform.localScale * 0.4f + Vector3.up * 2f;
    //ワイド攻撃
    //------------------------------------
    //角度を90度に丸める
    float yAngle = Mathf.Repeat(AngleY, 360f);
    // Snaps the facing to the nearest multiple of 90, and the unit turns with it: 100 becomes 90,
    // and −30 wraps to 330 and becomes 0.
    if (yAngle >= 315f || yAngle < 45f) {
      AngleY = 0f;
    }
    else if (yAngle >= 45f && yAngle < 135f) {
      AngleY = 90f;
    }
    else if (yAngle >= 135f && yAngle < 225f) {
      AngleY = 180f;
    }
    else if (yAngle >= 225f && yAngle < 315f) {
      AngleY = 270f;
    }
    //ワイド攻撃は横に攻撃判定を増やす
    if (Skill.Contains("ワイド攻撃")) {
      // BoxCastAll takes half extents with no rotation, so the box is widened along world X when
      // facing 0 or 180 and along world Z otherwise, to 0.8 on that axis.
      if (AngleY == 0f || AngleY == 180f) {
        size = new Vector3(2f, 5, 1f) * 0.4f;
      }
      else {
        size = new Vector3(1f, 5, 2f) * 0.4f;
      }
    }
    //全方向の配列
    Vector3[] vecs = new Vector3[] {
      transform.TransformDirection(Vector3.forward),
      transform.TransformDirection(Vector3.left),
      transform.TransformDirection(Vector3.right),
      transform.TransformDirection(Vector3.back),
    };
    //前方向を基準に全方向
    bool isAttacked = false;
    for (int i = 0; i < 4; i++) {
      //貫通攻撃があるか体が大きければ、当たり判定A＝ハード
      if (Skill.Contains("ワイド攻撃") || Skill.Contains("貫通攻撃") || Scale >= 2) {
        // Sweeps up to Range along one direction and attacks every enemy the sweep touches.
        RaycastHit[] raycastHit = Physics.BoxCastAll(start, size, vecs[i], Quaternion.identity, Range, layerMask);
        if (raycastHit.Length > 0) {
          foreach (var hit in raycastHit) {
            target = hit.transform.GetComponent<Unit3D>();
            if (target.Party != this.Party) {
              Attack(target); //攻撃
              isAttacked = true;
            }
          }
          // This mode stops after the first direction with a hit; 全方向攻撃 plays no part here.
          if (isAttacked) {
            break;
          }
        }
      }
      //無い場合は当たり判定B＝ソフト
      else {
        // Attacks only the first enemy found and ignores allies in between. With Range 3, an ally
        // at 1 and an enemy at 2, the enemy at 2 is hit.
        for (int j = 1; j <= Range; j++) {
          target = UnitMgr.GetUnit(this.transform.position + vecs[i] * j);
          if (target != null && target.Party != this.Party) {
            Attack(target); //攻撃
            isAttacked = true;
            break;
          }
        }
        //ここで終わることと決めてないと全方向攻撃になちゃうので
        if (isAttacked && !Skill.Contains("全方向攻撃")) {
          // With 全方向攻撃 the loop continues, so up to four targets, one per direction, are attacked
          // in one action.
          break;
        }
      }
    }
    return isAttacked;
  }

  //行動
  //-------------------------------------------
  //行動
  void UnitAction() {
    //コルーチンでヒット演出をする
    StartCoroutine(UnitActionCorutine());
  }
  //各ユニットの行動
  IEnumerator UnitActionCorutine() {
    //ＨＰ自動回復
    //------------------------------------
    if (Skill.Contains("ＨＰ自動回復")) {
      // 1/16 of MaxHP, so 150 heals 9. The branches are exclusive: a unit with ＨＰ自動回復 never runs
      // the two neighbour skills below.
      int recover = (int)(MaxHP / 16.0f);
      RecoverHP(recover);
      Sound.PlaySE("kaifuku", -1);
      Emitter.Play("Heal", this);
      PopString.Exec(recover.ToString(), transform.localPosition, "green");
    }
    //回復ユニット
    //------------------------------------
    else if (Skill.Contains("隣接ＨＰ回復")) {
      // Each neighbour regains a tenth of its own MaxHP, not of the healer's.
      List<Unit3D> otonari = GetAdjacentUnits();
      foreach (Unit3D unit in otonari) {
        int recover = (int)(unit.MaxHP / 10.0f);
        unit.RecoverHpWithEffect(recover);
      }
      if(otonari.Count > 0){
        GetAnimator.SetTrigger("Kururi");
        // The wait is only taken when at least one neighbour was healed.
        yield return new WaitForSeconds(0.5f);
      }
    }
    //治療ユニット
    //------------------------------------
    else if (Skill.Contains("隣接状態回復")) {
      List<Unit3D> otonari = GetAdjacentUnits();
      foreach (Unit3D unit in otonari) {
        // Clears neighbours' conditions directly, so no immunity check or decay step is involved.
        unit.Conditions.Clear();
        Sound.PlaySE("kaifuku", -1);
        Emitter.Play("Heal", unit);
      }
      if(otonari.Count > 0){
        GetAnimator.SetTrigger("Kururi");
        yield return new WaitForSeconds(0.5f);
      }
    }
    //------------------------------------
    //位置をグリッドに
    X = Mathf.RoundToInt(X);
    // Rounding first means that position plus direction × j in AttackInsideRange lands on
    // whole-number coordinates.
    Y = Mathf.RoundToInt(Y);
    Z = Mathf.RoundToInt(Z);
    //攻撃範囲にターゲットがいるなら攻撃
    bool isAttacked = AttackInsideRange();
    if (isAttacked == true) {
      // Waiting after an attack lets the 0.25-second motion finish before the unit moves.
      yield return new WaitForSeconds(0.5f);
    }
    //敵ユニットは寄ってくる
    if (Party != uParty.Ally) {
      //近い位置を向く
      if (Z > 1.0f) {
        // Heads toward the origin: first until Z is within ±1, then along X, then onto Z = 0. A
        // unit at (3, 0, 5) faces 180 (toward −Z); at (3, 0, 1) it faces 270 (toward −X). At the
        // origin its facing is kept.
        AngleY = 180.0f;
      }
      else if (Z < -1.0f) {
        AngleY = 0.0f;
      }
      else if (X > 0.0f) {
        AngleY = 270.0f;
      }
      else if (X < 0.0f) {
        AngleY = 90.0f;
      }
      else if (Z > 0.0f) {
        AngleY = 180.0f;
      }
      else if (Z < 0.0f) {
        AngleY = 0.0f;
      }
      //ビットシフトした数字しかLayerMaskに出来ない
      int layerMask = 1 << LayerMask.NameToLayer("Unit");
      //Foward X rayの原点
      Vector3 start = transform.position + new Vector3(0f, 0.5f, 0f);
      //Foward X rayのサイズ
      Vector3 size = transform.localScale * 0.45f + Vector3.up * 1f;
      //Foward X rayの方向
      Vector3 direction = this.transform.TransformDirection(Vector3.forward);
      //絞る為に自分のColliderを切る
      SphereColliderEnabled = false;
      // The cast reaches one unit ahead. With the unit's own collider switched off, only other
      // units can block the step.
      RaycastHit hit;
      //前に他のユニットいるかどうか（トリガーは無視する）
      bool isHitUnit = Physics.BoxCast(start, size, direction, out hit, Quaternion.identity, 1f, layerMask);
      //自分のColliderを戻す
      SphereColliderEnabled = true;
      //前が開いてたら
      if (isHitUnit == false) {
        // Ally units never advance through this step; they only attack.
        MoveFoward(0.1f); //移動する時間
        yield return new WaitForSeconds(0.1f);
      }
    }
    //------------------------------------
    //状態異常処理(全ユニット)
    //------------------------------------
    //ユニットの状態異常を回復させる
    IncrAllCondition(-0.1f * Scale * Scale);
    // The decay call above runs once per action, so a condition at 0.3 lasts about three actions
    // at Scale 1 and ends after one at Scale 2.
    ParticleSystem emit = null;
    //毒ならＨＰを毎ターン１／１６へらす
    if (IsCondition("毒") == true) {
      emit = Emitter.Play("PS_Poison", this);
      emit.gameObject.transform.localScale = transform.localScale;
      // Poison takes 1/16 of MaxHP with a minimum of 1, and never below 1 HP: MaxHP 150 takes 9,
      // and a unit at HP 5 drops to 1.
      int value = (int)Mathf.Max(MaxHP / 16.0f, 1);
      HP = Mathf.Max(HP - value, 1);
      PopString.Exec(value.ToString(), transform.localPosition, "purple");
    }
    //------------------------------------
    //攻撃ＵＰはエフェクトだけ
    if (IsCondition("攻撃ＵＰ") == true) {
      // These blocks only play particles; the stat changes come from the ATK, DEF, MDF and
      // Interval getters. ファスト and 魔防ＵＰ get no particle here.
      emit = Emitter.Play("PS_StatusUp", this);
      emit.startColor = new Color32(255, 0, 0, 245);
      emit.gameObject.transform.localScale = transform.localScale;
    }
    //防御ＵＰはエフェクトだけ
    if (IsCondition("防御ＵＰ") == true) {
      emit = Emitter.Play("PS_StatusUp", this);
      emit.startColor = new Color32(0, 0, 255, 245);
      emit.gameObject.transform.localScale = transform.localScale;
    }
    //スロウはエフェクトだけ
    if (IsCondition("スロウ") == true) {
      emit = Emitter.Play("PS_StatusDown", this);
      emit.startColor = new Color32(255, 255, 255, 245);
      emit.gameObject.transform.localScale = transform.localScale;
    }
    //攻撃ＤＯＷＮはエフェクトだけ
    if (IsCondition("攻撃ＤＯＷＮ") == true) {
      emit = Emitter.Play("PS_StatusDown", this);
      emit.startColor = new Color32(255, 0, 0, 245);
      emit.gameObject.transform.localScale = transform.localScale;
    }
    // Blue marks defence, as in the 防御ＵＰ effect, red marks attack, and green marks magic defence.
    if (IsCondition("防御ＤＯＷＮ") == true) {
      emit = Emitter.Play("PS_StatusDown", this);
      emit.startColor = new Color32(0, 0, 255, 245);
      emit.gameObject.transform.localScale = transform.localScale;
    }
    //魔防ＤＯＷＮはエフェクトだけ
    if (IsCondition("魔防ＤＯＷＮ") == true) {
      emit = Emitter.Play("PS_StatusDown", this);
      emit.startColor = new Color32(0, 255, 0, 245);
      emit.gameObject.transform.localScale = transform.localScale;
    }
  }
}
