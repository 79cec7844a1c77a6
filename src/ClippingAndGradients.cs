using UnityEngine;

/// <summary>
/// Clip and gradient settings of a progress bar sprite, all fractions of its size from 0 to 1:
/// _ClipRight/_ClipUp are the unfilled part cut from the right/top, _MinGrad/_MaxGrad the
/// highlighted band along Y and _MinRightGrad/_MaxRightGrad the band along X.
/// </summary>
public class ClippingAndGradients : MonoBehaviour
{
	public float _ClipRight;
	public float _ClipUp;
	public float _MinGrad;
	public float _MaxGrad;
	public float _MinRightGrad;
	public float _MaxRightGrad;
}
