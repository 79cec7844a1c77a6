/*
 * Holds one inspector value, a horizontal beam offset, on a GameObject.
 */
using UnityEngine;

public class AdditionalParams : MonoBehaviour {

	public float BeamOffsetX;
}
