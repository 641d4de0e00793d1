/*
 * Puts the player on the sea curve and, each physics step, shifts its placement by speed toward
 * the pointer's side or the pressed direction key.
 */
using UnityEngine;

public class Player : MonoBehaviour {
	public static Player me;
	public static Player me2;

	public float speed = .01f;
	public float movementDirection;
	public int seaPopIndex = 0;

	void Awake() {
		if (me == null) {
			me = this;
		} else {
			me2 = this;

		}
	}

	// Use this for initialization
	void Start() {
		// Needs SeaPop, which GameController.Start creates; the player's slot is the last index
		// after AddObject.
		GameController.me.SeaPop.AddObject(transform);
		seaPopIndex = GameController.me.SeaPop.placedObjects.Count - 1;
		GameController.me.SeaPop.orientationOffsets[seaPopIndex] = transform.localEulerAngles;
	}

	void FixedUpdate() {
		movementDirection = 0;
		//full player touch controls
		if (Input.GetMouseButton(0)) {
			var pos = Input.mousePosition;
			if (pos.x > Camera.main.WorldToScreenPoint(this.transform.position).x) {
				movementDirection = speed;
			} else {
				movementDirection = speed * -1;
			}
		}

		// Keys override the mouse, and D or right wins over A or left when both are held.
		if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow)) {
			movementDirection = speed * -1;
		}
		if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow)) {
			movementDirection = speed;
		}
		GameController.me.SeaPop.objectPlacement[seaPopIndex] += movementDirection;
	}
}
