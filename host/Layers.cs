// The layers the scripts' raycast masks name. Unity keeps these in the project's tag manager.
public static class Layers {
	public const int Default = 0;
	public const int Block = 8;
	public const int Player = 9;
	public const int Enemy = 10;
}
