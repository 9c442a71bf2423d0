/*
 * Drives the puzzle scene from the console. An optional integer argument seeds Random, Start
 * prints the first board, and each input line then goes through Run, which prints the board or an
 * error. Start registers BuildGame as the "Game" scene's builder, so every load of that scene
 * rebuilds the prefabs and replaces the static game, options and fading fields. Commands become
 * Input state plus fixed frames of Player.Frame, in which Game.Update reads them. Run and Board
 * dereference those fields, so Start must come first.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the host's part: builds what the Unity scene and prefabs hold, runs frames of 1/60 s and
/// turns commands into pointer input.
/// </summary>
public static class Host
{
	public static Game game;
	public static OptionsWindow options;
	public static Fading fading;

	public static void Main(string[] args)
	{
		bool seeded = args.Length > 0;
		if (seeded)
		{
			UnityEngine.Random.InitState(int.Parse(args[0]));
		}
		Console.WriteLine(Host.Start());
		for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
		{
			Console.WriteLine(Host.Run(line));
		}
	}

	/// <summary>
	/// Loads the game scene and runs the frames in which its objects start.
	/// </summary>
	public static string Start()
	{
		// Start can run more than once in a process, as the tests do for each case, so no button
		// stays held into the new scene.
		Input.buttonsHeld[0] = false;
		Input.buttonsHeld[1] = false;
		SceneManager.scenes["Game"] = Host.BuildGame;
		SceneManager.LoadScene("Game");
		// Player.Frame lists its behaviours before calling Start, so cards that Game.Start
		// instantiates in the first frame only start in the second.
		Host.Frames(2);
		return Host.Board();
	}

	/// <summary>
	/// Runs one command and returns the board, or says why the command was not run.
	/// </summary>
	public static string Run(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		float[] numbers = new float[words.Length];
		// numbers[k] holds words[k + 1], so numbers[0] is the first argument: "drag 2 0 1.15 0.1"
		// gives 2, 0, 1.15, 0.1. Parsing uses the invariant culture, and a command with no
		// arguments counts as numeric.
		bool numeric = words.Skip(1).Select((word, k) => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[k])).All(parsed => parsed);
		string command = words.Length > 0 ? words[0] : "";
		string error = null;
		switch (command)
		{
			case "drag" when numeric && words.Length == 5:
				Host.Drag(numbers[0], numbers[1], numbers[2], numbers[3]);
				break;
			case "rotate" when numeric && words.Length == 3:
				Host.Pointer(numbers[0], numbers[1]);
				Host.Press(1, true);
				Host.Press(1, false);
				Host.Settle();
				break;
			// The count must be whole: "frames 2.5" is rejected, and a negative count runs no
			// frames.
			case "frames" when numeric && words.Length == 2 && numbers[0] == (int)numbers[0]:
				Host.Frames((int)numbers[0]);
				break;
			case "options" when words.Length == 1:
				Host.options.Switch();
				break;
			case "set" when words.Length == 3:
				error = Host.Set(words[1], words[2]);
				break;
			case "fade" when words.Length == 2:
				Host.fading.sceneTarget = words[1];
				Host.fading.BeginFade(1);
				break;
			case "print" when words.Length == 1:
				break;
			default:
				error = "unknown or malformed command: " + line;
				break;
		}
		return error ?? Host.Board();
	}

	private static string Set(string name, string value)
	{
		FieldInfo field = typeof(GameSettings).GetField(name, BindingFlags.Public | BindingFlags.Static);
		bool known = field != null;
		if (!known)
		{
			return "no setting " + name;
		}
		try
		{
			// The text is converted with the invariant culture, for example "3" to an int field.
			// Only a FormatException becomes a message, so an OverflowException from a number too
			// large for the field propagates out of Run.
			field.SetValue(null, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
			return null;
		}
		catch (FormatException)
		{
			return "bad value for " + name + ": " + value;
		}
	}

	/// <summary>
	/// Presses the left button at the start, moves over ten frames, releases at the end.
	/// </summary>
	private static void Drag(float x1, float y1, float x2, float y2)
	{
		Host.Pointer(x1, y1);
		Host.Press(0, true);
		// share runs from 0.1 to 1.0, so the tenth step lands exactly on (x2, y2). Each step is a
		// frame in which Game.Update moves the block by the pointer's change.
		for (int step = 1; step <= 10; step++)
		{
			float share = step / 10f;
			Host.Pointer(x1 + (x2 - x1) * share, y1 + (y2 - y1) * share);
			Host.Frames(1);
		}
		// The release frame gives Game its button-up and ends the drag; Settle then lets snapping
		// cards finish moving.
		Host.Press(0, false);
		Host.Settle();
	}

	private static void Pointer(float x, float y)
	{
		// With the camera at (3.5, 2.5), orthographicSize 5 and a 720-pixel screen, a unit is 72
		// pixels, so world (2, 0) becomes screen (532, 180).
		Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f));
	}

	private static void Press(int button, bool held)
	{
		Input.buttonsHeld[button] = held;
		Host.Frames(1);
	}

	private static void Frames(int count)
	{
		for (int frame = 0; frame < count; frame++)
		{
			Player.Frame(1f / 60f);
		}
	}

	/// <summary>
	/// Runs frames until no card moves, ten seconds at the most.
	/// </summary>
	private static void Settle()
	{
		// The condition is checked before each frame, so no frame runs when nothing moves.
		// Vector3's != is approximate, so motion under 1e-5 counts as stopped.
		for (int frame = 0; frame < 600 && Host.game.cardManager.cards.Any(card => card.motionVector != Vector3.zero); frame++)
		{
			Host.Frames(1);
		}
	}

	public static string Board()
	{
		CardManager cardManager = Host.game.cardManager;
		CanvasGroup gameOver = Host.game.gameOverMessage.GetComponent<CanvasGroup>();
		CanvasGroup optionsPanel = Host.options.GetComponent<CanvasGroup>();
		Image overlay = Host.fading.GetComponent<Image>();
		StringBuilder board = new StringBuilder();
		board.AppendLine(FormattableString.Invariant($"scene {SceneManager.GetActiveScene().name}; blocks {cardManager.BlocksCount}; digits shown {GameSettings.showCardNumbers}; game over shown {Host.game.gameOverMessage.gameObject.activeSelf}, alpha {gameOver.alpha:0.00}"));
		board.AppendLine(FormattableString.Invariant($"options alpha {optionsPanel.alpha:0.00}, catches clicks {optionsPanel.blocksRaycasts}; fade alpha {overlay.color.a:0.00}, shown {overlay.enabled}"));
		foreach (Card card in cardManager.cards)
		{
			// BuildGame names the font sprites "0" to "9", so a shown side prints the names of its
			// two digit sprites and a hidden side prints "-".
			string sides = string.Join(" ", new CardNumber[] { card.left, card.right, card.top, card.bottom }.Select(side => side.gameObject.activeSelf ? side.digitLeft.sprite.name + side.digitRight.sprite.name : "-"));
			Vector3 centre = card.transform.position;
			// The block is printed as the list index of its firstCard, so cards of one block share
			// the number. "0.##" prints 2 as 2 and 1.15 as 1.15.
			board.AppendLine(FormattableString.Invariant($"card {cardManager.cards.IndexOf(card)} at ({centre.x:0.##}, {centre.y:0.##}) block {cardManager.cards.IndexOf(card.block.firstCard)} sides L R T B {sides} free {card.freeSides}"));
		}
		return board.ToString();
	}

	/// <summary>
	/// What the game scene and its prefabs hold.
	/// </summary>
	private static void BuildGame()
	{
		Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
		// Centred on the level that difficulty 4 gives for the 400 by 300 picture: 4 by 3 cards
		// with places from (0, 0) to (7, 5).
		camera.transform.position = new Vector3(3.5f, 2.5f, -10f);
		GameObject blockBackground = new GameObject("Block Background");
		blockBackground.AddComponent<SpriteRenderer>();
		Player.Asset(blockBackground);
		Block block = new GameObject("Block").AddComponent<Block>();
		block.blockBackgroundPrefab = blockBackground;
		block.drawBounds = true;
		Player.Asset(block.gameObject);
		Card card = new GameObject("Card").AddComponent<Card>();
		// Instantiate remaps only references inside the cloned card. Each clone's blockPrefab
		// therefore still names this asset, while left, right, cardMesh and the other children
		// point at the clone's own.
		card.blockPrefab = block.gameObject;
		card.cardMesh = Host.Child<CardMesh>(card, "Mesh");
		card.cardMesh.gameObject.AddComponent<MeshFilter>();
		card.cardMesh.gameObject.AddComponent<MeshRenderer>();
		card.left = Host.Number(card, "Left");
		card.right = Host.Number(card, "Right");
		card.top = Host.Number(card, "Top");
		card.bottom = Host.Number(card, "Bottom");
		card.cardShadow = Host.Child<SpriteRenderer>(card, "Shadow");
		card.cardShape = Host.Child<SpriteRenderer>(card, "Shape");
		card.freeSidesSprite = Host.Child<SpriteRenderer>(card, "Free Sides");
		// Asset walks only the children present when it is called, so it comes after all of the
		// card's children are attached.
		Player.Asset(card.gameObject);

		GameObject gameObject = new GameObject("Game");
		Host.game = gameObject.AddComponent<Game>();
		Host.game.cardManager = gameObject.AddComponent<CardManager>();
		Host.game.font = Enumerable.Range(0, 10).Select(digit => new Sprite { name = digit.ToString() }).ToArray();
		Host.game.cardPrefab = card.gameObject;
		// The picture is a blank placeholder.
		Host.game.images = new Material[] { new Material { mainTexture = new Texture2D(400, 300) } };
		Host.game.hint = new GameObject("Hint").AddComponent<HintMesh>();
		Host.game.hint.gameObject.AddComponent<MeshFilter>();
		Host.game.hint.gameObject.AddComponent<MeshRenderer>();
		GameObject gameOver = new GameObject("Game Over");
		gameOver.AddComponent<CanvasGroup>().alpha = 0f;
		Host.game.gameOverMessage = gameOver.AddComponent<GameOverMessage>();
		gameOver.SetActive(false);

		GameObject optionsPanel = new GameObject("Options");
		CanvasGroup optionsGroup = optionsPanel.AddComponent<CanvasGroup>();
		optionsGroup.alpha = 0f;
		optionsGroup.blocksRaycasts = false;
		Host.options = optionsPanel.AddComponent<OptionsWindow>();
		GameObject overlay = new GameObject("Fade");
		overlay.AddComponent<Image>().color = new Color(0f, 0f, 0f, 1f);
		Host.fading = overlay.AddComponent<Fading>();
		Host.fading.sceneTarget = string.Empty;
	}

	private static T Child<T>(Component parent, string name) where T : Component, new()
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child.AddComponent<T>();
	}

	private static CardNumber Number(Card card, string name)
	{
		CardNumber number = Host.Child<CardNumber>(card, name);
		number.card = card;
		number.digitLeft = Host.Child<SpriteRenderer>(number, "Digit Left");
		number.digitRight = Host.Child<SpriteRenderer>(number, "Digit Right");
		return number;
	}
}
