using UnityEngine;

public class BlockerOriginalScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


    /// <summary>
    /// Called at the end of an animation to put the blocker back to zero rotation.
    /// </summary>
    public void AnimationDone()
    {
		gameObject.transform.eulerAngles = new Vector3(0,0,0);
    }

}
