using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Utils {

	/// <summary>
	/// Shows or hides the target at once, fading its AlphaCollector with useAlpha, then runs
	/// endAction. Hiding leaves the object active: callers deactivate it in endAction.
	/// </summary>
	public static void playTween(this GameObject target, bool visible, Action<GameObject> endAction = null, bool useAlpha = false)
	{
		if (visible)
		{
			target.SetActive(true);
		}
		if (useAlpha)
		{
			target.GetComponent<AlphaCollector>().alpha = visible ? 1 : 0;
		}
		if (endAction != null)
		{
			endAction(target);
		}
	}

	public static void setVisibleTween(GameObject target, bool visible)
	{
		if (target.activeSelf != visible)
		{
			target.playTween(visible, (e) => {
				e.SetActive(visible);
			});
		}
	}

	/// <summary>
	/// Sets the public field of that name; a string is converted to the field's type. An unknown
	/// name changes nothing.
	/// </summary>
	public static void SetField(object target, string name, object value)
	{
		var field = target.GetType().GetField(name);
		if (field != null)
		{
			field.SetValue(target, value is string ? Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture) : value);
		}
	}

	/// <summary>
	/// Puts value at index, growing the list as needed.
	/// </summary>
	public static void AddAt(this List<string> list, int index, string value)
	{
		while (list.Count <= index)
		{
			list.Add(null);
		}
		list[index] = value;
	}
}
