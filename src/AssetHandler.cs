/*
 * Exposes inspector-assigned prefab arrays through a static instance set during Awake.
 */
using UnityEngine;


public class AssetHandler : MonoBehaviour {

	public GameObject[] wildlifeObjects;
	public GameObject[] polutorObjects;
	public GameObject[] polutants;


	public static AssetHandler me = null;

	void Awake() {
			me = this;
	}
}
