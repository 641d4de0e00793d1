/*
 * Marks a GameObject as a saveable scene object: Start gets its OrientationRecorder from
 * TimeRecordController, registers the object with SceneController and, when saveName is empty,
 * takes a unique name built from saveType. Save hands out the name and recording, and the other
 * methods pick or list the object's sound and animation clip names.
 */
using UnityEngine;

//put on object to turn it into our 

public class SceneObject : MonoBehaviour {

	public string saveName = "";
	public string saveType = "thing";
	public bool sceneDependancies = false;
	public TimeRecord myRecorder;
	public bool lerpKeyframes = false;
	public OrientationRecorder myORecord;
	public AudioClip[] sounds;
	public void Start() {
		if(TimeRecordController.me != null) {
			myORecord = TimeRecordController.AddOrientationRecorder(gameObject);
		}else{
			Debug.Log("oh no mr time record controller no home!");
		}

		if(SceneController.me != null) {
			SceneController.me.sceneObjects.Add(this);
		}

		if(string.IsNullOrEmpty(saveName) && SceneController.me != null) {

			saveName = SceneController.me.GetUsableName(saveType);

		}
	}

	public void Save(out string destSaveName, out JSONObject destSaveData) {
		destSaveName = saveName;
		destSaveData = myORecord != null ? myORecord.SaveRecording() : null;
   	}
	public void SetSound(string soundName) {
		// When several clips share the name, the last one wins.
		foreach(AudioClip clip in sounds) {
			if(clip.name == soundName) {
				audio.clip = clip;
			}
		}
	}
	public void GetLists(out string[] animations, out string[] soundStrs) {
		string[] animationIDS = new string[0];
		// Animation names are listed only when an Animation component is present; otherwise the
		// array stays empty.
		if(animation) {
			animationIDS = new string[animation.GetClipCount()];
			int i = 0;
			foreach(AnimationState state in animation) {
				animationIDS[i] = state.clip.name;
				i++;
			}
		}
		string[] soundIDs = new string[sounds.Length];
		int c = 0;
		foreach(AudioClip clip in sounds) {
			soundIDs[c] = clip.name;
			c++;
		}
		animations = animationIDS;
		soundStrs = soundIDs;
	}

}
