/*
 * Keeps a list of curve objects under one parent and applies settings, saving and loading to all
 * of them at once. Most of the public methods send a value through DoThingToCurves, which calls
 * one private per-curve method on each list entry. CreateCurve and CreatePhysicsCurve are the only
 * places that add curves, and each names and parents the new curve. Update also moves a follower
 * sphere along the whole collection, treating the curves as equal time slices.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

[ExecuteInEditMode]
public class CurveCollection : MonoBehaviour {

    /// <summary>
    /// One signature serves every per-curve action. Each action reads only the argument it needs
    /// and ignores the rest.
    /// </summary>
    private delegate void CurveGroupDelegate(CurveObject co, bool b = false, string str = "", int i = 0, float n = 0);

    public GameObject follower;
    public List<CurveObject> curveList = new List<CurveObject>();
    /// <summary>
    /// Only files with this extension are loaded back by LoadFromDirectory. SaveCurve uses the same
    /// extension.
    /// </summary>
    string curveFileExtension = ".txt";

    /// <summary>
    /// Because of ExecuteInEditMode this also runs in the editor. It creates a sphere if none is
    /// assigned, and from the next frame moves it across the collection over seconds 0 to 20 of
    /// Time.time.
    /// </summary>
    void Update()
    {
        if (follower == null)
        {
            follower = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        }
        else
        {
            follower.transform.position = GetCurveCollectionLerp(0, 20, Time.time);
        }
    }

    /// <summary>
    /// Gives each curve an equal share of the time span and lerps along the curve whose share holds
    /// currentTime. For example, with 4 curves over 0 to 20 at time 12, time01 is 0.6, the index is
    /// floor(2.4) = 2, each curve lasts 5, and curve 2 is lerped between 10 and 15. At timeEnd or
    /// later the index reaches Count and the result is zero.
    /// </summary>
    public Vector3 GetCurveCollectionLerp(float timeStart, float timeEnd, float currentTime)
    {
        if (curveList.Count <= 0) { return Vector3.zero; }
        float time01 = (currentTime - timeStart) / (timeEnd - timeStart);
        int curveIndex1 = Mathf.FloorToInt(curveList.Count * time01);
        int curveIndex2 = curveIndex1 + 1;
        if (curveList.Count <= curveIndex1) { return Vector3.zero; }

        // How long each curve lasts
        float collectionTime = timeEnd - timeStart;
        float curveTime = collectionTime / curveList.Count;

        float timeOffset1 = curveIndex1 * curveTime + timeStart;
        float timeOffset2 = curveIndex2 * curveTime + timeStart;

        return curveList[curveIndex1].GetCurveLerp(timeOffset1, timeOffset2, currentTime);
    }

    void DoThingToCurves(CurveGroupDelegate curveGroupDelegate, bool b = false, string str = "", int i = 0, float n = 0)
    {
        foreach (CurveObject curveObject in curveList)
        {
            curveGroupDelegate(curveObject, b, str, i, n);
        }
    }

    private void SetCPVisibility(CurveObject co, bool b = false, string str = "", int i = 0, float n = 0)
    {
        co.ToggleControlPointVisibility(b);
    }

    private void SetCPCVisibility(CurveObject co, bool b = false, string str = "", int i = 0, float n = 0)
    {
        co.DisplayControlPointConnections = b;
    }

    private void SaveCurve(CurveObject co, bool b = false, string str = "", int i = 0, float n = 0)
    {
        co.SaveToFile(str + co.name + curveFileExtension);
    }

    private void SetCurveSubdivisionDel(CurveObject co, bool b = false, string str = "", int i = 0, float n = 0)
    {
        co.subdivisions = i;
    }

    private void SetCurveMeshDisplay(CurveObject co, bool b = false, string str = "", int i = 0, float n = 0)
    {
        co.meshDisplay = b;
    }

    private void SetCurveUpdate(CurveObject co, bool b = false, string str = "", int i = 0, float n = 0)
    {
        co.updateCurve = b;
        if (b)
        {
            co.UpdateCurve();
        }
    }

    public void SetCollectionUpdate(bool display)
    {
        DoThingToCurves(SetCurveUpdate, display);
    }

    public void SetCollectionMeshDisplay(bool display)
    {
        DoThingToCurves(SetCurveMeshDisplay, display);
    }

    public void SetCPVis(bool display)
    {
        DoThingToCurves(SetCPVisibility, display);
    }

    public void SetCPCVis(bool display)
    {
        DoThingToCurves(SetCPCVisibility, display);
    }

    /// <summary>
    /// Adds a separator if there is none, so each file path is the folder plus the curve's name
    /// plus the extension. Curves with the same name write to the same file.
    /// </summary>
    public void SaveAllCurves(string path)
    {
        if (!path.EndsWith("\\") && !path.EndsWith("/")) { path += "/"; }
        Debug.Log(path);

        DoThingToCurves(SaveCurve, str: path);
    }

    public void SetCurveSubdivision(int subd)
    {
        DoThingToCurves(SetCurveSubdivisionDel, i: subd);
    }

    /// <summary>
    /// Numbers the curves from 1 in list order, which matches the names that CreateCurve gives.
    /// </summary>
    public void RenameToGeneric()
    {
        for (int i = 1; i <= curveList.Count; i++)
        {
            curveList[i - 1].name = "Curve" + i;
        }
    }

    public CurveObject CreateCurve()
    {
        CurveObject newCurveObject = CurveObject.CreateCurve();
        // The name uses the count before the add, so the curves become Curve1, Curve2 and so on.
        newCurveObject.name = "Curve" + (curveList.Count + 1);
        newCurveObject.transform.parent = transform;
        curveList.Add(newCurveObject);
        return newCurveObject;
    }

    public CurveObject CreatePhysicsCurve()
    {
        PhysicsCurve newCurveObject = (PhysicsCurve)PhysicsCurve.CreateCurve();
        newCurveObject.name = "Curve" + (curveList.Count + 1);
        newCurveObject.transform.parent = transform;
        curveList.Add(newCurveObject);
        return newCurveObject;
    }

    /// <summary>
    /// Adds one new curve per JSON entry on top of the existing ones, without clearing first.
    /// </summary>
    public void LoadCurveCollection(JSONObject curveCollection)
    {
        if (curveCollection.list.Count > 0)
        {
            foreach (JSONObject curveJSON in curveCollection.list)
            {
                CurveObject co = CreateCurve();
                co.LoadCurve(curveJSON);
            }
        }
    }


    /// <summary>
    /// Replaces the whole collection only if the folder exists. Only files directly in that folder
    /// are read, in the order GetFiles returns them.
    /// </summary>
    public void LoadFromDirectory(string path)
    {
        if (Directory.Exists(path))
        {
            ClearCurves();
            string[] paths = Directory.GetFiles(path);
            foreach (string filePath in paths)
            {
                if (filePath.EndsWith(curveFileExtension))
                {
                    CurveObject co = CreateCurve();
                    string fileContents = File.ReadAllText(filePath);
                    Debug.Log(fileContents);
                    // Each file's whole text is parsed as the JSON of one curve.
                    co.LoadCurve(JSONObject.Create(fileContents, -2, false, false));
                }
            }
        }
    }

    public void ClearCurves()
    {
        foreach (CurveObject co in curveList)
        {
            // DestroyImmediate is used because this may run in edit mode, where deferred Destroy
            // is not available.
            DestroyImmediate(co.gameObject);
        }
        curveList.Clear();
    }
}
