/*
 * A level tile in the level selector. It shows the level number and a sprite for its state
 * (current, locked, done or to do) in the selected difficulty and pack. LoadData subscribes it to
 * the stored preferences, so changes to the pack, difficulty, current level or done flags redraw
 * it. Run opens the level or reports that it is locked.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level : MonoBehaviour, Hidable {

    public int indice { get; set; }

    public Image bg;
    public Sprite[] Todo;
    public Sprite[] Done;
    public Sprite[] Locked;
    public Sprite[] Current;

    public Text txt;
    public Color txtColorTodo;
    public Color txtColorDone;

    public Vector3 originalScale { get; set; }

    public bool hide { get; set; }

    private RectTransform recttr_;
    public RectTransform recttr {
        get { if (!recttr_) recttr_ = GetComponent<RectTransform>(); return recttr_; }
    }
    bool exCurrent;
    int difficulty;
    int pack;

    /// <summary>
    /// Subscribes before the first draw, and records the scale the tile has at that moment.
    /// </summary>
    public void LoadData() {
        Data.I.currentPack.addOnChange(setState);
        Data.I.currentDifficulty.addOnChange(setState);
        Data.I.currentLevel.onchange += currentLevel_onchange;
        Data.I.LevelDone.onchange += LevelDone_onchange;
        setState();
        originalScale = transform.localScale;
    }

    private void currentLevel_onchange(int difficulty2, int pack2, int level2) {
        // The previous current tile (exCurrent) must redraw as well, or it would keep its
        // highlight after the current level moves.
        if(level2 == indice || exCurrent)
            if (difficulty == difficulty2 && pack == pack2)
                setState();
    }

    private void LevelDone_onchange(int difficulty2, int pack2, int level2,bool done) {
        // A level's lock reads whether the level before it is done, so that level's change counts too.
        if ((level2 == indice || level2 == indice - 1) && difficulty == difficulty2 && pack == pack2)
            setState();
    }
    /// <summary>
    /// Records the difficulty and pack it was drawn for, which the change handlers compare against.
    /// </summary>
    void setState() {
        difficulty = Data.I.currentDifficulty.val;
        pack = Data.I.currentPack[difficulty];
        setState(
            Data.I.levelDone(difficulty, pack, indice),
            Data.I.levelLocked(difficulty, pack, indice),
            Data.I.currentLevel[difficulty, pack] == indice);
    }
    void setState(bool done,bool locked,bool current) {
        exCurrent = current;
        // indice is zero-based, so tile 4 shows "05".
        txt.text = (indice + 1).ToString("D2");
        txt.color = done ? txtColorDone : txtColorTodo;
        // Current beats locked, locked beats done, and done beats to do. Each sprite array is
        // indexed by the current difficulty.
        bg.sprite = (current ? Current : (locked ? Locked : (done ? Done : Todo)))[Data.I.currentDifficulty.val];
        txt.enabled = !locked;
    }
    public void Run() {
        
        int difficulty = Data.I.currentDifficulty.val;
        int pack = Data.I.currentPack[difficulty];

        if (Data.I.levelLocked(difficulty, pack, indice))
            Data.I.feedbackLocked();
        else
            Data.I.LoadLevel(indice, pack,difficulty);
    }
}
