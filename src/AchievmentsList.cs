/*
 * Builds the achievement list: one row per item, plus quest rows up to the number of quest slots.
 * Each quest tracks a randomly chosen item from a start value to a goal level. OnEnable makes the
 * rows once from the prefab, and preference listeners keep them current. Claiming pays collect of
 * the reached threshold into money, then raises the item's rank or replaces the quest. Quest
 * choices, start values and goals are kept in PlayerPreference fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class AchievmentsList : MonoBehaviour {

    public float itemsHeight = 450;

    public ScriptFieldPlayerPreferenceArrayInt achievment_Rang;

    [Serializable]
    public class InfiniteList {
        public int v0;
        public int incr;
        public float times;

        /// <summary>
        /// Computes (v0 + i * incr) * times^i using Exp and Log, so times has to be positive.
        /// </summary>
        float raw(int i) {
            return (v0 + i * incr) * Mathf.Exp(Mathf.Log(times) * i);
        }

        /// <summary>
        /// Rounds down to the fewest significant digits that keep the value distinct from both
        /// neighbours. With v0 10, incr 0 and times 1.5, raw 15 rounds to 10 at one digit, the same
        /// as its neighbour 10, so r becomes 1 and 15 is returned. Index 0 compares against
        /// raw(-1).
        /// </summary>
        public int this[int i] {
            get {
                float x = raw(i);
                float xm = raw(i - 1);
                float xp = raw(i + 1);
                int r = 0;
                while (arrondit(x, r) == arrondit(xm, r) || arrondit(x, r) == arrondit(xp, r))
                    r++;
                return arrondit(x, r);
            }
        }

        /// <summary>
        /// Truncates f to r + 1 significant digits: f = 1234 with r = 1 gives 1200.
        /// </summary>
        int arrondit(float f, int r) {
            float dec = Mathf.Floor(Mathf.Log10(f)) - r;
            int decint = Mathf.RoundToInt(Mathf.Exp(Mathf.Log(10) * dec));
            return Mathf.FloorToInt(f / decint) * decint;
        }
    };

    [Serializable]
    public class Item {
        public TranslatedString descr;
        public InfiniteList values;
        public ScriptFieldPlayerPreference pref;
        public ScriptFieldPlayerPreference pref_start;
        public bool quest;

        public string debug {
            get {
                string s = "";
                for(int i=0;i<25;i++) {
                    s += "" + values[i] + "\t";
                }
                return s;
            }
        }
    };
    public Item[] items;

    public GameObject prefab;

    List<AchievmentsItem> rows;

    static AchievmentsList I_;

    public void ClaimAll() {
        // Iterates over a copy because unlockQuest can remove rows from the list.
        foreach(var x in rows.ToArray()) {
            // Claiming advances the tier or replaces the quest, and that updates pastille through
            // ShowProgress. The loop therefore repeats until nothing stays claimable or the row is
            // removed.
            while(x.pastille && rows.Contains(x)) {
                if(x.quest) {
                    int indice2 = x.indice - this.items.Length;
                    unlockQuest(x.indice, achievment_quest_indexes[indice2].f, achievment_quest_start[indice2].f, achievment_quest_goal[indice2].f);
                } else {
                    unlock(x.indice, items[x.indiceItem]);
                }
            }
        }
        Debug.Log("Claim All");
    }

    List<int> QuestPossibles(int but_not) {
        List<int> l = new List<int>();
        for(int i=0;i<items.Length;i++) {
            // Quest candidates are items ranked above 1, excluding item 7 and the one passed as
            // but_not.
            if(achievment_Rang.f[i] > 1 && i != 7 && i != but_not) {
                l.Add(i);
            }
        }
        return l;
    }

    int PickNewQuest(int but_not) {
        List<int> l = QuestPossibles(but_not);
        if(l.Count == 0) {
            return -1;
        }
        int i = UnityEngine.Random.Range(0, l.Count);
        return l[i];
    }

    int HowManyNewQuest(int but_not) {
        List<int> l = QuestPossibles(but_not);
        return l.Count;
    }

    public static AchievmentsList I {
        get {
            if (I_ == null) {
                I_ = FindObjectOfType<AchievmentsList>();
            }
            return I_;
        }
    }

    public List<ScriptFieldPlayerPreference> achievment_quest_indexes;
    public List<ScriptFieldPlayerPreference> achievment_quest_start;
    public List<ScriptFieldPlayerPreference> achievment_quest_goal;

    public ScriptFieldPlayerPreferenceTransaction money;

    public Sprite bg_claim;
    public Sprite bg;

    void OnEnable() {
        // The rows and their listeners are made once; the listeners keep them up to date.
        if(rows != null) return;
        var quests_index = achievment_quest_indexes.ConvertAll(x => x.f);
        var quests_start = achievment_quest_start.ConvertAll(x => x.f);
        var quests_goal_level = achievment_quest_goal.ConvertAll(x => x.f);

        // The number of quest rows is limited by both the stored slots and the available
        // candidates.
        int quests = Mathf.Min(quests_index.Count, HowManyNewQuest(-1));
        rows = new List<AchievmentsItem>();
        // The prefab itself serves as row 0, and the clones share its parent.
        rows.Add(prefab.GetComponent<AchievmentsItem>());
        for(int i = 1; i < items.Length + quests; i++) {
            var go = Instantiate(prefab);
            go.transform.SetParent(prefab.transform.parent);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            var row = go.GetComponent<AchievmentsItem>();

            rows.Add(row);
        }
        for(int e = 0; e < items.Length + quests; e++) {
            // Copied into a body-local so each click listener captures its own index; the for
            // variable e is shared by all iterations.
            int indice = e;
            bool quest = (indice >= items.Length);

            int indiceQuest = indice - this.items.Length;
            // A stored quest index of -1 marks an empty slot. The slot gets a new item and records
            // that item's current value as the quest start.
            if(quest && quests_index[indiceQuest].val == -1) {
                quests_index[indiceQuest].val = PickNewQuest(-1);
                quests_start[indiceQuest].val = items[quests_index[indiceQuest].val].pref.f.val;
            }

            var item = items[quest ? quests_index[indiceQuest].val : indice];
            int startValue = quest ? quests_start[indiceQuest].val : 0;

            var row = rows[indice];
            row.al = this;
            row.indice = indice;
            row.indiceItem = quest ? quests_index[indiceQuest].val : indice;
            row.startthisquest = startValue;
            row.goal_level = quest ? quests_goal_level[indiceQuest].val : achievment_Rang.f[indice];
            row.quest = quest;
            // Quest rows take the top positions and item rows follow below them.
            row.Shape(quest ? indice - items.Length : indice + quests);
            if(quest) {
                row.btn.onClick.AddListener(() => {
                    // The PlayerPreference objects are passed rather than their values, so
                    // unlockQuest can store the replacement quest.
                    unlockQuest(indice, quests_index[indiceQuest], quests_start[indiceQuest], quests_goal_level[indiceQuest]);
                });
            } else {
                row.btn.onClick.AddListener(() => {
                    unlock(indice, item);
                });
            }
            row.ShowProgress(indice, item, item.pref.f.val - startValue, quest);

            // Removes the cheatCode button component from every row.
            GameObject.Destroy(row.cheatCode);

            if(!quest) {
                // A rank change for this item redraws the row against its new threshold.
                achievment_Rang.f.onchange += (indice2, _val) => {
                    if(indice == indice2) {
                        row.ShowProgress(indice, item, item.pref.f.val, quest);
                    }
                };
            }
            item.pref.f.onchange += row.changedPrefVal;
        }
        GlobalSize();
        PastilleAchievments.Up();
    }

    void GlobalSize() {
        // Sizes the parent container to fit all rows: itemsHeight times the row count, anchored to
        // the top.
        var x = rows[0].transform.parent.GetComponent<RectTransform>();
        x.anchorMin = new Vector2(0, 1);
        x.anchorMax = new Vector2(1, 1);
        x.sizeDelta = new Vector2(0, itemsHeight * rows.Count);
    }

    void unlockQuest(int indice, PlayerPreference index, PlayerPreference startVal, PlayerPreference quests_goal_level) {
        Debug.Log("Unlock Quest " + indice);

        // The row stops following the finished quest's item before the quest is switched or the
        // row removed.
        items[index.val].pref.f.onchange -= rows[indice].changedPrefVal;
        rows[indice].ToGo(0);
        int number = items[index.val].values[quests_goal_level.val];
        money.f.val += collect(number);
        // The replacement excludes the item just completed.
        int index2 = PickNewQuest(index.val);
        if(index2 == -1) {
            // With no replacement available, the row is removed. The rows after it shift down by
            // one, so indices captured in the click listeners no longer match rows.
            rows[indice].startthisquest = startVal.val = items[index.val].pref.f.val;
            GameObject.Destroy(rows[indice].gameObject);
            rows.RemoveAt(indice);
            for(int i=0;i<rows.Count;i++) {
                rows[i].Shape(i);
            }
            GlobalSize();
        } else {
            index.val = index2;
            rows[indice].startthisquest = startVal.val = items[index.val].pref.f.val;
            // Random.Range with ints excludes the maximum, so a rank of 5 gives a goal level from
            // 1 to 3.
            quests_goal_level.val = rows[indice].goal_level = UnityEngine.Random.Range(1, achievment_Rang.f[index2] - 1);
            rows[indice].indiceItem = index.val;
            items[index.val].pref.f.onchange += rows[indice].changedPrefVal;
            rows[indice].ShowProgress(indice, items[index.val], 0, true);
        }
    }

    void unlock(int indice, Item item) {
        rows[indice].ToGo(0);

        // The track path holds the item index as three digits and the rank as five.
        PluginScript.Instance.track("Achievements/Claim/" + indice.ToString("D3") + "/" + achievment_Rang.f[indice].ToString("D5"));

        // The reward uses the threshold of the rank being claimed, read before the rank is
        // increased.
        int number = item.values[achievment_Rang.f[indice]];
        money.f.val += collect(number);
        // Bumping the rank fires onchange, and that refreshes the row through ShowProgress.
        achievment_Rang.f[indice]++;
    }

    /// <summary>
    /// Rounds sqrt(i) * 10 up to a multiple of 5: i = 50 gives 70.7, paid as 75.
    /// </summary>
    public int collect(int i) {
        int incr = 5;
        return incr * Mathf.CeilToInt(Mathf.Sqrt(i )* 10 / incr);
    }

    public bool pastille {
        get {
            // False until OnEnable has built the rows.
            return rows != null && rows.Exists(i => i.pastille);
        }
    }
}
