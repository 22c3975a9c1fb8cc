/*
 * Fades every renderer under this object by scaling each material's starting color alpha by one
 * shared factor. Awake records the starting alpha of each material that has _Color or _TintColor,
 * and setting alpha multiplies those stored values.
 */
using UnityEngine;
using System.Collections.Generic;

public class AlphaCollector : MonoBehaviour
{
	private readonly Dictionary<Material, float> materialsDictionary = new Dictionary<Material, float>();

	private float _alpha = 1f;

	private void Awake()
	{
		var renderers = GetComponentsInChildren<Renderer>();
		foreach (var renderer in renderers)
		{
			// Reading renderer.materials gives this renderer its own material instances, and
			// OnDestroy later destroys those instances.
			foreach (var material in renderer.materials)
			{
				if (!string.IsNullOrEmpty(getColorName(material)))
				{
					materialsDictionary[material] = material.GetColor(getColorName(material)).a;
				}
			}
		}
	}

	public float alpha
	{
		get
		{
			return _alpha;
		}
		set
		{
			_alpha = value;
			foreach (var material in materialsDictionary.Keys)
			{
				// Example: a stored alpha of 0.8 with value 0.5 gives 0.4. A value set before
				// Awake is kept only in _alpha and is not applied to any material.
				setAlphaMaterial(material, materialsDictionary[material]*value);
			}
		}
	}

	private static void setAlphaMaterial(Material material, float alphaValue)
	{
		var color = material.GetColor(getColorName(material));
		color.a = alphaValue;
		material.SetColor(getColorName(material), color);
	}

	private static string getColorName(Material material)
	{
		if (material.HasProperty("_Color"))
		{
			return "_Color";
		}
		else if (material.HasProperty("_TintColor"))
		{
			return "_TintColor";
		}
		else
			return string.Empty;
	}

	private void OnDestroy()
	{
		foreach (var material in materialsDictionary.Keys)
		{
			DestroyImmediate(material);
		}
	}
}
