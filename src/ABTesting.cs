/*
 * Assigns this install to one of ngroups A/B groups by a weighted random draw. It stores the group
 * in PlayerPrefs so later runs keep it. On Awake it reports the group and the version string to
 * PluginScript tracking.
 */
using UnityEngine;

public class ABTesting : MonoBehaviour {

    public int ngroups;
    public int[] repartitions;

    int group_ = 0;
    public int group {
        get {
            // Group 0 is re-read from PlayerPrefs on each access; a group is drawn only when none
            // is stored yet.
            if(group_ == 0) {
                group_ = PlayerPrefs.GetInt("abtesting_group");
                if(!PlayerPrefs.HasKey("abtesting_group")) {
                    int N = 0;
                    foreach(var x in repartitions)
                        N += x;
                    // Weighted pick: r falls in 0 up to the sum of the weights, and each weight is
                    // subtracted until r is below one of them; with repartitions {1, 3}, r = 2
                    // becomes 1 after group 0 and lands in group 1.
                    int r = Random.Range(0, N);
                    for(int i = 0; i < ngroups; i++) {
                        if(r < repartitions[i]) {
                            group_ = i;
                            break;
                        }
                        r -= repartitions[i];
                    }
                    PlayerPrefs.SetInt("abtesting_group", group_);
                    PlayerPrefs.Save();
                }
            }
            return group_;
        }
    }

    public string version;

    void Awake() {
        PluginScript.Instance.track("ABTesting/group" + group + "/version" + version);
    }
}
