using UnityEngine;

/// <summary>
/// <c> Responsible for initializing all the prefabs at the beginning of level </c>
/// </summary>
public class PrefabLoader : MonoBehaviour {
	
	public GameObject[]	arrPrefabs;
	
	// Use this for initialization
	void Start () {
		foreach (GameObject obj in arrPrefabs) {
			// Each copy keeps the prefab's own position and rotation, and Instantiate returns a
			// GameObject here.
			GameObject obj2 = Instantiate( obj, obj.transform.position, obj.transform.rotation ) as GameObject;
			// Passing false keeps local values, so the prefab's position becomes relative to this
			// loader.
			obj2.transform.SetParent( this.transform, false );
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
