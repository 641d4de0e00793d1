using UnityEngine;

/// <summary>
/// One recorded value under a name: a string, an int, a float, a bool, a Vector3 or a Quaternion.
/// </summary>
public class DataStore {
	public string str;
	public int i;
	public float n;
	public bool b;
	public Vector3 v3;
	public Quaternion q;

	/// <summary>
	/// An object with every field; b is kept as 0 or 1, v3 and q as objects of their components.
	/// </summary>
	public JSONObject Save() {
		JSONObject data = JSONObject.Create();
		data.AddField("str", str);
		data.AddField("i", i);
		data.AddField("n", n);
		data.AddField("b", b ? 1 : 0);

		JSONObject v3JSON = JSONObject.Create();
		v3JSON.AddField("x", v3.x);
		v3JSON.AddField("y", v3.y);
		v3JSON.AddField("z", v3.z);
		data.AddField("v3", v3JSON);

		JSONObject qJSON = JSONObject.Create();
		qJSON.AddField("x", q.x);
		qJSON.AddField("y", q.y);
		qJSON.AddField("z", q.z);
		qJSON.AddField("w", q.w);
		data.AddField("q", qJSON);

		return data;
	}

	public void Load(JSONObject data) {
		str = data.GetField("str").str;
		i = (int) data.GetField("i").n;
		n = data.GetField("n").n;
		b = data.GetField("b").n != 0;

		JSONObject v3JSON = data.GetField("v3");
		v3 = new Vector3(v3JSON.GetField("x").n, v3JSON.GetField("y").n, v3JSON.GetField("z").n);

		JSONObject qJSON = data.GetField("q");
		q = new Quaternion(qJSON.GetField("x").n, qJSON.GetField("y").n, qJSON.GetField("z").n, qJSON.GetField("w").n);
	}
}
