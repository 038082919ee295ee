using UnityEngine;

/// <summary>
/// One call to set how many particles a system emits per second, so callers need not reach into
/// the emission settings themselves.
/// </summary>
public static class ParticleSystemE {

	// 0 stops new particles; those already out live on, so trails and smoke fade instead of vanishing.
	public static void SetEmissionRate (this ParticleSystem ps, float rate) {
		ps.emissionRate = rate;
	}
}
