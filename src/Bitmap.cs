/*
 * Loads every Sprite under the Resources folder "Bitmap" and every RuntimeAnimatorController under
 * "Anime" into two name-keyed dictionaries, once, when the lazily built singleton is first
 * constructed. GetInstance also runs before the first scene loads, so the loading happens at
 * startup rather than on the first lookup. GetSprite and GetAnimator then look up by asset name,
 * and log an error and return null when the name is absent.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Bitmap画像のキャッシュ管理 Sprite用
/// </summary>
public class Bitmap
{
  static Bitmap singleton = null;
  Dictionary<string, Sprite> poolSprite = new Dictionary<string, Sprite>();
  Dictionary<string, RuntimeAnimatorController> poolAnime = new Dictionary<string, RuntimeAnimatorController>();
  bool isLoaded = false;

  /// <summary>
  /// 初回生成時にこのクラスを生成する
  /// </summary>
  [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
  public static Bitmap GetInstance()
  {
    return singleton ?? ( singleton = new Bitmap());
  }

  /// <summary>
  /// ロード
  /// </summary>
  private Bitmap()
  {
    _LoadGraphicWithFolders();
    _LoadAnimatorWithFolders();
  }

  /// <summary>
  /// Bitmapの画像を一気に読み込む
  /// </summary>
  void _LoadGraphicWithFolders()
  {
    // Only the sprite load is guarded, and the private constructor is the only caller, so this
    // check matters only if the method is called again.
    if (isLoaded) return;

    string dir = "Bitmap";
    Sprite[] sprites = Resources.LoadAll<Sprite>(dir);

    foreach(var data in sprites) {
      // Asset names must be unique within the folder: Dictionary.Add throws ArgumentException on a
      // repeated key, which would abort construction.
      poolSprite.Add(data.name, data);
    }

    Debug.Log("Bitmap：Spriteをロードしました。");
    isLoaded = true;
  }


  /// <summary>
  /// AnimatorControllerを一気に読み込む
  /// </summary>
  void _LoadAnimatorWithFolders()
  {
    string dir = "Anime";
    RuntimeAnimatorController[] controllers = Resources.LoadAll<RuntimeAnimatorController>(dir);

    foreach (var data in controllers) {
      // Same uniqueness rule as the sprites: a repeated controller name makes Add throw.
      poolAnime.Add(data.name, data);
    }

    Debug.Log("Bitmap：AnimatorControllerをロードしました。");
  }

  /// <summary>
  /// 画像データの取得
  /// </summary>
  public static Sprite GetSprite(string name)
  {
    return GetInstance()._GetSprite(name);
  }
  Sprite _GetSprite(string name)
  {
    // データがメモリ上にあった場合はそれを返す
    if (poolSprite.ContainsKey(name)) {
      return poolSprite[name];
    }

    // データが存在しない場合はエラーを出してnullを返す
    Debug.LogError($"Bitmap.GetSprite：指定された画像 {name}が見つかりません。");
    return null;
  }
  public static RuntimeAnimatorController GetAnimator(string name)
  {
    return GetInstance()._GetAnimator(name);
  }
  RuntimeAnimatorController _GetAnimator(string name)
  {
    // データがメモリ上にあった場合はそれを返す
    if (poolAnime.ContainsKey(name)) {
      return poolAnime[name];
    }

    // データが存在しない場合はエラーを出してnullを返す
    Debug.LogError($"Bitmap.GetAnimator：指定されたAnimator {name}が見つかりません。");
    return null;
  }
}
