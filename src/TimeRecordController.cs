/*
 * Singleton MonoBehaviour that keeps one global clock and drives every registered TimeRecord and
 * OrientationRecorder together. Update advances globalTime only while go is set; pressing T
 * switches to replay mode, where Space toggles pause, Backspace restarts, and holding < or > steps
 * records and pauses. The static Add methods attach or reuse components on a GameObject and
 * register them through me, so an Awake must have run first. TimeSeek, ReplayRecordings, Play and
 * UnPlay push the shared time and playback state out to every registered recorder.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TimeRecordController : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so the last instance to wake wins; the static helpers dereference it and throw
	/// if no instance has woken yet.
	/// </summary>
	public static TimeRecordController me;

	public float globalTime;

	public bool go;
	private bool replayMode;

	public JSONObject saveData;
	private string savePath;
	private TextAsset saveFile;

	public List<TimeRecord> timeRecords = new List<TimeRecord>();

	public bool paused = true;
	public float timeScale = 1;

	public List<OrientationRecorder> orientedObjects;


	void Awake () {
		me = this;
	}
	
	// Update is called once per frame
	void Update () {
		if (go) {
			if(Input.GetKeyDown(KeyCode.T))
			    replayMode = true;
			if(replayMode) {
				if(!paused)
					globalTime += Time.deltaTime * timeScale;
				if(Input.GetKeyDown(KeyCode.Backspace))
					ReplayRecordings();
				// GetKey rather than GetKeyDown steps every frame the key is held, and forcing
				// pause stops the clock drifting away from the stepped records.
				if(Input.GetKey(KeyCode.Greater)) {
					FastForwardRecording();
					paused = true;
				}
				if(Input.GetKey(KeyCode.Less)) {
					RewindRecordings();
					paused = true;
				}
				if(Input.GetKeyDown(KeyCode.Space))
					paused = !paused;

			} else {
				globalTime += Time.deltaTime;
			}
		}
	}

	public static OrientationRecorder AddOrientationRecorder(GameObject GO) {
		OrientationRecorder toTime = GO.GetComponent<OrientationRecorder>();
		// Either branch appends, so registering the same object twice lists it twice and each bulk
		// call then reaches it twice.
		if(!toTime) {
			toTime = GO.AddComponent<OrientationRecorder>();
			me.orientedObjects.Add(toTime);
		} else {
			me.orientedObjects.Add(toTime);
		}
		return me.orientedObjects[me.orientedObjects.Count - 1]; //Return just recently added record.
	}

	public static TimeRecord AddTimeRecorder(GameObject GO) {
		TimeRecord toTime = GO.GetComponent<TimeRecord>();
		if(!toTime) {
			toTime = GO.AddComponent<TimeRecord>();
			me.timeRecords.Add(toTime);
		} else {
			me.timeRecords.Add(toTime);
		}
		return me.timeRecords[me.timeRecords.Count - 1]; //Return just recently added record.
	}

	/// <summary>
	/// A one-argument call resolves to the overload above, because C# prefers the candidate that
	/// needs no default parameter filled in.
	/// </summary>
	public static TimeRecord AddTimeRecorder(GameObject GO, bool lerping = false) {
		TimeRecord toTime = GO.GetComponent<TimeRecord>();
		if(!toTime) {
			toTime = GO.AddComponent<TimeRecord>();
			me.timeRecords.Add(toTime);
		} else {
			me.timeRecords.Add(toTime);
		}
		return me.timeRecords[me.timeRecords.Count - 1]; //Return just recently added record.
	}



	//Duplicate a TimeRecord onto a GameObject (for copy pasting objects)
	public static TimeRecord AddTimeRecorder(GameObject GO, TimeRecord toDupe) {
		TimeRecord toTime = GO.GetComponent<TimeRecord>();
		if(!toTime) {
			toTime = GO.AddComponent<TimeRecord>();
			me.timeRecords.Add(toTime);
		} else {
			me.timeRecords.Add(toTime);
		}
		// Reuses the source's cached JSON string when present, otherwise serializes its current
		// recording, then sets the target's load flag.
		toTime.saveJSONString = !string.IsNullOrEmpty(toDupe.saveJSONString) ? toDupe.saveJSONString : toDupe.SaveRecording().Print();
		toTime.load = true;
		return me.timeRecords[me.timeRecords.Count - 1]; //Return just recently added record.
	}

	public void RewindRecordings() {
		foreach(TimeRecord tr in timeRecords) {
			if(tr == null)
				continue;
			tr.Rewind();
		}
	}

	public void FastForwardRecording() {
		foreach(TimeRecord tr in timeRecords) {
			if(tr == null)
				continue;
			tr.FastForward();
		}
	}

	/// <summary>
	/// Null checks also skip entries whose objects were destroyed, since Unity objects compare
	/// equal to null after destruction.
	/// </summary>
	public void TimeSeek(float toTime) {
		globalTime = toTime;
		foreach(TimeRecord tr in timeRecords) {
			if(tr == null)
				continue;
			tr.ToTime(toTime);
			tr.globalTimeSync = true;
		}
		foreach(OrientationRecorder oo in orientedObjects) {
			if(oo == null)
				continue;
			oo.EvalTime(toTime);
		}
	}

	/// <summary>
	/// Unlike the overload above, this pauses, skips the listed recorders and leaves orientation
	/// recorders untouched.
	/// </summary>
	public void TimeSeek(float toTime, List<TimeRecord> exceptTimeRecorders) {
		paused = true;
		globalTime = toTime;
		foreach(TimeRecord tr in timeRecords) {
			if(tr == null)
				continue;
			if(exceptTimeRecorders.Contains(tr))
				continue;
			tr.ToTime(toTime);
			tr.globalTimeSync = true;
		}
	}

	/// <summary>
	/// With withPlayback false the records are reset to their start but not set playing.
	/// </summary>
	public void ReplayRecordings(bool withPlayback = true) {
		globalTime = 0;
		go = true;
		replayMode = true;
		foreach(OrientationRecorder or in orientedObjects) {
			or.play = true;
			or.record = false;
		}
		foreach(TimeRecord tr in timeRecords) {
			if(tr == null)
				continue;
			if(withPlayback) {
				tr.Replay();
				tr.SetToStart();
				tr.StartPlayback();
			} else {
				tr.Replay();
				tr.SetToStart();
			}
		}
	}

	public void Play() {
		go = true;
		replayMode = true;
		foreach(TimeRecord tr in timeRecords) {
			if(tr == null)
				continue;
			tr.StartPlayback();
		}
	}
	/// <summary>
	/// Clearing go stops Update from advancing globalTime at all.
	/// </summary>
	public void UnPlay() {
		go = false;
		replayMode = false;
		foreach(TimeRecord tr in timeRecords) {
			if(tr == null)
				continue;
			tr.UnPausePlayback();
		}
	}

	public void ClearAllRecordings() {
		// Iterates a copy, so any change to timeRecords during clearing cannot invalidate the
		// enumeration.
		ArrayList al = new ArrayList(timeRecords);
		foreach(TimeRecord tr in al) {
			if(tr != null)
				tr.ClearRecordData();
		}
	}

}
