using UnityEngine;

/// <summary>
/// A pressable HUD element: GUIController finds it by raycast and it hands each press to its acceptor.
/// </summary>
public class Button : Positionable {
	public ButtonName buttonName;
	public ActionAcceptor acceptor;
	/// <summary>
	/// When set, a press also reaches the buttons behind this one.
	/// </summary>
	public bool passThrough;
	public Vector3 clickPosition;
	public bool clickDown;

	/// <summary>
	/// Public so GUIScreen can wake buttons on hidden screens. Adds a BoxCollider when there is no
	/// collider, so rays can hit the button.
	/// </summary>
	public void Awake() {
		if (!collider) {
			gameObject.AddComponent<BoxCollider>();
		}
	}

	public void OnButtonDown(int id, bool isTouch) {
		clickDown = true;
		acceptor.DoButtonDown(this, id, isTouch);
	}

	public void OnButtonMove(Vector3 pos, int id, bool isTouch) {
		acceptor.DoTouchMove(this, id, isTouch);
	}

	public void OnButtonUp(int id, bool isTouch) {
		clickDown = false;
		acceptor.DoButtonUp(this, id, isTouch);
	}
}
