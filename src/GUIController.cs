/*
 * Routes mouse and touch input to HUD buttons and manages which GUIScreen is shown. Each frame
 * Update turns touches into DOWN, ON or UP states keyed by finger id. When there are no touches,
 * it does the same for the first five mouse buttons. ProcessTouches raycasts on DOWN and ON to
 * collect the buttons under that pointer into touchedButtons, sends them down, move and up
 * callbacks, and empties the set on UP. SwitchScreen swaps screens by starting transition
 * coroutines and records the screen it leaves on a static back stack. Awake and Start also run
 * lifecycle methods of inactive child screens and build scaled corner planes for every nine-tile
 * set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texture set for a panel tiled as a 3x3 grid; InitNineTiles reads indices up to 8, so tiles needs
/// at least nine entries.
/// </summary>
[Serializable]
public class NineTileSet
{
	public string name;
	public GameObject ULPivotPlane;
	public Texture2D[] tiles;
	/// <summary>
	/// Do not use by hand!
	/// Will be populated by GUIController on Init
	/// </summary>
	public Dictionary<int, Vector3> cornerSizes = new Dictionary<int, Vector3>();
}

public class GUIController : MonoBehaviour {

	#region Variables

	public GUIScreen currentScreen;
	private List<GUIScreen> screens = new List<GUIScreen>();
	/// <summary>
	/// Screens left with history enabled; it is static, and the parameterless SwitchScreen pops it
	/// to go back.
	/// </summary>
	private static Stack<GUIScreen> backStack = new Stack<GUIScreen>();

	public static GUIController me;

	public NineTileSet[] allNineTileSets;

	private Transform nineTileParent;
	private Ray ray;
	/// <summary>
	/// While true ProcessTouches ignores all input, so any buttons already held stay in
	/// touchedButtons until a later release is processed.
	/// </summary>
	public static bool disabled;

	public Camera perspCam;
	public Camera orthoCam;
	public Camera VRLeftEye;
	public Camera VRRightEye;
	/// <summary>
	/// World units per texture pixel for corner planes: a 50x50 pixel tile becomes a 2x2 plane.
	/// </summary>
	public static float scale = 0.04f;
	/// <summary>
	/// Indices of the four corner cells of a 3x3 tile grid.
	/// </summary>
	public static int[] corners = {0, 2, 6, 8};

	public bool switching;

	public static string focusedElement = null;

	public TextMesh wrapTestText;

	private IntVector2 lastResolution = new IntVector2();

	public enum TouchState {
		NONE, DOWN, ON, UP
	}
	/// <summary>
	/// Buttons currently held by each pointer id (a finger id or a mouse button number), filled by
	/// the raycast searches and emptied on release.
	/// </summary>
	private Dictionary<int, HashSet<Button>> touchedButtons = new Dictionary<int, HashSet<Button>>();

	#endregion

	#region Startup

	void Awake() {
		me = this;

		// Cameras left unassigned in the inspector are looked up among the children by name; the
		// first match of each name wins.
		var cams = GetComponentsInChildren<Camera>();
		foreach (Camera cam in cams) {
			if (!perspCam && cam.name == "PerspCam") {
				perspCam = cam;
			}
			else if (!orthoCam && cam.name == "OrthoCam") {
				orthoCam = cam;
			}
		}

		// Unity does not run Awake on inactive objects, so inactive child screens are initialised
		// here by hand.
		foreach (Transform child in transform) {
			if (!child.gameObject.activeSelf) {
				var GS = child.GetComponent<GUIScreen>();
				if (GS) {
					GS.Awake();
				}
			}
		}
	}

	// Use this for initialization
	void Start() {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// Corner planes are built first so each set's cornerSizes is filled before the inactive
		// screens' Start runs below.
		InitNineTiles();

		foreach (Transform child in transform) {
			GUIScreen GS = child.GetComponent<GUIScreen>();
			if (GS) {
				screens.Add(GS);
				// Only inactive screens get Start called here; active ones receive it from Unity.
				if (!child.gameObject.activeSelf) {
					GS.Start();
				}
			}
		}
	}

	public void InitNineTiles() {
		// Any earlier parent with this name is destroyed first, so calling this again replaces the
		// planes instead of adding duplicates.
		GameObject oldParent = GameObject.Find("9Tile parts");
		if (oldParent) {
			Utility.OmniDestroy(oldParent);
		}
		nineTileParent = new GameObject("9Tile parts").transform;
		nineTileParent.parent = transform;
		foreach (int corner in corners) {
			foreach (NineTileSet set in allNineTileSets) {
				var tile = Instantiate(set.ULPivotPlane) as GameObject;
				tile.name = set.name + " corner " + corner;
				// The planes stay hidden; they exist only to record each corner's world size.
				tile.renderer.enabled = false;
				// Scale is pixel size times scale, e.g. a 25 by 50 pixel corner gives a 1 by 2
				// plane, and that scale is stored per corner index.
				tile.transform.localScale = new Vector3(set.tiles[corner].width * scale, set.tiles[corner].height * scale, 1);
				set.cornerSizes[corner] = tile.transform.localScale;
				tile.transform.parent = nineTileParent;
			}
		}
	}

	#endregion

	#region Updates

	public virtual void Update() {
		if (Input.touchCount > 0) {
			foreach (Touch touch in Input.touches) {
				ProcessTouches(touch.fingerId, touch.position, TouchToTouchState(touch), true);
			}
		} else {
			// Mouse buttons 0 to 4 share the one pointer position; a button in the NONE state does
			// nothing in ProcessTouches.
			for (int i = 0; i < 5; i++) {
				ProcessTouches(i, Input.mousePosition, CurrentMouseState(i), false);
			}
		}
	}

	private void RepositionAll() {
		foreach (var screen in screens) {
			screen.PositionElements();
		}
	}

	public static void RepositionAllPositionables() {
		if (me) {
			me.RepositionAll();
		}
	}

	private TouchState CurrentMouseState(int button) {
		if (Input.GetMouseButtonDown(button)) {
			return TouchState.DOWN;
		} else if (Input.GetMouseButton(button)) {
			return TouchState.ON;
		} else if (Input.GetMouseButtonUp(button)) {
			return TouchState.UP;
		} else {
			return TouchState.NONE;
		}
	}

	/// <summary>
	/// Moved and Stationary both count as held, and Canceled is treated like a release so buttons
	/// do not stay pressed.
	/// </summary>
	public TouchState TouchToTouchState(Touch touch) {
		switch (touch.phase) {
			case TouchPhase.Began:
				return TouchState.DOWN;
			case TouchPhase.Moved:
				return TouchState.ON;
			case TouchPhase.Stationary:
				return TouchState.ON;
			case TouchPhase.Ended:
				return TouchState.UP;
			case TouchPhase.Canceled:
				return TouchState.UP;
			default:
				return TouchState.NONE;
		}
	}

	public void ProcessTouches(int id, Vector3 position, TouchState state, bool isTouch) {
		if (!disabled) {
			switch (state) {
				case TouchState.DOWN:
					// Raycasting again on ON lets a pointer pick up further buttons it slides
					// onto; buttons already in the set stay until release.
					SearchForVRButtons(id, position);
					if (touchedButtons.ContainsKey(id)) {
						foreach (var button in touchedButtons[id]) {
							button.OnButtonDown(id, isTouch);
						}
					}
					break;
				case TouchState.ON:
					SearchForVRButtons(id, position);
					if (touchedButtons.ContainsKey(id)) {
						foreach (var button in touchedButtons[id]) {
							button.OnButtonMove(position, id, isTouch);
						}
					}
					break;
				case TouchState.UP:
					if (touchedButtons.ContainsKey(id)) {
						// The set is copied because buttons are removed from it during the loop.
						// UP does no raycast, so only buttons gathered on DOWN or ON get
						// OnButtonUp.
						var htb = new HashSet<Button>(touchedButtons[id]);
						foreach (var button in htb) {
							button.clickPosition = position;
							button.OnButtonUp(id, isTouch);
							button.clickDown = false;
							touchedButtons[id].Remove(button);
						}
					}
					break;
			}
		}
	}

	#endregion

	#region Touch Things

	/// <summary>
	/// Raycasts through both HUD cameras, merges the hits, sorts them nearest first by distance to
	/// the camera that produced each, and records buttons for this pointer until a GUIBlocker
	/// collider or a button without passThrough ends the walk.
	/// </summary>
	private void SearchForButtons(int id, Vector3 position) {
		var orthoRay = orthoCam.ScreenPointToRay(position);
		Debug.DrawRay(orthoRay.origin, orthoRay.direction * orthoCam.farClipPlane);
		var orthoHits = Physics.RaycastAll(orthoRay, orthoCam.farClipPlane, LayerNames.ORTHO_HUD_LAYER_MASK);
		var perspRay = perspCam.ScreenPointToRay(position);
		Debug.DrawRay(perspRay.origin, perspRay.direction * perspCam.farClipPlane);
		var perspHits = Physics.RaycastAll(perspRay, perspCam.farClipPlane, LayerNames.PERSP_HUD_LAYER_MASK);
		var hits = new RaycastHit[orthoHits.Length + perspHits.Length];
		Array.Copy(orthoHits, hits, orthoHits.Length);
		Array.Copy(perspHits, 0, hits, orthoHits.Length, perspHits.Length);

		float[] distances = new float[hits.Length];
		for (int i = 0; i < hits.Length; i++) {
			if (i < orthoHits.Length) {
				distances[i] = (hits[i].point - orthoCam.transform.position).magnitude;
			} else {
				distances[i] = (hits[i].point - perspCam.transform.position).magnitude;
			}
		}
		// Sorts hits in step with distances, which serve as the sort keys.
		Array.Sort(distances, hits);

		foreach (RaycastHit hit in hits) {
			if (hit.collider.tag == "GUIBlocker") {
				break;
			}
			Button button = hit.collider.gameObject.GetComponent<Button>();
			// Colliders without a Button are skipped rather than blocking.
			if (button == null) {
				continue;
			}
			if (!touchedButtons.ContainsKey(id)) {
				touchedButtons[id] = new HashSet<Button>();
			}
			if (button) {
				touchedButtons[id].Add(button);
				button.clickPosition = position;
			}
			if (!button.passThrough) {
				break;
			}
		}
	}

	/// <summary>
	///  cast a ray out and see if a button is hit
	/// </summary>
	private void SearchForVRButtons(int id, Vector3 position) {
		RaycastHit[] hits;
		RaycastHit[] leftEyeHits = new RaycastHit[0];
		RaycastHit[] rightEyeHits = new RaycastHit[0];
		// A pointer left of the screen middle casts through the left eye, otherwise the right; on
		// a 1920 wide screen x = 800 uses the left eye. currentScreen must be set, since its
		// LayerMask picks the HUD layer to hit.
		if (position.x < Screen.width / 2) {
			if (currentScreen.LayerMask == LayerNames.PERSP_HUD_LAYER_MASK) {
				Ray eyeRay = VRLeftEye.ScreenPointToRay(position);
				Debug.DrawRay(eyeRay.origin, eyeRay.direction * VRLeftEye.farClipPlane, Color.white, 3);
				leftEyeHits = Physics.RaycastAll(eyeRay, VRLeftEye.farClipPlane, LayerNames.PERSP_HUD_LAYER_MASK);
			} else {
				Ray eyeRay = VRLeftEye.ScreenPointToRay(position);
				Debug.DrawRay(eyeRay.origin, eyeRay.direction * VRLeftEye.farClipPlane, Color.white, 3);
				leftEyeHits = Physics.RaycastAll(eyeRay, VRLeftEye.farClipPlane, LayerNames.ORTHO_HUD_LAYER_MASK);
			}
		} else {
			if (currentScreen.LayerMask == LayerNames.PERSP_HUD_LAYER_MASK) {
				Ray eyeRay = VRRightEye.ScreenPointToRay(position);
				Debug.DrawRay(eyeRay.origin, eyeRay.direction * VRRightEye.farClipPlane, Color.white, 3);
				rightEyeHits = Physics.RaycastAll(eyeRay, VRRightEye.farClipPlane, LayerNames.PERSP_HUD_LAYER_MASK);
			} else {
				Ray eyeRay = VRRightEye.ScreenPointToRay(position);
				Debug.DrawRay(eyeRay.origin, eyeRay.direction * VRRightEye.farClipPlane, Color.white, 3);
				rightEyeHits = Physics.RaycastAll(eyeRay, VRRightEye.farClipPlane, LayerNames.ORTHO_HUD_LAYER_MASK);
			}
		}
		// Only one eye ever casts, so hits is whichever array was filled and the distance loop
		// below measures from that eye.
		hits = (leftEyeHits.Length > 0) ? leftEyeHits : rightEyeHits;

		float[] distances = new float[hits.Length];
		for (int i = 0; i < hits.Length; i++) {
			if (i < leftEyeHits.Length) {
				distances[i] = (hits[i].point - VRLeftEye.transform.position).magnitude;
			} else {
				distances[i] = (hits[i].point - VRRightEye.transform.position).magnitude;
			}
		}
		Array.Sort(distances, hits);
		// Unlike SearchForButtons, passThrough is not checked, so every button before a GUIBlocker
		// is collected; an entry for the id is created even when a hit has no Button.
		foreach (RaycastHit hit in hits) {
			if (hit.collider.tag == "GUIBlocker") {
				break;
			}
			Button button = hit.collider.gameObject.GetComponent<Button>();
			if (!touchedButtons.ContainsKey(id)) {
				touchedButtons[id] = new HashSet<Button>();
			}
			if (button) {
				touchedButtons[id].Add(button);
				button.clickPosition = position;
			}
		}
	}

	#endregion

	#region Utility

	/// <summary>
	/// Returns early when the target is already current or null. Unity runs a coroutine up to its
	/// first yield inside StartCoroutine, so the old screen is deactivated and the new one
	/// activated and positioned before this returns.
	/// </summary>
	public static void SwitchScreen(GUIScreen screenToSwichTo, bool useHistory = true) {
		if (me.currentScreen == screenToSwichTo) {
			return;
		}
		if (!screenToSwichTo) {
			return;
		}
		me.switching = true;
		if (me.currentScreen) {
			if (useHistory) {
				// With useHistory false, as when going back, the screen being left is not pushed,
				// so back navigation does not bounce between two screens.
				backStack.Push(me.currentScreen);
			}
			me.StartCoroutine(me.currentScreen.TransitionOut());
		}
		me.StartCoroutine(screenToSwichTo.TransitionIn());
		me.currentScreen = screenToSwichTo;
		me.switching = false;
	}

	/// <summary>
	/// Goes back one screen; with an empty history the current screen stays.
	/// </summary>
	public static void SwitchScreen() {
		if (backStack.Count == 0) {
			return;
		}
		SwitchScreen(backStack.Pop(), false);
	}

	/// <summary>
	///    	Chops an fp number string of decimal places.
	///     If decimalPlaces = 0, shows no decimal
	/// </summary>
	public static string DecimalChop(string str, int decimalPlaces) {
		// With zero places everything from the point on is dropped, e.g. "3.9" becomes "3".
		if (decimalPlaces == 0) {
			if (str.IndexOf(".") != -1) {
				return str.Substring(0, str.IndexOf("."));
			}
		} else if (str.IndexOf(".") != -1 && str.Length >= str.IndexOf(".") + decimalPlaces + 1) {
			return str.Substring(0, str.IndexOf(".") + decimalPlaces + 1);
		}
		return str;
	}

	public static string DecimalChop(string str) {
		return DecimalChop(str, 2);
	}

	public static string DecimalChop(float f) {
		return DecimalChop(f.ToString(), 2);
	}

	#endregion
}
