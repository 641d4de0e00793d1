using UnityEngine;

public class SceneCreator : MonoBehaviour {

	public static SceneCreator me;

	void Awake() {
		me = this;
	}

	/// <summary>
	/// With type "" and a non-empty name, it calls itself with the name as the type. Every other
	/// type makes a GameObject of that name with a SceneObject on it.
	/// </summary>
	virtual public SceneObject CreateSceneObject(string name, string objectType) {

		SceneObject so = null;
		
		GameObject go = null;
		switch(objectType) {
			case "":
				if(string.IsNullOrEmpty(name)) break;

				so = CreateSceneObject(name, name);
			break;
			default:
				go = new GameObject(name);
				so = go.AddComponent<SceneObject>();
			break;
		}

		so.saveName = name;
		so.saveType = objectType;

		return so;
	}

}
