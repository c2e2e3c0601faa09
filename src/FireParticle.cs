/*
 * Launches this particle effect at a position through a manager shared by all calls, starts it,
 * and removes it after playback ends.
 */
using UnityEngine;

public class FireParticle : Token3D
{
  static public TokenMgr3D<FireParticle>  Manager = null;
  private ParticleSystem _particle;

  static public FireParticle Play(float px, float py, float pz)
  {
     return FireParticle.Play(new Vector3(px, py, pz)); 
  }
    
  static public FireParticle Play(Vector3 pos)
  {
    // The first Play call builds the manager. Later calls reuse it.
    if( Manager == null )
      Manager = new TokenMgr3D<FireParticle>("ParticleSystem/PS_Fire", 16);

    FireParticle ps = Manager.Launch(pos);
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
