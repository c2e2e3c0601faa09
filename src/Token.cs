/*
 * Gives a pooled 2D sprite one-call access to its transform's scale and Z rotation, its
 * Rigidbody2D velocity and its SpriteRenderer tint, while Remove only deactivates it so TokenMgr
 * can launch it again.
 */
using UnityEngine;

/// <summary>
/// 2Dスプライトの基底クラス（MoveParticle・StarParticle）
/// </summary>
public class Token : MonoBehaviour {
	//拡大率
	public float Scale {
		// Reads x only, and the setter always keeps x and y equal with z at 1.
		get { return transform.localScale.x; }
		set { transform.localScale = new Vector3(value, value, 1f); }
	}

	//Z軸の回転（度）
	public void Rotate(float deg) {
		Vector3 angle = transform.eulerAngles;
		angle.z += deg;
		transform.eulerAngles = angle;
	}

	public Vector2 Velocity {
		get { return GetComponent<Rigidbody2D>().velocity; }
		set { GetComponent<Rigidbody2D>().velocity = value; }
	}

	public Color Color {
		get { return GetComponent<SpriteRenderer>().color; }
		set { GetComponent<SpriteRenderer>().color = value; }
	}

	//プールに戻す
	public void Remove() {
		gameObject.SetActive(false);
	}
}
