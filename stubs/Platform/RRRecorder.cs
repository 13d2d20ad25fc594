// Stands in for the gameplay screen recorder and its sharing screen: not supported here, so
// nothing records and the sharing screen closes at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RRPlugin
{
    public class RRRecorder
    {
        public static event Action OnRecorderHideEvent;

        public bool Enabled
        {
            get { return false; }
        }

        public bool IsSupported()
        {
            return false;
        }

        public void SetLowQualityDevice(bool aLowQuality)
        {
            Debug.Log("RRRecorder: low quality device " + aLowQuality);
        }

        public void StartRecording()
        {
            Debug.Log("RRRecorder: not supported, not recording");
        }

        public void StopRecording()
        {
        }

        public void SetMetadata(Dictionary<string, object> aMetadata)
        {
        }

        public void ShowSharingModal()
        {
            Debug.Log("RRRecorder: no recording to share");
            if (OnRecorderHideEvent != null)
            {
                OnRecorderHideEvent();
            }
        }
    }
}
