// Stands in for the DigitalRuby SoundManager plug-in: PlayOneShotSoundManaged just plays the clip once on the source.
using UnityEngine;

namespace DigitalRuby.SoundManagerNamespace
{
	public static class SoundManagerExtensions
	{
		public static void PlayOneShotSoundManaged(this AudioSource source, AudioClip clip) { source.PlayOneShot(clip); }
	}
}
