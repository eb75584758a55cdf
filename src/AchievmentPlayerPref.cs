/*
 * Watches player preference values and turns threshold crossings into achievement submissions
 * through PluginScript. Four kinds of observer wrap an int field, an element of an int array, an
 * element of a 2D int array or a bool, and all of them feed ObservableRoot.onchange. Start
 * subscribes them to their preferences and, in play mode, pushes each current value once. onchange
 * does not submit directly but queues a task on the shared instance. LateUpdate runs that queue at
 * most every five seconds, and only after CollectionEventManager has signalled a sync.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class AchievmentPlayerPref : MonoBehaviour {
    public bool debug;

    /// <summary>
    /// Found lazily on first use; in play mode Awake sets it to the instance that survives.
    /// </summary>
    static AchievmentPlayerPref i;
    public static AchievmentPlayerPref shared {
        get {
            if(i == null) {
                i = FindObjectOfType<AchievmentPlayerPref>();
            }
            return i;
        }
    }
    public GameObject defaultObservable;

    void Awake() {
        if(Application.isPlaying) {
            // A second instance destroys itself and its GameObject, so only the first one keeps
            // receiving preference changes.
            if(i != null && i != this) {
                Destroy(this);
                Destroy(gameObject);
                return;
            }
            if(!transform.parent) {
                DontDestroyOnLoad(this);
            }
            i = this;
        }
    }

    /// <summary>
    /// Queued submissions; it starts as an empty lambda so LateUpdate can invoke it without a null
    /// check.
    /// </summary>
    event System.Action toSchedule = () => { };

    public abstract class ObservableRoot {
        [achievment]
        public string achievment;
        public bool incremental;
        public bool debug;
        /// <summary>
        /// The last task this observer queued. It is removed before the next one is added, so at
        /// most one of its tasks waits in the queue and only the latest value is sent.
        /// </summary>
        System.Action exTask;

        public abstract int getval();
        public int maximum = 1;
        public int step = 1;

        /// <summary>
        /// For incremental achievements left with maximum 0, takes the maximum from the plugin's
        /// achievement data.
        /// </summary>
        public void autocomplete() {
            if(incremental && maximum == 0)
                maximum = PluginScript.Instance.GetAchievment(achievment).maximum;
        }

        public event Action onComplete;

        public void onchange(int v) {
            // Integer division scales raw values into achievement steps: with step 10, v = 25
            // gives val 2.
            int val = v / step;
            if(debug && shared.debug) {
                Debug.Log(achievment + " nouvelle valeur : " + val);
            }
            if(val >= maximum && !incremental) {
                if(debug && shared.debug)
                    Debug.Log("SCHEDULE : Envoie de l'achievment non incrémental : " + achievment + " => " + val);
                // onComplete is cleared after firing, so its listeners run once even if the value
                // keeps changing.
                if(onComplete != null) {
                    onComplete();
                    onComplete = null;
                }
                // On the first call exTask is null, and removing it leaves the queue unchanged.
                shared.unSchedule(exTask);
                exTask = () => {
                    if(debug && shared.debug)
                        Debug.Log("Envoie de l'achievment non incrémental : " + achievment + " => " + val);
                    PluginScript.Instance.submitAchievement(achievment);
                };
                shared.schedule(exTask);
            } else if(incremental) {
                if(val >= maximum && onComplete != null) {
                    onComplete();
                    onComplete = null;
                }
                if(debug && shared.debug)
                    Debug.Log("on veut probablement envoyer un achievment : " + achievment + " => " + val + "");
                shared.unSchedule(exTask);
                exTask = () => {
                    if(CollectionEventManager.achievments_step.ContainsKey(achievment)) {
                        if(debug && shared.debug)
                            Debug.Log("on teste un achievment : " + achievment + " => " + val + " (synchronised value : " + CollectionEventManager.achievments_step[achievment] + " max=" + maximum + ") ");
                        // Only the gap between the synced step and min(maximum, val) is sent:
                        // maximum 10, val 7 and synced 3 submit 4 and record 7. An achievement
                        // missing from achievments_step is skipped.
                        if(CollectionEventManager.achievments_step[achievment] < Mathf.Min(maximum, val)) {
                            if(debug && shared.debug)
                                Debug.Log("on envoie un achievment : " + achievment + " => " + val + " (synchronised value : " + CollectionEventManager.achievments_step[achievment] + " max=" + maximum + ") ");
                            PluginScript.Instance.submitAchievementIncrement(achievment, Mathf.Max(0, Mathf.Min(maximum, val) - CollectionEventManager.achievments_step[achievment]));
                            CollectionEventManager.achievments_step[achievment] = Mathf.Min(maximum, val);
                        }
                    }
                };
                shared.schedule(exTask);
            }
        }
    }

    [Serializable]
    public class A : ObservableRoot {
        public ScriptFieldIntObservable preference;
        public override int getval() {
            return preference.f.Get();
        }
    }

    [Serializable]
    public class B : ObservableRoot {
        public ScriptFieldPlayerPreferenceArrayInt preference;
        public int index;
        /// <summary>
        /// The array preference raises onchange for every element, so only changes at this
        /// observer's index pass through.
        /// </summary>
        public void onchange(int index, int v) {
            if(this.index != index)
                return;
            onchange(v);
        }
        public override int getval() {
            return preference.f[index];
        }
    }

    [Serializable]
    public class C : ObservableRoot {
        public ScriptFieldPlayerPreferenceArray2DInt preference;
        public int index1;
        public int index2;
        /// <summary>
        /// Both coordinates must match before the value is forwarded.
        /// </summary>
        public void onchange(int index1, int index2, int v) {
            if(this.index1 != index1 || this.index2 != index2)
                return;
            onchange(v);
        }
        public override int getval() {
            return preference.f[index1, index2];
        }
    }

    [Serializable]
    public class D : ObservableRoot {
        public ScriptFieldPlayerPreferenceBool preference;
        public override int getval() {
            return preference.f.val ? 1 : 0;
        }
        public void onchange(bool b) {
            onchange(b ? 1 : 0);
        }
    }

    public List<A> observers;
    public List<B> observersArrayInt;
    public List<C> observersArray2DInt;
    public List<D> observersBool;

    /// <summary>
    /// Yields the four lists in a fixed order and skips any list that is null.
    /// </summary>
    public IEnumerable<ObservableRoot> observables() {
        if(observers != null)
            foreach(var o in observers)
                yield return o;
        if(observersArrayInt != null)
            foreach(var o in observersArrayInt)
                yield return o;
        if(observersArray2DInt != null)
            foreach(var o in observersArray2DInt)
                yield return o;
        if(observersBool != null)
            foreach(var o in observersBool)
                yield return o;
    }

    void Start() {
        // The sync handler is registered even when IsAmazon is true, although nothing else is set
        // up in that case.
        CollectionEventManager.onAchievmentsSync += onSync;
        if(AndroidPlugin.Core.IsAmazon()) {
            return;
        }
        foreach(var observer in observers) {
            // An A observer whose field is missing is only logged and never subscribed.
            if(observer.preference.f == null) {
                Debug.Log("achievment " + observer.achievment + " has a bad configuration");
            } else {
                observer.preference.f.addObserver(observer.onchange);
            }
        }

        foreach(var observer in observersArrayInt) {
            observer.preference.f.onchange += observer.onchange;
        }

        foreach(var observer in observersArray2DInt) {
            observer.preference.f.onchange += observer.onchange;
        }

        foreach(var observer in observersBool) {
            observer.preference.f.onchange += observer.onchange;
        }

        // Pushing the current values once queues achievements that were already earned before any
        // change arrives.
        if(Application.isPlaying) {
            foreach(var o in observables()) {
                o.onchange(o.getval());
            }
        }
    }

    bool synchronised;
    void onSync() {
        synchronised = true;
    }

    void schedule(System.Action a) {
        toSchedule += a;
    }

    void unSchedule(System.Action a) {
        toSchedule -= a;
    }

    /// <summary>
    /// Returns the first observer with that achievement name, or null when none matches.
    /// </summary>
    public ObservableRoot getAchiev(string achiev) {
        foreach(var x in observables()) {
            if(x.achievment == achiev) {
                return x;
            }
        }
        return null;
    }

    float lastcheck;
    bool signedin;
    void LateUpdate() {
        // The rest of the method runs at most once every five seconds of game time.
        if(Time.time - lastcheck < 5) {
            return;
        }
        lastcheck = Time.time;

        if(AndroidPlugin.Core.IsAmazon()) {
            return;
        }
        // Queued tasks wait until the first sync; after it, every check flushes the queue and
        // empties it.
        if(synchronised) {
            toSchedule();
            toSchedule = () => { };
        }

        var b = AndroidPlugin.GameServices.isSignedIn();

        // signedin is only ever set to true here, so achievements load at the first check that
        // finds the player signed in.
        if(b && !signedin) {
            signedin = b;
            if(b)
                AndroidPlugin.GameServices.Achievements.load();
        }
    }
}
