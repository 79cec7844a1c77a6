/*
 * Declares an empty MonoBehaviour with no members of its own.
 */
using DG.Tweening;
using UnityEngine;

public class Zones : MonoBehaviour
{
}
