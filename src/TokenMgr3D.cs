/*
 * Pools copies of a 3D prefab, created inactive under a folder kept across scene loads. Launch
 * activates the first inactive copy at a position and leaves its scale and rotation as they were
 * last set. When all copies are in use it logs an error and returns null.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Token3Dのプール。プレファブを最初にsize個だけ生成し、シーンをまたいで使い回す
/// </summary>
public class TokenMgr3D<T> where T : Token3D {
  List<T> pool = new List<T>();

  public TokenMgr3D(string prefabPath, int size) {
    GameObject prefab = Resources.Load<GameObject>(prefabPath);
    GameObject folder = new GameObject(prefabPath);
    Object.DontDestroyOnLoad(folder);
    for (int i = 0; i < size; i++) {
      GameObject obj = Object.Instantiate(prefab, folder.transform);
      obj.SetActive(false);
      pool.Add(obj.GetComponent<T>());
    }
  }

  //空いているものを指定位置で起動
  public T Launch(Vector3 pos) {
    foreach (T token in pool) {
      if (token.gameObject.activeSelf == false) {
        token.transform.position = pos;
        token.gameObject.SetActive(true);
        return token;
      }
    }
    Debug.LogError(typeof(T).Name + "：空きがありません。");
    return null;
  }
}
