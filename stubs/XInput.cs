// Stands in for XInputDotNetPure (gamepad rumble): SetVibration stores the last values in GamePad.left / GamePad.right.
namespace XInputDotNetPure
{
	public enum PlayerIndex { One, Two, Three, Four }

	public static class GamePad
	{
		public static float left, right;

		public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
		{
			left = leftMotor;
			right = rightMotor;
		}
	}
}
