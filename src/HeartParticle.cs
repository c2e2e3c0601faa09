/*
 * Launches this particle effect at a position via a shared manager, starts playback, and removes
 * the instance when its particle system stops.
 */
using UnityEngine;

public class HeartParticle : Token3D
{
  static public TokenMgr3D<HeartParticle>  Manager = null;
  private ParticleSystem _particle;

  static public HeartParticle Play(float px, float py, float pz)
  {
     return HeartParticle.Play(new Vector3(px, py, pz)); 
  }
    
  static public HeartParticle Play(Vector3 pos)
  {
    if( Manager == null )
      Manager = new TokenMgr3D<HeartParticle>("ParticleSystem/PS_Heart", 16);

    HeartParticle ps = Manager.Launch(pos);
    ps.GetComponent<ParticleSystem>().Play();
    return ps;
  }

  void Awake()
  {
    // Caches the component that Update polls each frame.
    _particle = GetComponent<ParticleSystem>();
  }

  void Update()
  {
    if( _particle.isPlaying == false )
      Remove();
  }
}
