using UnityEngine;

/// <summary>
/// The floating tile field behind the menus and the board: one blank tile object per free cell,
/// placed by the offset and scale given and coloured by the theme.
/// </summary>
public class MeshCreator : MonoBehaviour {

	public const int INumTilesX = 8;
	public const int INumTilesY = 8;
	public const int ITotalTiles = INumTilesX * INumTilesY;

	public GameObject parentObject;	// <c> where new pieces go; this object when unset </c>
	public bool BCreateTracers = true;

	private Vector3 vOffset = Vector3.zero;
	private Vector3 vScale = Vector3.one;

	GameObject Parent {
		get { return parentObject != null ? parentObject : gameObject; }
	}

	public void Move(Vector3 v) {
		vOffset += v;
	}

	public void Scale(Vector3 v) {
		vScale = v;
	}

	/// <summary>
	/// A tile for every cell whose map value is 0; a null map gives every cell a tile.
	/// </summary>
	public void CreateFromWorldMap(int[] map, bool bFloating, Color color, int x = INumTilesX, int y = INumTilesY) {
		for (int j = 0; j < y; j++) {
			for (int i = 0; i < x; i++) {
				if (map == null || map[j * x + i] == 0) {
					CreatePiece("FloatingTile", new Vector3(i - x * 0.5f, 0.0f, j - y * 0.5f), color);
				}
			}
		}
	}

	public void CreateFillers(Color color) {
		CreateFromWorldMap(null, false, color);
	}

	public void CreateTracers(bool bRandom) {
		if (!BCreateTracers) {
			return;
		}
		for (int i = 0; i < INumTilesX; i++) {
			float z = bRandom ? Random.Range(0, INumTilesY) : 0;
			CreatePiece("Tracer", new Vector3(i - INumTilesX * 0.5f, 0.5f, z - INumTilesY * 0.5f), Color.white);
		}
	}

	public GameObject CreateShadow(Camera cam, Vector3 vCenter, Vector3 vSize, float fAlpha, float fScale, GameObject prefab) {
		GameObject shadow = (GameObject)Instantiate(prefab, vCenter, Quaternion.identity);
		shadow.transform.localScale = vSize;
		shadow.transform.SetParent(Parent.transform, true);
		return shadow;
	}

	void CreatePiece(string name, Vector3 cell, Color color) {
		GameObject piece = new GameObject(name);
		piece.AddComponent<Renderer>().material.color = color;
		piece.transform.SetParent(Parent.transform, false);
		piece.transform.localPosition = vOffset + Vector3.Scale(vScale, cell);
	}
}
