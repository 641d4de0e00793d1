/*
 * Plays the whole scene built by GameScene.Build through scripted input and checks the sea's
 * shape, trash spawning, player movement, wildlife eating and the replay keys. Run takes a script
 * whose leading number is a frame count, optionally followed by key names or "mouse x y"; frames
 * are 0.02 s apart, since ten of them add 0.2 s to the clock. Clock reads the shared
 * TimeRecordController time, and OnSea maps a fraction of the sea line's length to a world point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests {
	static float Clock => TimeRecordController.me.globalTime;

	static WildLife[] Creatures => UnityEngine.Object.FindObjectsOfType<WildLife>();

	static Vector3 OnSea(float fraction) => GameController.me.SeaSkin.GetCurveLengthDistributedLerp(0, 1, fraction);

	static void Near(Vector3 expected, Vector3 actual, float tolerance) {
		// The message shows both vectors when the check fails.
		Assert.True(Vector3.Distance(expected, actual) < tolerance, expected + " vs " + actual);
	}

	// Largest vertical distance of the sea line from the horizon (the camera's centre).
	static float Wave() {
		float max = 0;
		// 401 samples, fractions 0 to 1 in steps of 1/400.
		for (int i = 0; i <= 400; i++) {
			max = Math.Max(max, Math.Abs(OnSea(i / 400f).y));
		}
		return max;
	}

	[Fact]
	public void SeaSpansViewWavesFollowSeaHeightBottomBelowSurface() {
		var s = GameScene.Build();
		var gc = s.gameController;
		s.Run("5");
		// Half the visible width is orthographicSize times the aspect ratio; both ends of the sea
		// must lie within 0.1 of the screen edges.
		float halfWidth = s.camera.orthographicSize * Screen.width / (float)Screen.height;
		Assert.InRange(OnSea(0).x, -halfWidth - .1f, -halfWidth + .1f);
		Assert.InRange(OnSea(1).x, halfWidth - .1f, halfWidth + .1f);
		foreach (int collected in new[] { 0, 5 }) {
			gc.trashCollected = collected;
			s.Run("3");
			// The wave height follows seaHeight at the share of collectionPar collected, so
			// collecting trash changes it; the measured peak must fall between -5% and +1% of it.
			float height = gc.seaHeight.Evaluate(collected / (float)gc.collectionPar);
			Assert.InRange(Wave(), height * .95f, height * 1.01f);
			var bottom = GameObject.Find("SeaBottom").GetComponent<ShapeDraw>().shapeVertices;
			// The seabed stays between the screen bottom and the wave height, and its lowest point
			// touches the bottom.
			Assert.All(bottom, v => Assert.InRange(v.y, -s.camera.orthographicSize - .01f, height + .01f));
			Assert.InRange(bottom.Min(v => v.y), -s.camera.orthographicSize - .01f, -s.camera.orthographicSize + .01f);
		}
	}

	[Fact]
	public void TrashEvery4SecondsRidesTheSeaWithItsCreature() {
		var s = GameScene.Build();
		var trash = GameController.me.createdTrash;
		s.Run("1");
		// The first trash appears on frame 2 and then one every 200 frames (4 s): the count is
		// still 1 at frame 202 and 2 at frame 403, and rises by frames 204 and 405.
		Assert.Empty(trash);
		s.Run("1");
		Assert.Single(trash);
		Near(OnSea(trash[0].startPercent), trash[0].transform.position, .001f);
		Assert.Single(Creatures, w => w.trash == trash[0]);
		var y = trash[0].transform.position.y;
		s.Run("20");
		Near(OnSea(trash[0].startPercent), trash[0].transform.position, .001f);
		// Riding the sea, it keeps its length fraction while its height moves with the waves.
		Assert.NotEqual(y, trash[0].transform.position.y, 2);
		s.Run("180");
		Assert.Single(trash);
		s.Run("2");
		Assert.Equal(2, trash.Count);
		Assert.Single(Creatures, w => w.trash == trash[1]);
		s.Run("199");
		Assert.Equal(2, trash.Count);
		s.Run("2");
		Assert.Equal(3, trash.Count);
	}

	[Fact]
	public void PlayerMovesWithKeysAndMouseAndCollectsTrash() {
		var s = GameScene.Build();
		var gc = s.gameController;
		s.Run("2");
		Func<float> at = () => gc.SeaPop.objectPlacement[s.player.seaPopIndex];
		Func<float> x = () => s.player.transform.position.x;
		float x0 = x();
		s.Run("10 D");
		// Each frame with D held adds 0.01 to the placement fraction: 10 frames give .1, then 5
		// with A bring it back to .05.
		Assert.Equal(.1f, at(), 3);
		Assert.True(x() > x0 + 1);
		Near(OnSea(at()), s.player.transform.position, .001f);
		x0 = x();
		s.Run("5 A");
		Assert.Equal(.05f, at(), 3);
		Assert.True(x() < x0 - .5f);
		// Holding the mouse at x 800 moves the player right like D, and at x 0 left like A, again
		// 0.01 per frame.
		s.Run("10 mouse 800 300");
		Assert.Equal(.15f, at(), 3);
		s.Run("5 mouse 0 300");
		Assert.Equal(.1f, at(), 3);
		float t = Clock;
		// An unknown key name rejects the whole script: no frame runs, so neither placement nor
		// clock moves.
		Assert.StartsWith("not a key name: Foo", s.Run("5 D Foo"));
		Assert.Equal(.1f, at(), 3);
		Assert.Equal(t, Clock);

		var trash = gc.createdTrash[0];
		Assert.Single(Creatures);
		// Frames needed to reach the trash: its fraction minus the player's, divided by the
		// per-frame speed.
		s.Run((int)Math.Round((trash.startPercent - at()) / s.player.speed) + " D");
		Assert.Equal(1, gc.trashCollected);
		Assert.False(trash.gameObject.activeSelf);
		Assert.Equal("Trash Picked Up:1", s.gamePlayScreen.TrashPicked.text);
		// Its creature came too late: it leaves without eating.
		Assert.Empty(Creatures);
		Assert.Equal(0, gc.trashEaten);
		Assert.Equal("Trash Eaten:0", s.gamePlayScreen.TrashEaten.text);
	}

	[Fact]
	public void WildlifeReachingItsTrashFirstEatsIt() {
		var s = GameScene.Build();
		var gc = s.gameController;
		s.Run("100");
		var trash = gc.createdTrash[0];
		var creature = Assert.Single(Creatures);
		// The creature starts out of reach; 100 frames later it has eaten the trash and left.
		Assert.True(Vector3.Distance(creature.transform.position, trash.transform.position) > creature.reach);
		Assert.Equal(0, gc.trashEaten);
		s.Run("100");
		Assert.Equal(1, gc.trashEaten);
		Assert.Equal("Trash Eaten:1", s.gamePlayScreen.TrashEaten.text);
		Assert.False(trash.gameObject.activeSelf);
		Assert.Empty(Creatures);
		Assert.Equal(0, gc.trashCollected);
		Assert.Equal("Trash Picked Up:0", s.gamePlayScreen.TrashPicked.text);
	}

	[Fact]
	public void ReplayKeysStopStartAndReplayFromZero() {
		var s = GameScene.Build();
		s.Run("2");
		var p0 = s.player.transform.position;
		var recorded = new List<(float time, float x)>();
		for (int i = 0; i < 40; i++) {
			s.Run("1 D");
			recorded.Add((Clock, s.player.transform.position.x));
		}
		// T stops the clock; Space resumes it, and a second Space stops it again.
		s.Run("1 T");
		float t = Clock;
		s.Run("20");
		Assert.Equal(t, Clock);
		s.Run("1 Space");
		s.Run("10");
		// The Space frame itself adds nothing to the clock; only the ten frames after it count.
		Assert.Equal(t + .2f, Clock, 3);
		s.Run("1 Space");
		t = Clock;
		s.Run("10");
		Assert.Equal(t, Clock);

		// Backspace resets the clock to 0 and puts the player back where it stood before the
		// recorded moves.
		s.Run("1 Backspace");
		Assert.Equal(0, Clock);
		Near(p0, s.player.transform.position, .001f);
		s.Run("1 Space");
		s.Run("20");
		// Once replay resumes, the player must be within 0.2 of the x recorded at the nearest
		// time.
		var then = recorded.OrderBy(r => Math.Abs(r.time - Clock)).First();
		Assert.InRange(s.player.transform.position.x, then.x - .2f, then.x + .2f);
	}
}
