/*
 * Builds the game's scene in code, then steps the engine loop under scripted input, one typed line
 * at a time. Build resets the engine and creates the objects the game needs: a camera, a
 * controller object carrying the game's controllers and assets, a GUI with four cameras, a play
 * screen with two text labels, and a player cube. Each object is built inactive and switched on
 * only after its components and fields are set. Run parses a line and holds its keys, mouse button
 * and touches through Input's driver setters for the given frames. It then releases them and
 * returns Show's one-line summary, read from the GameController.me and TimeRecordController.me
 * singletons.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Does the engine's part: builds in code the scene the game needs, then runs frames with input
/// held, as typed lines of `frames [key ...] [mouse X Y] [touch X Y]`.
/// </summary>
public class GameScene {
	/// <summary>
	/// Build fills every one of these; Show reads player and gamePlayScreen.
	/// </summary>
	public Camera camera;
	public GameController gameController;
	public Player player;
	public TimeRecordController timeRecordController;
	public SceneController sceneController;
	public GUIController guiController;
	public GamePlayScreen gamePlayScreen;

	/// <summary>
	/// Parsing and printing with the invariant culture keeps a dot as the decimal mark whatever the
	/// machine's locale, so `mouse 1.5 2` reads the same everywhere.
	/// </summary>
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	public static GameScene Build() {
		EngineLoop.Reset();
		var s = new GameScene();

		s.camera = new GameObject("Main Camera").AddComponent<Camera>();
		// The MainCamera tag is what Camera.main looks up; orthographic size 5 shows 5 world units
		// above and below the camera's centre.
		s.camera.gameObject.tag = "MainCamera";
		s.camera.orthographic = true;
		s.camera.orthographicSize = 5;

		// Start runs in the order components are added: Player.Start uses GameController's SeaPop.
		var go = Inactive("GameController", null);
		s.gameController = go.AddComponent<GameController>();
		s.gameController.seaHeight = new AnimationCurve(new Keyframe(0, .3f), new Keyframe(1, 1.2f));
		s.gameController.waveFrequency = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 2));
		// Keys (0,0) and (10000,10000) with slope 1 at both ends make a straight line, so Evaluate
		// gives its input back, e.g. 2.5 gives 2.5, anywhere from 0 to 10000.
		s.gameController.waveAnimation = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(10000, 10000, 1, 1));
		s.gameController.waveAnimationStep = .01f;
		s.gameController.startTrashOffset = 2;
		s.timeRecordController = go.AddComponent<TimeRecordController>();
		s.timeRecordController.go = true;
		s.sceneController = go.AddComponent<SceneController>();
		go.AddComponent<SceneCreator>();
		var assets = go.AddComponent<AssetHandler>();
		// The placeholder spheres sit at y = -1000, far outside the 5 units either side that the
		// camera shows.
		assets.polutants = new GameObject[] { Placeholder("Bottle") };
		assets.wildlifeObjects = new GameObject[] { Placeholder("Seal") };
		// Switching on only now lets every component above have its fields set first, as Unity
		// defers Awake on an inactive object until it is activated.
		go.SetActive(true);

		var gui = Inactive("GUI", null);
		s.guiController = gui.AddComponent<GUIController>();
		s.guiController.perspCam = Cam("PerspCam", gui.transform, false);
		s.guiController.orthoCam = Cam("OrthoCam", gui.transform, true);
		s.guiController.VRLeftEye = Cam("VRLeftEye", gui.transform, false);
		s.guiController.VRRightEye = Cam("VRRightEye", gui.transform, false);
		gui.SetActive(true);

		// Made once the GUI is awake: GUIScreen.Awake reads GUIController.me's camera.
		var screen = Inactive("GamePlayScreen", gui.transform);
		screen.transform.localPosition = new Vector3(0, 0, 10);
		s.gamePlayScreen = screen.AddComponent<GamePlayScreen>();
		s.gamePlayScreen.startScreen = true;
		s.gamePlayScreen.TrashPicked = Label("TrashPicked", screen.transform, "Trash Picked Up:0");
		s.gamePlayScreen.TrashEaten = Label("TrashEaten", screen.transform, "Trash Eaten:0");
		screen.SetActive(true);

		// The cube is made inactive before Player and SceneObject are added, so saveType is
		// already "player" when both wake.
		var p = GameObject.CreatePrimitive(PrimitiveType.Cube);
		p.name = "Player";
		p.SetActive(false);
		s.player = p.AddComponent<Player>();
		p.AddComponent<SceneObject>().saveType = "player";
		p.SetActive(true);
		return s;
	}

	static GameObject Inactive(string name, Transform parent) {
		var go = new GameObject(name);
		go.SetActive(false);
		// Assigning a parent keeps the world position, so the local position is zeroed afterwards
		// to put the child at the parent's origin.
		if (parent != null) {
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
		}
		return go;
	}

	static GameObject Placeholder(string name) {
		var go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		go.name = name;
		go.transform.position = new Vector3(0, -1000, 0);
		return go;
	}

	static Camera Cam(string name, Transform parent, bool orthographic) {
		var cam = Inactive(name, parent).AddComponent<Camera>();
		cam.orthographic = orthographic;
		cam.gameObject.SetActive(true);
		return cam;
	}

	static TextMesh Label(string name, Transform parent, string text) {
		var label = new GameObject(name).AddComponent<TextMesh>();
		label.transform.parent = parent;
		label.transform.localPosition = Vector3.zero;
		label.text = text;
		return label;
	}

	/// <summary>
	/// Holds the line's input for its frames, releases it, and tells what the screen shows.
	/// </summary>
	public string Run(string line) {
		// Needs at least one word: a blank or all-space line leaves words empty and words[0]
		// throws, which is why Program skips blank lines.
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		int frames;
		// Anything but a whole number of 1 or more, such as 0, -3 or 1.5, returns the message and
		// runs no frame.
		if (!int.TryParse(words[0], NumberStyles.Integer, Inv, out frames) || frames < 1) {
			return "not a frame count: " + words[0];
		}
		var keys = new List<KeyCode>();
		var touches = new List<Vector2>();
		bool mouse = false;
		var mousePosition = Vector3.zero;
		for (int i = 1; i < words.Length; i++) {
			float x, y;
			KeyCode key;
			// mouse and touch take the next two words only when both exist and parse; otherwise
			// the word falls through to the key test, so `10 mouse 3` answers "not a key name:
			// mouse".
			if ((words[i] == "mouse" || words[i] == "touch") && i + 2 < words.Length
				&& float.TryParse(words[i + 1], NumberStyles.Float, Inv, out x)
				&& float.TryParse(words[i + 2], NumberStyles.Float, Inv, out y)) {
				if (words[i] == "mouse") {
					mouse = true;
					mousePosition = new Vector3(x, y, 0);
				} else {
					touches.Add(new Vector2(x, y));
				}
				i += 2;
			} else if (Enum.TryParse(words[i], true, out key) && Enum.IsDefined(typeof(KeyCode), key)) {
				keys.Add(key);
			} else {
				// Input is applied only after the whole line parses, so a bad word leaves the held
				// input and the engine untouched.
				return "not a key name: " + words[i] + " (line skipped)";
			}
		}

		// Held unchanged through all of the line's frames, so only the first of them can see a key
		// or the button newly go down.
		foreach (var key in keys) {
			Input.SetKey(key, true);
		}
		if (mouse) {
			Input.mousePosition = mousePosition;
			Input.SetMouseButton(0, true);
		}
		// Set even when the list is empty, so fingers from the previous line are let go.
		Input.SetTouches(touches.ToArray());
		for (int i = 0; i < frames; i++) {
			EngineLoop.RunFrame();
		}
		foreach (var key in keys) {
			Input.SetKey(key, false);
		}
		// The release is seen by the next line's first frame, which finds the button going up and
		// any fingers Ended; mousePosition keeps its last value.
		Input.SetMouseButton(0, false);
		Input.SetTouches();
		return Show();
	}

	// Game time, the player's place on the sea (0 left, 1 right), trash on the water, wildlife,
	// and the two labels.
	public string Show() {
		// Only active trash counts as on the water; wildlife is counted with FindObjectsOfType,
		// which skips inactive objects, and the labels are printed as they read.
		int onWater = 0;
		foreach (var trash in GameController.me.createdTrash) {
			if (trash.gameObject.activeSelf) {
				onWater++;
			}
		}
		return string.Format(Inv, "time {0:0.00} | player {1:0.00} | trash {2} | wildlife {3} | {4} | {5}",
			TimeRecordController.me.globalTime, GameController.me.SeaPop.objectPlacement[player.seaPopIndex],
			onWater, UnityEngine.Object.FindObjectsOfType<WildLife>().Length,
			gamePlayScreen.TrashPicked.text, gamePlayScreen.TrashEaten.text);
	}
}
