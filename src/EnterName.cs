/*
 * Lets the player edit their user name, prefilled from the current player, and sends it to the
 * server. Update keeps a warning and the main button in step with validity, and a successful save
 * moves on to the next queued popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnterName : Popup {
    private GameObject m_worning;
    private InputField m_input;

    private bool m_currentIsValid = true;

    protected override void Awake() {
        base.Awake();
        AddOnMainBtnClick(SetName);

        m_worning = transform.Find("Canvas/Frame/Warning").gameObject;
        m_worning.SetActive(false);

        m_input = transform.Find("Canvas/Frame/InputField").GetComponent<InputField>();
        m_input.text = UserState.CurrentPlayer.userName;
    }

    private bool IsNameValid() {
        // Spaces are ignored, so "ab c" counts 3 and is invalid while "ab cd" counts 4 and passes.
        return m_input.text.Replace(" ", string.Empty).Length > 3;
    }

    private void SetName() {
        Singleton<NetworkManager>.Instance.SetUserName(m_input.text, delegate(NetworkResponse r) {
            if (r.IsSuccessful) {
                GameManager.Instance.ShowNextPopup();
                Close();
                UIManager.Instance.isLoginDialogShowing = false;
            }
            else {
                m_mainButton.interactable = true;
            }
            UIManager.Instance.navigationBar.CheckHiddenButtons();
        });
    }

    private void Update() {
        // Runs only when validity flips; starting from true means an invalid prefilled name shows
        // the warning on the first frame.
        if (m_currentIsValid != IsNameValid()) {
            m_currentIsValid = IsNameValid();
            m_worning.SetActive(!m_currentIsValid);
            m_mainButton.interactable = m_currentIsValid;
        }
    }
}
