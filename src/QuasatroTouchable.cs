using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a quiz answer collider: a tap on it touches it down, and ResetAll clears every touch when
/// a new question arrives.
/// </summary>
public class QuasatroTouchable : MonoBehaviour
{
	private static readonly List<QuasatroTouchable> touchables = new List<QuasatroTouchable>();

	public bool IsTouched { get; private set; }

	private void Awake()
	{
		touchables.Add(this);
	}

	private void OnDestroy()
	{
		touchables.Remove(this);
	}

	public void DoTouchDown()
	{
		IsTouched = true;
	}

	public static void ResetAll()
	{
		for (int i = 0; i < touchables.Count; i++)
		{
			touchables[i].IsTouched = false;
		}
	}
}
