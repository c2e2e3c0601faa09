/*
 * Launches this particle effect at a position via a manager shared by all calls, starts playback,
 * and removes it afterwards.
 */
using UnityEngine;

public class PoisonParticle : Token3D
{
  static public TokenMgr3D<PoisonParticle>  Manager = null;
  private ParticleSystem _particle;

  static public PoisonParticle Play(float px, float py, float pz)
  {
     return PoisonParticle.Play(new Vector3(px, py, pz)); 
  }
    
  static public PoisonParticle Play(Vector3 pos)
  {
    if( Manager == null )
      Manager = new TokenMgr3D<PoisonParticle>("ParticleSystem/PS_Poison", 32);

    PoisonParticle ps = Manager.Launch(pos);
    ps.GetComponent<ParticleSystem>().Play();
    return ps;
  }

  void Awake()
  {
    _particle = GetComponent<ParticleSystem>();
  }

  void Update()
  {
    // Once playback stops, Remove is called from this per-frame check.
    if( _particle.isPlaying == false )
      Remove();
  }
}
