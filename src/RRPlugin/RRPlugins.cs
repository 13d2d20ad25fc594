/*
 * Hands out the device and online services (stand-ins on this machine). They are made with the
 * first GetInstance; the store gets the game's product ids and prices from PluginDatabase. The
 * version check is a scene object (popups call back into it), made when first asked for and
 * kept across scenes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RRMediation;

namespace RRPlugin
{
    public class RRPlugins
    {
        private static RRPlugins s_instance = null;

        public static RRPlugins GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new RRPlugins();
            }
            return s_instance;
        }

        public RRAppPermission AppPermission { get; private set; }
        public RRIAP IAP { get; private set; }
        public RRGameNetwork GameNetwork { get; private set; }
        public RRAlert Alert { get; private set; }
        public RRActivityView ActivityView { get; private set; }
        public RRMediationController MediationController { get; private set; }
        public RRRecorder Recorder { get; private set; }
        public RRTwitter Twitter { get; private set; }
        public RRFacebook Facebook { get; private set; }
        public RRMail Mail { get; private set; }
        public RRAnalytics Analytics { get; private set; }

        private RRVersionCheck m_versionCheck = null;

        public RRVersionCheck VersionCheck
        {
            get
            {
                if (m_versionCheck == null)
                {
                    GameObject versionCheckObject = new GameObject("RRVersionCheck");
                    UnityEngine.Object.DontDestroyOnLoad(versionCheckObject);
                    m_versionCheck = versionCheckObject.AddComponent<RRVersionCheck>();
                }
                return m_versionCheck;
            }
        }

        private RRPlugins()
        {
            AppPermission = new RRAppPermission();
            IAP = new RRIAP(GetProductPrices());
            GameNetwork = new RRGameNetwork();
            Alert = new RRAlert();
            ActivityView = new RRActivityView();
            MediationController = new RRMediationController();
            Recorder = new RRRecorder();
            Twitter = new RRTwitter();
            Facebook = new RRFacebook();
            Mail = new RRMail();
            Analytics = new RRAnalytics();
        }

        public void EnableUnityCrashReporting(string aProjectId, string aGameVersion, string aDeviceId)
        {
            RRCrashReporting.Enable(aProjectId, aGameVersion, aDeviceId);
        }

        /// <summary>
        /// Every product of IAPKeys.ProductKeys: its store id and its price in dollars.
        /// </summary>
        private static Dictionary<string, decimal> GetProductPrices()
        {
            Dictionary<string, decimal> prices = new Dictionary<string, decimal>();
            foreach (IAPKeys.ProductKeys key in Enum.GetValues(typeof(IAPKeys.ProductKeys)))
            {
                PluginDatabase.ProductDefinition product = PluginDatabase.Instance.GetProductDefinition(key);
                prices[product.ProductKey] = product.Price;
            }
            return prices;
        }
    }
}
