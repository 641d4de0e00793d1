using UnityEngine;

/// <summary>
/// A creature that starts below its trash and swims toward it; if it gets within reach while the
/// trash is still on the water, it eats it. It is destroyed once its trash has left the water.
/// </summary>
public class WildLife : MonoBehaviour {
	public Trash trash;
	public float depth = 2;
	public float speed = .5f;
	public float reach = .5f;

	public static WildLife GenerateWildLife(Trash trash) {
		var wildlifeObjects = AssetHandler.me.wildlifeObjects;
		var go = Instantiate(wildlifeObjects[Random.Range(0, wildlifeObjects.Length)]) as GameObject;
		var wildLife = go.AddComponent<WildLife>();
		wildLife.trash = trash;
		return wildLife;
	}

	// The trash is placed on the sea by the populator's update after it is made, so the creature
	// takes its place below it here, before its own first update.
	void Start() {
		transform.position = trash.transform.position - Vector3.up * depth;
	}

	void Update() {
		if (trash.gameObject.activeSelf) {
			transform.position = Vector3.MoveTowards(transform.position, trash.transform.position, speed * Time.deltaTime);
			if (Vector3.Distance(transform.position, trash.transform.position) <= reach) {
				GameController.me.trashEaten++;
				GamePlayScreen.me.increaseNegs();
				trash.gameObject.SetActive(false);
			}
		}
		if (!trash.gameObject.activeSelf) {
			Destroy(gameObject);
		}
	}
}
