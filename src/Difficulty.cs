using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class Difficulty : LstItemsScaleHide {

    // liste des sprites des difficultés
    public Sprite[] difficulties_sprites;

    public TranslatedString[] titles;

    // difficulty background sprites
    public Sprite[] worlds_sprites;
    // difficulty locked sprites
    public Sprite[] worlds_tobuy_sprites; // un monde locked et en vente progressive !
    public Sprite[] worlds_tobuy_cannot_sprites;
    public Sprite[] worlds_sprites_locked; // pas encore attaint
    public Sprite[] worlds_current_sprites;
    public Sprite[] worlds_complete_sprites;

    [System.NonSerialized]
    public int index;

    // affichage dynamique
    public Text title; // titre

    public List<Image> icon;

    public Image imgNext; // image du next
    public Image imgPrev; // image du prev
    public Image boule_next; // image de fond sous imgNext
    public Image boule_prev; // image de fond sous imgPrev

    public GameObject btnPrev;
    public GameObject btnNext;
    public GameObject mixMeButton;
    public Text mixMePrice;
    public Image titleBG1;
    public Image titleBG2;
    public Color[] colors1;
    public Color[] colors2;
    public Color[] titresColor;

    const int mod = 2;

    public List<pack> packs;
    Difficultys ds;
    /// <summary>
    /// Progress through this difficulty, from 0 to 1.
    /// </summary>
    public override float currentPercent() {
        return Data.I.currentPack[index]/(float)Data.I.nbr_packs[index];
    }
    public AdvancedButton mixButton;

    /// <summary>
    /// The mix mode can be bought only with enough money, and only on the first mix or once
    /// difficulty 4 has at least one finished level.
    /// </summary>
    void fixMixButton(int value) {
        mixButton.interactable = value >= Data.I.mixPrice && (Data.I.numberMix.val == 0 || Data.I.CountLevelDoneDifficulty[Data.random_difficulty] != 0);
    }

    void setMixTitle() {
        TextManager.Affect(mixMePrice, () => Data.I.mixPrice.ToString());
        TextManager.Affect(title, () => titles[index].str+" - "+Data.I.numberMix.val);
        fixMixButton(Data.I.Money.val);
    }

    /// <summary>
    /// Sets up this page for difficulty i. Its position is relative to the current difficulty: 0 is
    /// on screen, and -1 or +1 are the neighbours.
    /// </summary>
    public void init(int i, Difficultys ds) {
        height = 200;
        this.ds = ds;
        index = i;
        titleBG1.color = colors1[i];
        titleBG2.color = colors2[i];
        title.color = titresColor[i];

        // nombre de packs debloqued
        nbr = Data.I.nbr_packs[index];

        SetPosition(i-Data.I.currentDifficulty.val);

        // Only page 4 subscribes to money and mix counters. These handlers are never removed, so
        // init must run once per page.
        if(i == Data.random_difficulty) {// Dead Mix
            Data.I.CountLevelDoneDifficulty.onchange += (_1,_2)=>setMixTitle();
            Data.I.numberMix.onchange += _=>{
                setMixTitle();
                foreach(var pack in packs)
                    pack.LoadData();
            };
            Data.I.Money.onchange += fixMixButton;

            setMixTitle();
            mixMeButton.SetActive(true);
        } else {
            TextManager.Affect(title, () => titles[i].str);
            mixMeButton.SetActive(false);
        }

        // update
        icon.ForEach(x=>x.sprite = difficulties_sprites[i]);
        // Every page follows changes to the current difficulty, so all of them slide together.
        Data.I.currentDifficulty.onchange += v=>{
            SetPositionTransition(i-v);
        };

        // The next and prev previews wrap around the sprite list, although the edge pages hide
        // them.
        imgNext.sprite = difficulties_sprites[(i+1)%difficulties_sprites.Length]; //change sprite of the 'next' background item
        imgPrev.sprite = difficulties_sprites[(difficulties_sprites.Length+(i-1))%difficulties_sprites.Length]; //change sprite of the 'prev' background item

        imgNext.gameObject.SetActive(i < ds.nbr_difficulties-1); // hide sprite of the 'next' background item
        imgPrev.gameObject.SetActive(i > 0); // hide sprite of the 'prev' background item

        boule_next.gameObject.SetActive(i == ds.nbr_difficulties-1);
        boule_prev.gameObject.SetActive(i == 0);

        btnNext.SetActive(i<ds.nbr_difficulties-1); // hide button 'next'
        btnPrev.SetActive(i>0); // hide button 'prev'


        // The first two packs exist in the scene; the rest are cloned from them in turn, so
        // backgrounds alternate.
        for(int ii=2; ii<nbr; ii++) {
            pack tmp = Instantiate(packs[ii%2]); // clone the 'pack background'
            tmp.recttr.SetParent(packs[0].recttr.parent); // set it's parent to the World displayed by this difficultylst
            tmp.recttr.localPosition = packs[ii%2].recttr.localPosition;
            tmp.recttr.localScale = packs[ii%2].recttr.localScale;
            packs.Add(tmp); // add this world to the difficulty world list
        }

        lst = new List<Hidable>();
        for(int ii=0; ii<packs.Count; ii++) {
            lst.Add(packs[ii]);          // add the obj to the hidable lst

            packs[ii].indice = ii;       // monde 0, 1, 2, etc...

            packs[ii].difficulty = this;    // pointer to this difficulty

            packs[ii].LoadData();
        }

        Reposition();
    }

    /// <summary>
    /// Starts a tween from wherever the page was last targeted, not from where it is drawn.
    /// </summary>
    void SetPositionTransition(float f) {
        currentPosition = targetPosition;
        targetPosition = f;
        timeAnim = Time.time;
    }

    public bool inDrag;

    public float targetPosition, currentPosition, timeAnim, debugTime, debugX;

    public const float timeTransition = 0.5f;
    public BGScroll bgs;
    public override void Update() {

        base.Update();
        if(!inDrag) {
            // f goes from 0 to 1 over timeTransition seconds. For example, 0.25s into the 0.5s
            // transition, c is the midpoint between the two positions.
            float f = Mathf.Clamp01((Time.time-timeAnim)/timeTransition);
            float c = f*targetPosition+(1-f)*currentPosition;

            debugTime = f;
            debugX = c;

            // The UI keeps animating while a tween runs, and swipe input unlocks once the tween
            // ends.
            if(f != 1)
                ds.ui.animateFor(0.1f);
            else
                ds.inTransition = false;

            // Only page 0 drives the shared background, so it is scrolled once.
            if(index == 0)
                bgs.ScrollX(-c);
            SetPosition0(c);
        }
    }

    public void Decalage(float f) {
        SetPosition0(f+targetPosition);
    }

    void SetPosition(float f) {
        currentPosition = targetPosition = f;
        timeAnim = Time.time;
        SetPosition0(f);
    }

    /// <summary>
    /// Position is in page widths: f = 1 anchors the page from 1 to 2, one screen to the right.
    /// </summary>
    void SetPosition0(float f) {
        rect.localScale = Vector3.one;
        rect.localPosition = Vector3.zero;
        rect.anchorMin = new Vector2(f,0);
        rect.anchorMax = new Vector2(f+1,1);
        rect.offsetMin = rect.offsetMax = new Vector2(0,0);
    }

    /// <summary>
    /// There is no wrap at the first page; the modulo has no effect within range.
    /// </summary>
    public void OnPrev() {
        if(Data.I.currentDifficulty.val != 0) {
            Data.I.currentDifficulty.val = (Data.I.currentDifficulty.val - 1 + ds.nbr_difficulties) % ds.nbr_difficulties;
            ds.inTransition = true;
        }
    }

    public void OnNext() {
        if(Data.I.currentDifficulty.val != ds.nbr_difficulties-1) {
            Data.I.currentDifficulty.val = (Data.I.currentDifficulty.val + 1 ) % ds.nbr_difficulties;
            ds.inTransition = true;
        }
    }
}
