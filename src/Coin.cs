/*
 * Makes a value-bearing UI coin that can be dragged, clicked and placed in grid cells. Dragging
 * lifts it into a shared drag layer and, on release, either returns it to its parent or deletes it
 * from its cell. Clicks go through one static lastClicked shared by all coins to select it, delete
 * it or pass the click on to the cell. The font size follows the game's cell size, and in edit
 * mode Update fills the sprite, colour, names and references from the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

[ExecuteInEditMode]
public class Coin : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler {

    UnityEngine.UI.Text coinTxt_;
    UnityEngine.UI.Text coinTxt {
        get {
            // Found on first use and cached; the true argument also finds a Text on an inactive
            // child.
            if(!coinTxt_)
                coinTxt_ = GetComponentInChildren<UnityEngine.UI.Text>(true);
            return coinTxt_;
        }
    }

    public UnityEngine.UI.Image img;
    public int value;
    public RectTransform me;
    public Game g;

    public Cell c;

    public bool ingameDrop;
    public List<bool> configs;

    float exCellSize = 0;
    public void Start() {
        ReFontSize();
    }

    public void ReFontSize() {
        exCellSize = c && c.g ? c.g.sizeCell : 0;
        coinTxt.lineSpacing = 1000;
        coinTxt.horizontalOverflow = HorizontalWrapMode.Overflow; // Wrap and // Overflow
        // On a cell the size is a third of the cell size, rounded; otherwise 80 shrinks with the
        // coin count by integer division, e.g. 8 coins give min(80, 40) = 40.
        coinTxt.fontSize = c && c.g
            ? Mathf.RoundToInt(g.sizeCell / 3)
            : g.coins == null ? 80 : Mathf.Min(80, 320 / g.coins.Count);
    }

    public Transform spaceForDrag;
    public Transform origTransform;
    public Transform origPieceTransform;

    public int indice;

    public static Coin lastSelected(PointerEventData eventData) {
        return eventData.pointerDrag.GetComponent<Coin>();
    }
    public void select(Coin c) {
        if(!g.enabled)
            return;
        // Only clears the old highlight; select never records the new coin, so callers set
        // lastClicked themselves.
        if(lastClicked)
            unselect(lastClicked);
        SoundEventManager.I.PlayMulti(g.sfx_piece_enlevee);
        c.img.color = Utils.alpha(c.img.color, g.colorSelected.a);
    }
    public void unselect(Coin c) {
        if(c == null)
            return;
        if(c == lastClicked)
            lastClicked = null;
        c.img.color = Utils.alpha(c.img.color, 1);
    }

    public void OnBeginDrag(PointerEventData eventData) {
        if(!g.enabled)
            return;
        ingameDrop = false;
        select(this);
        // Turning off raycasts lets the pointer reach whatever lies under the coin while it is
        // dragged.
        img.raycastTarget = false;
        origTransform = transform.parent;
        transform.SetParent(spaceForDrag);

    }

    public void OnDrag(PointerEventData eventData) {
        if(!g.enabled) {
            OnEndDrag(eventData);
            return;
        }

        float scale = MoveMe.I.scale;
        // The screen delta is divided by the MoveMe scale to get local units; shifting both
        // offsets by the same amount moves the rect without resizing it.
        Vector2 position = eventData.delta / scale;
        me.offsetMax += position;
        me.offsetMin += position;
    }

    public void remargin() {
        me.localPosition = new Vector3(me.localPosition.x, me.localPosition.y, 0);
        // Stretches the coin to its parent with a 12-unit inset on every side.
        me.offsetMin = Vector2.one * 12;
        me.offsetMax = -Vector2.one * 12;
        ReFontSize();
    }


    public void OnEndDrag(PointerEventData eventData) {
        // A coin neither flagged as an in-game drop nor taken from its piece slot is deleted;
        // removeCoin only acts on coins that sit on a cell.
        if(!ingameDrop && !origPiece) {
            removeCoin(this);
            remargin();
        } else {
            transform.SetParent(origTransform);
            remargin();
            unselect(this);
            img.raycastTarget = true;
        }
    }


    public void removeCoin(Coin CoinlastSelected) {
        if(CoinlastSelected && CoinlastSelected.c) {
            SoundEventManager.I.PlayMulti(g.sfx_piece_delete);
            CoinlastSelected.c.last = null;
            CoinlastSelected.remargin();
            // Destroy takes effect at the end of the frame, so the unselect below still reaches
            // the coin's image.
            Destroy(CoinlastSelected.gameObject);
            unselect(CoinlastSelected);
            g.cellContentChanged(true);
        }
    }

    public bool origPiece {
        get {
            // True if the drag started from the piece slot or the coin still sits in it.
            return origTransform == origPieceTransform || transform.parent == origPieceTransform;
        }
    }

    void Update() {
        if(!Application.isPlaying) {
            // The edit-mode branch derives the index, names, sprite and colour from the parent and
            // the value.
            indice = transform.parent.GetSiblingIndex();
            //filling the variables when not playing;
            origPieceTransform = transform.parent;
            img = GetComponentInChildren<Image>();
            spaceForDrag = GameObject.Find("spaceForDrag").transform;
            coinTxt.text = "" + value;
            gameObject.name = "coin" + value;
            transform.parent.gameObject.name = "coin" + value;
            img.sprite = Data.I.coins_sprites[indice % 6];
            // The colour index is the natural log, truncated, e.g. value 8 gives ln 8 ≈ 2.08,
            // index 2.
            img.color = Data.I.coins_colors[(int)Mathf.Log(value)];
        } else {
            // Pour s'adapter à la taille des cases de jeu
            if(coinTxt.fontSize == 0 || (c && exCellSize != c.g.sizeCell))
                ReFontSize();
        }
    }

    /// <summary>
    /// Static, so all coins share one selection; the setter logs each change.
    /// </summary>
    public static Coin lastClicked { get { return lastClicked_; } set { lastClicked_ = value; Debug.Log("lastClicked_ = "+value+";");} }
    static Coin lastClicked_;
    public void OnPointerClick(PointerEventData eventData) {
        if(!g.enabled)
            return;
        // A second click on the selected coin deletes it; a click on another coin on a cell goes
        // to that cell and drops the old selection.
        if(lastClicked && c) {
            if(lastClicked == this)
                removeCoin(this);
            else {
                c.OnPointerClick(eventData);
                unselect(lastClicked);
            }

        } else {
            select(this);
            lastClicked = this;
        }
    }
}
