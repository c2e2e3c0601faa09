/*
 * Launches this particle effect at a position through a manager shared by all calls, starts it,
 * and removes it once its particle system stops playing.
 */
using UnityEngine;

public class DotBreakParticle : Token3D
{
  static public TokenMgr3D<DotBreakParticle>  Manager = null;
  private ParticleSystem _particle;

  static public DotBreakParticle Play(float px, float py, float pz)
  {
     return DotBreakParticle.Play(new Vector3(px, py, pz)); 
  }
    
  static public DotBreakParticle Play(Vector3 pos)
  {
    // The manager is created lazily on the first Play call, so every later call reuses it.
    if( Manager == null )
      Manager = new TokenMgr3D<DotBreakParticle>("ParticleSystem/PS_DotBreak", 32);

    DotBreakParticle ps = Manager.Launch(pos);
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
