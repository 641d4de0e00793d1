using UnityEngine;

/// <summary>
/// A piece of junk riding the sea. A player within reach collects it; collected or eaten, it
/// leaves the water by being deactivated, so it keeps its place in SeaPop.placedObjects.
/// </summary>
public class Trash : MonoBehaviour {
	public float startPercent;
	public float reach = .5f;

	public static Trash GenerateTrash() {
		var polutants = AssetHandler.me.polutants;
		var go = Instantiate(polutants[Random.Range(0, polutants.Length)]) as GameObject;
		var trash = go.AddComponent<Trash>();
		trash.startPercent = Random.Range(0f, 1f);
		GameController.me.AddTrashToWater(trash);
		return trash;
	}

	void Update() {
		if (gameObject.activeSelf && (InReach(Player.me) || InReach(Player.me2))) {
			GameController.me.trashCollected++;
			GamePlayScreen.me.increaseScore();
			gameObject.SetActive(false);
		}
	}

	bool InReach(Player player) {
		return player != null && Vector3.Distance(player.transform.position, transform.position) <= reach;
	}
}
