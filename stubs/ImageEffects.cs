// Stands in for Unity Standard Assets' image effects (camera post-processing): they only hold the values the game writes.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class BloomOptimized : MonoBehaviour
	{
		public float intensity;
	}

	public class VignetteAndChromaticAberration : MonoBehaviour
	{
		public float chromaticAberration;
	}
}
