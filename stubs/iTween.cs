// Stand-in for iTween, the third-party tweening script (no registry serves it). A tween moves,
// turns or scales its object linearly over "time" scaled seconds after "delay" (time 0 is at once),
// then sends "oncomplete" to "oncompletetarget", else to the object. Keys are read in any case, and
// "islocal" needs nothing in the stand-in's flat scene.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutSine }

	string property;
	Vector3 from, to;
	float time, delay, elapsed;
	bool begun;
	string oncomplete;
	GameObject oncompletetarget;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, "position");
	public static void RotateTo(GameObject target, Hashtable args) => Launch(target, args, "rotation");
	public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, args, "scale");

	static object Get(Hashtable args, string key)
	{
		foreach (DictionaryEntry entry in args)
			if (entry.Key is string name && string.Equals(name, key, StringComparison.OrdinalIgnoreCase)) return entry.Value;
		return null;
	}

	static void Launch(GameObject target, Hashtable args, string property)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.property = property;
		tween.to = (Vector3)Get(args, property);
		tween.time = Convert.ToSingle(Get(args, "time") ?? 1f);
		tween.delay = Convert.ToSingle(Get(args, "delay") ?? 0f);
		tween.oncomplete = (string)Get(args, "oncomplete");
		tween.oncompletetarget = (GameObject)Get(args, "oncompletetarget") ?? target;
		if (tween.time <= 0 && tween.delay <= 0) tween.Update();
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		if (!begun)
		{
			begun = true;
			from = property == "position" ? transform.position : property == "scale" ? transform.localScale : transform.rotation.eulerAngles;
		}
		float t = time <= 0 ? 1 : Math.Min(1, (elapsed - delay) / time);
		Vector3 value = Vector3.Lerp(from, to, t);
		if (property == "position") transform.position = value;
		else if (property == "scale") transform.localScale = value;
		else transform.rotation = Quaternion.Euler(value);
		if (t < 1) return;
		Destroy(this);
		if (oncomplete != null) oncompletetarget.SendMessage(oncomplete);
	}
}
