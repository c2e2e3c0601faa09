/*
 * Lets a 3D object read and write single world-position axes, yaw, uniform scale, mesh, animator
 * and sphere collider directly. Delete destroys the object for good, while Remove only deactivates
 * it so a TokenMgr3D pool can launch it again.
 */
using UnityEngine;

/// <summary>
/// 3Dオブジェクトの基底クラス（Unit3D・Map・3Dパーティクル）
/// </summary>
public class Token3D : MonoBehaviour {
  //ワールド座標
  public float X {
    get { return transform.position.x; }
    // The position is copied, changed and written back, because transform.position returns a copy
    // whose fields can't be set in place.
    set { Vector3 pos = transform.position; pos.x = value; transform.position = pos; }
  }
  public float Y {
    get { return transform.position.y; }
    set { Vector3 pos = transform.position; pos.y = value; transform.position = pos; }
  }
  public float Z {
    get { return transform.position.z; }
    set { Vector3 pos = transform.position; pos.z = value; transform.position = pos; }
  }
  //水平方向の向き
  public float AngleY {
    get { return transform.eulerAngles.y; }
    set { Vector3 angle = transform.eulerAngles; angle.y = value; transform.eulerAngles = angle; }
  }
  //拡大率（XYZ共通）
  public float Scale {
    get { return transform.localScale.x; }
    // Scale 2 gives localScale (2, 2, 2), and the getter reads x only.
    set { transform.localScale = Vector3.one * value; }
  }
  //見た目のメッシュ
  public Mesh MeshModel {
    get { return GetComponent<MeshFilter>().mesh; }
    set { GetComponent<MeshFilter>().mesh = value; }
  }
  public Animator GetAnimator {
    get { return GetComponent<Animator>(); }
  }
  public bool SphereColliderEnabled {
    get { return GetComponent<SphereCollider>().enabled; }
    set { GetComponent<SphereCollider>().enabled = value; }
  }
  //消去
  public void Delete() {
    Destroy(gameObject);
  }
  //プールに戻す
  public void Remove() {
    gameObject.SetActive(false);
  }
}
