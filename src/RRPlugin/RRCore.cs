/*
 * The plugin layer's core. Create() makes, once, what nothing else starts: the plugins (and with
 * them the mediation controller's INSTANCE) and the input object RRInput, kept across scenes.
 * It also carries the notices that the device sends (volume keys, in-game settings) and the
 * screen's sleep setting.
 */
using System;
using UnityEngine;

namespace RRPlugin
{
    public class RRCore
    {
        private static RRCore s_instance = null;

        public static RRCore Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new RRCore();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Raised by the device when its volume keys change the volume; this machine has none.
        /// </summary>
        public event Action onVolumeChanged;

        /// <summary>
        /// Raised by the device's own settings screen for the game; this machine has none.
        /// </summary>
        public event Action onIngameSettingsChanged;

        private RRCore()
        {
        }

        /// <summary>
        /// Safe to call on every start of the first scene: an input object that is still alive is
        /// kept.
        /// </summary>
        public void Create()
        {
            RRPlugins.GetInstance();

            // RRInput keeps itself across scene loads.
            if (RRInput.Instance == null)
            {
                new GameObject("RRInput").AddComponent<RRInput>();
            }
        }

        /// <summary>
        /// The screens reload their own language prefabs; the plugins keep no localized text, so
        /// nothing here needs refreshing.
        /// </summary>
        public void OnLanguageChange()
        {
            Debug.Log("RRCore: language changed");
        }

        public void SetScreenNeverSleep(bool aNeverSleep)
        {
            Screen.sleepTimeout = aNeverSleep ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
        }
    }
}
