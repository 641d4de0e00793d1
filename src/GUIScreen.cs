/*
 * Base class for a HUD screen drawn by either the orthographic or the perspective camera held by
 * GUIController. Awake moves the whole hierarchy onto the matching HUD layer, positions the listed
 * buttons and caches the screen's world width and height. Start wires up and repositions every
 * Positionable descendant and, for a start screen, makes it current. Transitions only toggle the
 * GameObject, and button callbacks arrive through the ActionAcceptor methods, where the base
 * handles BACK and EXIT.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIScreen : MonoBehaviour, ActionAcceptor {
	protected float transitionLast;
	protected bool transitionStarted;

	public float transitionInTime = 0.5f;
	public float transitionOutTime = 0.5f;
	public bool orthographic = false;
	public Button[] buttons;

	public bool startScreen = false;
	[NonSerialized]
	public GUIScreen lastScreen;

	private float screenWidth;

	public float ScreenWidth {
		get {
			return screenWidth;
		}
	}

	private float screenHeight;

	public float ScreenHeight {
		get {
			return screenHeight;
		}
	}

	/// <summary>
	/// Depth from the camera to this screen along world z, so ScreenToWorldPoint places the corners
	/// on the screen's own plane.
	/// </summary>
	public float z {
		get {
			return transform.position.z - cam.transform.position.z;
		}
	}

	public Vector3 topLeftWorld {
		get {
			// Screen coordinates start at the bottom left, so the top-left corner is (0,
			// Screen.height).
			return cam.ScreenToWorldPoint(new Vector3(0, Screen.height, z));
		}
	}

	public Vector3 bottomRightWorld {
		get {
			return cam.ScreenToWorldPoint(new Vector3(Screen.width, 0, z));
		}
	}

	/// <summary>
	/// for getting the world position of the center of the screen
	/// </summary>
	public Vector3 centerScreenWorld {
		get {
			return new Vector3(
				(topLeftWorld.x + bottomRightWorld.x) / 2,
				(topLeftWorld.y + bottomRightWorld.y) / 2,
			z);
		}
	}

	/// <summary>
	/// Requires GUIController.me, which GUIController assigns in its Awake.
	/// </summary>
	public Camera cam {
		get {
			if (orthographic) {
				return GUIController.me.orthoCam;
			}
			return GUIController.me.perspCam;
		}
	}

	public int layerNum {
		get {
			if (orthographic) {
				return LayerNames.ORTHO_HUD_LAYER_NUM;
			}
			return LayerNames.PERSP_HUD_LAYER_NUM;
		}
	}

	public int LayerMask {
		get {
			if (orthographic) {
				return LayerNames.ORTHO_HUD_LAYER_MASK;
			}
			return LayerNames.PERSP_HUD_LAYER_MASK;
		}
	}

	#region Startup

	public virtual void Awake() {
		// Set the camera for all child objects. Must be done manually since the camera may change
		if (orthographic) {
			Utility.SetLayerRecursively(gameObject, LayerNames.ORTHO_HUD_LAYER_NUM);
		} else {
			Utility.SetLayerRecursively(gameObject, LayerNames.PERSP_HUD_LAYER_NUM);
		}
		// Position all the child objects
		foreach (Button b in buttons) {
			if (b == null) {
				Debug.LogError("Null button! Check the buttons list on this GUIScreen.", this);
			} else {
				b.Position(cam);
				b.acceptor = this;
			}
		}
		// Width and height are measured once here and are not recomputed later.
		screenWidth = bottomRightWorld.x - topLeftWorld.x;
		screenHeight = topLeftWorld.y - bottomRightWorld.y;
	}

	public virtual void Start() {
		// Position all game objects, transform data takes some time to update after Awake
		SetupChildren(transform);

		PositionElements();

		if (startScreen) {
			GUIController.SwitchScreen(this);
		}
	}

	/// <summary>
	/// Walks all descendants, not only direct children; only Buttons that also carry a Positionable
	/// get this screen as acceptor and a manual Awake.
	/// </summary>
	private void SetupChildren(Transform trans) {
		foreach (Transform child in trans) {
			var positionable = child.GetComponent<Positionable>();
			if (positionable) {
				var button = child.GetComponent<Button>();
				if (button) {
					button.acceptor = this;
					button.Awake();
				}
			}
			SetupChildren(child);
		}
	}

	public void PositionElements() {
		PosEl(transform);
	}

	/// <summary>
	/// Recursive, so a Positionable's children are positioned after it and start from its new
	/// place.
	/// </summary>
	private void PosEl(Transform trans) {
		foreach (Transform child in trans) {
			var positionable = child.GetComponent<Positionable>();
			if (positionable) {
				positionable.Position(cam);
			}
			PosEl(child);
		}
	}

	#endregion

	#region Screen Transition Stuff

	public virtual IEnumerator TransitionIn() {
		gameObject.SetActive(true);
		PositionElements();
		yield return null;
	}

	public virtual IEnumerator TransitionOut() {
		gameObject.SetActive(false);
		yield return null;
	}

	#endregion

	#region Utilities

	public void AddHudObject(GameObject GO) {
		GO.transform.parent = transform;
	}

	/// <summary>
	/// topPercent 0 is the top edge and 1 the bottom; with corners at x -10 and 10, leftPercent
	/// 0.25 gives x -5. z is left at 0.
	/// </summary>
	public Vector3 PercentPosition(float topPercent, float leftPercent) {
		return new Vector3() {
			x = Mathf.Lerp(topLeftWorld.x, bottomRightWorld.x, leftPercent),
			y = Mathf.Lerp(topLeftWorld.y, bottomRightWorld.y, topPercent),
		};
	}

	public Vector3 GetButtonBottom(Button b) {
		if (b == null) {
			Debug.Log("no button given!");
			return Vector3.zero;
		}
		Transform t = b.transform;
		if (t == null) {
			Debug.Log("no button transform...");
			return Vector3.zero;
		}
		// Bottom centre of the button collider's bounds, so the button needs a collider.
		return new Vector3(t.collider.bounds.center.x, t.collider.bounds.center.y - t.collider.bounds.extents.y, t.collider.bounds.center.z);
	}

	#endregion

	#region Virtuals

	public virtual void DoButtonDown(Button button, int buttonNum = 0, bool isTouch = false) {

	}

	public virtual void DoButtonUp(Button button, int buttonNum = 0, bool isTouch = false) {
		switch (button.buttonName) {
			// BACK returns to the previous screen in history; EXIT only restores normal time
			// scale.
			case ButtonName.BACK:
				GUIController.SwitchScreen();
				break;
			case ButtonName.EXIT:
				Time.timeScale = 1;
				break;
			default:
				break;
		}
	}

	public virtual void DoTouchMove(Button button, int buttonNum = 0, bool isTouch = false) {

	}

	#endregion


	protected float heldThreshhold;
	public bool clickDown;
	public bool wasHolding;

	protected Ray ray;
	protected float timeDowned;
	protected RaycastHit hit;
	protected Button hitButton;
}
