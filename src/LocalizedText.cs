using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the localized string of key in the Text of its object, from Start on and again whenever
/// key is changed.
/// </summary>
public class LocalizedText : MonoBehaviour
{
	public string key;

	private string shownKey;

	void Start()
	{
		Apply();
	}

	void Update()
	{
		if (key != shownKey)
			Apply();
	}

	private void Apply()
	{
		shownKey = key;
		Text text = GetComponent<Text>();
		if (text != null && !string.IsNullOrEmpty(key))
			text.text = Localize.Get(key);
	}
}
