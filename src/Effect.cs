/*
 * Waits the given time, loads a prefab from Resources/Effect, and places it on the ground plane at
 * (x, 0, z). It then sets the prefab's scale and the alpha of every SpriteRenderer in it, plays
 * its ParticleSystem, and destroys the holder after the system's duration. The whole sequence runs
 * as a coroutine on a fresh holder object.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Resources/Effect/ のエフェクトを、待ち時間のあとに地面(y=0)の指定位置へ出し、再生し終えたら消す
/// </summary>
public class Effect : MonoBehaviour
{
    public static void Play(string label, float x, float z, float alpha = 1f, float scale = 1f, float wait = 0f)
    {
        Effect effect = new GameObject("Effect " + label).AddComponent<Effect>();
        effect.StartCoroutine(effect.PlayMotion(label, new Vector3(x, 0f, z), alpha, scale, wait));
    }

    IEnumerator PlayMotion(string label, Vector3 pos, float alpha, float scale, float wait)
    {
        // A wait of 0 still yields once, so the effect shows up at the earliest on a later frame.
        yield return new WaitForSeconds(wait);

        GameObject prefab = Resources.Load<GameObject>("Effect/" + label);
        if (prefab == null)
        {
            Debug.LogError("Resources/Effect/ に " + label + " が見つかりません。");
            // When the prefab is missing, the holder is destroyed, so no empty object is left
            // behind.
            Destroy(gameObject);
            yield break;
        }
        GameObject obj = Instantiate(prefab, pos, Quaternion.identity);
        // The instance is parented to the holder, so destroying the holder removes the effect too.
        obj.transform.SetParent(transform, true);
        obj.transform.localScale = Vector3.one * scale;
        foreach (SpriteRenderer sprite in obj.GetComponentsInChildren<SpriteRenderer>())
        {
            Color color = sprite.color;
            color.a = alpha;
            sprite.color = color;
        }
        ParticleSystem particle = obj.GetComponent<ParticleSystem>();
        particle.Play();
        Destroy(gameObject, particle.main.duration);
    }
}
