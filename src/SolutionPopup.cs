/*
 * Grants the solution once the player has watched a countdown of rewarded videos, starting at 3.
 * Each click plays a video, and only a finished view lowers the count. At 0 the solution is
 * granted through Data.I, and both the popup and the pause screen close. Update keeps the button
 * interactable only while a video is ready.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class SolutionPopup : MonoBehaviour
{

    public GameObject popupGO;
    public GameObject pause;
    public Text txt;

    public Text txt2;
    [default_translation_key("res_ask_solution")]
    public TranslatedString translated;
    public AdvancedButton btn;

    public void EnableSolutionPopup()
    {
        loadBtn(3);
        popupGO.SetActive(true);
    }

    void Update()
    {
        btn.interactable = VideoReward.Instance.IsReady();
    }

    void loadBtn(int n)
    {
        if (n == 0)
        {
            Data.I.GetSolution();
            popupGO.SetActive(false);
            pause.SetActive(false);
        }
        else
        {
            txt.text = n.ToString();
            // Fills the %1$d placeholder in the translated text with the remaining count.
            TextManager.Affect(txt2, () => translated.str.Replace("%1$d", n.ToString()));
            btn.OnClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                onVideo(n);
            });
        }
    }

    void onVideo(int n)
    {
        VideoReward.Instance.Show((r) =>
        {
            if (r == ShowResult.Finished)
            {
                loadBtn(n - 1);
            }
        });
    }
}
