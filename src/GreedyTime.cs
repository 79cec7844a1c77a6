/*
 * Plays a timed intro and then hands off to the roulette wheel. Start pops the title and tile in
 * from zero scale and spins the beams endlessly. After 2.5 s it fades every child Image, and 0.5 s
 * later it switches to the wheel screen, charges a tile and closes itself, about 3 s in all.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class GreedyTime : Popup  {
    public System.Action OnCloseCallback;

    private void Start() {
        UIManager.Instance.HideOverlayUI();
        MasterAudio.PlaySoundAndForget("super_tile_popup");

        GameObject title = m_canvas.transform.Find("Title").gameObject;
        GameObject tile = m_canvas.transform.Find("Tile").gameObject;
        GameObject beams = m_canvas.transform.Find("Tile/Beams").gameObject;

        Vector3 originTitleScale = title.transform.localScale;
        title.transform.localScale = Vector3.zero;
        // The title pops in 0.2 s after the tile; both take 0.3 s with an overshoot ease.
        title.transform.DOScale(originTitleScale, 0.3f).SetEase(Ease.OutBack).SetDelay(0.2f);

        Vector3 originTileScale = tile.transform.localScale;
        tile.transform.localScale = Vector3.zero;
        tile.transform.DOScale(originTileScale, 0.3f).SetEase(Ease.OutBack);

        // Incremental loops add another -90 degrees each second, so the rotation never snaps back.
        beams.transform.DORotate(new Vector3(0, 0, -90), 1.0f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);

        Utils.DelayedCall(transform, 2.5f, () => {
            foreach (var image in transform.GetComponentsInChildren<Image>()) {
                image.DOFade(0, 0.5f);
            }
            // This second delay is attached to the GameManager transform, not to this popup.
            Utils.DelayedCall(GameManager.Instance.transform, 0.5f, () => {
                GameManager.Instance.GoToRoulette(0.7f);
                GameManager.Instance.currentScreen = ScreenType.Wheel;   
                GameManager.Instance.roulette.Show(false, false);

                GameManager.Instance.roulette.ChargeTileAfterLevelUp();

                this.Close();
            });
        });
    }
}
