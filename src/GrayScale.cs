using UnityEngine;

/// <summary>
/// Greys out the graphic of its object while enabled; _EffectAmount is how grey (1 = fully grey,
/// 0 = original colours). ForceMaterial, when set, is the material drawn with instead of the
/// graphic's own.
/// </summary>
public class GrayScale : MonoBehaviour
{
	public float _EffectAmount = 1f;
	public Material ForceMaterial;
}
