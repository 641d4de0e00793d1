/*
 * Records a transform's local position and rotation as AnimationCurves, one per component, over a
 * shared global time. It plays them back onto the transform and fires a time-ordered list of
 * events during playback. Update drives everything: on its first call SetStart captures the
 * starting pose, then each frame it either evaluates the curves and due events (play) or samples
 * the transform every recordInterval (record). attrs and attrDatas are parallel lists, as are
 * eventTimes, eventAttrs and eventDatas, so an add, insert or clear must touch every list of a set
 * together. SaveRecording and LoadRecording move curves and events to and from JSON.
 */
using UnityEngine;
using System.Collections.Generic;

public class OrientationRecorder : MonoBehaviour {

	/// <summary>
	/// Becomes true after Update's first call to SetStart; ClearRecording resets it so the next
	/// Update captures a fresh start pose.
	/// </summary>
	private bool startDataSet = false;
	public List<string> attrs = new List<string>();
	/// <summary>
	/// Holds the curves for attrs[i] at index i; pos uses x, y and z, while rot also uses n for the
	/// quaternion's w.
	/// </summary>
	public List<CurveAnimData> attrDatas = new List<CurveAnimData>();
	/// <summary>
	/// Pose captured by SetStart, used as the first key of each new curve.
	/// </summary>
	public List<DataStore> startData = new List<DataStore>();
	public bool record = true;
	/// <summary>
	/// Seconds of global time that must pass, strictly, between two samples while recording.
	/// </summary>
	public float recordInterval = .06f;
	/// <summary>
	/// Only "pos" and "rot" are handled by the switches below; other names are skipped.
	/// </summary>
	public string[] trackedAttrs = new string[] { "pos", "rot" };
	/// <summary>
	/// Scratch object refilled for every attribute by RecordCurrent and EvalTime; the base
	/// StoreDataKey and EvalData only read its values.
	/// </summary>
	DataStore reusableDS = new DataStore();
	public bool play = false;
	private float internalTime;
	public float InternalTime
	{
		get { return internalTime; }
		set { internalTime = value; }
	}
	private float lastTimeRecorded;
	private float startTime;

	//================================================================
	//                                          Setup
	//================================================================
	
	virtual public void SetStart() {
		// Every new curve's first key sits at this time. Entries are appended, so a second call
		// without ClearRecording adds duplicates, and GetStartAttrData returns the first one.
		startTime = internalTime;
		foreach(string attr in trackedAttrs) {
			switch(attr) {
				case "rot":
					startData.Add( new DataStore() {
						str=attr,
						q=transform.localRotation				
					});
					break;
				case "pos":
					startData.Add( new DataStore() {
						str=attr,
						v3=transform.localPosition				
					});
					break;
			}
		}
	}
	/// <summary>
	/// Linear search returning the first start entry for attr, or null when SetStart has stored
	/// none.
	/// </summary>
	public DataStore GetStartAttrData(string attr) {
		for(int i = 0; i < startData.Count; i++) {
			if(startData[i].str == attr) {
				return startData[i];
			}
		}
		return null;
	}
	/// <summary>
	/// The first key for an attribute builds its curves from two keys, the start pose at startTime
	/// and this sample at time; later keys go into the existing curves. Example: start position
	/// (0,0,0) at 0 and a sample (1,2,3) at 0.07 give an x curve with keys (0,0) and (0.07,1). The
	/// first key reads the start data for the attribute, so SetStart must have run first.
	/// </summary>
	virtual public void StoreDataKey(float time, DataStore data) {
		if(!attrs.Contains(data.str)) {
			attrs.Add(data.str);
			CurveAnimData cAttr = new CurveAnimData();

			DataStore startAttrData;

			switch(data.str) {
				case "rot":
					startAttrData = GetStartAttrData(data.str);
					cAttr.x = new AnimationCurve(
						new Keyframe(startTime, startAttrData.q.x),
						new Keyframe(time, data.q.x)
					);
					cAttr.y = new AnimationCurve(
						new Keyframe(startTime, startAttrData.q.y),
						new Keyframe(time, data.q.y)
					);
					cAttr.z = new AnimationCurve(
						new Keyframe(startTime, startAttrData.q.z),
						new Keyframe(time, data.q.z)
					);
					cAttr.n = new AnimationCurve(
						new Keyframe(startTime, startAttrData.q.w),
						new Keyframe(time, data.q.w)
					);
				break;
				case "pos":
					startAttrData = GetStartAttrData(data.str);
					cAttr.x = new AnimationCurve(
						new Keyframe(startTime, startAttrData.v3.x),
						new Keyframe(time, data.v3.x)
					);
					cAttr.y = new AnimationCurve(
						new Keyframe(startTime, startAttrData.v3.y),
						new Keyframe(time, data.v3.y)
					);
					cAttr.z = new AnimationCurve(
						new Keyframe(startTime, startAttrData.v3.z),
						new Keyframe(time, data.v3.z)
					);
				break;
			}

			attrDatas.Add(cAttr);
		}
		else {
			// attrs holds no duplicates, since names are only added when missing, so this finds
			// the single index of data.str.
			int index = 0;
			for(int i = 0; i < attrs.Count; i++) {
				if(data.str == attrs[i]) {
					index = i;
				}
			}
			switch(data.str) {
				case "rot":
					attrDatas[index].x.AddKey(new Keyframe(time, data.q.x));
					attrDatas[index].y.AddKey(new Keyframe(time, data.q.y));
					attrDatas[index].z.AddKey(new Keyframe(time, data.q.z));
					attrDatas[index].n.AddKey(new Keyframe(time, data.q.w));
				break;
				case "pos":
					attrDatas[index].x.AddKey(new Keyframe(time, data.v3.x));
					attrDatas[index].y.AddKey(new Keyframe(time, data.v3.y));
					attrDatas[index].z.AddKey(new Keyframe(time, data.v3.z));
				break;
			}
		}
	}

	//================================================================
	//                                          Evals
	//================================================================
	
	public void EvalTime(float time) {
		// Evaluates each attribute's curves at time into reusableDS and applies it through
		// EvalData. A curve set with keys in x, y and z fills v3; one that also has keys in n
		// fills q too. EvalData then uses only the field matching the attribute name.
		for(int i = 0; i < attrs.Count; i++) {
			reusableDS.str = attrs[i];
			if(attrDatas[i].n != null && attrDatas[i].n.keys.Length > 0) {
				reusableDS.n = attrDatas[i].n.Evaluate(time);
			}
			reusableDS.i = attrDatas[i].i;
			if(attrDatas[i].x != null && attrDatas[i].y != null && attrDatas[i].z != null 
				&& attrDatas[i].x.keys.Length > 0 && attrDatas[i].y.keys.Length > 0 && attrDatas[i].z.keys.Length > 0) {
				reusableDS.v3 = new Vector3(
					attrDatas[i].x.Evaluate(time),
					attrDatas[i].y.Evaluate(time),
					attrDatas[i].z.Evaluate(time)
					);
			}
			if(attrDatas[i].x != null && attrDatas[i].y != null && attrDatas[i].z != null && attrDatas[i].n != null
				&& attrDatas[i].x.keys.Length > 0 && attrDatas[i].y.keys.Length > 0 && attrDatas[i].z.keys.Length > 0
				&& attrDatas[i].n.keys.Length > 0) {
				reusableDS.q = new Quaternion(
					attrDatas[i].x.Evaluate(time),
					attrDatas[i].y.Evaluate(time),
					attrDatas[i].z.Evaluate(time),
					attrDatas[i].n.Evaluate(time)
					);
			}
			
			EvalData(reusableDS);
		}
	}
	/// <summary>
	/// Latest key time over every curve and the last event; curves keep keys sorted by time and
	/// AddEvent keeps events sorted, so the last entry is the latest. Example: a pos curve ending
	/// at 4.2 and a last event at 5.0 give 5.0; with no curves and no events the result is 0.
	/// </summary>
	public float GetTotalRunTime() {
		float maxTime = 0.0f;
		for(int i = 0; i < attrs.Count; i++) {
			if(attrDatas[i].n != null && attrDatas[i].n.keys.Length > 0 && attrDatas[i].n.keys[attrDatas[i].n.keys.Length -1].time > maxTime) {
				maxTime = attrDatas[i].n.keys[attrDatas[i].n.keys.Length -1].time;
			}
			if(attrDatas[i].x != null && attrDatas[i].x.keys.Length > 0 && attrDatas[i].x.keys[attrDatas[i].x.keys.Length -1].time > maxTime) {
				maxTime = attrDatas[i].x.keys[attrDatas[i].x.keys.Length -1].time;
			}
			if(attrDatas[i].y != null && attrDatas[i].y.keys.Length > 0 && attrDatas[i].y.keys[attrDatas[i].y.keys.Length -1].time > maxTime) {
				maxTime = attrDatas[i].y.keys[attrDatas[i].y.keys.Length -1].time;
			}
			if(attrDatas[i].z != null && attrDatas[i].z.keys.Length > 0 && attrDatas[i].z.keys[attrDatas[i].z.keys.Length -1].time > maxTime) {
				maxTime = attrDatas[i].z.keys[attrDatas[i].z.keys.Length -1].time;
			}
		}
		if(eventTimes.Count > 0 && eventTimes[eventTimes.Count-1] > maxTime) {
			maxTime = eventTimes[eventTimes.Count-1];
		}
		return maxTime;
	}
	/// <summary>
	/// Applies one evaluated attribute to the transform; overrides can handle further names.
	/// </summary>
	virtual public void EvalData(DataStore data) {
		switch(data.str) {
			case "pos":
				transform.localPosition = data.v3;
			break;
			case "rot":
				transform.localRotation = data.q;
			break;
		}
	}

	//================================================================
	//                                          Record
	//================================================================
	
	virtual public void RecordCurrent() {
		// Takes one sample of every tracked attribute at internalTime, passing reusableDS to
		// StoreDataKey, which copies its values into keys.
		for (int i = 0; i < trackedAttrs.Length; i++) {
			reusableDS.str = trackedAttrs[i];
			switch(trackedAttrs[i]) {	
				case "pos":
					reusableDS.v3 = transform.localPosition;
					StoreDataKey(internalTime, reusableDS);
					break;
				case "rot":	
					reusableDS.q = transform.localRotation;
					StoreDataKey(internalTime, reusableDS);
					break;
			}
		}
	}

	//================================================================
	//                                          Events
	//================================================================

	public List<float> eventTimes = new List<float>();
	/// <summary>
	/// For the event at eventTimes[i], eventAttrs[i] names its handler case and eventDatas[i]
	/// carries its payload; AddEvent keeps the times ascending.
	/// </summary>
	public List<string> eventAttrs = new List<string>();
	public List<DataStore> eventDatas = new List<DataStore>();

	/// <summary>
	/// Index of the last fired event, -1 before any; searching starts one past it.
	/// </summary>
	private int eventIndex = -1;
	/// <summary>
	/// Fires at most one event per call, the first after eventIndex that passes the test below;
	/// Update calls it in a loop to catch up.
	/// </summary>
	public void EvalEvent(float time) {	
		for(int i = eventIndex+1; i < eventTimes.Count; i++) {
			// The first later event due no more than 0.1 after the current time fires, however
			// long ago it was due.
			if((eventTimes[i] - time) <= 0.1f) {
				EvalEventN(i);
				break;
			}
		}
	}
	/// <summary>
	/// Moves eventIndex to n before handing the event to EventSwitch, so the next search starts
	/// past it.
	/// </summary>
	void EvalEventN(int n) {
		if(n >= eventTimes.Count) {
			Debug.Log("past end of events to eval");
			return;
		}
		if(n < 0) {
			Debug.Log("before events recorded");
			return;
		}
		eventIndex = n;
		EventSwitch(eventAttrs[n], eventDatas[n]);
	}
	/// <summary>
	/// The base handler only logs; overrides act on their own event names.
	/// </summary>
	virtual public void EventSwitch(string attr, DataStore data) {
		switch(attr) {
			default:
				Debug.Log("event switch fell through on: " + attr);
			break;
		}
	}
	/// <summary>
	/// A time at or after the last event's is appended, an earlier one is inserted, so the lists
	/// stay in time order.
	/// </summary>
	public void AddEvent(float time, string attr, DataStore data) {
		if(eventTimes.Count > 0 && eventTimes[eventTimes.Count-1] > time) {
			InsertEvent(time, attr, data);
		}
		else {//normal add
			eventTimes.Add(time);
			eventAttrs.Add(attr);
			eventDatas.Add(data);
		}
	}
	public int GetTimeIndex(float time) {
		// Scans back from the end and stops at the first event earlier than time. The result is
		// never below 0: it is 0 also when no event is earlier.
		int index = eventTimes.Count - 1;
		for(int i = index; i > 0; i--) {
			if(eventTimes[i] < time) {
				break;
			}
			index--;
		}
		return (index > 0? index : 0);
	}
	public void InsertEvent(float time, string attr, DataStore data) {
		// Goes after the last event earlier than time, so the lists stay in time order.
		int index = GetTimeIndex(time);
		// Example: times 1, 3, 5 and time 4 give index 1, and 3 < 4 moves it to 2, giving 1, 3, 4,
		// 5; time 0.5 gives index 0 and, since 1 is not below it, goes first. This reads
		// eventTimes[index], so the list must not be empty, which AddEvent ensures.
		if(eventTimes[index] < time) index++;
		
		eventTimes.Insert(index, time);
		eventAttrs.Insert(index, attr);
		eventDatas.Insert(index, data);
	}
	public void ClearEventData() {
		eventTimes.Clear();
		eventAttrs.Clear();
		eventDatas.Clear();
		// Resetting eventIndex lets playback fire the events from the start again; Update only
		// ever moves it forward, even when global time goes back.
		eventIndex = -1;
	}
	/// <summary>
	/// Builds a JSON array with one object per event holding its time, attr name and saved payload.
	/// </summary>
	virtual public JSONObject SaveEventData() {
		JSONObject data = JSONObject.Create();

		for(int i = 0; i < eventTimes.Count; i++) {
			data.Add(delegate(JSONObject obj) {
				obj.AddField("time", eventTimes[i]);
				obj.AddField("attr", eventAttrs[i]);
				obj.AddField("data", eventDatas[i].Save());
			});
		}

		return data;
	}
	/// <summary>
	/// Each loaded event goes through AddEvent, so it merges in time order with events already held
	/// instead of replacing them.
	/// </summary>
	virtual public void LoadEventData(JSONObject obj) {
		for(int i = 0; i < obj.list.Count; i++) {
			DataStore newDS = new DataStore();
			newDS.Load(obj.list[i].GetField("data"));
			AddEvent(obj.list[i].GetField("time").n, obj.list[i].GetField("attr").str, newDS);
		}
	}

	//================================================================
	//                                          Decide to Play, Pause, Record
	//================================================================

	virtual public void Update() {
		if(!startDataSet) {
			SetStart();
			startDataSet = true;
		}
		// Time comes from the shared controller each frame, so recorders sample and play against
		// one clock.
		internalTime = TimeRecordController.me.globalTime;
		//set curve animations to node
		if(play) {
			// Curves are applied first, then the loop below fires due events. Example: events at
			// 1, 2 and 3 with eventIndex -1 and time 2.5 fire the first two, then stop, since 3 is
			// not below 2.5.
			EvalTime(internalTime);

			// Fires the events that are due in order: each EvalEvent call fires the next one and
			// moves eventIndex to it.
			while(eventIndex < eventTimes.Count - 1 && eventTimes[eventIndex + 1] < internalTime) {
				EvalEvent(internalTime);
			}

		}
		else if(record && (internalTime - lastTimeRecorded) > recordInterval) {
			RecordCurrent();
			lastTimeRecorded = internalTime;
		}
	}

	//================================================================
	//                                          Save/Load
	//================================================================

	virtual public void ClearRecording() {
		// Drops curves and start pose but keeps events.
		attrs.Clear();
		attrDatas.Clear();
		startData.Clear();
		startDataSet = false;
	}

	/// <summary>
	/// Produces an object with arrays attrs and attrDatas in matching order, plus events only when
	/// there are any; the result is never null.
	/// </summary>
	virtual public JSONObject SaveRecording() {
		JSONObject data = JSONObject.Create();

		JSONObject attrsJSON = JSONObject.Create();
		JSONObject attrDatasJSON = JSONObject.Create();
		for(int i = 0; i < attrs.Count; i++) {
			attrsJSON.Add(attrs[i]);
			attrDatasJSON.Add(attrDatas[i].Save());
		}
		data.AddField("attrs", attrsJSON);
		data.AddField("attrDatas", attrDatasJSON);

		if(eventTimes.Count > 0) {
			data.AddField("events", SaveEventData());
		}

		return data;
	}

	public void LoadRecording(JSONObject data) {
		// Turning recording off keeps Update from adding live samples to the loaded curves.
		record = false;

		if(data.HasField("attrs") && data.HasField("attrDatas")) {
			JSONObject attrsJSON = data.GetField("attrs");
			JSONObject attrDatasJSON = data.GetField("attrDatas");
			if(attrsJSON.type == JSONObject.Type.ARRAY) {
				for(int i = 0; i < attrsJSON.list.Count; i++) {
					// A new attribute name, or an index past the current curves, appends a curve
					// built from the JSON; otherwise the JSON loads into the curve already holding
					// that name. Example: holding pos and loading pos then rot loads pos into
					// index 0 and appends rot.
					if(!attrs.Contains(attrsJSON.list[i].str) || attrDatas.Count <= i) {
						if(!attrs.Contains(attrsJSON.list[i].str)) {
							attrs.Add(attrsJSON.list[i].str);
						}
						attrDatas.Add(CurveAnimData.Create(attrDatasJSON.list[i]));
					}
					else {//if exists
						int attrIndex = 0;
						for(int j = 0; j < attrs.Count; j++) {
							if(attrs[j] == attrsJSON.list[i].str) {
								attrIndex = j;
							}
						}
						attrDatas[attrIndex].Load(attrDatasJSON.list[i]);
					}
				}
			}
		}

		if(data.HasField("events")) {
			LoadEventData(data.GetField("events"));
		}
	}

}
