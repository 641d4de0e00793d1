/*
 * Builds and animates the sea: a spiral curve spanning the camera view, a filled shape beneath it,
 * and a populator that places trash and other objects along the curve. Start sizes the curve from
 * the main camera. Each physics step, FixedUpdate drives wave twist, offset and height from trash
 * collected and redraws the sea bottom. It also spawns trash on a timer read from
 * TimeRecordController. Trash handed to AddTrashToWater is attached to the populator and triggers
 * wildlife generation.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Timing settings for periodic spawning; FixedUpdate reads lastGenerated and currentGenTime.
/// </summary>
public class GenerationData {
	[SerializeField]
	public float lastGenerated;
	[SerializeField]
	public float minGenerationTime;
	[SerializeField]
	public float maxGenerationTime;
	[SerializeField]
	public float currentGenTime;
	[SerializeField]
	public AnimationCurve minGenProgression = new AnimationCurve(new Keyframe() { time = 0f, value = 1f }, new Keyframe());
	[SerializeField]
	public AnimationCurve maxGenProgression = new AnimationCurve(new Keyframe(), new Keyframe());
}

public class GameController : MonoBehaviour {
	static GameController _me;
	public static GameController me {
		get {
			return _me;
		}
	}

	public Vector3 leftHorizon;
	public Vector3 rightHorizon;
	public Vector3 screenWorldDimensions;

	public int trashCollected = 0;
	public int trashEaten = 0;
	public int startTrashOffset;

	public CurveObject SeaSkin;
	public CurvePopulator SeaPop;

	public ShapeDraw SeaBottom;
	private Vector3[] seaBottomVerts;

	public AnimationCurve seaHeight;
	public AnimationCurve waveFrequency;
	public AnimationCurve waveAnimation;
	public float waveAnimationValue;
	public float waveAnimationStep;

	[SerializeField]
	public GenerationData wildLifeGenData = new GenerationData();
	[SerializeField]
	public GenerationData JunkGenData = new GenerationData();

	private bool hasSetup;

	private BoxCollider SeaBottomBox;

	public int collectionPar = 10;

	public List<Trash> createdTrash = new List<Trash>();

	public float offScreenMargin = 0.25f;

	void Awake() {
		_me = this;
	}

	// Use this for initialization
	void Start() {
		SetupSeaSkin();

		hasSetup = true;
	}

	Vector2[] graphPoints = new Vector2[0];
	void FixedUpdate() {
		// Progress is trashCollected over collectionPar as a float, so 5 of 10 gives 0.5 instead
		// of the integer 0; twist and offset also scale with the raw count plus startTrashOffset.
		SeaSkin.spiralTwist = (trashCollected + startTrashOffset) * (waveFrequency.Evaluate(trashCollected / (float) (collectionPar)));
		SeaSkin.spiralOffset = ((trashCollected + startTrashOffset) * waveAnimation.Evaluate(waveAnimationValue));
		SeaSkin.spiralRadius = seaHeight.Evaluate(trashCollected / (float) (collectionPar));
		// waveAnimationValue grows by waveAnimationStep each physics step and feeds the
		// waveAnimation curve on the next one.
		waveAnimationValue += waveAnimationStep;

		// The sea bottom is created on the first step, after SeaSkin exists, as a strip
		// alternating points on the curve with points on the bottom edge of the view.
		if (SeaBottom == null) {
			var go = new GameObject("SeaBottom");
			SeaBottom = go.AddComponent<ShapeDraw>();

			// With 40 subdivisions this is 80 vertices; index i maps to the fraction i / 78 along
			// the curve and across the view width.
			seaBottomVerts = new Vector3[SeaSkin.subdivisions * 2];
			for (int i = 0; i < seaBottomVerts.Length; i++) {
				if (i % 2 == 0) {
					var lerper = SeaSkin.GetCurveLengthDistributedLerp(0, 1, i * (1f / (seaBottomVerts.Length - 2)));
					seaBottomVerts[i] = new Vector3(lerper.x, lerper.y, rightHorizon.z);
				} else {
					seaBottomVerts[i] = new Vector3(
						leftHorizon.x + (i * (1f / (seaBottomVerts.Length - 2)) * screenWorldDimensions.x),
						leftHorizon.y - screenWorldDimensions.y / 2,
						rightHorizon.z
					);
				}
			}
			SeaBottom.DrawShape(seaBottomVerts);
		} else {
			for (int i = 0; i < seaBottomVerts.Length; i++) {
				if (i % 2 != 0) {
					// Here odd indices take curve points and even indices bottom-edge points, the
					// opposite of the first build.
					seaBottomVerts[i] = SeaSkin.GetCurveLengthDistributedLerp(0, 1, (i - 1) * (1f / (seaBottomVerts.Length - 2)));
				} else {
					seaBottomVerts[i] = new Vector3(
						leftHorizon.x + (i * (1f / (seaBottomVerts.Length - 2)) * screenWorldDimensions.x),
						leftHorizon.y - screenWorldDimensions.y / 2,
						rightHorizon.z
					);
				}
			}
			SeaBottom.DrawShape(seaBottomVerts);
		}

		//Junk Generation
		if ((TimeRecordController.me.globalTime - JunkGenData.lastGenerated) > JunkGenData.currentGenTime) {
			createdTrash.Add(Trash.GenerateTrash());
			JunkGenData.lastGenerated = TimeRecordController.me.globalTime;
			JunkGenData.currentGenTime = 4;
		}
		//Wildlife Generation can not be timed, instead it has to be tied to an event
	}

	public void SetupSeaSkin() {
		// Samples the view's top-left at depth 10 and bottom-right at depth 20; the horizons sit
		// at mid height and midway between those two depths.
		Vector3 topLeftWorld = Camera.main.ScreenToWorldPoint(new Vector3(0 - (offScreenMargin / 2), Screen.height, 10));
		Vector3 bottomRightWorld = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width + (offScreenMargin / 2), 0, 20));

		screenWorldDimensions = new Vector3(bottomRightWorld.x - topLeftWorld.x, topLeftWorld.y - bottomRightWorld.y, topLeftWorld.z - bottomRightWorld.z);

		leftHorizon = new Vector3(topLeftWorld.x, topLeftWorld.y - screenWorldDimensions.y / 2, bottomRightWorld.z + (screenWorldDimensions.z / 2));
		rightHorizon = new Vector3(bottomRightWorld.x, topLeftWorld.y - screenWorldDimensions.y / 2, bottomRightWorld.z + (screenWorldDimensions.z / 2));
		// The curve runs through the left horizon, the midpoint and the right horizon.
		SeaSkin = CurveObject.CreateCurve(new Vector3[] { leftHorizon, Vector3.Lerp(leftHorizon, rightHorizon, .5f), rightHorizon });
		SeaSkin.name = "SeaSkin";
		SeaSkin.meshDisplay = true;
		SeaSkin.spiral = true;
		SeaSkin.updateCurve = true;
		SeaSkin.subdivisions = 40;
		SeaSkin.widthDivisions = 6;
		SeaSkin.radius = .15f;

		// The populator lives on the curve object, and Player and AddTrashToWater register objects
		// with it.
		SeaPop = SeaSkin.gameObject.AddComponent<CurvePopulator>();
		SeaPop.updatePlacement = true;
		SeaPop.placeEvenly = false;
		SeaPop.orientObjects = true;
		SeaPop.useOrientationOffsets = true;
	}

	public void AddTrashToWater(Trash newTrash) {
		SeaPop.AddObject(newTrash.transform);
		// objectPlacement and orientationOffsets are indexed in parallel with placedObjects, so
		// the new object's settings go at the last index.
		SeaPop.objectPlacement[SeaPop.placedObjects.Count - 1] = newTrash.startPercent;
		SeaPop.orientationOffsets[SeaPop.placedObjects.Count - 1] = newTrash.transform.localEulerAngles;
		WildLife.GenerateWildLife(newTrash);
	}
}
