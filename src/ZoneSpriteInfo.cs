/*
 * Component holding a serialized list of UpgradeSpriteInfo entries; its Start method does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZoneSpriteInfo : MonoBehaviour
{
	public List<UpgradeSpriteInfo> upgradeSpriteInfo;

	private void Start()
	{
	}
}
