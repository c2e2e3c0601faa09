/*
 * Launches a tinted sprite at a given direction and speed through a shared manager created on
 * first use; each frame it shrinks, spins and slows until it is removed.
 */
using UnityEngine;

public class StarParticle : Token {

	public static TokenMgr<StarParticle> Manager = null;

	public static StarParticle Create (float posX, float posY, float dir = 0.0f, float speed=10.0f, string color="") {
		if( Manager == null )
		{
			Manager = new TokenMgr<StarParticle> ("Effect/StarParticle", 256);
		}
		
		StarParticle pe = Manager.Launch (posX, posY, dir, speed);
		pe.Color = Util.StringToColor (color);

		return pe;
	}

	void Update()
	{
		Scale *= 0.95f;
		Rotate (15.0f);

		Velocity *= 0.8f;

		if( Scale <= 0.01f )
		{
			Remove ();
		}
	}
}
