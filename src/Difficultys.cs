/*
 * Builds one page per difficulty and drives them with horizontal mouse swipes. Start clones the
 * inspector template until there are nbr_difficulties pages, then hands each page its index. While
 * the button is held, Update shifts all pages by the swipe as a fraction of the screen width. On
 * release, a swipe past half a page changes the current difficulty; a shorter one springs back.
 * Either way, each page's animation clock is set back so the motion continues from where the
 * finger let go.
 */
using UnityEngine;
using System.Collections.Generic;

public class Difficultys : MonoBehaviour {
    public int nbr_difficulties = 4;
    public Difficulty difficulty;



    public List<Difficulty> difficultys;

    void Start() {
        difficultys = new List<Difficulty>();
        difficultys.Add(difficulty);         // la difficulté actuelle est la première déjà crée (juste pour pouvoir l'editer plus facilement en inspecteur)
        for(int ii=1; ii<nbr_difficulties; ii++) {
            Difficulty tmp = Instantiate(difficulty); // on clone
            tmp.rect.SetParent(difficulty.rect.parent);
            difficultys.Add(tmp);
        }

        for(int ii=0; ii<nbr_difficulties; ii++) {       // on setup ces éléments;
            difficultys[ii].init(ii, this);
        }
    }

    /// <summary>
    /// Reads the flag from the first page but writes it to every page, so they stay in step.
    /// </summary>
    bool inMove { get { return difficultys[0].inDrag; } set { difficultys.ForEach(x=>x.inDrag = value); } }

    Vector2 clickedPosition;
    [HideInInspector] public bool inTransition = false;

    public BGScroll bgs;

    public UI ui;


    public void Update() {
        // During a button-driven transition, new drags are ignored until it ends.
        if(inTransition && !inMove)
            return;

        if(Input.GetMouseButtonDown(0)) {
            Debug.Log("DOWN "+inMove);
            clickedPosition = Input.mousePosition;
            inMove = true;
            decaled = false;
        }
        if(Input.GetMouseButtonUp(0)) {
            Debug.Log("UP "+inMove);
            if(inMove) {
                FinDecalage((Vector2)Input.mousePosition-clickedPosition);
            }
        }

        if(Input.GetMouseButton(0) && inMove) {
            Decalage((Vector2)Input.mousePosition-clickedPosition);
        }
    }

    public bool decaled;

    void Decalage(Vector2 v) {
        float f = nv(v);

        // A vertical move beyond a tenth of the screen height cancels the swipe; if the pages had
        // moved, their animation restarts from the dragged offset, back towards their target.
        if(Mathf.Abs(v.y) > Screen.height/10) {
            inMove = false;
            if(decaled)
                difficultys.ForEach(x=> {
                x.currentPosition = x.targetPosition+Mathf.Sign(f);
                x.timeAnim = Time.time-(1-Mathf.Abs(f))* Difficulty.timeTransition;
                Debug.Log(" x.timeAnim("+x.timeAnim+")= Time.time("+Time.time+") - ...");
            });
        } else if(Mathf.Abs(v.x) > Screen.width/5 && Mathf.Abs(v.x) > Mathf.Abs(v.y)*4) {
            ui.animateFor(0.4f);
            decaled = true;
            difficultys.ForEach(x=>x.Decalage(f));
            bgs.ScrollX(-difficultys[0].rect.anchorMin.x);
        }
    }

    void FinDecalage(Vector2 v) {
        float f = nv(v),t;
        if(decaled) {
            if(Mathf.Abs(f) > 0.5f) {
                // The pages follow the current difficulty, so the swipe sets it as the buttons do.
                Data.I.currentDifficulty.val -= (int)Mathf.Sign(f);
                t = Mathf.Abs(f);
            } else {
                difficultys.ForEach(x=> {
                    x.currentPosition = x.targetPosition+Mathf.Sign(f);
                });
                // e.g. f = 0.3: the start is target + 1 and the clock is set back by 0.7 of the
                // transition, so the interpolation begins at target + 0.3, exactly where the drag
                // left the page.
                t = 1-Mathf.Abs(f);
            }
            difficultys.ForEach(x=>x.timeAnim = Time.time-t* Difficulty.timeTransition);
        }
        inMove = false;
    }

    float nv(Vector2 v) {
        if(Mathf.Abs(difficultys[0].targetPosition) < 0.01f && v.x > 0)
            return 0;
        if(Mathf.Abs(difficultys[difficultys.Count-1].targetPosition) < 0.01f && v.x < 0)
            return 0;
        return v.x/Screen.width;
    }

    public void scrollToBottom() {
        // The visible page is the one whose target rounds to 0.
        difficultys.Find(x=>Mathf.RoundToInt(x.targetPosition) == 0).ScrollToBottom();
    }
}
