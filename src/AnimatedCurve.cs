/*
 * Records keyframe animation for a curve's shape settings, then plays it back by evaluating those
 * keyframes and writing the results onto the inherited curve fields. SetStartKeys snapshots the
 * current settings into startDataKeys. Later StoreDataKey calls pair each new value with its
 * snapshot, or add to an existing track. Tracks live in two parallel lists, animAttrs for
 * attribute names and animAttrData for their curves, so an index in one always names the entry at
 * the same index in the other. Update, SetToStart and TimedIndexEval feed evaluated values into
 * EvalData, and SaveCurve and LoadCurve carry both lists through JSON.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
[ExecuteInEditMode]
public class AnimatedCurve : CurveObject
{
    /// <summary>
    /// The member names match, by spelling, the strings used in startDataKeys, in animAttrs and in
    /// the EvalData switch. The comments give the value kind each one carries.
    /// </summary>
    public enum CurveAnimationAttributes
    {
        UNSET,
        spiral, // bool
        spiralRadius, // float
        spiralOffset, // float
        spiralTaper, // float
        spiralTwist, // float
        reverseSpiral, // bool
        tube, // bool
        innerRadius, // float
        radius, // float
        edgeOffset, // float
        twist, // float
        taper, // float
        uRepeat, // float
        vRepeat, // float
        uSquish, // float
        vSquish, // float
        uOffset, // float
        vOffset, // float
        taperCurveKey, // Vector3 - time, value, null
        curvePointPos, // Vector3 - x, y, z
    }

    /// <summary>
    /// Snapshot of every animatable value at the start of recording. StoreDataKey looks here for
    /// the first key of a new track.
    /// </summary>
    [SerializeField]
    public List<DataStore> startDataKeys = new List<DataStore>();

    /// <summary>
    /// Attribute name for each track. It must stay the same length and order as animAttrData.
    /// </summary>
    public List<string> animAttrs = new List<string>();
    [SerializeField]
    public List<CurveAnimData> animAttrData = new List<CurveAnimData>();

    private float startTime;
    public float StartTime {
        // The effective start is the stored start plus startDelay. Every use of StartTime,
        // including the first keyframe of each track, includes the delay.
        get { return startTime + startDelay; }
        set { startTime = value; }
    }

    public float startDelay;

    public float endTime;
    public float currentTime;
    public float timeStep;
    public bool simulate;

    public bool play;

    /// <summary>
    /// When true, Update subtracts StartTime from the clock before evaluating, so playback time is
    /// measured from the start rather than from zero.
    /// </summary>
    public bool offsetStart = true;

    private bool showCurveOptions;
    public bool ShowCurveOptions {
        get { return showCurveOptions; }
        set { showCurveOptions = value; }
    }
    private bool showAnimationUI;
    public bool ShowAnimationUI {
        get { return showAnimationUI; }
        set { showAnimationUI = value; }
    }
    private bool showStartData;
    public bool ShowStartData {
        get { return showStartData; }
        set { showStartData = value; }
    }
    private bool showAnimationData;
    public bool ShowAnimationData {
        get { return showAnimationData; }
        set { showAnimationData = value; }
    }
    private bool showAddAnimationUI;

    public bool ShowAddAnimationUI {
        get { return showAddAnimationUI; }
        set { showAddAnimationUI = value; }
    }

    private static Dictionary<string, int> af;

    /// <summary>
    /// Finds whether a track already exists for this attribute name and index. It matches on both,
    /// because curvePointPos and taperCurveKey keep one track per control point or per taper key.
    /// </summary>
    public bool HasIntAttr(int i, string str)
    {
        if (animAttrs.Contains(str))
        { // find the entry of this attribute with this index
            for (int j = 0; j < animAttrs.Count; j++)
            {
                // Relies on the two parallel lists having the same length.
                if (animAttrs[j] == str && animAttrData[j].i == i)
                {
                    return true;
                }
            }
        }

        return false;
    }


    public void StoreDataKey(float time, DataStore data)
    {
        int attrIndex = 0;
        // This condition is true exactly when HasIntAttr returns false, so a new track is made
        // only for a name and index pair that has none yet.
        if (!animAttrs.Contains(data.str) || (animAttrs.Contains(data.str) && !HasIntAttr(data.i, data.str)))
        {
            CurveAnimData cad = new CurveAnimData();

            // A new track needs a matching start snapshot. If SetStartKeys has not run, or has no
            // entry with this name and index, nothing is recorded.
            for (int i = 0; i < startDataKeys.Count; i++)
            {
                if (startDataKeys[i].str == data.str && startDataKeys[i].i == data.i)
                {
                    // Vector attributes get one curve per component in x, y and z. Each curve goes
                    // from its snapshot value at StartTime to the new value at time. For example,
                    // a control point at z 0 keyed to z 3 at time 2 gives a z curve from
                    // (StartTime, 0) to (2, 3).
                    if (data.str == CurveAnimationAttributes.curvePointPos.ToString())
                    {
                        cad.i = data.i;
                        cad.x = new AnimationCurve(
                            new Keyframe(StartTime, startDataKeys[i].v3.x),
                            new Keyframe(time, data.v3.x)
                        );
                        cad.y = new AnimationCurve(
                            new Keyframe(StartTime, startDataKeys[i].v3.y),
                            new Keyframe(time, data.v3.y)
                        );
                        cad.z = new AnimationCurve(
                            new Keyframe(StartTime, startDataKeys[i].v3.z),
                            new Keyframe(time, data.v3.z)
                        );
                        Debug.Log(startDataKeys[i].v3.z + ", " + data.v3.z);
                    }
                    else if (data.str == CurveAnimationAttributes.taperCurveKey.ToString())
                    { // should be the same as the layer
                        cad.i = data.i;
                        cad.x = new AnimationCurve(
                             new Keyframe(StartTime, startDataKeys[i].v3.x),
                             new Keyframe(time, data.v3.x)
                        );
                        cad.y = new AnimationCurve(
                            new Keyframe(StartTime, startDataKeys[i].v3.y),
                            new Keyframe(time, data.v3.y)
                        );
                    }
                    else if (data.str == CurveAnimationAttributes.tube.ToString() || data.str == CurveAnimationAttributes.spiral.ToString() || data.str == CurveAnimationAttributes.reverseSpiral.ToString())
                    {
                        cad.n = new AnimationCurve(
                             new Keyframe(StartTime, startDataKeys[i].b ? 1 : 0),
                             new Keyframe(time, data.b ? 1 : 0)
                        );
                    }
                    else
                    {
                        cad.n = new AnimationCurve(
                             new Keyframe(StartTime, startDataKeys[i].n),
                             new Keyframe(time, data.n)
                        );
                    }

                    // The name and its curves are appended together to keep the parallel lists
                    // aligned.
                    animAttrs.Add(data.str);
                    animAttrData.Add(cad);
                    return;
                }
            }
        }
        else
        { // if not, add it to the keyframe
            // This branch runs only after HasIntAttr found a match, so attrIndex is always set
            // here. If there are duplicates, the last matching index wins.
            for (int i = 0; i < animAttrs.Count; i++)
            {
                if (animAttrs[i] == data.str && animAttrData[i].i == data.i)
                {
                    attrIndex = i;
                }
            }

            if (data.str == CurveAnimationAttributes.curvePointPos.ToString())
            {
                // AddKey inserts the key by time order into the existing curves, so keys may be
                // recorded in any time order.
                animAttrData[attrIndex].x.AddKey(new Keyframe(time, data.v3.x));
                animAttrData[attrIndex].y.AddKey(new Keyframe(time, data.v3.y));
                animAttrData[attrIndex].z.AddKey(new Keyframe(time, data.v3.z));
            }
            else if (data.str == CurveAnimationAttributes.taperCurveKey.ToString())
            { // should be the same as the layer
                animAttrData[attrIndex].x.AddKey(new Keyframe(time, data.v3.x));
                animAttrData[attrIndex].y.AddKey(new Keyframe(time, data.v3.y));
            }
            else if (data.str == CurveAnimationAttributes.tube.ToString() || data.str == CurveAnimationAttributes.spiral.ToString() || data.str == CurveAnimationAttributes.reverseSpiral.ToString())
            {
                animAttrData[attrIndex].n.AddKey(new Keyframe(time, data.b ? 1 : 0));
            }
            else
            {
                animAttrData[attrIndex].n.AddKey(new Keyframe(time, data.n));
            }

        }
    }

    /// <summary>
    /// Replaces one snapshot entry in place. The index must already exist in startDataKeys.
    /// </summary>
    public void ChangeStartData(int index, DataStore data)
    {
        startDataKeys[index] = data;
    }

    /// <summary>
    /// Rebuilds the snapshot from scratch, so earlier start data is lost. It must run before
    /// StoreDataKey, which can only begin tracks that have a snapshot here.
    /// </summary>
    public void SetStartKeys()
    {
        startDataKeys.Clear();
        startDataKeys.Add(new DataStore { str = "spiral", b = this.spiral });
        startDataKeys.Add(new DataStore { str = "spiralRadius", n = this.spiralRadius });
        startDataKeys.Add(new DataStore { str = "spiralOffset", n = this.spiralOffset });
        startDataKeys.Add(new DataStore { str = "spiralTaper", n = this.spiralTaper });
        startDataKeys.Add(new DataStore { str = "spiralTwist", n = this.spiralTwist });
        startDataKeys.Add(new DataStore { str = "reverseSpiral", b = this.reverseSpiral });
        startDataKeys.Add(new DataStore { str = "tube", b = this.tube });
        startDataKeys.Add(new DataStore { str = "innerRadius", n = this.innerRadius });
        startDataKeys.Add(new DataStore { str = "radius", n = this.radius });
        startDataKeys.Add(new DataStore { str = "edgeOffset", n = this.edgeOffset });
        startDataKeys.Add(new DataStore { str = "twist", n = this.twist });
        startDataKeys.Add(new DataStore { str = "taper", n = this.taper });
        startDataKeys.Add(new DataStore { str = "uRepeat", n = this.uRepeat });
        startDataKeys.Add(new DataStore { str = "vRepeat", n = this.vRepeat });
        startDataKeys.Add(new DataStore { str = "uSquish", n = this.uSquish });
        startDataKeys.Add(new DataStore { str = "vSquish", n = this.vSquish });
        startDataKeys.Add(new DataStore { str = "uOffset", n = this.uOffset });
        startDataKeys.Add(new DataStore { str = "vOffset", n = this.vOffset });
        // One entry per taper key, with i as the key index and v3 holding (time, value, 0).
        for (int i = 0; i < taperCurve.keys.Length; i++)
        {
            startDataKeys.Add(new DataStore { str = "taperCurveKey", i = i, v3 = new Vector3(taperCurve.keys[i].time, taperCurve.keys[i].value, 0) });
        }
        // One entry per control point, with i as the list index, holding the point's local
        // position.
        for (int i = 0; i < curveControlPoints.Count; i++)
        {
            startDataKeys.Add(new DataStore { str = "curvePointPos", i = i, v3 = curveControlPoints[i].transform.localPosition });
        }
    }

    /// <summary>
    /// Sets the playback clock to StartTime and applies the tracks at that moment, which restores
    /// the recorded first values.
    /// </summary>
    public void SetToStart() {
        currentTime = StartTime;
        TimedIndexEval(StartTime);
    }

    /// <summary>
    /// Evaluates every track at the given time and hands each result to EvalData. Each DataStore
    /// gets n, b and v3, and EvalData reads only the field its attribute uses. A curve with no keys
    /// is evaluated along with the rest.
    /// </summary>
    public void TimedIndexEval(float currentTime)
    {
        for (int i = 0; i < animAttrs.Count; i++)
        {
            float n = animAttrData[i].n.Evaluate(currentTime);
            DataStore ds = new DataStore() {
                str = animAttrs[i],
                i = animAttrData[i].i,
                n = n,
                b = n >= .5f,
                v3 = new Vector3(
                    animAttrData[i].x.Evaluate(currentTime),
                    animAttrData[i].y.Evaluate(currentTime),
                    animAttrData[i].z.Evaluate(currentTime)
                )
            };
            EvalData(ds);
        }
    }

    /// <summary>
    /// Writes one value onto the matching inherited field, chosen by the attribute string. An
    /// unknown string changes nothing and is only logged.
    /// </summary>
    public void EvalData(DataStore data)
    {
        switch (data.str)
        {
            case "spiral":
                this.spiral = data.b;
                break;

            case "spiralRadius":
                this.spiralRadius = data.n;
                break;

            case "spiralOffset":
                this.spiralOffset = data.n;
                break;

            case "spiralTaper":
                this.spiralTaper = data.n;
                break;

            case "spiralTwist":
                this.spiralTwist = data.n;
                break;

            case "reverseSpiral":
                this.reverseSpiral = data.b;
                break;

            case "tube":
                this.tube = data.b;
                break;

            case "innerRadius":
                this.innerRadius = data.n;
                break;

            case "radius":
                this.radius = data.n;
                break;

            case "edgeOffset":
                this.edgeOffset = data.n;
                break;

            case "twist":
                this.twist = data.n;
                break;

            case "taper":
                this.taper = data.n;
                break;

            case "uRepeat":
                this.uRepeat = data.n;
                break;

            case "vRepeat":
                this.vRepeat = data.n;
                break;

            case "uSquish":
                this.uSquish = data.n;
                break;

            case "vSquish":
                this.vSquish = data.n;
                break;

            case "uOffset":
                this.uOffset = data.n;
                break;

            case "vOffset":
                this.vOffset = data.n;
                break;

            case "taperCurveKey":
                // MoveKey replaces the key at index i with the recorded time and value. The taper
                // curve must still have at least i+1 keys.
                this.taperCurve.MoveKey(data.i, new Keyframe(data.v3.x, data.v3.y));
                break;

            case "curvePointPos":
                // The index must still be valid for curveControlPoints, so removing control points
                // after recording changes which points tracks refer to.
                curveControlPoints[data.i].transform.localPosition = data.v3;
                break;

            default:
                Debug.Log("Fell Through on: " + data.str);
                break;
        }
    }

    // Update is called once per frame
    public override void Update()
    {
        // Playback happens only while play is set. In either mode the evaluated values are applied
        // before base.Update runs.
        if (play)
        {
            if (simulate)
            {
                // In simulate mode time moves a fixed timeStep each frame regardless of frame
                // rate. Once past endTime it wraps back to StartTime and loops.
                currentTime += timeStep;
                if (currentTime > endTime)
                {
                    currentTime = StartTime;
                }
                TimedIndexEval(offsetStart ? currentTime - StartTime : currentTime);
            }
            else
            {
                // Outside simulate mode the clock is the game time.
                TimedIndexEval(offsetStart ? Time.time - StartTime : Time.time);
            }
        }

        base.Update();
    }


    /// <summary>
    /// Adds an animationData object to the base curve JSON, holding two arrays in the same order as
    /// the parallel lists.
    /// </summary>
    public override JSONObject SaveCurve()
    {
        JSONObject baseJSON = base.SaveCurve();
        JSONObject attrJSON = JSONObject.Create();
        JSONObject oAnimAttrs = JSONObject.Create();
        for (int i = 0; i < animAttrs.Count; i++)
        {
            oAnimAttrs.Add(animAttrs[i]);
        }
        attrJSON.AddField("animAttrs", oAnimAttrs);

        JSONObject oAnimAttrData = JSONObject.Create();
        for (int i = 0; i < animAttrData.Count; i++)
        {
            oAnimAttrData.Add(animAttrData[i].Save());
        }
        attrJSON.AddField("animAttrData", oAnimAttrData);

        baseJSON.AddField("animationData", attrJSON);
        return baseJSON;
    }

    /// <summary>
    /// The base curve loads first. Loaded tracks are appended to whatever animAttrs and
    /// animAttrData already hold, and the two arrays are read separately, so their lengths match
    /// only if the JSON's arrays do.
    /// </summary>
    public override void LoadCurve(JSONObject curveJSON)
    {
        base.LoadCurve(curveJSON);
        if (curveJSON.HasField("animationData"))
        {
            curveJSON = curveJSON.GetField("animationData");
            if (curveJSON.HasField("animAttrs"))
            {
                foreach (JSONObject attrJSON in curveJSON.GetField("animAttrs").list)
                {
                    animAttrs.Add(attrJSON.str);
                }
            }

            if (curveJSON.HasField("animAttrData"))
            {
                JSONObject animAttrJSON = curveJSON.GetField("animAttrData");
                for (int i = 0; i < animAttrJSON.list.Count; i++)
                {
                    animAttrData.Add(CurveAnimData.Create(animAttrJSON.list[i]));
                }
            }
        }
    }

}

/// <summary>
/// One animation track. The n curve carries scalar and bool values, x, y and z carry vector
/// components, and i is the index of the control point or taper key, as set by StoreDataKey.
/// </summary>
[System.Serializable]
public class CurveAnimData
{
    public int i;
    public AnimationCurve n = new AnimationCurve();
    public AnimationCurve x = new AnimationCurve();
    public AnimationCurve y = new AnimationCurve();
    public AnimationCurve z = new AnimationCurve();

    public CurveAnimData() { }

    /// <summary>
    /// Lists every key of n, then x, then y, then z, one per line, with no label saying which curve
    /// each line came from.
    /// </summary>
    public override string ToString()
    {
        string str = string.Empty;
        if (n.keys.Length > 0)
        {
            for (int i = 0; i < n.keys.Length; i++)
            {
                str += KeyframeToString(n.keys[i]);
                str += "\n";
            }
        }

        if (x.keys.Length > 0)
        {
            for (int i = 0; i < x.keys.Length; i++)
            {
                str += KeyframeToString(x.keys[i]);
                str += "\n";
            }
        }

        if (y.keys.Length > 0)
        {
            for (int i = 0; i < y.keys.Length; i++)
            {
                str += KeyframeToString(y.keys[i]);
                str += "\n";
            }
        }

        if (z.keys.Length > 0)
        {
            for (int i = 0; i < z.keys.Length; i++)
            {
                str += KeyframeToString(z.keys[i]);
                str += "\n";
            }
        }

        return str;
    }

    public static string KeyframeToString(Keyframe k)
    {
        return "time: " + k.time + ", Value" + k.value;
    }

    /// <summary>
    /// Always writes i. Curves that are null or have no keys are left out, and Create then leaves
    /// those fields as new empty curves.
    /// </summary>
    public JSONObject Save()
    {
        JSONObject j = JSONObject.Create();
        j.AddField("i", this.i);
        if (n != null && n.keys.Length > 0)
        {
            j.AddField("n", JSONTemplates.FromAnimationCurve(n));
        }
        if (x != null && x.keys.Length > 0)
        {
            j.AddField("x", JSONTemplates.FromAnimationCurve(x));
        }
        if (y != null && y.keys.Length > 0)
        {
            j.AddField("y", JSONTemplates.FromAnimationCurve(y));
        }
        if (z != null && z.keys.Length > 0)
        {
            j.AddField("z", JSONTemplates.FromAnimationCurve(z));
        }

        return j;
    }

    /// <summary>
    /// Builds a fresh track from JSON. The "i" field is read without a HasField check, while the
    /// curve fields are optional.
    /// </summary>
    public static CurveAnimData Create(JSONObject data)
    {
        CurveAnimData cad = new CurveAnimData();
        cad.i = (int)data.GetField("i").n;
        if (data.HasField("n"))
        {
            cad.n = JSONTemplates.ToAnimationCurve(data.GetField("n"));
        }
        if (data.HasField("x"))
        {
            cad.x = JSONTemplates.ToAnimationCurve(data.GetField("x"));
        }
        if (data.HasField("y"))
        {
            cad.y = JSONTemplates.ToAnimationCurve(data.GetField("y"));
        }
        if (data.HasField("z"))
        {
            cad.z = JSONTemplates.ToAnimationCurve(data.GetField("z"));
        }
        return cad;
    }

    /// <summary>
    /// Unlike Create, this updates an existing instance and checks every field first.
    /// </summary>
    public void Load(JSONObject data)
    {
        if (data.HasField("i"))
        {
            this.i = (int)data.GetField("i").n;
        }
        AnimationCurve animCurve;
        if (data.HasField("n"))
        {
            // A curve that already has at least two keys is merged, with the loaded keys added by
            // time. An empty curve, a single-key curve or a null one is replaced outright.
            if (n != null && n.keys.Length > 1) {
                animCurve = JSONTemplates.ToAnimationCurve(data.GetField("n"));
                for (int i = 0; i < animCurve.keys.Length; i++) {
                    n.AddKey(animCurve.keys[i]);
                }
            }
            else {
                n = JSONTemplates.ToAnimationCurve(data.GetField("n"));
            }
        }
        if (data.HasField("x"))
        {
            if (x != null && x.keys.Length > 1)
            {
                animCurve = JSONTemplates.ToAnimationCurve(data.GetField("x"));
                for (int i = 0; i < animCurve.keys.Length; i++)
                {
                    x.AddKey(animCurve.keys[i]);
                }
            }
            else
            {
                x = JSONTemplates.ToAnimationCurve(data.GetField("x"));
            }
        }
        if (data.HasField("y"))
        {
            if (y != null && y.keys.Length > 1)
            {
                animCurve = JSONTemplates.ToAnimationCurve(data.GetField("y"));
                for (int i = 0; i < animCurve.keys.Length; i++)
                {
                    y.AddKey(animCurve.keys[i]);
                }
            }
            else
            {
                y = JSONTemplates.ToAnimationCurve(data.GetField("y"));
            }
        }
        if (data.HasField("z"))
        {
            if (z != null && z.keys.Length > 1)
            {
                animCurve = JSONTemplates.ToAnimationCurve(data.GetField("z"));
                for (int i = 0; i < animCurve.keys.Length; i++)
                {
                    z.AddKey(animCurve.keys[i]);
                }
            }
            else
            {
                z = JSONTemplates.ToAnimationCurve(data.GetField("z"));
            }
        }
    }
}
