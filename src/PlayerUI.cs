/*
 * Fills a player badge: a title line, a background sized to that title, a portrait placed left of
 * the background, and a rank. The portrait starts as an island icon from a shared sprite atlas and
 * is replaced by the Facebook picture when it arrives, unless the object was destroyed in the
 * meantime. isAttack swaps the normal frame and background for purple ones.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

public class PlayerUI : MonoBehaviour {
    private bool destroyed;

    public static Dictionary<string, Sprite> PlayerIconsAtlas {
        get {
            // The atlas is loaded once on first access and shared by all instances; a duplicate
            // sprite name would make Add throw.
            if (playerIconsAtlas == null) {
                playerIconsAtlas = new Dictionary<string, Sprite>();
                var sprites = AssetUtils.GetSpritesFromAtlas("UI/Textures/PlayerIconsAtlas");
                foreach (Sprite sprite in sprites) {
                    playerIconsAtlas.Add(sprite.name, sprite);
                }
            }
            return playerIconsAtlas;
        }
    }
    private static Dictionary<string, Sprite> playerIconsAtlas = null;

    public void Init(UserState user, bool isAttack) {
        bool own = user.userID == UserState.CurrentPlayer.userID;
        string userName = user.userName;
        // Trim xxx xxx if possible
        if (own && user.fbUserID != null) {
            // Split with no arguments splits on whitespace; the first token longer than one
            // character wins, so a leading one-letter initial is skipped.
            string[] splitted = user.userName.Split();
            foreach (string str in splitted) {
                if (str.Length > 1) {
                    userName = str;
                    break;
                }
            }
        }
        Text text = transform.Find("Canvas/PlayerImage/Text").GetComponent<Text>();
        // The player's own island uses the generic label until the login dialog has been shown,
        // then the named form.
        text.text = own ? (user.isLoginDialogShown ? string.Format(Localize.Get("x's_Island"), userName) : Localize.Get("your_island")) : string.Format(Localize.Get("x's_Island"), userName);

        var generator = new TextGenerator();
        var settings = text.GetGenerationSettings(text.rectTransform.rect.size);
        float preferredWidth = generator.GetPreferredWidth(text.text, settings);

        transform.Find("Canvas/Back").gameObject.SetActive(!isAttack);
        transform.Find("Canvas/BackPurple").gameObject.SetActive(isAttack);

        var back = transform.Find("Canvas/Back" + (isAttack ? "Purple" : string.Empty)).GetComponent<Image>();
        // Turns the text width into a background width with 60 units of padding; 300 preferred
        // width at scale 0.5 gives 300 × 0.5 × 0.01 + 60 = 61.5.
        float backWidth = preferredWidth * text.transform.localScale.x * 0.01f + 60f;
        back.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, backWidth);

        Transform playerImage = transform.Find("Canvas/PlayerImage");
        // Places the portrait 30 units left of the background's left edge, found as its centre
        // minus half its width.
        playerImage.localPosition = new Vector3(back.transform.localPosition.x - 0.5f * backWidth - 30f, playerImage.localPosition.y, playerImage.localPosition.z);

        playerImage.Find("Frame").gameObject.SetActive(!isAttack);
        playerImage.Find("FramePurple").gameObject.SetActive(isAttack);
        playerImage.Find("IconMask/Icon").GetComponent<Image>().sprite = PlayerIconsAtlas["player_icon_" + user.currIslandConfig.islandName];
        if (user.fbUserID != null) {
            // When attacking, the full profile picture is requested only for the current player's
            // Facebook friends.
            bool needProfile = !isAttack || UserState.CurrentPlayer.fbFriendIds.Contains(user.fbUserID);
            Singleton<FacebookTextureCache>.Instance.GetPicture(needProfile, user.fbUserID, delegate(Texture2D texture) {
                // The flag keeps a late-arriving picture from being written into a destroyed
                // object.
                if (!destroyed && texture != null) {
                    playerImage.Find("IconMask/Icon").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
            });
        }
        playerImage.Find("Rank/RankText").GetComponent<Text>().text = user.rank.ToString();
    }

    public void Show(bool animate) {
        Utils.Show(gameObject, animate);
    }

    public void Hide(bool animate) {
        Utils.Hide(gameObject, animate);
    }

    private void OnDestroy() {
        destroyed = true;
    }
}
