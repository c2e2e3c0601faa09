/*
 * Launches this particle effect at a given position through a shared manager, starts playback, and
 * removes the instance once playback has ended.
 */
using UnityEngine;

public class DotHealParticle : Token3D
{
  static public TokenMgr3D<DotHealParticle>  Manager = null;
  private ParticleSystem _particle;

  static public DotHealParticle Play(float px, float py, float pz)
  {
     return DotHealParticle.Play(new Vector3(px, py, pz)); 
  }
    
  static public DotHealParticle Play(Vector3 pos)
  {
    if( Manager == null )
      Manager = new TokenMgr3D<DotHealParticle>("ParticleSystem/PS_DotHeal", 32);

    DotHealParticle ps = Manager.Launch(pos);
    ps.GetComponent<ParticleSystem>().Play();
    return ps;
  }

  void Awake()
  {
    _particle = GetComponent<ParticleSystem>();
  }

  void Update()
  {
    // Polled every frame. This relies on Awake having cached the component, and Remove runs only
    // after playback stops.
    if( _particle.isPlaying == false )
      Remove();
  }
}
