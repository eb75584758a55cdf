/*
 * Shows the enableOnPastille objects and raises botAnchor and the item area by 250 whenever any
 * achievement row is claimable. It refreshes at Start, on PastilleAchievments.UpdateMe and on
 * every frame.
 */
using UnityEngine;

public class AchievmentsAvailableHandler : MonoBehaviour {

    public GameObject[] enableOnPastille;
    public RectTransform botAnchor;

    public RectTransform rectitems;

    // Use this for initialization
    void Start() {
        PastilleAchievments.UpdateMe += up;
        up();
    }

    void OnDestroy() {
        PastilleAchievments.UpdateMe -= up;
    }

    void Update() {
        up();
    }

    void up() {
        bool pastille = AchievmentsList.I.pastille;

        foreach (var e in enableOnPastille) {
            e.SetActive(pastille);
        }
        botAnchor.offsetMin = botAnchor.offsetMax = new Vector2(0, pastille ? 250 : 0);

        rectitems.offsetMin = new Vector2(0, pastille ? 250 : 0);
    }
}
