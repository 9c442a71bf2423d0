/*
 * Builds the same centred unit quad and UV sub-rectangle as CardMesh, but allocates its arrays on
 * each call. Assigning .material gives this renderer its own material instance.
 */
using UnityEngine;

public class HintMesh : MonoBehaviour
{
	public void Init(Material material, float uvX0, float uvY0, float uvX1, float uvY1)
	{
		base.GetComponent<MeshRenderer>().material = material;
		Mesh mesh = new Mesh();
		base.GetComponent<MeshFilter>().mesh = mesh;
		Vector3 pos00 = new Vector3(-0.5f, -0.5f, 0f);
		Vector3 pos01 = new Vector3(-0.5f, 0.5f, 0f);
		Vector3 pos10 = new Vector3(0.5f, -0.5f, 0f);
		Vector3 pos11 = new Vector3(0.5f, 0.5f, 0f);
		Vector2 uv00 = new Vector2(uvX0, uvY0);
		Vector2 uv10 = new Vector2(uvX1, uvY0);
		Vector2 uv01 = new Vector2(uvX0, uvY1);
		Vector2 uv11 = new Vector2(uvX1, uvY1);
		mesh.vertices = new Vector3[]
		{
			pos00,
			pos10,
			pos01,
			pos10,
			pos01,
			pos11
		};
		mesh.triangles = new int[]
		{
			0,
			2,
			1,
			3,
			4,
			5
		};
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
