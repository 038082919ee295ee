/// <summary>
/// The level patterns MainCam stamps into its grid, each with its [0,0] cell at a random spot.
/// Rows run down and columns right, as in the level grid.
/// </summary>
public class Grids {

	// Definite patterns: "o" open, "g" gold block, "d" diamond block. Any other cell ("x") is left
	// for FillGrid, so the pattern blends into the rock around it.

	// A short diagonal gold vein, on every level after the first.
	public string[,] definite_common = {
		{ "g", "g", "x", "x" },
		{ "x", "g", "g", "x" },
		{ "x", "x", "g", "g" }
	};

	// A gold cluster around one diamond, from level 6.
	public string[,] definite_medium = {
		{ "x", "g", "g", "x" },
		{ "g", "g", "d", "g" },
		{ "x", "g", "g", "x" }
	};

	// A small chamber walled with diamond, from level 11; it has to be dug into.
	public string[,] definite_rare = {
		{ "x", "d", "d", "d", "x" },
		{ "d", "o", "o", "o", "d" },
		{ "d", "o", "o", "o", "d" },
		{ "x", "d", "d", "d", "x" }
	};

	// A room with its corners rounded off: "o" open ("w" water and "l" lava would also be read).
	// Rooms are stamped from level 2, before liquids are allowed, so this one holds neither.
	public string[,] versatile = {
		{ "x", "o", "o", "x" },
		{ "o", "o", "o", "o" },
		{ "o", "o", "o", "o" },
		{ "x", "o", "o", "x" }
	};

	// A pool: "w" is water or lava by depth, "o" the open rim that keeps it reachable.
	public string[,] water_lava = {
		{ "o", "o", "o", "o" },
		{ "o", "w", "w", "o" },
		{ "o", "w", "w", "o" },
		{ "o", "o", "o", "o" }
	};
}
