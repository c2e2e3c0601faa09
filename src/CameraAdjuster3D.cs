/*
 * Widens the camera's vertical field of view in Awake when the screen's height/width ratio differs
 * from the BaseAspectWidth:BaseAspectHeight reference. For example, with the 16:9 reference
 * (0.5625) and FOV 60, a 2400x1080 screen (0.45) gives a rate of 1.25 and FOV 75, and a 2048x1536
 * screen (0.75) gives 1.333 and FOV 80.
 */
using UnityEngine;

public class CameraAdjuster3D : MonoBehaviour
{
  [Range(5, 16)]
  public int BaseAspectWidth = 16;

  [Range(5, 16)]
  public int BaseAspectHeight = 9;

  void Awake()
  {
    // カメラコンポーネントデータの取得する
    var camera = gameObject.GetComponent<Camera>();

    // カメラの画角をデフォルトの値で保持しておく
    var baseFieldOfView = camera.fieldOfView;

    // 基準となる画面比率
    var baseAspect = (float)BaseAspectHeight / BaseAspectWidth;
    // 現在の画面比率
    var currentAspect = (float)Screen.height / Screen.width;

    // 開発時の画面比率と実機の画面比率の比
    var fieldOfViewRate = 0f;

    // Both branches divide the larger ratio by the smaller, so the rate is at least 1; on an equal
    // aspect, neither branch runs and the FOV is left unchanged.
    if (baseAspect > currentAspect) {
      // Screen.width.
      fieldOfViewRate = baseAspect / currentAspect;
      camera.fieldOfView = baseFieldOfView * fieldOfViewRate;
    } else if (currentAspect > baseAspect) {
      // Screen.height.
      fieldOfViewRate = currentAspect / baseAspect;
      camera.fieldOfView = baseFieldOfView * fieldOfViewRate;
    }
  }
}
