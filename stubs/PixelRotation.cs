// Stands in for the PixelArtRotation plug-in (pixel-perfect sprite rotation shader driver): it only holds the values the game writes.
using UnityEngine;

namespace PixelArtRotation
{
	public class PixelRotation : MonoBehaviour
	{
		public int Angle;
		public Sprite _originalSprite;
	}
}
