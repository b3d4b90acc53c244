using UnityEngine;

/// <summary>
/// Rotates the grid about rotateAroundTransform by tilt; A and D simulate a tilt for testing.
/// </summary>
public class GridController : MonoBehaviour {
    public float minimumAcceleration;
    public Transform rotateAroundTransform;
    public float maxRotationAngle = 170f;
    public float minRotationAngle = -170f;
    public float rotationSpeed = 20f;

    // Use this for initialization
    void Start () {
        
    }
    
    // Update is called once per frame
    void Update () {
        // Only the size of the sideways tilt sets speed; the sign sets direction.
        float acceleration = Mathf.Abs(Input.acceleration.x);
        // eulerAngles.z is 0 to 360: read it as -180 to 180 against the ±170 limits.
        float rotationAngle = transform.eulerAngles.z;
        if (rotationAngle > 180f) rotationAngle -= 360f;

        if( Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown (KeyCode.D)) {
            // A key press forces a 0.5 tilt and skips the angle limit for that frame.
            acceleration = 0.5f;
            rotationAngle = 0.0f;
        }
        // Only the limit in the direction of the tilt stops it, so the grid can turn back.
        if((Input.acceleration.x > 0 ? rotationAngle < maxRotationAngle : rotationAngle > minRotationAngle) && acceleration > minimumAcceleration){
            int sign = Input.acceleration.x > 0 ? 1 : -1;
            if(Input.GetKeyDown(KeyCode.A)){
                sign = 1;
            }else if(Input.GetKeyDown(KeyCode.D)){
                sign = -1;
            }
            transform.RotateAround(rotateAroundTransform.position,new Vector3(0,0,sign),rotationSpeed*acceleration*Time.deltaTime);
        }
    }
}
