/*
 * Drives a shop tile that grants a reward for watching a rewarded video ad. The tile stays grey
 * and shows a countdown until the product's stored watch time passes the estimated server time. It
 * greys at partial strength while no ad is ready, and is clickable only when the product is
 * available and an ad is loaded. A click shows the ad, and a completed view asks the server for
 * the reward and plays a spins, gold or shield animation. Every path ends in OnAnimationEnd, which
 * restores the UI and recomputes the state. Awake must run before Init, which uses the button and
 * images it finds.
 */
using System;



using System.Text;

using UnityEngine;

using UnityEngine.UI;

using UnityEngine.Purchasing;

using DarkTonic.MasterAudio;

using DG.Tweening;

using Calvavo;



public class FreeOfferItem : MonoBehaviour {

   // service

   private Button m_buyButton;



   // view

   private Image m_background;

   private Image m_icon;

   private Text m_price;

   private Text m_unactivePrice;



   private string m_iconName;

   private string m_productID;



   private bool m_isActive;

   private bool m_isLoading;

   /// <summary>
   /// Seconds until the product can be watched again, or -1 when no time is stored for it; starts
   /// at int.MaxValue so the first comparison in Update differs.
   /// </summary>
   private int m_currentTimeLeft = int.MaxValue;

   private VideoRewardConfig m_config;



   private bool m_isWaitingForServerResponse;



   /// <summary>
   /// Expects Awake to have filled the view fields. Registers the click handler, gives the
   /// background and icon a disabled GrayScale component that SetActive toggles later, and then
   /// forces a first state update.
   /// </summary>
   public virtual void Init(VideoRewardConfig videoRewardConfig)

   {

       this.m_config = videoRewardConfig;



       this.m_productID = this.m_config.productID;



       this.m_buyButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnClick));



       foreach (Image _item in new Image[] { this.m_background, this.m_icon })

       {

           GrayScale _grayScale = _item.gameObject.AddComponent<GrayScale>();

           _grayScale.enabled = false;

       }



       // Forced because the fields start as inactive and not loading: an unforced SetActive(false)
       // would match them, return early and leave both price labels and the grey effect unset.
       this.UpdateState(true);

   }



   public void SetActive(bool p_isActive, bool force)

   {

       // Loading only applies to an active tile whose ad is not yet fetched; an inactive tile is
       // never loading.
       bool _isLoading = p_isActive && !HZIncentivizedAdWrapper.IsAvailable();



       // Skips the work when neither flag changed, so that calls from Update each frame stay
       // cheap.
       if(this.m_isActive == p_isActive && this.m_isLoading == _isLoading && !force)

       {

           return;

       }



       this.m_isActive = p_isActive;

       this.m_isLoading = _isLoading;



       // Greys the tile when it is inactive or loading.
       if (this.m_isActive && this.m_isLoading || !this.m_isActive)

       {

           foreach (Image _item in new Image[] { this.m_background, this.m_icon })

           {

               GrayScale _grayScale = _item.GetComponent<GrayScale>();

               // Loading uses a lighter grey (0.7) than inactive (1.0).
               _grayScale._EffectAmount = this.m_isLoading ? 0.7f : 1.0f;

               _grayScale.enabled = true;

           }

       }

       else

       {

           foreach (Image _item in new Image[] { this.m_background, this.m_icon })

           {

               GrayScale _grayScale = _item.GetComponent<GrayScale>();

               _grayScale.enabled = false;

           }

       }



       // The button stays clickable only when the tile is active and an ad is ready; the live
       // price label and the countdown label swap by activity alone.
       this.m_buyButton.enabled = this.m_isActive && !m_isLoading;

       this.m_price.gameObject.SetActive(m_isActive);

       this.m_unactivePrice.gameObject.SetActive(!m_isActive);

   }



   public bool IsAvailable()

   {

       // True when no next-watch time is stored for the product, or when that time already lies
       // before the estimated server time.
       return !UserState.CurrentPlayer.canWatchRewardedVideoTimes.ContainsKey(this.m_productID) || UserState.CurrentPlayer.canWatchRewardedVideoTimes[this.m_productID] < GameState.Instance.EstimatedServerTime;

   }



   /// <summary>
   /// Acts only if both the product timer and the ad provider allow it; otherwise the click does
   /// nothing.
   /// </summary>
   private void OnClick()

   {

       if (IsAvailable() && HZIncentivizedAdWrapper.IsAvailable())

       {

           // While this flag is set, Update stops refreshing the tile and UpdateState keeps the
           // "WATCH AD NOW" text.
           Shop.Instance.isAnimationOn = true;

           this.SetPressed(true);

           UIManager.Instance.ShowOverlayUI(false);



           // Keeps the app from rebooting when it resumes after the ad takes focus; switched back
           // on once the reward request is sent, or the ad is skipped or fails.
           AppStateManager.Instance.rebootOnResume = false;



           // Handles ad states by string: a completed view claims the reward; an incomplete view
           // or a failure just restores the UI; any other state is ignored.
           HZIncentivizedAdWrapper.AdDisplayListener _adListener = delegate(string adState, string adTag)

           {

               if (adState.Equals("incentivized_result_complete"))

               {

                   // Stores in PlayerPrefs that a reward is pending, with the product and the
                   // time, before the server request; the server callback clears all three keys
                   // whatever the result.
                   PlayerPrefsX.SetBool("haveAdReward", true);

                   PlayerPrefs.SetString("haveAdRewardID", m_productID);

                   PlayerPrefs.SetInt("haveAdRewardTime", GameState.Instance.EstimatedServerTime);



                   // Paired with EnableAutomaticUIUpdates in OnAnimationEnd, which every branch of
                   // the response handler reaches.
                   UIManager.Instance.DisableAutomaticUIUpdates();

                   NetworkManager.Instance.GetVideoReward(m_productID, (NetworkResponse response) =>

                   {                        

                       ErrorHandler.Instance.IncrementCounter(DebugInfoCounter.shop_offers_count);



                       UIManager.Instance.HideModalSpinner();

                       PlayerPrefsX.SetBool("haveAdReward", false);

                       PlayerPrefs.DeleteKey("haveAdRewardID");

                       PlayerPrefs.DeleteKey("haveAdRewardTime");



                       if (response.IsSuccessful)

                       {

                           int _productAmount = response.ResponseData.GetInt("productAmount");



                           // Parses the prize type from the server's string; Spins and Gold follow
                           // one timeline: text at 0 s, the giving animation at 0.5 s, particles
                           // at 0.8 s, and the end at 1.1 s.
                           switch ((PrizeType)Enum.Parse(typeof(PrizeType), response.ResponseData.GetString("productType")))

                           {

                               case PrizeType.Spins:

                                   string _spinsText = string.Format("+{0} SPINS", _productAmount);

                                   CommonAnimations.ShowPlusProductText(_spinsText, 1.0f);



                                   DOVirtual.DelayedCall(0.5f, delegate

                                   {

                                       CommonAnimations.ShowKidGivesAnimation(1.0f);

                                   });



                                   DOVirtual.DelayedCall(0.8f, delegate

                                   {

                                       CommonAnimations.ShowProductParticles(ProductType.Spins, _productAmount);

                                   });



                                   DOVirtual.DelayedCall(1.1f, this.OnAnimationEnd);

                                   break;

                               case PrizeType.Gold:

                                   string _goldText = string.Format("+{0} GOLD", Utils.NumberToShortString(_productAmount, 3, 0));

                                   CommonAnimations.ShowPlusProductText(_goldText, 1.0f);



                                   DOVirtual.DelayedCall(0.5f, delegate

                                   {

                                       CommonAnimations.ShowKidGivesAnimation(1.0f);

                                   });



                                   DOVirtual.DelayedCall(0.8f, delegate

                                   {

                                       // Particle count is scaled down from the gold amount: 10000
                                       // gold gives RoundToInt(5.0) = 5 particles, and amounts
                                       // under 1000 round to 0.
                                       CommonAnimations.ShowProductParticles(ProductType.Gold, Mathf.RoundToInt(_productAmount * 0.0005f));

                                   });



                                   DOVirtual.DelayedCall(1.1f, this.OnAnimationEnd);

                                   break;

                               case PrizeType.Shield:

                                   this.ShieldAnimation();

                                   break;

                               default:

                                   // An unrecognised prize type skips the animation but still
                                   // restores the UI.
                                   this.OnAnimationEnd();

                                   break;

                           }

                       }

                       else

                       {

                           OnAnimationEnd();

                       }

                   });



                   // Requests the next ad as soon as the reward request is sent, without waiting
                   // for the server's reply.
                   HZIncentivizedAdWrapper.Fetch();

                   AppStateManager.Instance.rebootOnResume = true;

               }

               else if (adState.Equals("incentivized_result_incomplete") ||

                         adState.Equals("failed"))

               {

                   AppStateManager.Instance.rebootOnResume = true;

                   this.OnAnimationEnd();

               }

           };



           HZIncentivizedAdWrapper.SetDisplayListener(_adListener);

           // The listener is installed before the ad is shown 0.5 s later, so no display state
           // arrives unhandled.
           DOVirtual.DelayedCall(0.5f, HZIncentivizedAdWrapper.Show);

       }

   }



   private void SetPressed(bool pressed)

   {

       this.m_buyButton.interactable = !pressed;

   }



   /// <summary>
   /// Recomputes the remaining time and the label texts, then applies activity through SetActive,
   /// which the force flag makes re-apply visuals even when nothing changed.
   /// </summary>
   protected void UpdateState(bool forceUpdateAssets = false)

   {

       m_currentTimeLeft = (UserState.CurrentPlayer.canWatchRewardedVideoTimes.ContainsKey(this.m_productID) ? UserState.CurrentPlayer.canWatchRewardedVideoTimes[this.m_productID] - GameState.Instance.EstimatedServerTime : -1);



       if (m_currentTimeLeft < 0)

       {

           // Past the wait, the live label reads "WATCH AD NOW" if an ad is ready or a reward
           // animation is running, else "LOADING..."; the countdown label is left as it was.
           if (HZIncentivizedAdWrapper.IsAvailable() || Shop.Instance.isAnimationOn)

           {

               this.m_price.text = "WATCH\nAD NOW";

           }

           else

           {

               this.m_price.text = "LOADING...";

           }

       }

       else

       {

           // While still waiting, only the countdown label is refreshed.
           this.m_unactivePrice.text = Utils.FormatTimerText(m_currentTimeLeft, 2);

       }



       this.SetActive(IsAvailable(), forceUpdateAssets);

   }



   /// <summary>
   /// Plays the shield reward: a burst and a shield spawned 22.6 units in front of the perspective
   /// UI camera, which rises and then flies into the resource bar's next shield slot.
   /// </summary>
   private void ShieldAnimation()

   {        

        MasterAudio.PlaySoundAndForget("reward");

        MasterAudio.PlaySoundAndForget("reward_shield");



        GameObject _prizePS = AssetUtils.GetGameObject("UI/Shop/FreeOfferPrizePS");

        _prizePS.transform.position = GameManager.Instance.perspectiveUICamera.transform.position + new Vector3(0.0f, 0.0f, 22.6f);

        _prizePS.layer = LayerMask.NameToLayer("UIPerspective");



        _prizePS.GetComponent<ParticleSystem>().Play();

        // The burst is destroyed after its own particle system duration.
        Utils.Destroy(_prizePS, _prizePS.GetComponent<ParticleSystem>().duration);



        Camera _uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();

        var shieldSkeletonAnim = AssetUtils.GetGameObject("UI/Shop/IconShield").GetComponent<SkeletonAnimation>();

        shieldSkeletonAnim.transform.position = GameManager.Instance.perspectiveUICamera.transform.position + new Vector3(0.0f, 0.0f, 22.6f);

        shieldSkeletonAnim.transform.DOLocalMoveZ(-0.25f, 0.05f).SetDelay(0.5f);

        shieldSkeletonAnim.GetComponent<MeshRenderer>().sortingOrder = 110;



        Vector3 _shieldTargetPosition = UIManager.Instance.resourceBar.GetNextShieldWorldPosition();

        // Aims 0.27 above the slot, on the z-plane given by the negated UI camera z.
        _shieldTargetPosition = new Vector3(_shieldTargetPosition.x, _shieldTargetPosition.y + 0.27f, -_uiCamera.transform.position.z);



        shieldSkeletonAnim.state.SetAnimation(0, "animation", false);

        shieldSkeletonAnim.transform.DOLocalMoveY(4f, 0.5f).SetRelative().SetDelay(0.2f);

        // Timeline from the start of the call: at 2.1 s the fly and the shrink begin together; the
        // shrink ends at 2.7 s and the shield is destroyed at 2.85 s; the fly ends at 2.8 s with a
        // hit burst; the shield count and OnAnimationEnd follow at 2.8 s.
        DOVirtual.DelayedCall(2.1f, delegate

        {

            shieldSkeletonAnim.transform.DOMove(_shieldTargetPosition, 0.7f).SetEase(Ease.InBack).OnComplete(delegate()

            {

                GameObject _hitPS = AssetUtils.GetGameObject("Common/Particles/ShieldHitPS");

                Vector3 hitPSPosition = _shieldTargetPosition - new Vector3(0.0f, 0.25f, 0.0f);

                _hitPS.transform.position = hitPSPosition;

                _hitPS.GetComponent<ParticleSystem>().Play();

                Utils.Destroy(_hitPS, 3.0f);

            });

            shieldSkeletonAnim.transform.DOScale(Vector3.one * 0.12f, 0.5f).SetDelay(0.1f).OnComplete(delegate()

            {

                Utils.Destroy(shieldSkeletonAnim.gameObject, 0.15f);



                DOVirtual.DelayedCall(0.1f, delegate()

                {

                    UIManager.Instance.resourceBar.UpdateShields();

                    this.OnAnimationEnd();

                });

            });

        });

   }



   /// <summary>
   /// Common exit of every click path: clears the animation flag, hides the spinner and overlay,
   /// re-enables the button, and recomputes the state so the new watch time shows.
   /// </summary>
   private void OnAnimationEnd()

   {

       Shop.Instance.isAnimationOn = false;



       UIManager.Instance.HideModalSpinner();

       UIManager.Instance.EnableAutomaticUIUpdates();

       UIManager.Instance.EnableUIInteractions(UIInteractionDisableKey.Shop);



       this.SetPressed(false);



       UIManager.Instance.HideOverlayUI();



       this.UpdateState();

   }



   private void Awake()

   {

       this.m_buyButton = this.GetComponent<Button>();



       this.m_background = this.transform.Find("Back").GetComponent<Image>();

       this.m_icon = this.transform.Find("Icon").GetComponent<Image>();

       this.m_price = this.transform.Find("Price").GetComponent<Text>();

       this.m_unactivePrice = this.transform.Find("UnactivePrice").GetComponent<Text>();

   }



   // Use this for initialization

   void Start()

   {

   }



   // Update is called once per frame

   void Update()

   {

        // Re-runs UpdateState when the remaining time moves away from the stored value; a missing
        // key gives the negated server time here.
        int _newTimeLeft = (UserState.CurrentPlayer.canWatchRewardedVideoTimes.ContainsKey(this.m_productID) ? UserState.CurrentPlayer.canWatchRewardedVideoTimes[this.m_productID] - GameState.Instance.EstimatedServerTime : -GameState.Instance.EstimatedServerTime);



        // Frozen during a reward animation, so the labels don't change under the running sequence.
        if (m_currentTimeLeft != _newTimeLeft && !Shop.Instance.isAnimationOn)

       {

           this.UpdateState();

       }

   }

}
