/*
 * Spawns a jittered, randomly sized sprite through a shared manager created on first use; each
 * frame the sprite shrinks and spins until it removes itself.
 */
using UnityEngine;

public class MoveParticle : Token {

	public static TokenMgr<MoveParticle> Manager = null;

	public static MoveParticle Create (float posX, float posY) {
		if( Manager == null )
		{
			Manager = new TokenMgr<MoveParticle> ("Effect/MoveParticle", 128);
		}

		float initScale = Random.Range (1.0f, 2.5f);
		posX += Random.Range (-0.2f, 0.2f);
		posY += Random.Range (-0.2f, 0.2f);
		MoveParticle pe = Manager.Launch (posX, posY-0.2f, 0f, 10.0f);
		pe.Scale = initScale;
		return pe;
	}

	void Update()
	{
		// Starting from scale 1.0, the sprite falls below 0.01 after 90 frames.
		Scale *= 0.95f;
		Rotate (15.0f);
		
		if( Scale <= 0.01f )
		{
			Remove ();
		}
	}
}
