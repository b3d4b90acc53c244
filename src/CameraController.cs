using UnityEngine;

/// <summary>
/// Follows myPlay with a fixed offset of 5 units along z.
/// </summary>
public class CameraController : MonoBehaviour {
  public Transform myPlay;
  private Vector3 myPos;

  // Use this for initialization
  void Start () {
    myPos = new Vector3(0,0,5);
  }

  // Update is called once per frame
  void Update () {
    transform.position = myPlay.position + myPos;
  }
}
