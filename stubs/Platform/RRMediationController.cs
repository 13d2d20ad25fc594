// Stands in for the ad networks and their mediation (banners, interstitials, rewarded videos,
// offer walls). None is available: the controller is not implemented, no video or offer ever
// loads (requests get the failure events), no reward is pending (only test code may leave one,
// through PendingReward), and banners are only logged.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RRMediation
{
    public enum eMediator
    {
        ADMOB,
        FYBER,
        MOPUB
    }

    public enum eSceneAdSize
    {
        None,
        BANNER_TYPE_320x50,
        BANNER_TYPE_640x100,
        BANNER_TYPE_728x90
    }

    public static class RRAdNetworkMediationManager
    {
        /// <summary>
        /// A purchase made through a house ad (product id).
        /// </summary>
        public static event Action<string> houseAdIAPSuccess;
    }

    public class RRMediationController
    {
        public static RRMediationController INSTANCE = null;

        public static bool IsFullVersion = false;

        /// <summary>
        /// Test hook: a reward that an ad network paid while the game was away; none by default.
        /// </summary>
        public static int PendingReward = 0;

        public event Func<eSceneAdSize> getBannerTypeForScene;
        public event Action<int> rewardReceivedEvent;
        public event Action pendingRewardReceivedEvent;
        public event Action videoAdReadyEevent;
        public event Action videoAdRequestFailedEevent;
        public event Action videoAdRequestCancelledEvent;
        public event Action offerRequestFinishedEevent;
        public event Action offerRequestFailedEevent;
        public event Action fullscreenAdRequestFailedEvent;
        public event Action fullscreenAdClosedEvent;

        private readonly List<eMediator> m_mediators = new List<eMediator>();

        public RRMediationController()
        {
            INSTANCE = this;
        }

        public static bool IsVaild()
        {
            return INSTANCE != null && INSTANCE.IsImplemented();
        }

        public bool IsImplemented()
        {
            return false;
        }

        public int RewardAmount
        {
            get { return 500; }
        }

        public void AddMediator(eMediator aMediator, Hashtable aSettings)
        {
            m_mediators.Add(aMediator);
            Debug.Log("RRMediation: mediator " + aMediator + " added");
        }

        public void StartMediation(string aUrl)
        {
            Debug.Log("RRMediation: " + m_mediators.Count + " mediators, settings from " + aUrl + ": no ad network available");
        }

        public bool HasRewardSupport()
        {
            return false;
        }

        public bool HasAnyAddedMediatorOfferSupport()
        {
            return false;
        }

        public bool IsVideoAdLoaded()
        {
            return false;
        }

        public bool IsInterstitialOrVideoShowing()
        {
            return false;
        }

        public int ConsumePendingReward()
        {
            int reward = PendingReward;
            PendingReward = 0;
            return reward;
        }

        public void RequestRichMedia(bool aShowWhenLoaded)
        {
            Debug.Log("RRMediation: no video ad");
            if (videoAdRequestFailedEevent != null)
            {
                videoAdRequestFailedEevent();
            }
        }

        public void ShowVideoAd()
        {
            RequestRichMedia(true);
        }

        public void RequestOffer()
        {
            Debug.Log("RRMediation: no offers");
            if (offerRequestFailedEevent != null)
            {
                offerRequestFailedEevent();
            }
        }

        public void ShowOffer()
        {
            RequestOffer();
        }

        public bool ShowFullScreenAd()
        {
            Debug.Log("RRMediation: no full-screen ad");
            return false;
        }

        public void ShowFullScreenMediumAd()
        {
            Debug.Log("RRMediation: no medium full-screen ad");
        }

        public void CloseFullScreenAd()
        {
        }

        public void ShowBannerAd()
        {
            eSceneAdSize size = getBannerTypeForScene != null ? getBannerTypeForScene() : eSceneAdSize.None;
            Debug.Log("RRMediation: banner " + size + (IsFullVersion ? " not wanted (full version)" : " not shown (no ad network)"));
        }

        public void CloseBannerAd()
        {
            Debug.Log("RRMediation: banner closed");
        }
    }
}
