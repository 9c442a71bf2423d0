/*
 * Plays the example's scene through Host.Run commands and checks card places, blocks, side numbers
 * and the fading panels. The constructor resets the settings the tests change and calls Host.Start
 * before each test. Difficulty 4 on the 400 by 300 picture gives 4 by 3 cards. The tests share
 * static state (GameSettings, Host, Player, Input), which is why parallel runs are disabled.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the scene that the example builds, through Game's own pointer input.
/// </summary>
public class PuzzleTests
{
	public PuzzleTests()
	{
		GameSettings.difficulty = 4;
		GameSettings.forceNxN = false;
		GameSettings.randomRotation = false;
		GameSettings.shuffle = false;
		GameSettings.stopDragOnContact = true;
		GameSettings.clockwiseRotation = true;
		Host.Start();
	}

	/// <summary>
	/// The card cut from column i, row j of the 4 by 3 picture.
	/// </summary>
	private static Card CardOf(int i, int j)
	{
		// Unshuffled, cards[j * 4 + i] sits at (2i, 2j); for example, CardOf(1, 0) is cards[1] at
		// (2, 0).
		return Host.game.cardManager.cards[j * 4 + i];
	}

	private static void AssertAt(Card card, float x, float y)
	{
		Assert.Equal(x, card.transform.position.x, 3);
		Assert.Equal(y, card.transform.position.y, 3);
	}

	/// <summary>
	/// Seen from the camera at -z, both triangles of the quad wind clockwise, so back-face culling keeps them.
	/// </summary>
	private static void AssertFacesTheCamera(Component quad)
	{
		Mesh mesh = quad.GetComponent<MeshFilter>().mesh;
		for (int t = 0; t < mesh.triangles.Length; t += 3)
		{
			Vector3 a = mesh.vertices[mesh.triangles[t]];
			Vector3 b = mesh.vertices[mesh.triangles[t + 1]];
			Vector3 c = mesh.vertices[mesh.triangles[t + 2]];
			// This is the z of (b - a) × (c - a). For a = (0, 0), b = (0, 1), c = (1, 0) it is 0·0
			// − 1·1 = −1, which is clockwise.
			Assert.True((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x) < 0f);
		}
	}

	[Fact]
	public void StartDealsCardsWhoseNeighboursShareNumbers()
	{
		CardManager cardManager = Host.game.cardManager;
		Assert.Equal(12, cardManager.cards.Count);
		Assert.Equal(12, cardManager.BlocksCount);
		for (int j = 0; j < 3; j++)
		{
			for (int i = 0; i < 4; i++)
			{
				Card card = PuzzleTests.CardOf(i, j);
				PuzzleTests.AssertAt(card, 2 * i, 2 * j);
				Assert.Equal(card.right.Value, i < 3 ? PuzzleTests.CardOf(i + 1, j).left.Value : card.right.Value);
				Assert.Equal(card.top.Value, j < 2 ? PuzzleTests.CardOf(i, j + 1).bottom.Value : card.top.Value);
				CardNumber[] sides = { card.left, card.right, card.top, card.bottom };
				Assert.Equal(new[] { i > 0, i < 3, j < 2, j > 0 }, sides.Select(side => side.gameObject.activeSelf));
				Assert.Equal(sides.Count(side => side.gameObject.activeSelf), card.freeSides);
			}
		}
		int[] shown = cardManager.cards.SelectMany(card => new[] { card.left, card.right, card.top, card.bottom }).Where(side => side.gameObject.activeSelf).Select(side => side.Value).Distinct().OrderBy(value => value).ToArray();
		// The interior sides number 3·(4 − 1) + 4·(3 − 1) = 17. Each shown value appears on
		// exactly one interior side, shared by its two cards.
		Assert.Equal(Enumerable.Range(1, 17), shown);
		Material hint = Host.game.hint.GetComponent<MeshRenderer>().material;
		Assert.Equal(GameSettings.hintTransparency, hint.color.a);
		Assert.Equal(1f, Host.game.images[0].color.a);
		PuzzleTests.AssertFacesTheCamera(PuzzleTests.CardOf(0, 0).cardMesh);
		PuzzleTests.AssertFacesTheCamera(Host.game.hint);
	}

	[Fact]
	public void ShuffleAndForceNxNDealTheSquarePlacesInAnotherOrder()
	{
		GameSettings.forceNxN = true;
		GameSettings.shuffle = true;
		// Seed 3 fixes the shuffle, so the order asserted below differs on every run in the same
		// way.
		UnityEngine.Random.InitState(3);
		Host.Start();
		Vector3[] places = Host.game.cardManager.cards.Select(card => card.transform.position).ToArray();
		Assert.Equal(16, places.Length);
		Assert.Equal(Enumerable.Range(0, 16).Select(k => (2 * (k % 4), 2 * (k / 4))).OrderBy(place => place), places.Select(place => ((int)place.x, (int)place.y)).OrderBy(place => place));
		Assert.NotEqual(Enumerable.Range(0, 16).Select(k => 2 * (k % 4)), places.Select(place => (int)place.x));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void CardDraggedToItsNeighbourSnapsAndTheBlocksMerge(bool stopDragOnContact)
	{
		GameSettings.stopDragOnContact = stopDragOnContact;
		// Card (1, 0) is grabbed at its centre (2, 0) and dropped 0.15 right of the place beside
		// card (0, 0), close enough to snap.
		Host.Run("drag 2 0 1.15 0.1");
		// With stopDragOnContact the dragged card is pulled onto its neighbour, else the neighbour comes.
		PuzzleTests.AssertAt(PuzzleTests.CardOf(1, 0), stopDragOnContact ? 1f : 1.15f, stopDragOnContact ? 0f : 0.1f);
		PuzzleTests.AssertAt(PuzzleTests.CardOf(0, 0), stopDragOnContact ? 0f : 0.15f, stopDragOnContact ? 0f : 0.1f);
		Assert.Same(PuzzleTests.CardOf(0, 0).block, PuzzleTests.CardOf(1, 0).block);
		Assert.Same(PuzzleTests.CardOf(1, 0), PuzzleTests.CardOf(0, 0).right.cardConnected);
		Assert.Equal(11, Host.game.cardManager.BlocksCount);
		// The merged block moves as one, so card (0, 0) rises by the same 2 units as the card that
		// is dragged.
		Host.Run("drag 1.2 0 1.2 2");
		PuzzleTests.AssertAt(PuzzleTests.CardOf(0, 0), stopDragOnContact ? 0f : 0.15f, stopDragOnContact ? 2f : 2.1f);
	}

	[Fact]
	public void DragPastTheLevelsEdgeIsClamped()
	{
		// Card (3, 2) is pushed past levelPositionMax (7, 5) and stops there. The second drag is
		// clamped at (0, 0).
		Host.Run("drag 6 4 9 8");
		PuzzleTests.AssertAt(PuzzleTests.CardOf(3, 2), 7f, 5f);
		Host.Run("drag 2 0 -3 -2");
		PuzzleTests.AssertAt(PuzzleTests.CardOf(1, 0), 0f, 0f);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void BlockRotatesAboutTheClickedCard(bool clockwise)
	{
		GameSettings.clockwiseRotation = clockwise;
		Host.Run("drag 2 0 1.1 0");
		Card pivot = PuzzleTests.CardOf(0, 0);
		Card other = PuzzleTests.CardOf(1, 0);
		int shared = pivot.right.Value;
		int pivotTop = pivot.top.Value;
		Host.Run("rotate 0 0");
		// Clockwise the other card would land below the level, so the whole block is pushed up.
		PuzzleTests.AssertAt(pivot, 0f, clockwise ? 1f : 0f);
		PuzzleTests.AssertAt(other, 0f, clockwise ? 0f : 1f);
		// Numbers turn with the card. Clockwise, right goes to bottom and top to right;
		// counter-clockwise, right goes to top and top to left.
		Assert.Equal(shared, clockwise ? pivot.bottom.Value : pivot.top.Value);
		Assert.Equal(shared, clockwise ? other.top.Value : other.bottom.Value);
		Assert.Equal(pivotTop, clockwise ? pivot.right.Value : pivot.left.Value);
		Assert.Equal(11, Host.game.cardManager.BlocksCount);
	}

	[Fact]
	public void WronglyTurnedCardSnapsOnlyWhenTurnedBack()
	{
		// After one turn, card (1, 0)'s left side no longer faces card (0, 0), so the drag below
		// doesn't snap. Three more turns make four, restoring the side, and it snaps.
		Host.Run("rotate 2 0");
		Host.Run("drag 2 0 1.1 0");
		PuzzleTests.AssertAt(PuzzleTests.CardOf(1, 0), 1.1f, 0f);
		Assert.Equal(12, Host.game.cardManager.BlocksCount);
		Host.Run("rotate 1.1 0");
		Host.Run("rotate 1.1 0");
		Host.Run("rotate 1.1 0");
		PuzzleTests.AssertAt(PuzzleTests.CardOf(1, 0), 1f, 0f);
		Assert.Equal(11, Host.game.cardManager.BlocksCount);
	}

	[Fact]
	public void WholePictureAssembledFadesInTheGameOverMessage()
	{
		for (int k = 1; k < 12; k++)
		{
			Assert.False(Host.game.gameOverMessage.gameObject.activeSelf);
			// Card k moves from its dealt place to 0.1 past its picture place; for example, k = 5
			// goes from (2, 2) to (1.1, 1.1).
			Host.Run(FormattableString.Invariant($"drag {2 * (k % 4)} {2 * (k / 4)} {k % 4 + 0.1} {k / 4 + 0.1}"));
		}
		Assert.Equal(1, Host.game.cardManager.BlocksCount);
		Assert.All(Host.game.cardManager.cards, card => Assert.Equal(0, card.freeSides));
		CanvasGroup message = Host.game.gameOverMessage.GetComponent<CanvasGroup>();
		Assert.True(Host.game.gameOverMessage.gameObject.activeSelf);
		// The message has only begun to fade in; 60 more frames bring it to full alpha.
		Assert.InRange(message.alpha, 0.01f, 0.5f);
		Host.Run("frames 60");
		Assert.Equal(1f, message.alpha);
	}

	[Fact]
	public void FadeBegunAtTheScenesStartEndsHiddenWithoutALoad()
	{
		Game game = Host.game;
		Host.Run("frames 30");
		Image overlay = Host.fading.GetComponent<Image>();
		Assert.False(overlay.enabled);
		Assert.Equal(0f, overlay.color.a);
		Assert.Same(game, Host.game);
	}

	[Fact]
	public void FadeToASceneCoversTheScreenThenLoadsANewGame()
	{
		Host.Run("frames 30");
		Game game = Host.game;
		// The next load reads difficulty 3: 3 columns and round(3·300/400) = 2 rows, which is 6
		// cards.
		Host.Run("set difficulty 3");
		Host.Run("fade Game");
		Host.Run("frames 15");
		Assert.Same(game, Host.game);
		Assert.InRange(Host.fading.GetComponent<Image>().color.a, 0.5f, 1f);
		Host.Run("frames 10");
		// This uses Object's ==, under which a destroyed object equals null; the reference itself
		// is not null.
		Assert.True(game == null);
		Assert.Equal(6, Host.game.cardManager.cards.Count);
	}

	[Fact]
	public void OptionsButtonShowsAndHidesThePanel()
	{
		CanvasGroup panel = Host.options.GetComponent<CanvasGroup>();
		Host.Run("options");
		Assert.True(panel.blocksRaycasts);
		Host.Run("frames 10");
		Assert.Equal(1f, panel.alpha);
		Host.Run("options");
		Assert.False(panel.blocksRaycasts);
		Host.Run("frames 10");
		Assert.Equal(0f, panel.alpha);
	}

	[Fact]
	public void UnknownOrMalformedCommandsChangeNothing()
	{
		// "x" is not a float, so the drag fails the numeric guard and falls to the default case.
		Assert.StartsWith("unknown", Host.Run("drag 2 0 x 0"));
		Assert.StartsWith("bad value", Host.Run("set difficulty x"));
		Assert.StartsWith("no setting", Host.Run("set nosuch 1"));
		Assert.Equal(4, GameSettings.difficulty);
		PuzzleTests.AssertAt(PuzzleTests.CardOf(1, 0), 2f, 0f);
	}
}
