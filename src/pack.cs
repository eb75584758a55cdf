/*
 * Drives one pack button for a given difficulty and index. LoadData records the state, renders it
 * through LoadData2 and, on its first call only, subscribes to Data.I money, purchase and
 * level-progress events so the button refreshes itself. OnClick routes a press to locked feedback,
 * a purchase or loading the pack. LoadData2 chooses the label, price, sound and background sprite
 * from the current state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class pack : MonoBehaviour, Hidable
{
    public Text title;
    public Text priceTxt;
    public Image imgBG;
    public AdvancedButton button;
    RectTransform recttr_;
    /// <summary>
    /// Fetched on first use and cached; it is fetched again if the cached component has been
    /// destroyed.
    /// </summary>
    public RectTransform recttr { get { if (!recttr_) { recttr_ = GetComponent<RectTransform>(); } return recttr_; } }
    public Difficulty difficulty;
    public int indice { get; set; }
    /// <summary>
    /// Read from Data.I on every access, so it always follows indice.
    /// </summary>
    int price { get { return Data.I.prices(indice); } }
    bool tobuy;
    bool listening;

    public RefAudioClip buySound;
    public RefAudioClip clickSound;
    public bool hide { get; set; }
    public Vector3 originalScale { get; set; }

    public void OnClick()
    {
        // Locked takes precedence: a locked pack only gives feedback, even if it is also for sale.
        bool locked = Data.I.packLocked(difficulty.index, indice);
        if (locked)
        {
            Data.I.feedbackLocked();
        }
        else
        {
            bool toBuy = Data.I.packToBuy(difficulty.index, indice);
            if (toBuy)
            {
                // Buying needs money at least equal to the price; the price is deducted before the
                // pack is recorded as bought.
                if (Data.I.Money.val >= price)
                {
                    Data.I.Money.val -= price;
                    Data.I.packBuy(difficulty.index, indice);
                }
                else
                {
                    Data.I.feedbackNoMoney();
                }
            }
            else
            {
                Data.I.currentDifficulty.val = difficulty.index;
                Data.I.LoadPack(indice);
            }
        }
    }

    public void LoadData()
    {
        originalScale = transform.localScale;
        tobuy = Data.I.packToBuy(difficulty.index, indice);
        LoadData2();
        // The listeners are attached on the first call only; later calls just refresh.
        if (listening)
            return;
        listening = true;
        if (tobuy)
        {
            // Listeners are only attached while the pack still has to be bought.
            Data.I.Money.onchange += m =>
            {
                LoadData2();
            };
            Data.I.PackBought.onchange += (diff, pack, b) =>
            {
                if (b && pack == indice && diff == difficulty.index)
                {
                    tobuy = false;
                    LoadData2();
                }
            };
        }
        // Refreshes when level progress changes for this pack or the one before it in the same
        // difficulty; unlike the purchase listeners, this one is attached whether or not the pack
        // is for sale.
        Data.I.CountLevelDone.onchange += (d, p, v) =>
        {
            if (p == indice || p == indice - 1)
            {
                if (d == difficulty.index)
                    LoadData2();
            }
        };

    }

    void LoadData2()
    {
        // The count is read as 0 for not started, 100 for complete, and any other value as in
        // progress.
        int val = Data.I.CountLevelDone[difficulty.index, indice];
        bool isCurrent = (val != 0);
        bool isComplete = (val == 100);
        bool locked = Data.I.packLocked(difficulty.index, indice);
        title.enabled = (!locked && !tobuy);
        priceTxt.enabled = tobuy;
        // True when the pack is not for sale, so the buy sound needs the pack to be both for sale
        // and affordable.
        bool moneyToBuy = !tobuy || (Data.I.Money.val >= price);
        button.clipSound = (tobuy && moneyToBuy) ? buySound : clickSound;

        // Shown one-based: indice 0 displays as 1.
        title.text = "" + (indice + 1);
        priceTxt.text = "" + price;

        button.ui = ui;
        // Removing the handler before adding it keeps a single OnClick handler however many times
        // this refresh runs.
        button.OnClick.RemoveListener(OnClick);
        button.OnClick.AddListener(OnClick);

        // Sprite priority is locked, then for sale (affordable or not), then started (complete or
        // in progress), then the plain world sprite, each indexed by difficulty.index; for
        // example, val 100 on an owned, unlocked pack picks the complete sprite.
        imgBG.sprite =
            locked ? difficulty.worlds_sprites_locked[difficulty.index] :
            (tobuy ? (moneyToBuy ? difficulty.worlds_tobuy_sprites[difficulty.index] : difficulty.worlds_tobuy_cannot_sprites[difficulty.index]) :
                (isCurrent ? (isComplete ? difficulty.worlds_complete_sprites[difficulty.index] : difficulty.worlds_current_sprites[difficulty.index]) : difficulty.worlds_sprites[difficulty.index]));
    }
    /// <summary>
    /// Static, so the first pack that asks finds the UI once and every pack shares it.
    /// </summary>
    static UI ui_;
    UI ui { get { if (!ui_) { ui_ = FindObjectOfType<UI>(); } return ui_; } }

}
