// Stand-in for the rewarded-video ad service (UnityEngine.Advertisements.ShowResult, VideoReward): no ads are shown;
// a video "plays" for videoSeconds (default: until the next frame) on a hidden root object, then the callback gets
// the answer. Settings: GAME_VIDEO_READY=0 (no video ready), GAME_VIDEO_ANSWER=Finished|Skipped|Failed; a test may
// set the static fields instead.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

namespace UnityEngine.Advertisements {
    public enum ShowResult { Failed, Skipped, Finished }
}

public class VideoReward : MonoBehaviour {
    public static bool ready = Environment.GetEnvironmentVariable("GAME_VIDEO_READY") != "0";
    public static ShowResult answer = ParseAnswer(Environment.GetEnvironmentVariable("GAME_VIDEO_ANSWER"));
    public static float videoSeconds = 0f;
    public static int shown;

    static ShowResult ParseAnswer(string s) {
        ShowResult r;
        return Enum.TryParse(s, true, out r) ? r : ShowResult.Finished;
    }

    static VideoReward i;
    public static VideoReward Instance {
        get {
            if (!i) {
                var go = new GameObject("[VideoReward]");
                DontDestroyOnLoad(go);
                i = go.AddComponent<VideoReward>();
            }
            return i;
        }
    }

    [NonSerialized] bool showing;

    /// <summary>A video can be shown: the service is ready and no video is playing.</summary>
    public bool IsReady() { return ready && !showing; }

    public void Show(Action<ShowResult> callback) {
        bool ok = IsReady();
        Debug.Log("VideoReward show" + (ok ? "" : " (not ready)"));
        if (ok) {
            showing = true;
            shown++;
        }
        StartCoroutine(Play(ok, callback));
    }

    IEnumerator Play(bool ok, Action<ShowResult> callback) {
        yield return null;
        if (ok && videoSeconds > 0)
            yield return new WaitForSeconds(videoSeconds);
        if (ok)
            showing = false;
        ShowResult r = ok ? answer : ShowResult.Failed;
        Debug.Log("VideoReward result " + r);
        if (callback != null)
            callback(r);
    }
}
