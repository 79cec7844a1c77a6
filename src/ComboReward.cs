using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Boomlagoon.JSON;
using DG.Tweening;

/// <summary>
/// Reward card of a combo (prefab "UI/ComboUpgrade/ComboReward"): lists what the server granted,
/// and when its button is clicked plays the animation of each prize in turn, then raises Finished
/// and removes itself. The reward JSON holds the combo's items as the config's "combos" do:
/// {"comboId":"combo_1","items":[{"productType":"Gold","amount":5000}]}. The balances themselves come with the
/// server's user state; automatic UI updates, held back while the reward was pending, are turned
/// on again at the end.
/// </summary>
public class ComboReward : MonoBehaviour
{
	public event Action Finished;

	private Canvas m_canvas;
	private Transform m_frame;
	private Text m_title;
	private Text m_items;
	private Button m_button;

	private List<KeyValuePair<PrizeType, int>> m_prizes = new List<KeyValuePair<PrizeType, int>>();

	void Awake()
	{
		m_canvas = GetComponentInChildren<Canvas>();
		m_frame = m_canvas.transform.Find("Frame");
		m_title = m_frame.Find("Title").GetComponent<Text>();
		m_items = m_frame.Find("Items").GetComponent<Text>();
		m_button = m_frame.Find("Button").GetComponent<Button>();
		m_button.onClick.AddListener(Close);

		m_title.text = Localize.Get("combo_reward_title");
		m_button.transform.Find("Text").GetComponent<Text>().text = Localize.Get("collect");
		m_canvas.gameObject.SetActive(false);
	}

	/// <summary>
	/// id names the combo (e.g. "1" for completing an island, "2" for a special offer).
	/// </summary>
	public void Init(JSONObject reward, string id)
	{
		name = "ComboReward_" + id;
		m_prizes.Clear();
		StringBuilder lines = new StringBuilder();
		foreach (JSONValue item in reward.GetArray("items"))
		{
			string productType = item.Obj.GetString("productType");
			int amount = item.Obj.GetInt("amount");
			PrizeType prizeType;
			if (Enum.TryParse(productType, out prizeType))
				m_prizes.Add(new KeyValuePair<PrizeType, int>(prizeType, amount));
			if (lines.Length > 0)
				lines.Append("\n");
			lines.Append(string.Format(Localize.Get("+x_" + productType.ToLower()), amount));
		}
		m_items.text = lines.ToString();
	}

	public void Show(bool animate = true)
	{
		if (GameManager.Instance != null)
			m_canvas.worldCamera = GameManager.Instance.uiCamera;
		m_canvas.sortingOrder = 200;
		m_canvas.gameObject.SetActive(true);
		m_button.interactable = true;

		if (animate)
		{
			m_frame.localScale = Vector3.zero;
			m_frame.DOScale(1f, 0.5f).SetEase(Ease.OutBack);
		}
	}

	private void Close()
	{
		m_button.interactable = false;
		m_canvas.gameObject.SetActive(false);
		PlayPrize(0);
	}

	/// <summary>
	/// Plays prize index, and from its end the next one; after the last one the reward is done.
	/// </summary>
	private void PlayPrize(int index)
	{
		if (index >= m_prizes.Count)
		{
			if (UIManager.Instance != null)
				UIManager.Instance.EnableAutomaticUIUpdates();
			if (Finished != null)
				Finished();
			Utils.Destroy(gameObject);
			return;
		}
		CommonAnimations.PlayAnimationByPrize(m_prizes[index].Value, m_prizes[index].Key, () => PlayPrize(index + 1));
	}
}
