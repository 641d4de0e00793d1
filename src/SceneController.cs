/*
 * Keeps the list of scene objects with recorders, gathers their recordings into JSON snapshots and
 * persists them as a JSON array in PlayerPrefs under the key theSave. Awake publishes the instance
 * as me; Start cleans the stored array and appends a first snapshot, and Update then refreshes a
 * snapshot every savePeriod seconds. Loading matches JSON keys to objects by saveName and creates
 * objects through SceneCreator for keys with no match.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;


public class SceneController : MonoBehaviour {

	public string theSave { get { return "theSave"; } }
	public static SceneController me;
	public static JSONObject localSaves;
	/// <summary>
	/// Counts snapshots SaveLocal appended to a non-empty list; UpdateSave overwrites the last
	/// snapshot only once this is at least 1. Example: on a fresh list Start's snapshot leaves it
	/// 0, the first periodic save appends a second snapshot and sets it to 1, and later saves
	/// overwrite that second one.
	/// </summary>
	int nLocalSaves = 0;
	public float totalLength;
	public List<SceneObject> sceneObjects = new List<SceneObject>();
	public float savePeriod = 60.0f;
	private List<string> usedNames = new List<string>();
	private float lastSaveTime;
	void Awake() {
		me = this;
		localSaves = JSONObject.arr;
	}
	void Start() {
		
		VerifyLocalSaveData();
		SaveLocal();//save initial zero data so we can fall back on something
	}
	void Update() {
		// Runs first when Time.time reaches savePeriod, as lastSaveTime starts at 0.
		if(Time.time - lastSaveTime >= savePeriod) {
			UpdateSave();
			lastSaveTime = Time.time;
		}
	}

	/// <summary>
	/// Longest run time over all scene objects' recorders; 0 when there are none.
	/// </summary>
	public static float GetTotalRunTime() {
		float totalTime = 0.0f;
		
		if(me.sceneObjects.Count > 0) {
			foreach(SceneObject so in me.sceneObjects) {
				if(totalTime < so.myORecord.GetTotalRunTime()) {
					totalTime = so.myORecord.GetTotalRunTime();
				}
			}
		}

		return totalTime;
	}

	public void DeleteLocalSaves() {
		localSaves = JSONObject.Create();
		PlayerPrefs.SetString(theSave, localSaves.Print());
		nLocalSaves = 0;
	}

	void SaveLocal() {
		if(localSaves.list != null) { 
			JSONObject saveData = SaveObjectRecordings();
			if(saveData == null) return ;//dont save if empty
			
			if( localSaves == null || localSaves.list.Count < 1 ) {
				localSaves = JSONObject.Create();
				localSaves.Add( saveData );
			}
			else {
				localSaves.Add( saveData );
				nLocalSaves++;
			}
			
			PlayerPrefs.SetString(theSave, localSaves.Print());
		}else{
			Debug.LogWarning("SceneController.localSaves.list == null in SaveLocal().");
		}
	}

	void UpdateSave() {
		if(localSaves != null && localSaves.list != null)
		{
			if(localSaves.list.Count > 0 && (nLocalSaves - 1) >= 0) {
				
				JSONObject saveData = SaveObjectRecordings();
				if(saveData == null) return ;//dont save if empty
				
				localSaves.list[localSaves.list.Count - 1] = saveData;
				
				PlayerPrefs.SetString(theSave, localSaves.Print());
			}
			else {
				SaveLocal();
			}
		}
	}

	public JSONObject SaveChunks() {
		JSONObject chunkSaves = JSONObject.Create();
		
		bool anythingSavable = false;
		
		// List actors
		foreach(SceneObject so in sceneObjects)
		{
			if(so == null || so.myORecord == null) continue;
			
			JSONObject curSave = so.myORecord.SaveRecording();
			if(curSave != null) {
				anythingSavable = true;
				chunkSaves.AddField(so.saveName, curSave);
			}
		}
		
		if(!anythingSavable) return null;
		
		return chunkSaves;
	}

	public void ClearChunks() {
		// List actors
		foreach(SceneObject so in sceneObjects)
		{
			if(so == null || so.myORecord == null) continue;
			
			so.myORecord.ClearRecording();
		}
	}

	void VerifyLocalSaveData() {
		if(PlayerPrefs.HasKey(theSave)) {
			localSaves = JSONObject.Create( PlayerPrefs.GetString(theSave) );
		}

		JSONObject newLocalSaves = JSONObject.Create();

		if(localSaves.list != null) {

			for(int i = 0; i < localSaves.list.Count; i++) {

				// Drops any stored snapshot whose compact text contains "null" anywhere, then
				// writes the filtered array back.
				if(localSaves.list[i].Print(false).Contains("null")) continue;

				newLocalSaves.Add(localSaves.list[i]);

			}

			localSaves = newLocalSaves;
			PlayerPrefs.SetString(theSave, newLocalSaves.Print());
		}else{
			Debug.LogWarning("SceneController.localSaves.list == null in VerifyLocalSaveData().");
		}
	}

	public string GetUsableName(string type) {
		if(sceneObjects.Count > 0) {
			foreach(SceneObject so in sceneObjects) {
				// Names of objects already in the scene are gathered first, so a new name avoids
				// them as well as names handed out earlier.
				if(!usedNames.Contains(so.saveName)) {
					usedNames.Add(so.saveName);
				}
			}
		}

		string result = type;
		int i = 0;
		// Tries type, then type0, type1 and so on; with thing and thing0 taken the result is
		// thing1.
		while(usedNames.Contains(result)) {
			result = type + i;
			i++;
		}

		usedNames.Add(result);

		return result;

	}

	public JSONObject SaveObjectRecordings() {
		JSONObject objectSaves = JSONObject.Create();
		JSONObject objectTypes = JSONObject.Create();
		
		// List actors
		foreach(SceneObject so in sceneObjects)
		{
			if(so == null || so.myORecord == null || so.myORecord.SaveRecording() == null) continue;
			
			// The recording is built twice per object, once for the null check and once to store.
			objectSaves.AddField(so.saveName, so.myORecord.SaveRecording() );
			if(!so.sceneDependancies) { objectTypes.AddField(so.saveName, so.saveType); }
		}
		
		JSONObject entireSave = JSONObject.Create();
		entireSave.Add( objectSaves );
		// Null is returned only when no object had a recording; the save holds the recordings
		// only, not the types.
		if(objectSaves.type == JSONObject.Type.NULL) return null;
		return entireSave;
	}

	public void LoadObjectRecordings( string saveData, bool clearScene = false ) {
		LoadObjectRecordingJSON( JSONObject.Create( saveData ), clearScene );
	}

	public void LoadObjectRecordingJSON( JSONObject loadedJSON, bool clearScene = false ) {
		List<SceneObject> existingSO = new List<SceneObject>(sceneObjects);
		
		// With clearScene set, the scene is cleared before a dictionary of recordings is loaded.
		if(loadedJSON.ToDictionary() != null && clearScene) {
			for(int i = 0; i < existingSO.Count; i++)
			{
				if(existingSO[i] != null && existingSO[i].gameObject != null) DestroyImmediate( existingSO[i].gameObject );
			}
			sceneObjects.Clear();
		}

		// Each key loads into every scene object with that saveName; a key matching none creates a
		// new object.
		foreach(string key in loadedJSON.keys)
		{
			bool foundExisting = false;
		
			for(int i = 0; i < sceneObjects.Count; i++)
			{
				SceneObject so = sceneObjects[i];
				if(so == null || so.saveName != key) continue;
				
				Debug.Log("Loading: " + key);
				so.myORecord.LoadRecording( loadedJSON.GetField(key) );
				foundExisting = true;

			}
			// The type is the key with trailing digits removed, so thing12 becomes thing; Start is
			// called directly so the object has its recorder and is registered before the
			// recording loads.
			if(!foundExisting) {
				Debug.Log ("Creating Key: " + key);
				//create object
				SceneObject so = SceneCreator.me.CreateSceneObject(key, 
					(Regex.IsMatch(key, "[0-9]$") ? Regex.Replace(key, "[0-9]+$", string.Empty) : key)
					);
				so.Start();
				so.myORecord.LoadRecording( loadedJSON.GetField(key) );//do initial so there is somethign set with our object
			}
		}
	}

}
