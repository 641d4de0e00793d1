/*
 * Declares the button identifiers and the vertical and horizontal screen anchors used by UI code,
 * plus an interface for objects that receive button down, button up and touch-move events with a
 * button number and a touch flag, and a parameterless void delegate type.
 */
using UnityEngine;

public enum ButtonName {
	SINGLEPLAYER,
	MULTIPLAYER,
	TUNNELRUNNERSP,
	TUNNELRUNNERMP,
	BACK,
	BEGIN,
	SETUP,
	RUNNER,
	ARCHITECT,
	PAUSE,
	MUTE,
	EXIT,
	FULLSCREEN,
	REVERSECAMERA,
	RUNNERSPEEDUP,
	RUNNERBREAK,
	ARCHIDROP,
	LOADSCENE,
	PLAYERREPRESENTATION,
	SETTINGS,
	ARENABOUNDSTOGGLE,
	MOUSESENSITIVITY,
	RESTART,
	MAINMENU,
	TRACKONE,
	TRACKTWO,
	TRACKTHREE,
	TRACKFOUR,
	TRACKFIVE,
	LAUNCHERS,
	STICKERS,
	SWITCHTRACK,
	STEERINGWHEELMODE,
	ONETOONEMODE,
	CENTER,
	INVERT,
	READY,
}
public enum POSITION_Y {
	TOP,
	CENTER,
	BOTTOM
}
public enum POSITION_X {
	LEFT,
	CENTER,
	RIGHT
}
public interface ActionAcceptor {
	void DoButtonDown(Button button, int buttonNum, bool isTouch = false);
	void DoButtonUp(Button button, int buttonNum, bool isTouch = false);
	void DoTouchMove(Button button, int buttonNum, bool isTouch = false);
}

namespace CurveUtilityDuplicates {
	public delegate void EmptyVoid();
}
