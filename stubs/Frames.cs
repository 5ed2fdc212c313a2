// Stand-in for Unity's player loop (host API): Step runs one 1/60 s frame - Input, Start where
// due and Update, LeanTween's tweens, LateUpdate, OnGUI, then the destroys that are due; Run
// steps for a time; Reset empties the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Frames
    {
        public const float FrameTime = 1f / 60f;

        public static void Step()
        {
            Time.deltaTime = FrameTime;
            Time.timeD += FrameTime;
            Input.NextFrame();

            List<MonoBehaviour> behaviours = Live();
            foreach (MonoBehaviour mb in behaviours) mb.StartIfDue();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.isActiveAndEnabledNow) continue;
                mb.StartIfDue();
                mb.Call("Update");
            }
            LeanTween.RunFrame(Time.deltaTime);
            foreach (MonoBehaviour mb in Live())
                if (mb.started && mb.isActiveAndEnabledNow) mb.Call("LateUpdate");
            GUI.labels.Clear();
            foreach (MonoBehaviour mb in Live())
                if (mb.started && mb.isActiveAndEnabledNow) mb.Call("OnGUI");
            Object.RunPendingDestroys();
        }

        /// <summary>Steps for that many seconds of frames (rounded up).</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Destroys every object at once (no callbacks) and clears time, input, tweens,
        /// labels and recorded analytics, so a new scene can be built.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.all)
            {
                foreach (Component c in go.components) c.destroyed = true;
                go.destroyed = true;
            }
            GameObject.all.Clear();
            Transform.Changed();
            Object.pendingDestroys.Clear();
            LeanTween.ResetAll();
            Time.timeD = 0;
            Time.deltaTime = FrameTime;
            Input.Reset();
            GUI.labels.Clear();
            UnityEngine.Analytics.Analytics.events.Clear();
        }

        static List<MonoBehaviour> live;
        static int liveStamp = -1;

        /// <summary>The behaviours on active objects that are enabled, in scene order (a new list
        /// whenever anything changed).</summary>
        static List<MonoBehaviour> Live()
        {
            if (live != null && liveStamp == GameObject.activeStamp) return live;
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.all)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour mb && mb.enabledFlag) list.Add(mb);
            liveStamp = GameObject.activeStamp;
            return live = list;
        }
    }
}
