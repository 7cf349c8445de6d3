// Stand-in for the mobile ads plug-in's event dispatch: an ad load ends on a frame after the one it was asked in.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Common
{
    internal class AdLoadRunner : MonoBehaviour
    {
        private static AdLoadRunner runner;
        private static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

        internal static void NextFrame(Action done)
        {
            if (runner == null)
            {
                // Loads asked before the last runner was destroyed belong to a world that is gone.
                pending.Clear();
                GameObject go = new GameObject("MobileAdsLoads");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<AdLoadRunner>();
            }
            pending.Add(new KeyValuePair<int, Action>(Time.frameCount, done));
        }

        private void Update()
        {
            List<Action> due = new List<Action>();
            for (int i = pending.Count - 1; i >= 0; i--)
            {
                if (pending[i].Key != Time.frameCount)
                {
                    due.Insert(0, pending[i].Value);
                    pending.RemoveAt(i);
                }
            }
            foreach (Action done in due)
                done();
        }
    }
}
