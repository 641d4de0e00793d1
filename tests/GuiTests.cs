/*
 * Drives the menu system: a GUIController with four cameras, screens under it holding cube
 * elements, and presses sent through Input at a button's projected screen point. Objects are built
 * inactive and switched on only once wired, so components start after their fields are set. The
 * checks cover screen switching and the back button, the exit button, touch presses, edge and
 * centre anchoring, nine-tile corner sizing and DecimalChop.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GuiTests {
	static GUIController Gui() {
		EngineLoop.Reset();
		var gui = new GameObject("GUI");
		// In Unity a component added to an inactive object wakes only when the object is
		// activated, so the controller starts after the cameras are assigned.
		gui.SetActive(false);
		var c = gui.AddComponent<GUIController>();
		c.perspCam = Cam("PerspCam", gui, false);
		c.orthoCam = Cam("OrthoCam", gui, true);
		c.VRLeftEye = Cam("VRLeftEye", gui, false);
		c.VRRightEye = Cam("VRRightEye", gui, false);
		gui.SetActive(true);
		return c;
	}

	static Camera Cam(string name, GameObject parent, bool ortho) {
		var cam = new GameObject(name).AddComponent<Camera>();
		cam.transform.parent = parent.transform;
		cam.orthographic = ortho;
		return cam;
	}

	// Built inactive; activated once its elements are in, as a scene loads.
	static GUIScreen MakeScreen(GUIController c, bool start) {
		var go = new GameObject(start ? "Start" : "Second");
		go.SetActive(false);
		go.transform.parent = c.transform;
		// z 10 puts the screen ten units in front of the cameras, which sit at the controller's
		// origin.
		go.transform.localPosition = new Vector3(0, 0, 10);
		var s = go.AddComponent<GUIScreen>();
		s.startScreen = start;
		return s;
	}

	static T Element<T>(GUIScreen s, Vector3 local) where T : Positionable {
		// A cube primitive brings a renderer and a collider, which the bounds checks and clicks
		// need.
		var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
		go.transform.parent = s.transform;
		go.transform.localPosition = local;
		return go.AddComponent<T>();
	}

	static Button MakeButton(GUIScreen s, ButtonName name) {
		var b = Element<Button>(s, new Vector3(2, 1, 0));
		b.buttonName = name;
		return b;
	}

	/// <summary>
	/// Projects the button through the perspective camera; presses are aimed at this point.
	/// </summary>
	static Vector3 At(Button b) => GUIController.me.perspCam.WorldToScreenPoint(b.transform.position);

	static void Press(Vector3 pos, bool touch, bool release = true) {
		Input.mousePosition = pos;
		if (touch) Input.SetTouches(pos); else Input.SetMouseButton(0, true);
		// One frame with the pointer down; the release frame is what triggers the button, as
		// TouchPressReachesButton shows.
		EngineLoop.RunFrame();
		if (!release) return;
		Input.SetTouches();
		Input.SetMouseButton(0, false);
		EngineLoop.RunFrame();
	}

	static (GUIScreen, GUIScreen, Button) TwoScreens() {
		var c = Gui();
		var first = MakeScreen(c, true);
		first.gameObject.SetActive(true);
		var second = MakeScreen(c, false);
		var back = MakeButton(second, ButtonName.BACK);
		// One frame runs the start-up of both screens before any switch.
		EngineLoop.RunFrame();
		return (first, second, back);
	}

	[Fact]
	public void SwitchHidesAndBackButtonReturns() {
		var (first, second, back) = TwoScreens();
		Assert.Same(first, GUIController.me.currentScreen);
		Assert.True(first.gameObject.activeSelf);
		// Checked after a frame: only the target screen stays active.
		GUIController.SwitchScreen(second);
		EngineLoop.RunFrame();
		Assert.Same(second, GUIController.me.currentScreen);
		Assert.False(first.gameObject.activeSelf);
		Assert.True(second.gameObject.activeSelf);

		Press(At(back), false);
		Assert.Same(first, GUIController.me.currentScreen);
		Assert.True(first.gameObject.activeSelf);
		Assert.False(second.gameObject.activeSelf);

		GUIController.SwitchScreen(first);
		// Switching to the current screen, then to null, leaves the first screen current and
		// active.
		GUIController.SwitchScreen(null);
		Assert.Same(first, GUIController.me.currentScreen);
		Assert.True(first.gameObject.activeSelf);
	}

	[Fact]
	public void ExitButtonRestoresTimeScale() {
		var c = Gui();
		var s = MakeScreen(c, true);
		var exit = MakeButton(s, ButtonName.EXIT);
		Object.DestroyImmediate(exit.collider); // Button.Awake must add one back
		s.gameObject.SetActive(true);
		EngineLoop.RunFrame();
		// Time is frozen before exit is pressed.
		Time.timeScale = 0;
		Press(At(exit), false);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TouchPressReachesButton() {
		var (first, second, back) = TwoScreens();
		GUIController.SwitchScreen(second);
		EngineLoop.RunFrame();
		Press(At(back), true, false);
		// While held, the button only sets clickDown; the back switch happens on the release
		// frame, which also clears the flag.
		Assert.True(back.clickDown);
		Input.SetTouches();
		EngineLoop.RunFrame();
		Assert.Same(first, GUIController.me.currentScreen);
		Assert.False(back.clickDown);
	}

	[Fact]
	public void PositionableAnchorsToEdgesAndCenter() {
		var c = Gui();
		var s = MakeScreen(c, true);
		var corner = Element<Positionable>(s, Vector3.zero);
		// The corner is twice as wide as tall; anchoring aligns its bounds' right and top edges to
		// the screen's, shifted by the offsets: max x = right - 0.5, max y = top - 0.25.
		corner.transform.localScale = new Vector3(2, 1, 1);
		corner.doPosition = true;
		corner.positionX = POSITION_X.RIGHT;
		corner.positionY = POSITION_Y.TOP;
		corner.offsetX = -0.5f;
		corner.offsetY = -0.25f;
		// Starting off centre at (3, -2), it must end with its bounds centred on the screen.
		var mid = Element<Positionable>(s, new Vector3(3, -2, 0));
		mid.doPosition = true;
		mid.positionX = POSITION_X.CENTER;
		mid.positionY = POSITION_Y.CENTER;
		s.gameObject.SetActive(true);
		EngineLoop.RunFrame();

		var b = corner.GetComponent<Renderer>().bounds;
		Assert.Equal(s.bottomRightWorld.x - 0.5f, b.max.x, 3);
		Assert.Equal(s.topLeftWorld.y - 0.25f, b.max.y, 3);
		var m = mid.GetComponent<Renderer>().bounds.center;
		Assert.Equal(s.centerScreenWorld.x, m.x, 3);
		Assert.Equal(s.centerScreenWorld.y, m.y, 3);
	}

	[Fact]
	public void NineTileCornersSizedFromTexturesAndReplaced() {
		var c = Gui();
		var tiles = new Texture2D[9];
		// Only the four corner indices get 25 by 50 textures.
		foreach (int i in GUIController.corners) tiles[i] = new Texture2D(25, 50);
		var set = new NineTileSet { name = "box", ULPivotPlane = GameObject.CreatePrimitive(PrimitiveType.Cube), tiles = tiles };
		c.allNineTileSets = new[] { set };
		EngineLoop.RunFrame();
		c.InitNineTiles();

		var parts = Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("box corner")).ToArray();
		Assert.Equal(4, parts.Length);
		foreach (var t in parts) {
			// Corner planes get width 1 and height 50/25 = 2, the textures' aspect.
			Assert.Equal(1f, t.localScale.x, 4);
			Assert.Equal(2f, t.localScale.y, 4);
		}
		foreach (int i in GUIController.corners) Assert.Equal(2f, set.cornerSizes[i].y, 4);
	}

	[Fact]
	public void DecimalChopTruncates() {
		// Digits past the given count are cut, not rounded: 3.99 with 0 gives 3 and drops the
		// point; shorter or point-less strings come back unchanged.
		Assert.Equal("3.14", GUIController.DecimalChop("3.14159", 2));
		Assert.Equal("3.1", GUIController.DecimalChop("3.1", 2));
		Assert.Equal("3", GUIController.DecimalChop("3.99", 0));
		Assert.Equal("42", GUIController.DecimalChop("42", 2));
		Assert.Equal("42", GUIController.DecimalChop("42", 0));
	}
}
