// Stands in for iTween, the tweening library: MoveTo, RotateTo and ValueTo run on the engine's clock
// as a component on the target that removes itself when done, eased linearly (the only easing the
// game asks for). ValueTo sends its "onupdate" message with the current value to "onupdatetarget".
// As in iTween, the argument keys are read without regard to case.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	enum Kind { Move, Rotate, Value }

	Kind m_kind;
	Hashtable m_args;
	Vector3 m_from;
	Vector3 m_to;
	float m_time;
	float m_elapsed;
	bool m_local;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[((string)args[i]).ToLowerInvariant()] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Move, args);
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Rotate, args);
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Value, args);
	}

	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.m_kind = kind;
		tween.m_args = args;
		tween.m_local = args.ContainsKey("islocal") && (bool)args["islocal"];
		tween.m_time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		Transform t = target.transform;
		switch (kind)
		{
			case Kind.Move:
				tween.m_from = tween.m_local ? t.localPosition : t.position;
				tween.m_to = new Vector3(Read(args, "x", tween.m_from.x), Read(args, "y", tween.m_from.y), Read(args, "z", tween.m_from.z));
				break;
			case Kind.Rotate:
				tween.m_from = tween.m_local ? t.localEulerAngles : t.eulerAngles;
				tween.m_to = (Vector3)args["rotation"];
				break;
			default:
				tween.m_from = (Vector3)args["from"];
				tween.m_to = (Vector3)args["to"];
				break;
		}
	}

	static float Read(Hashtable args, string key, float current)
	{
		return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : current;
	}

	void Update()
	{
		m_elapsed += Time.deltaTime;
		float p = m_time > 0f ? Mathf.Clamp01(m_elapsed / m_time) : 1f;
		switch (m_kind)
		{
			case Kind.Move:
				Vector3 position = Vector3.Lerp(m_from, m_to, p);
				if (m_local)
					transform.localPosition = position;
				else
					transform.position = position;
				break;
			case Kind.Rotate:
				Vector3 angles = new Vector3(Mathf.LerpAngle(m_from.x, m_to.x, p), Mathf.LerpAngle(m_from.y, m_to.y, p), Mathf.LerpAngle(m_from.z, m_to.z, p));
				if (m_local)
					transform.localEulerAngles = angles;
				else
					transform.eulerAngles = angles;
				break;
			default:
				GameObject receiver = m_args.ContainsKey("onupdatetarget") ? (GameObject)m_args["onupdatetarget"] : gameObject;
				receiver.SendMessage((string)m_args["onupdate"], Vector3.Lerp(m_from, m_to, p), SendMessageOptions.DontRequireReceiver);
				break;
		}
		if (p >= 1f)
		{
			Destroy(this);
		}
	}
}
