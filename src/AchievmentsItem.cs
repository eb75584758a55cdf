/*
 * One row of the achievement list. It shows progress toward the current threshold, the claim
 * button and a badge counting the thresholds reached, and it animates a gradient band through
 * queued fill targets. AchievmentsList sets its fields and calls ShowProgress, and changedPrefVal
 * follows later preference changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievmentsItem : MonoBehaviour {

    public AdvancedButton cheatCode;

    public AchievmentsList al;

    public Text titre;
    public Text nombre;
    public AdvancedButton btn;
    public Text recompense;
    public Image bg; // Un cadre a claim qui propose une récompense
    public GameObject bg_prev1; // Les éléments en transparence qui sont définitivement perdus
    public GameObject bg_prev2; // Ce qui annonce la suite après avoir initialement réclamé l'achievment
    public Image pastilleIMG;
    public Text pastilleText;

    public int minimum_pastille = 2;

    public bool pastille;

    public Degrade status_degrade;

    public List<float> togo;

    /// <summary>
    /// Consecutive targets of the same kind (zero or nonzero) replace the last entry, while a
    /// change of kind appends a new one. {0.4} then ToGo(0.6) gives {0.6}, then ToGo(0) gives {0.6,
    /// 0}, so a fill followed by a reset both play.
    /// </summary>
    public void ToGo(float f) { // priority to the first added goals / tail call
        if (togo.Count == 0) {
            togo.Add(f);
        } else {
            var prefin = f == 0;
            var prefout = togo[togo.Count - 1] == 0;
            if (prefin != prefout) {
                togo.Add(f);
            } else {
                togo[togo.Count - 1] = f;
            }
        }
    }

    float value = 0;
    void Update() {
        if (togo.Count > 0) {
            var target = togo[0];
            // Moves at 3 units per second toward the first target, drops it once reached, then
            // starts on the next.
            value = MoveTowards(value, target, Time.deltaTime * 3);
            if (Mathf.Abs(value - target) < 0.0001f) {
                value = target;
                togo.RemoveAt(0);
            }
            if (status_degrade != null) {
                // The band is 0.1 wide around value, clamped to 0..1.
                status_degrade.pointsMiddle[0].y = Mathf.Clamp01(value - 0.05f);
                status_degrade.pointsMiddle[1].y = Mathf.Clamp01(value + 0.05f);
                status_degrade.SetVerticesDirty();
            }
        }
    }

    /// <summary>
    /// Vector2.MoveTowards along the x axis steps by at most dt and never passes b.
    /// </summary>
    float MoveTowards(float a, float b, float dt) {
        return Vector2.MoveTowards(a * Vector2.right, b * Vector2.right, dt).x;
    }

    public int indice;
    public int indiceItem;
    public int startthisquest;
    public int goal_level;
    public bool quest;
    public void Shape(int i) {
        var rt = GetComponent<RectTransform>();
        rt.anchorMin = new Vector2(0, 1);
        rt.anchorMax = new Vector2(1, 1);
        // Row i is anchored to the top and spans from itemsHeight * i to itemsHeight * (i + 1)
        // below it.
        rt.offsetMin = new Vector2(0, -(al.itemsHeight * (i + 1)));
        rt.offsetMax = new Vector2(0, -al.itemsHeight * i);
    }

    public ScriptFieldPlayerPreferenceArrayInt achievment_Rang;

    public bool exclamation;

    public void changedPrefVal(int n) {
        // Quest rows count only the progress made since the quest started.
        ShowProgress(indice, al.items[indiceItem], n - startthisquest, quest);
    }

    public void ShowProgress(int indice, AchievmentsList.Item item, int number, bool quest) {
        // Quests check a fixed goal level; other rows check the stored rank for this index.
        int index = quest ? goal_level : achievment_Rang.f[indice];
        if (number >= item.values[index]) {
            bg.sprite = al.bg_claim;
            btn.gameObject.SetActive(true);
            nombre.gameObject.SetActive(true);
            // For non-quest rows, i counts the thresholds already reached from the current one:
            // thresholds 10, 20, 40 and number 25 give i = 2.
            int i = 1;
            while (!quest && number >= item.values[index + i])
                i++;
            if (bg_prev1) {
                bg_prev1.SetActive(i >= 2);
            }
            if (bg_prev2) {
                bg_prev2.SetActive(i >= 3);
            }

            ToGo(1);

            // The badge appears only when at least minimum_pastille thresholds are reached.
            pastilleIMG.enabled = i >= minimum_pastille;
            pastilleText.enabled = i >= minimum_pastille;
            pastilleText.text = i == 1 && exclamation ? "!" : i.ToString();
            pastille = true;
        } else {
            bg.sprite = al.bg;
            btn.gameObject.SetActive(false);
            nombre.gameObject.SetActive(true);
            if (bg_prev1) {
                bg_prev1.SetActive(false);
            }
            if (bg_prev2) {
                bg_prev2.SetActive(false);
            }

            pastilleIMG.enabled = false;
            pastilleText.enabled = false;
            pastille = false;

            float v = (float)number / item.values[index];
            ToGo(v);
        }
        PastilleAchievments.Up();

        TextManager.Affect(titre, () => item.descr.str.Replace("%1$d", item.values[index].ToString()));
        nombre.text = number + "/" + item.values[index];

        recompense.text = "" + al.collect(item.values[index]);
    }
}
