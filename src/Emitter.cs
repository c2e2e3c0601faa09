/*
 * Static helpers that instantiate a prefab from Resources/ParticleSystem, play its ParticleSystem
 * and schedule its destruction after main.duration. The overloads reuse the first one, then turn
 * the result about Y or attach it to a unit. Every overload returns null when the prefab is
 * missing, and the callers check for that before touching the transform.
 */
using UnityEngine;

/// <summary>
/// Resources/ParticleSystem/ のパーティクルを鳴らし、再生し終えたら消す
/// </summary>
public class Emitter
{
    public static ParticleSystem Play(string label, Vector3 pos)
    {
        GameObject prefab = Resources.Load<GameObject>("ParticleSystem/" + label);
        if (prefab == null)
        {
            Debug.LogError("Resources/ParticleSystem/ に " + label + " が見つかりません。");
            return null;
        }
        GameObject obj = Object.Instantiate(prefab, pos, Quaternion.identity);
        ParticleSystem particle = obj.GetComponent<ParticleSystem>();
        particle.Play();
        Object.Destroy(obj, particle.main.duration);
        return particle;
    }

    /// <summary>
    /// direction は Y軸まわりの向き（度）
    /// </summary>
    public static ParticleSystem Play(string label, float x, float z, float direction)
    {
        ParticleSystem particle = Play(label, new Vector3(x, 0f, z));
        if (particle != null)
        {
            particle.transform.eulerAngles = new Vector3(0f, direction, 0f);
        }
        return particle;
    }

    /// <summary>
    /// ユニットの子にして、ユニットについていく
    /// </summary>
    public static ParticleSystem Play(string label, Unit3D unit)
    {
        ParticleSystem particle = Play(label, unit.transform.position);
        if (particle != null)
        {
            // Keeping world position makes the particle stay where it was spawned, then move with
            // the unit from then on.
            particle.transform.SetParent(unit.transform, true);
        }
        return particle;
    }

    public static ParticleSystem Play(string label, string unitName)
    {
        // The unit is looked up by name through UnitMgr.
        return Play(label, UnitMgr.GetUnit(unitName));
    }
}
