/*
 * Turns the raw Horizontal and Vertical axes into -1, 0 or 1 each, so a reading of 0.4 counts as 1
 * and -0.2 counts as -1.
 */
using UnityEngine;

/// <summary>
/// 方向キーの入力
/// </summary>
public class KeyController
{
    /// <summary>
    /// このフレームの方向入力。各軸 -1, 0, 1
    /// </summary>
    public static Vector2 GetPressKey()
    {
        return new Vector2(Digit(Input.GetAxisRaw("Horizontal")), Digit(Input.GetAxisRaw("Vertical")));
    }

    static float Digit(float value)
    {
        if (value > 0f) return 1f;
        if (value < 0f) return -1f;
        return 0f;
    }
}
