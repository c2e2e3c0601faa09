/*
 * Creates size inactive copies of a 2D prefab under a folder kept across scene loads, and the pool
 * never grows. Launch takes the first inactive copy, resets its scale to 1, sets its position (z
 * 0) and its velocity from direction and speed, then activates it. When every copy is in use it
 * logs an error and returns null.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tokenのプール。プレファブを最初にsize個だけ生成し、シーンをまたいで使い回す
/// </summary>
public class TokenMgr<T> where T : Token {
	List<T> pool = new List<T>();

	public TokenMgr(string prefabPath, int size) {
		GameObject prefab = Resources.Load<GameObject>(prefabPath);
		GameObject folder = new GameObject(prefabPath);
		// Only the folder is marked, and its child copies are kept along with it.
		Object.DontDestroyOnLoad(folder);
		for (int i = 0; i < size; i++) {
			GameObject obj = Object.Instantiate(prefab, folder.transform);
			obj.SetActive(false);
			pool.Add(obj.GetComponent<T>());
		}
	}

	//空いているものを指定位置で、direction（度）の向きにspeedの速さで起動
	public T Launch(float x, float y, float direction, float speed) {
		foreach (T token in pool) {
			if (token.gameObject.activeSelf == false) {
				token.transform.position = new Vector3(x, y, 0f);
				// 前回縮んだままにならないよう大きさを戻す
				token.Scale = 1f;
				token.Velocity = new Vector2(Util.Cos(direction), Util.Sin(direction)) * speed;
				token.gameObject.SetActive(true);
				return token;
			}
		}
		Debug.LogError(typeof(T).Name + "：空きがありません。");
		return null;
	}
}
