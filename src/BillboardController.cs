/*
 * Each frame turns this object toward the main camera and places it 0.3 units from the player
 * object along the line to the camera.
 */
using System;
using UnityEngine;

public class BillboardController : MonoBehaviour
{
	
	public GameObject playerObject = null;

	public BillboardController() {

	}

	public void Update() {
        this.transform.LookAt(Camera.main.transform.position, -Vector3.up);

		Vector3 p1 = playerObject.transform.position;


		Vector3 p2 = Camera.main.transform.position - p1;

		p2.Normalize();

		p2 *= 0.3f;

		p1 = p1 + p2;

		transform.position = p1;

	}
	
}
