/*
 * Checks the recording system on one GameController object holding a TimeRecordController, a
 * SceneController saving every 0.3 s and a SceneCreator. Recorders turn transform changes into
 * keyframe curves, events are kept by time, and recordings travel as JSON through Print and
 * JSONObject.Create, into PlayerPrefs saves, or across controllers. Frames are 0.02 s, so five
 * frames after playback starts put globalTime at 0.1.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RecordTests {
	TimeRecordController trc;
	SceneController sc;

	void Scene() {
		EngineLoop.Reset();
		var go = new GameObject("GameController");
		// Kept inactive while components are added, so they start only with go and savePeriod in
		// place.
		go.SetActive(false);
		trc = go.AddComponent<TimeRecordController>();
		trc.go = true;
		sc = go.AddComponent<SceneController>();
		sc.savePeriod = .3f;
		go.AddComponent<SceneCreator>();
		go.SetActive(true);
	}

	static SceneObject Obj(string type) {
		var go = new GameObject(type);
		go.SetActive(false);
		var so = go.AddComponent<SceneObject>();
		// saveType is set before activation so the object starts with it.
		so.saveType = type;
		go.SetActive(true);
		return so;
	}

	// x = 50 * the frame's time, so a key recorded at t holds 50 t.
	static void Move(Transform t, int frames) {
		for (int i = 0; i < frames; i++) {
			// The coming frame advances Time.time by 0.02, so the x set here is 50 times that
			// frame's time.
			t.localPosition = new Vector3(50 * (Time.time + .02f), 0, 0);
			EngineLoop.RunFrame();
		}
	}

	static void Run(int frames) {
		for (int i = 0; i < frames; i++) EngineLoop.RunFrame();
	}

	static float X(Component c) => c.transform.localPosition.x;

	[Fact]
	public void SceneObjectRecordsOnSharedClockAndReplays() {
		Scene();
		var so = Obj("box");
		Move(so.transform, 20);
		var x = so.myORecord.attrDatas[0].x;
		int n = x.length;
		// Key 2 lies mid-recording; its value must match 50 times its time.
		Keyframe k = x.keys[2];
		Assert.Equal(50 * k.time, k.value, 3);

		trc.ReplayRecordings();
		// The object is pushed away so that only playback can bring it back onto the curve.
		so.transform.localPosition = new Vector3(-100, 0, 0);
		// Space is held for one frame to start playback, then released.
		Input.SetKey(KeyCode.Space, true);
		Run(1);
		Input.SetKey(KeyCode.Space, false);
		Run(5);
		// Replay adds no keys, so the count stays n.
		Assert.Equal(.1f, trc.globalTime, 4);
		Assert.Equal(x.Evaluate(trc.globalTime), X(so), 4);
		Assert.Equal(n, x.length);

		trc.TimeSeek(k.time);
		Assert.Equal(k.value, X(so), 4);
	}

	[Fact]
	public void EventsStayInTimeOrderAndRecordingLoadsElsewhere() {
		Scene();
		var log = new GameObject("a").AddComponent<EventLog>();
		var rec = TimeRecordController.AddOrientationRecorder(log.gameObject);
		Move(rec.transform, 10);
		// Added out of order; the recorder keeps times sorted and the names follow their times.
		rec.AddEvent(1, "b", new DataStore { str = "s", i = 1, v3 = Vector3.one });
		rec.AddEvent(3, "d", new DataStore { str = "q", n = 3, q = Quaternion.identity });
		rec.AddEvent(2, "c", new DataStore { str = "b", b = true });
		rec.AddEvent(.5f, "a", new DataStore { i = 7 });
		Assert.Equal(new[] { .5f, 1, 2, 3 }, rec.eventTimes);
		Assert.Equal(new[] { "a", "b", "c", "d" }, rec.eventAttrs);

		var other = TimeRecordController.AddOrientationRecorder(new GameObject("b"));
		// Round trip through text: the loaded copy has the same two attributes, prints the same
		// and does not record.
		other.LoadRecording(JSONObject.Create(rec.SaveRecording().Print()));
		Assert.Equal(2, other.attrs.Count);
		Assert.Equal(rec.SaveRecording().Print(), other.SaveRecording().Print());
		Assert.False(other.record);

		// Playback fires each event once it is due, in order, also after a jump past several.
		rec.play = true;
		// At 0.7 only event a, due at 0.5, fires.
		trc.globalTime = .7f;
		Run(1);
		Assert.Equal(new[] { "a" }, log.fired);
		// A direct EvalEvent call at 3.5 fires just the next event, b, while the frame below fires
		// the rest that are due, c and d.
		rec.EvalEvent(3.5f);
		Assert.Equal(new[] { "a", "b" }, log.fired);
		trc.globalTime = 3.5f;
		Run(1);
		Assert.Equal(new[] { "a", "b", "c", "d" }, log.fired);
		// Clearing drops the stored events; the new one at 3.6 fires once the running clock passes
		// it within 10 frames.
		rec.ClearEventData();
		rec.AddEvent(3.6f, "e", new DataStore());
		Run(10);
		Assert.Equal(new[] { "a", "b", "c", "d", "e" }, log.fired);
	}

	class EventLog : OrientationRecorder {
		public List<string> fired = new List<string>();
		public override void EventSwitch(string attr, DataStore data) => fired.Add(attr);
	}

	[Fact]
	public void TimeRecordStepsSeeksDuplicatesAndClears() {
		Scene();
		var tr = TimeRecordController.AddTimeRecorder(new GameObject("t"));
		Move(tr.transform, 20);
		var x = tr.attrDatas[0].x;
		Keyframe k = x.keys[2];
		trc.TimeSeek(k.time);
		Assert.Equal(k.value, X(tr), 4);
		// Rewind steps back one recordInterval from the sought key, landing more than 1 unit of x
		// lower.
		trc.RewindRecordings();
		Assert.Equal(x.Evaluate(k.time - tr.recordInterval), X(tr), 4);
		Assert.True(X(tr) < k.value - 1);
		Run(3); // off the shared clock, so FastForward steps from the rewound time
		trc.FastForwardRecording();
		Assert.Equal(k.value, X(tr), 4);
		// Replay returns to time 0 paused; unpausing and running 5 frames reaches 0.1.
		trc.ReplayRecordings();
		Assert.Equal(x.Evaluate(0), X(tr), 4);
		trc.paused = false;
		Run(5);
		Assert.Equal(x.Evaluate(trc.globalTime), X(tr), 4);
		Assert.Equal(.1f, trc.globalTime, 4);

		string saved = tr.SaveRecording().Print();
		// Given a source, the new recorder copies its recording and is listed after it.
		var dup = TimeRecordController.AddTimeRecorder(new GameObject("d"), tr);
		Assert.Equal(new List<TimeRecord> { tr, dup }, trc.timeRecords);
		Run(1);
		Assert.Equal(saved, dup.SaveRecording().Print());

		dup.AddEvent(1, "e", new DataStore { str = "" });
		// Clearing all recordings empties the curves and events of every recorder, the copy
		// included.
		trc.ClearAllRecordings();
		Assert.Empty(dup.attrs);
		Assert.Empty(dup.eventTimes);
	}

	[Fact]
	public void SceneControllerSavesLoadsAndNames() {
		Scene();
		var so = Obj("box");
		so.sceneDependancies = true;
		Move(so.transform, 10);
		// 10 frames are 0.2 s, under the 0.3 s savePeriod, so nothing is saved yet.
		Assert.DoesNotContain("box", PlayerPrefs.GetString(sc.theSave));
		Move(so.transform, 30); // a first save, then a second one
		so.myORecord.record = false;
		Run(20); // the later saves update the latest entry
		JSONObject rec = so.myORecord.SaveRecording();
		var saves = JSONObject.Create(PlayerPrefs.GetString(sc.theSave));
		Assert.Equal(2, saves.list.Count);
		// The first save is older than the final recording; the last entry, updated after
		// recording stopped, matches it.
		Assert.NotEqual(rec.Print(), saves.list[0].list[0].GetField("box").Print());
		Assert.Equal(rec.Print(), saves.list[^1].list[0].GetField("box").Print());

		string kept = saves.Print();
		// An empty save is appended before a second SceneController starts; after its first frame
		// both localSaves and the stored string are back to the two saves.
		saves.Add(JSONObject.Create());
		PlayerPrefs.SetString(sc.theSave, saves.Print());
		var g = new GameObject("SceneController2");
		g.SetActive(false);
		var sc2 = g.AddComponent<SceneController>();
		g.SetActive(true);
		Run(1);
		Assert.Equal(kept, SceneController.localSaves.Print());
		Assert.Equal(kept, PlayerPrefs.GetString(sc.theSave));

		JSONObject chunks = sc.SaveChunks();
		sc.ClearChunks();
		Assert.Empty(so.myORecord.attrs);
		// The chunks hold the recording, so clearing and reloading restore it exactly.
		sc.LoadObjectRecordingJSON(chunks);
		Assert.Equal(rec.Print(), so.myORecord.SaveRecording().Print());

		// sc2 has no such object, so it creates one named box from the chunk.
		sc2.LoadObjectRecordingJSON(chunks);
		var made = Assert.Single(sc2.sceneObjects);
		Assert.Equal("box", made.name);
		Assert.Equal(rec.Print(), made.myORecord.SaveRecording().Print());

		var save = JSONObject.Create();
		save.AddField("ball2", rec);
		// With true, the load destroys the existing objects (Unity's == null holds for destroyed
		// ones) and makes ball2, whose type is its name without the trailing digit.
		sc2.LoadObjectRecordingJSON(save, true);
		Assert.True(made == null);
		var ball = Assert.Single(sc2.sceneObjects);
		Assert.Equal(("ball2", "ball"), (ball.saveName, ball.saveType));

		// The first call hands out the name as is; later ones append a counter from 0, and ball2
		// likewise becomes ball20.
		Assert.Equal(new[] { "box", "box0", "box1", "ball20" },
			new[] { sc2.GetUsableName("box"), sc2.GetUsableName("box"), sc2.GetUsableName("box"), sc2.GetUsableName("ball2") });
		sc2.DeleteLocalSaves();
		Assert.Empty(JSONObject.Create(PlayerPrefs.GetString(sc.theSave)).list);
		Assert.Empty(SceneController.localSaves.list);
	}

	[Fact]
	public void SceneObjectSavesPicksSoundsAndListsClips() {
		Scene();
		var so = Obj("fish");
		var splash = new AudioClip { name = "splash" };
		var bubble = new AudioClip { name = "bubble" };
		so.sounds = new[] { splash, bubble };
		so.gameObject.AddComponent<AudioSource>().clip = splash;
		var anim = so.gameObject.AddComponent<Animation>();
		anim.AddClip(new AnimationClip { name = "swim" }, "s");
		anim.AddClip(new AnimationClip { name = "dive" }, "d");
		Move(so.transform, 6);

		// Save names the data after saveType and returns the recording's JSON.
		so.Save(out string name, out JSONObject data);
		Assert.Equal("fish", name);
		Assert.Equal(so.myORecord.SaveRecording().Print(), data.Print());
		// SetSound picks a clip from sounds by name; an unknown name leaves the current clip.
		so.SetSound("bubble");
		Assert.Same(bubble, so.audio.clip);
		so.SetSound("none");
		Assert.Same(bubble, so.audio.clip);
		// Animations are listed by clip name in the order added, sounds in array order.
		so.GetLists(out string[] anims, out string[] sounds);
		Assert.Equal(new[] { "swim", "dive" }, anims);
		Assert.Equal(new[] { "splash", "bubble" }, sounds);
	}
}
