/*
 * Keeps one child object per background under this transform, keyed by child name, and shows one
 * of them at a time. Awake fills the map and registers the single static instance, so Switch only
 * works once Awake has run. A switch fades the chosen sprite in and the rest out with DOTween, or
 * flips them at once when the duration is zero.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Background : MonoBehaviour
{
    string currBackground;
    Dictionary<string, GameObject> backgrounds;
    static Background instance;

    void Awake()
    {
        instance = this;
        backgrounds = new Dictionary<string, GameObject>();
        foreach (Transform child in transform)
        {
            backgrounds[child.name] = child.gameObject;
        }
        // Only the name is set here; no child is shown or hidden, so the scene must start with the
        // "Default" child visible.
        currBackground = "Default";
    }

    public static void Switch(string name, float duration)
    {
        instance.SwitchImpl(name, duration);
    }

    void SwitchImpl(string name, float duration)
    {
        if (name == currBackground)
            return;
        currBackground = name;
        foreach (string key in backgrounds.Keys)
        {
            SpriteRenderer currSprite = backgrounds[key].GetComponent<SpriteRenderer>();
            // A fade still running from an earlier switch would undo this one.
            currSprite.DOKill();
            if (key == name)
            {
                currSprite.gameObject.SetActive(true);
                if (duration == 0f)
                {
                    currSprite.color = Color.white;
                }
                else
                {
                    // Starting from full transparency makes the fade-in begin at zero even when
                    // the sprite was still partly visible.
                    currSprite.color = new Color(1, 1, 1, 0);
                    currSprite.DOColor(Color.white, duration).SetEase(Ease.OutCubic);
                }
            }
            else
            {
                if (duration == 0f)
                {
                    currSprite.gameObject.SetActive(false);
                }
                else
                {
                    // The sprite is deactivated only when its fade ends; DOKill on a later switch
                    // drops this callback, so a sprite that is chosen again mid-fade stays active.
                    currSprite.DOColor(new Color(1, 1, 1, 0), duration).SetEase(Ease.OutSine).OnComplete(() => currSprite.gameObject.SetActive(false));
                }
            }
        }
    }
}
