/*
 * Launches this particle effect at a position through a shared manager, starts it, and removes it
 * when playback finishes.
 */
using UnityEngine;

public class HitParticle : Token3D
{
  static public TokenMgr3D<HitParticle>  Manager = null;
  private ParticleSystem _particle;

  static public HitParticle Play(float px, float py, float pz)
  {
     return HitParticle.Play(new Vector3(px, py, pz)); 
  }
    
  static public HitParticle Play(Vector3 pos)
  {
    if( Manager == null )
      Manager = new TokenMgr3D<HitParticle>("ParticleSystem/PS_Hit", 32);

    // Launch supplies the instance, and playback is then started explicitly here.
    HitParticle ps = Manager.Launch(pos);
    ps.GetComponent<ParticleSystem>().Play();
    return ps;
  }

  void Awake()
  {
    _particle = GetComponent<ParticleSystem>();
  }

  void Update()
  {
    if( _particle.isPlaying == false )
      Remove();
  }
}
