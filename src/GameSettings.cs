/// <summary>
/// Static settings read directly by the other classes: stopDragOnContact chooses which block moves
/// on contact, clockwiseRotation sets every rotation's direction, and combineWhenDragging makes
/// Block.Move check contacts.
/// </summary>
public class GameSettings
{
	public static int difficulty = 4;

	public static bool randomRotation = true;

	public static bool stopDragOnContact = true;

	public static float hintTransparency = 0.3f;

	public static bool showHintInGame = true;

	public static bool showHintOnScreen = true;

	public static bool smoothCamera = true;

	public static bool drawGrid = true;

	public static bool showCardTexture = true;

	public static bool randomPlacement;

	public static bool forceNxN;

	public static bool shuffle;

	public static int imageNumber;

	public static bool showCardNumbers;

	public static bool clockwiseRotation = true;

	public static bool combineWhenDragging;
}
