/*
 * Builds a single-button message popup from a prefab: Display fetches the prefab, fills the title,
 * body and button label from localization keys, and pushes it onto the UI manager's popup stack
 * when a manager exists. Display writes to text fields that only Awake assigns, so Awake must
 * already have run on the fetched object.
 */
using UnityEngine;
using UnityEngine.UI;

public class Message : Popup 
{
    private Text m_title;
    private Text m_content;
    private Text m_buttonText;

    public static Message Display(string titleKey, string contentKey, string buttonTextKey = "ok")
    {
        var popup = AssetUtils.GetGameObject("UI/Popups/Message");
        var message = popup.GetComponent<Message>();
        message.m_title.text = Localize.Get(titleKey);
        message.m_content.text = Localize.Get(contentKey, message.m_content);
        message.m_buttonText.text = Localize.Get(buttonTextKey);

        if (null != UIManager.Instance)
            UIManager.Instance.PushPopupUI(popup);
        return message;
    }

    protected override void Awake()
    {
        base.Awake();

        m_title = m_canvas.transform.Find("Frame/Title").GetComponent<Text>();
        m_content = m_canvas.transform.Find("Frame/Content").GetComponent<Text>();
        m_buttonText = m_mainButton.transform.Find("Text").GetComponent<Text>();
    }

	/// <summary>
	/// Returns this so the call can be chained after Display, as in
	/// Display(...).SetCloseOnMainBtnClick(); Close runs after the base listener that disables the
	/// button.
	/// </summary>
	public Message SetCloseOnMainBtnClick ()
	{
		AddOnMainBtnClick(Close);

		return this;
	}
}
