using UnityEngine;

/// <summary>
/// An OrientationRecorder the TimeRecordController can step, seek and replay. With globalTimeSync
/// it follows the shared clock; Rewind and FastForward take it off the clock until TimeSeek,
/// StartPlayback or UnPausePlayback turn it on again.
/// </summary>
public class TimeRecord : OrientationRecorder {

	public string saveJSONString;
	/// <summary>
	/// Set with saveJSONString; the next Update loads that recording and clears the flag.
	/// </summary>
	public bool load;
	public bool globalTimeSync = true;

	public override void Update() {
		if(load) {
			LoadRecording(JSONObject.Create(saveJSONString));
			load = false;
		}
		// Off the shared clock it stays where Rewind, FastForward or ToTime put it.
		if(globalTimeSync) {
			base.Update();
		}
	}

	public void ToTime(float t) {
		InternalTime = t;
		EvalTime(t);
	}
	public void Rewind() {
		globalTimeSync = false;
		ToTime(InternalTime - recordInterval);
	}
	public void FastForward() {
		globalTimeSync = false;
		ToTime(InternalTime + recordInterval);
	}
	public void Replay() {
		play = true;
		record = false;
	}
	public void SetToStart() {
		ToTime(0);
	}
	public void StartPlayback() {
		play = true;
		globalTimeSync = true;
	}
	public void UnPausePlayback() {
		globalTimeSync = true;
	}
	public void ClearRecordData() {
		ClearRecording();
		ClearEventData();
	}

}
