/*
 * Builds a unit quad centred on the origin from six unshared vertices forming two triangles. Its
 * UVs pick a sub-rectangle of the material's texture. The vertex and index arrays are static and
 * shared by every card.
 */
using UnityEngine;

public class CardMesh : MonoBehaviour
{
	private static Vector3 pos00 = new Vector3(-0.5f, -0.5f, 0f);
	private static Vector3 pos01 = new Vector3(-0.5f, 0.5f, 0f);
	private static Vector3 pos10 = new Vector3(0.5f, -0.5f, 0f);
	private static Vector3 pos11 = new Vector3(0.5f, 0.5f, 0f);
	private static Vector3[] vertices = new Vector3[]
	{
		CardMesh.pos00,
		CardMesh.pos10,
		CardMesh.pos01,
		CardMesh.pos10,
		CardMesh.pos01,
		CardMesh.pos11
	};
	private static int[] triangles = new int[]
	{
		0,
		2,
		1,
		3,
		4,
		5
	};

	public void Init(Material material, float uvX0, float uvY0, float uvX1, float uvY1)
	{
		// sharedMaterial keeps one material across all cards, while each call still creates its
		// own Mesh. UV entries follow the same corner order as the vertices.
		base.GetComponent<MeshRenderer>().sharedMaterial = material;
		Mesh mesh = new Mesh();
		base.GetComponent<MeshFilter>().mesh = mesh;
		Vector2 uv00 = new Vector2(uvX0, uvY0);
		Vector2 uv10 = new Vector2(uvX1, uvY0);
		Vector2 uv01 = new Vector2(uvX0, uvY1);
		Vector2 uv11 = new Vector2(uvX1, uvY1);
		mesh.vertices = CardMesh.vertices;
		mesh.triangles = CardMesh.triangles;
		mesh.uv = new Vector2[]
		{
			uv00,
			uv10,
			uv01,
			uv10,
			uv01,
			uv11
		};
	}
}
