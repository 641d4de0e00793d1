/*
 * Places an object against a screen edge or the centre for a given camera, keeping its depth.
 */
using UnityEngine;

public class Positionable : MonoBehaviour {

	/// <summary>
	/// Do we reposition this object at all? Useful for disabling buttons and maintaining the same scale
	/// </summary>
	public bool doPosition;

	public POSITION_X positionX;
	public POSITION_Y positionY;
	public float offsetX = 0;
	public float offsetY = 0;

	public Camera lastCam;

	/// <summary>
	/// Positions this object within the parent screen
	/// </summary>
	public void Position(Camera cam) {
		lastCam = cam;
		if (doPosition) {
			float dX = 0;
			float dY = 0;
			// The sign moves the bounds centre inward by half its size: LEFT uses +1 so the left
			// edge meets the screen edge, CENTER 0, RIGHT -1.
			int moveXWithSign = 1;
			int moveYWithSign = 1;
			switch (positionX) {
				case POSITION_X.LEFT:
					dX = 0;
					moveXWithSign = 1;
					break;
				case POSITION_X.CENTER:
					dX = Screen.width / 2;
					moveXWithSign = 0;
					break;
				case POSITION_X.RIGHT:
					dX = Screen.width;
					moveXWithSign = -1;
					break;
			}
			switch (positionY) {
				case POSITION_Y.BOTTOM:
					dY = 0;
					moveYWithSign = 1;
					break;
				case POSITION_Y.CENTER:
					dY = Screen.height / 2;
					moveYWithSign = 0;
					break;
				case POSITION_Y.TOP:
					dY = Screen.height;
					moveYWithSign = -1;
					break;
			}
			bool wasInactive = false;
			// Inactive objects are switched on briefly so their bounds can be measured, then
			// switched back off.
			if (!gameObject.activeSelf) {
				wasInactive = true;
				gameObject.SetActive(true);
			}
			var meta = Utility.MetaBounds(transform);
			if (wasInactive) {
				gameObject.SetActive(false);
			}
			// Subtracting meta.center keeps the pivot's offset from its bounds. Example: screen
			// left edge at world x -8, extents.x 1, offsetX 0.5 puts the bounds centre at -6.5.
			Vector3 worldPos = cam.ScreenToWorldPoint(new Vector3(dX, dY, transform.position.z - cam.transform.position.z)) + transform.position - meta.center
							 + cam.transform.right.normalized * (meta.extents.x * moveXWithSign + offsetX)
							 + cam.transform.up.normalized * (meta.extents.y * moveYWithSign + offsetY);
			worldPos.z = transform.position.z;
			transform.position = worldPos;
		}
	}

}
