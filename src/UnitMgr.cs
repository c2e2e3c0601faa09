/*
 * Keeps the battle units for the whole game as a singleton MonoBehaviour that is instantiated from
 * a Resources prefab and survives scene loads. Awake loads the Unit3D prefabs keyed by Key and
 * creates four child folder objects. Registered units live in static lists: allies in unitList,
 * and enemy, neutral and NPC units together in enemyList, told apart by Party. Each public static
 * method forwards through GetInstance to an instance method. Units are found by name and alive
 * flag, or by box casts and raycasts on the "Unit" layer. SetTeamList records a 3x3 grid of ally
 * instance IDs into teamList, and TeamLaunch replays that grid around a new position, filling
 * activeAllyList.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;


/// <summary>	3Ｄユニット管理用クラス </summary>
public class UnitMgr : MonoBehaviour
{
  static UnitMgr singleton = null;

  /// <summary>
  /// The unit most recently created by _Create; _GetUnit returns it for the reserved name "対象ユニット".
  /// </summary>
  public static Unit3D currentUnit = null;
  public static List<Unit3D> unitList = new List<Unit3D>();
  /// <summary>
  /// Holds Enemy, Neutral and NPC units alike; per-party counts filter it by Party, while the
  /// "Enemy" bulk operations iterate all of it.
  /// </summary>
  public static List<Unit3D> enemyList = new List<Unit3D>();

  public static int currentTeamNumber = 0;
  /// <summary>
  /// Four team slots. Each entry is a comma-joined row of nine ally instance IDs (empty field for an
  /// empty cell), written by SetTeamList and read by TeamLaunch.
  /// </summary>
  public static string[] teamList = new string[4];
  /// <summary>
  /// The allies placed by the latest TeamLaunch; it is cleared at the start of each launch.
  /// </summary>
  public static List<Unit3D> activeAllyList = new List<Unit3D>();

  /// <summary>
  /// Prefabs keyed by Unit3D.Key; if two prefabs share a key, the one loaded later replaces the
  /// earlier.
  /// </summary>
  Dictionary<string, Unit3D> unitPrefabs = new Dictionary<string, Unit3D>();
    
  GameObject allyFolder;
  GameObject enemyFolder;
  GameObject neutralFolder;
  GameObject npcFolder;  
  
  [SerializeField] GameObject statusWindow;
  [SerializeField] Text nameLabel;
  [SerializeField] Text statusLv;
  [SerializeField] Text statusNext;
  [SerializeField] Text statusHP;
  [SerializeField] Text statusATK;
  [SerializeField] Text statusDEF;
  [SerializeField] Text statusMDF;
  [SerializeField] Text statusSPD;
  [SerializeField] Text statusRange;
  [SerializeField] Text statusType;
  [SerializeField] Image elementImage;

  [SerializeField] Text skillName;
  [SerializeField] Text skillText;
  [SerializeField] Text tipsText;


  /// <summary>
  /// 初回生成時にこのクラスを生成する
  /// </summary>
  [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
  public static UnitMgr GetInstance()
  {
    if (singleton == null) {
      GameObject manager = Resources.Load<GameObject>("Prefabs/System/UnitManager");
      // Instantiating the prefab runs its Awake, which assigns singleton, so the return below sees
      // the new instance.
      Instantiate(manager);
    }
    return singleton;
  }

  // 初期化
  void Awake()
  {
    // シーンをまたいでもオブジェクトを破棄しないようにする
    if (singleton == null) singleton = this;

    // インスタンスが存在する場合は新しいインスタンスを破壊する
    else if (singleton != this) Destroy(gameObject);
    DontDestroyOnLoad(gameObject);

    // The prefabs are loaded before any unit can be created, because _Create indexes unitPrefabs
    // directly.
    _LoadPrefabWithFolders();

    // ユニットリストを親にするオブジェクトを生成しておく
    allyFolder = new GameObject("Ally Units");
    // Passing false keeps each folder's local transform at identity under the manager.
    allyFolder.transform.SetParent(gameObject.transform, false);

    enemyFolder = new GameObject("Enemy Units");
    enemyFolder.transform.SetParent(gameObject.transform, false);

    neutralFolder = new GameObject("Neutral Units");
    neutralFolder.transform.SetParent(gameObject.transform, false);

    npcFolder = new GameObject("NPC Units");
    npcFolder.transform.SetParent(gameObject.transform, false);
  }


  /// <summary> プレファブをリソースから読み込み  </summary>
  void _LoadPrefabWithFolders()
  {
    Debug.Log("３Ｄユニットのプレファブを読み込みます");
    string dir = "Prefabs/Unit";
    Unit3D[] prefabs = Resources.LoadAll<Unit3D>(dir);

    foreach( Unit3D prefab in prefabs) {
      string key = prefab.Key;

      // 辞書に存在する場合は削除する
      if (unitPrefabs.ContainsKey(key)) {
        unitPrefabs.Remove(key);
      }

      unitPrefabs.Add(key, prefab);
    }
  }


  /// <summary>
  /// ユニットを起動
  /// </summary>
  public static Unit3D Create( Unit3D.uParty party, string name, int level, Vector3 pos)
  {
    return GetInstance()._Create(party, name, level, pos.x, pos.z);
  }
  public static Unit3D Create( Unit3D.uParty party, string name, int level, float px, float pz)
  {
    return GetInstance()._Create(party, name, level, px, pz);
  }
  Unit3D _Create( Unit3D.uParty party, string name, int level, float px, float pz)
  {
    // 味方ユニットのみ 同名検査
    if (party == Unit3D.uParty.Ally) {
      foreach( Unit3D u in unitList) {
        if( u.name == name) {
          Debug.Log( name + " という味方ユニットは既に存在します。");
          return null;
        }
      }
    }

    // The prefab key must exist: the dictionary indexer throws KeyNotFoundException for an unknown
    // name. The unit is placed on the ground plane, at y = 0.
    Unit3D unit = Instantiate(unitPrefabs[name], new Vector3(px, 0, pz), Quaternion.identity);  // 生成
    unit.Party = party;
    unit.Level = level;           // Lvを適用

    // ObjectDataのNameを再設定（日本語名をKeyに置き換える）
    unit.name = unit.Key;
    // Registration renames the unit to its Key, tops up its HP by 9999, and files it into a list
    // and folder by Party.
    AddUnitList(unit);

    currentUnit = unit;  // 起動したユニットをカーソルユニットに設定

    return unit;
  }

  /// <summary> ユニットリストに追加 </summary>
  public static void AddUnitList(Unit3D unit)
  {
    GetInstance()._AddUnitList(unit);
  }
  void _AddUnitList(Unit3D unit)
  {
    // 登録済みの場合は何もしない
    if (unitList.Contains(unit)) {
      return ;
    }
    if (enemyList.Contains(unit)) {
      return;
    }

    // ObjectDataのNameを再設定（日本語名をKeyに置き換える）
    unit.name = unit.Key;
    unit.RecoverHP(9999);

    if (unit.Party == Unit3D.uParty.Ally) {
      unitList.Add(unit);
      unit.transform.SetParent(allyFolder.transform, false);
    } else if (unit.Party == Unit3D.uParty.Enemy) {
      enemyList.Add(unit);
      unit.transform.SetParent(enemyFolder.transform, false);
      } else if (unit.Party == Unit3D.uParty.Neutral) {
      enemyList.Add(unit);
      unit.transform.SetParent(neutralFolder.transform, false);
    } else if (unit.Party == Unit3D.uParty.NPC) {
      enemyList.Add(unit);
      unit.transform.SetParent(npcFolder.transform, false);
    } else {
      Debug.LogError("指定された勢力はありません。");
    }
  }


  /// <summary> ユニットを名前で取ってくる </summary>
  public static Unit3D GetUnit(string name, bool alive = true)
  {
    return GetInstance()._GetUnit(name, alive);
  }
  Unit3D _GetUnit(string name, bool alive = true)
  {
    // This reserved name returns currentUnit without checking the alive flag.
    if (name == "対象ユニット") {
      return currentUnit;
    }

    // 味方ユニットリストから取得
    foreach (Unit3D unit in unitList) {
      if (unit.name == name && unit.isAlive == alive) {
        return unit;
      }
    }
    // 敵ユニットリストから取得
    foreach (Unit3D unit in enemyList) {
      if (unit.name == name && unit.isAlive == alive) {
        return unit;
      }
    }
    return null;
  }

  /// <summary>  座標から探してユニットを取ってくる（XZ：Unit3Dリストにあるもの） </summary>
  public static Unit3D GetUnit(float px, float pz)
  {
    return GetInstance()._GetUnit(new Vector3(px, 0, pz));
  }
  public static Unit3D GetUnit(Vector3 pos)
  {
    return GetInstance()._GetUnit(pos);
  }
  Unit3D _GetUnit(Vector3 pos)
  {
    // The box is 0.9 units wide on each side and is cast straight down from 50 units above the
    // point, on the "Unit" layer only; for pos (3,0,4), it starts at (3,50,4).
    int lm = 1 << LayerMask.NameToLayer("Unit");
    Vector3 offset = pos + Vector3.up * 50;
    Vector3 halfScale = Vector3.one * 0.45f;

    // 下方向にRayを飛ばして当たれば、そのユニットを返す
    RaycastHit hit;
    if (Physics.BoxCast(offset, halfScale, Vector3.down, out hit, Quaternion.identity, Mathf.Infinity, lm)) {
      return hit.transform.GetComponent<Unit3D>();
    }

    return null;
  }


  /// <summary>名前でユニットを検索し起動 </summary>
  public static Unit3D Launch( string name, float px, float pz)
  {
    return GetInstance()._Launch(name, px, pz);
  }
  Unit3D _Launch( string name, float px, float pz)
  {
    // alive is false, so only a dead unit with this name is relaunched; living units are ignored.
    Unit3D unit = GetUnit(name, false);
    if( unit != null) {
      unit.Launch( px, pz);
      return unit;
    }
    return null;
  }

  /// <summary>名前でユニットを検索し移動 </summary>
  public static void Move( string name, float px, float pz, float time=0.2f)
  {
    GetInstance()._Move( name, px, pz, time);
  }
  void _Move( string name, float px, float pz, float time = 0.2f)
  {
    // The default alive = true means that Move, Move3D, Look, SetAngle and Escape all ignore dead
    // units.
    Unit3D unit = GetUnit(name);
    if( unit != null) {
      unit.Move(px, pz, time);
    }
  }
  public static void Move3D(string name, float px, float py, float pz, float time=0.2f)
  {
    GetInstance()._Move3D(name, px, py, pz, time);
  }
  void _Move3D(string name, float px, float py, float pz, float time=0.2f)
  {
    Unit3D unit = GetUnit(name);
    if( unit != null) {
      unit.Move3D(px, py, pz, time);
    }
  }

  /// <summary>名前でユニットを検索し水平方向の向きを変える </summary>
  public static void Look(string name, float angle)
  {
    GetInstance()._Look(name, angle);
  }
  void _Look(string name, float angle)
  {
    Unit3D unit = GetUnit(name);
    if( unit != null) {
      unit.AngleY = angle;
    }
  }
  public static void Look(string name, string target)
  {
    GetInstance()._Look(name, target);
  }
  void _Look(string name, string target)
  {
    Unit3D unit = GetUnit(name);
    Unit3D targetUnit = GetUnit(target);
    // Both units must be alive and found, otherwise nothing turns.
    if( unit != null && targetUnit != null) {
      unit.transform.LookAt(targetUnit.transform.localPosition);
    }
  }


  /// <summary>名前でユニットを検索し、向きを設定する </summary>
  public static void SetAngle(string name, float rx, float ry, float rz)
  {
    GetInstance()._SetAngle(name, new Vector3(rx, ry, rz));
  }
  public static void SetAngle(string name, Vector3 direction)
  {
    GetInstance()._SetAngle(name, direction);
  }
  void _SetAngle(string name, Vector3 direction)
  {
    Unit3D unit = GetUnit(name);
    if (unit != null) {
      unit.transform.eulerAngles = direction;
    }
  }


  /// <summary>ユニットを逃がす </summary>
  public static void Escape(string name)
  {
    GetInstance()._Escape(name);
  }
  void _Escape(string name)
  {
    Unit3D unit = GetUnit(name);
    if (unit != null) {
      unit.Escape();
    }
  }

  /// <summary>ユニットを一括で逃がす </summary>
  public static void EscapeAll(Unit3D.uParty party)
  {
    GetInstance()._EscapeAll(party);
  }
  void _EscapeAll(Unit3D.uParty party)
  {
    // Only Ally and Enemy are handled here and in the other bulk methods; the Enemy branch also
    // reaches Neutral and NPC units, because they share enemyList. Any other party value does
    // nothing.
    if (party == Unit3D.uParty.Ally) {
      foreach(Unit3D unit in unitList) {
        unit.Escape();
      }
    } else if (party == Unit3D.uParty.Enemy) {
      foreach (Unit3D unit in enemyList) {
        unit.Escape();
      }
    }
  }


  // ユニットを消去
  public static void Destroy(string name)
  {
    GetInstance()._Destroy(name);
  }
  void _Destroy(string name)
  {
    // Allies are checked first, then enemyList; only the first match is destroyed. Iterating
    // backwards keeps RemoveAt indexes valid, and Object.Destroy removes the GameObject at the end
    // of the frame.
    for (int i = unitList.Count - 1; i >= 0; i--) {
      if (unitList[i].name == name) {
        Destroy(unitList[i].gameObject);
        unitList.RemoveAt(i);
        return;
      }
    }

    for (int i = enemyList.Count - 1; i >= 0; i--) {
      if (enemyList[i].name == name) {
        Destroy(enemyList[i].gameObject);
        enemyList.RemoveAt(i);
        return;
      }
    }
  }

  // ユニットを一斉消去
  public static void DestroyAll(Unit3D.uParty party= Unit3D.uParty.Enemy)
  {
    GetInstance()._DestroyAll(party);
  }

  /// <summary>
  /// With the Enemy default, every unit in enemyList is destroyed, including neutral and NPC units.
  /// </summary>
  void _DestroyAll(Unit3D.uParty party = Unit3D.uParty.Enemy)
  {
    if (party == Unit3D.uParty.Ally) {
      for (int i = unitList.Count - 1; i >= 0; i--) {
        Destroy(unitList[i].gameObject);
        unitList.RemoveAt(i);
      }
    } else if (party == Unit3D.uParty.Enemy) {
      for (int i = enemyList.Count - 1; i >= 0; i--) {
        Destroy(enemyList[i].gameObject);
        enemyList.RemoveAt(i);
      }
    }
  }


  /// <summary>指定したユニットにトリガーを発信する </summary>
  public static void SetTrigger(string name, string trigger)
  {
    GetInstance()._SetTrigger(name, trigger);
  }
  // 実体
  void _SetTrigger(string name, string trigger)
  {
    Unit3D unit = GetUnit(name);
    // Dead units receive no trigger.
    if (unit != null && unit.isAlive) {
      unit.GetAnimator.SetTrigger(trigger);
    }
  }


  /// <summary>指定した勢力のユニットにトリガーを発信する </summary>
  public static void SetTriggerAll(Unit3D.uParty party, string trigger)
  {
    GetInstance()._SetTriggerAll(party, trigger);
  }

  void _SetTriggerAll(Unit3D.uParty party, string trigger)
  {
    if (party == Unit3D.uParty.Ally) {
      foreach (Unit3D unit in unitList) {
        if (unit.isAlive) {
          unit.GetAnimator.SetTrigger(trigger);
        }
      }
    } else if (party == Unit3D.uParty.Enemy) {
      foreach (Unit3D unit in enemyList) {
        if (unit.isAlive) {
          unit.GetAnimator.SetTrigger(trigger);
        }
      }
    }
  }


  /// <summary> 指定した勢力のユニットにBool値を送る </summary>
  public static void SetBoolAll(Unit3D.uParty party, string id, bool value )
  {
    GetInstance()._SetBoolAll(party, id, value);
  }
  void _SetBoolAll(Unit3D.uParty party, string id, bool value)
  {
    if (party == Unit3D.uParty.Ally) {
      foreach (Unit3D unit in unitList) {
        if (unit.isAlive) {
          unit.GetAnimator.SetBool(id, value);
        }
      }
    } else if (party == Unit3D.uParty.Enemy) {
      foreach (Unit3D unit in enemyList) {
        if (unit.isAlive) {
          unit.GetAnimator.SetBool(id, value);
        }
      }
    }
  }

  /// <summary> ユニットを指定値分回復させる </summary>
  public static void RecoverAll(Unit3D.uParty party, int value)
  {
    GetInstance()._RecoverAll(party, value);
  }
  void _RecoverAll(Unit3D.uParty party, int value)
  {
    if (party == Unit3D.uParty.Ally) {
      foreach (Unit3D unit in unitList) {
        unit.RecoverHP( value );
      }
    } else if (party == Unit3D.uParty.Enemy) {
      foreach (Unit3D unit in enemyList) {
        unit.RecoverHP( value);
      }
    }
  }

  /// <summary> ユニットを完全回復させる </summary>
  public static void FullRecoverAll(Unit3D.uParty party)
  {
    GetInstance()._FullRecoverAll(party);
  }
  void _FullRecoverAll(Unit3D.uParty party)
  {
    if (party == Unit3D.uParty.Ally) {
      foreach (Unit3D unit in unitList) {
        unit.FullRecover();
      }
    } else if (party == Unit3D.uParty.Enemy) {
      foreach (Unit3D unit in enemyList) {
        unit.FullRecover();
      }
    }
  }

  /// <summary>	味方生存数 </summary>
  public static int AllyCount {
    get {
      return CountParty(Unit3D.uParty.Ally);
    }
  }

  /// <summary> 敵生存数  </summary>
  public static int EnemyCount {
    get {
      return CountParty(Unit3D.uParty.Enemy);
    }
  }


  /// <summary> 中立生存数 </summary>
  public static int NeutralCount {
    get {
      return CountParty(Unit3D.uParty.Neutral);
    }
  }

  /// <summary>	NPC生存数 </summary>
  public static int NpcCount {
    get {
      return CountParty(Unit3D.uParty.NPC);
    }
  }

  /// <summary> 指定した勢力のユニットは何人生きているか？ </summary>
  public static int CountParty( Unit3D.uParty party )
  {
    return GetInstance()._CountParty(party);
  }
  int _CountParty(Unit3D.uParty party)
  {
    int count = 0;
    // For Ally, every living unit in unitList counts; every other party is counted from enemyList
    // by matching Party, which is how Neutral and NPC counts are separated.
    if ( party == Unit3D.uParty.Ally) {

      foreach( Unit3D u in unitList) {
        if ( u.isAlive) {
          count ++;
        }
      }
      return count;
    } else {

      foreach( Unit3D u in enemyList) {
        if( u.Party == party && u.isAlive) {
          count ++;
        }
      }
      return count;
    }
  }

  /// <summary> ユニットを所定の座標から探してくる </summary>
  public static Unit3D GetUnitOnMapPositions( float px, float pz)
  {
    return GetInstance()._GetUnitOnMapPositions( new Vector3(px, 0, pz));
  }
  public static Unit3D GetUnitOnMapPositions( Vector3 pos)
  {
    return GetInstance()._GetUnitOnMapPositions(pos);
  }
  /// <summary>	キャラ座標に存在するユニットを返す </summary>
  Unit3D _GetUnitOnMapPositions(Vector3 pos)
  {
    int lm = 1 << LayerMask.NameToLayer("Unit");
    // Unlike the name-based position lookup, this one starts one unit below the point and casts
    // upward with a smaller 0.4-wide box.
    Vector3 offset = pos + Vector3.down;
    Vector3 halfScale = Vector3.one * 0.2f;

    // 上方向にRayを飛ばして当たれば、そのユニットを返す
    RaycastHit hit;
    if (Physics.BoxCast(offset, halfScale, Vector3.up, out hit, Quaternion.identity, Mathf.Infinity, lm)) {
      return hit.transform.GetComponent<Unit3D>();
    }

    return null;
  }


  /// <summary>タッチ（クリック）したユニットを返す </summary>
  public static Unit3D GetClickUnit()
  {
    return GetInstance()._GetClickUnit();
  }
  Unit3D _GetClickUnit()
  {
    // Unitレイヤーでのみ Rayを照射する（正しくない位置を参照しないように）
    int lm = 1 << LayerMask.NameToLayer("Unit");
    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
    RaycastHit hit;

    // カメラからRayを飛ばして当たれば、そのユニットを返す
    if (Physics.Raycast(ray, out hit, Mathf.Infinity, lm)) {
      // Uses the collider's own transform, so the Unit3D must sit on the GameObject that carries
      // the hit collider.
      return hit.collider.transform.GetComponent<Unit3D>();
    }

    return null;
  }


  /// <summary>	登録処理…　チーム登録 </summary>
  /// <param name="pos">座標</param>
  /// <param name="teamNumber">登録番号</param>
  public static void SetTeamList(Vector3 pos, int teamNumber = 0)
  {
    GetInstance()._SetTeamList(pos, teamNumber);
  }
  void _SetTeamList(Vector3 pos, int teamNumber = 0)
  {
    // ユニット連結チーム
    Vector3 ofs0 = new Vector3(-1, 0, 1); Vector3 ofs1 = new Vector3(0, 0, 1); Vector3 ofs2 = new Vector3(1, 0, 1);
    Vector3 ofs3 = new Vector3(-1, 0, 0); Vector3 ofs4 = new Vector3(0, 0, 0); Vector3 ofs5 = new Vector3(1, 0, 0);
    Vector3 ofs6 = new Vector3(-1, 0, -1); Vector3 ofs7 = new Vector3(0, 0, -1); Vector3 ofs8 = new Vector3(1, 0, -1);
    // Cells are in row-major order, from (-1,+1) at the back-left to (+1,-1) at the front-right;
    // index 4 is the centre.
    Vector3[] positions = { ofs0, ofs1, ofs2, ofs3, ofs4, ofs5, ofs6, ofs7, ofs8 };

    string line = string.Empty;
    // Each cell appends a trailing comma, so a line always has nine commas. For example, one ally
    // with ID 1234 in the centre gives ",,,,1234,,,,,", and splitting that yields ten fields.
    for (int i = 0; i < 9; i++) {
      Vector3 p = pos + positions[i];
      Unit3D unit = _GetUnit(p);
      // Only allies join, by instance ID, which tells apart allies that share a name.
      if (unit != null && unitList.Contains(unit)) {
        line += unit.GetInstanceID() + ",";
      } else {
        line += ",";
      }
    }
    // teamNumber must be 0 to 3, or the array write throws IndexOutOfRangeException.
    teamList[teamNumber] = line;
  }


  // 実体処理…　チーム生成
  public static void TeamLaunch(Vector3 pos, int teamNumber = 0, bool isLookAround = false)
  {
    GetInstance()._TeamLaunch(pos, teamNumber, isLookAround);
  }
  void _TeamLaunch(Vector3 pos, int teamNumber = 0, bool isLookAround = false)
  {
    // チームが設定されていない場合は何もしない
    if (teamList[teamNumber] == null || teamList[teamNumber] == string.Empty) {
      Debug.LogError( $"{teamNumber}番のチームは設定されていません");
      return;
    }

    Vector3 ofs0 = new Vector3(-1, 0, 1); Vector3 ofs1 = new Vector3(0, 0, 1);  Vector3 ofs2 = new Vector3(1, 0, 1);
    Vector3 ofs3 = new Vector3(-1, 0, 0); Vector3 ofs4 = new Vector3(0, 0, 0); Vector3 ofs5 = new Vector3(1, 0, 0);
    Vector3 ofs6 = new Vector3(-1, 0, -1); Vector3 ofs7 = new Vector3(0, 0, -1); Vector3 ofs8 = new Vector3(1, 0, -1);
    Vector3[] positions = { ofs0, ofs1, ofs2, ofs3, ofs4, ofs5, ofs6, ofs7, ofs8};  

    // 現在の設定リストをクリアしてしまう
    activeAllyList.Clear();    
    
    // The same offset table as SetTeamList maps field i back to its grid cell, relative to the new
    // pos; the tenth, empty field is never read.
    string[] line = teamList[teamNumber].Split(',');
    for (int i = 0; i < 9; i++) {
      string unitID = line[i];
      if (!string.IsNullOrEmpty(unitID)) {
        // An ally removed since the team was saved is no longer in unitList.
        Unit3D unit = unitList.Find(u => u.GetInstanceID().ToString() == unitID);
        if (unit != null) {     // 保存されているユニットが存在しない場合は何もしない

          // A living ally hops and moves to its cell, while a dead one is launched there instead.
          if (unit.isAlive) {
            unit.GetAnimator.SetTrigger("LowJump");
            unit.Move(pos + positions[i]);    // そのまま転送させる
          } else {
            unit.Launch(pos + positions[i]);  // ステータスはInitで初期化してから起動する
          }

          if (!isLookAround) {
            unit.AngleY = 180;    // 戦闘開始時にプレイヤー方向に向く
          } else {
            // 周囲を向いて起動する場合の角度計算
            unit.AngleY = Mathf.Atan2(unit.X - pos.x, unit.Z - pos.z) * Mathf.Rad2Deg;
          }

          activeAllyList.Add(unit);   // 現在起動しているリストに登録                
        }
      }
    }
  }


  /// <summary> 波になって出現してくる敵 </summary>
  public static void EnamyWaveCreate(string name, int Lv, int num, int distance = 6)
  {
    GetInstance()._EnemyWaveCreate(name, Lv, num, distance);
  }

  void _EnemyWaveCreate(string name, int Lv, int num, int distance = 6)
  {
    Vector3 _0 = new Vector3(0, 0, distance);
    Vector3 _1 = new Vector3(1, 0, distance);
    Vector3 _2 = new Vector3(distance, 0, -1);
    Vector3 _3 = new Vector3(distance, 0, 0);
    Vector3 _4 = new Vector3(distance, 0, 1);
    Vector3 _5 = new Vector3(1, 0, -distance);
    Vector3 _6 = new Vector3(0, 0, -distance);
    Vector3 _7 = new Vector3(-1, 0, -distance);
    Vector3 _8 = new Vector3(-distance, 0, -1);
    Vector3 _9 = new Vector3(-distance, 0, 0);
    Vector3 _10 = new Vector3(-distance, 0, 1);
    Vector3 _11 = new Vector3(-1, 0, distance);
    Vector3 _12 = new Vector3(0, 0, distance);
    // The thirteen spawn points ring the origin at the given distance; entries 0 and 12 are the
    // same point. num must be 0 to 12, or indexing throws; with distance 6, num 3 spawns at
    // (6,0,0).
    Vector3[] positions = { _0, _1, _2, _3, _4, _5, _6, _7, _8, _9, _10, _11, _12};
        
    // Enemies skip the duplicate-name check in _Create, so the same name can spawn repeatedly.
    Unit3D enemy = Create(Unit3D.uParty.Enemy, name, Lv, positions[num]);
    enemy.GetAnimator.SetTrigger("Press");
  }


  /// <summary> ユニットの情報を表示 </summary>
  public static void ShowUnitStatus(bool stat = true)
  {
    GetInstance()._ShowUnitStatus(stat);
  }
  void _ShowUnitStatus(bool stat = true)   // 非表示
  {
    // The window is hidden whatever stat holds; only the Unit3D overload shows it.
    statusWindow.SetActive(false);
  }
  public static void ShowUnitStatus( Unit3D unit)
  {
    GetInstance()._ShowUnitStatus(unit);
  }
  void _ShowUnitStatus(Unit3D unit)   // 表示
  {
    nameLabel.text = unit.NickName;
    statusLv.text = unit.Level.ToString();
    statusNext.text = unit.NextEXP.ToString();
    statusHP.text = unit.HP.ToString() + "/" + unit.MaxHP.ToString();
    statusATK.text = unit.ATK.ToString();
    statusDEF.text = unit.DEF.ToString();
    statusMDF.text = unit.MDF.ToString();
    // The SPD label shows the unit's Interval to two decimals, not a speed stat.
    statusSPD.text = unit.Interval.ToString("F2");
    statusRange.text = unit.Range.ToString();

    // A unit counts as magic type if it is a Wizard, or if its Skill text contains "魔法攻撃";
    // otherwise it counts as physical.
    if( unit.UnitClass == Unit3D.uClass.Wizard || unit.Skill.Contains("魔法攻撃")) {
      statusType.text = "魔法型";
    } else {
      statusType.text = "物理型";
    }

    skillName.text = unit.SkillName;
    skillText.text = unit.SkillText;
    tipsText.text = unit.TipsText;

    elementImage.sprite = unit.GetElementIcon(unit.Element);

    // The window is activated only after every label is filled.
    statusWindow.SetActive(true);
  }

}
