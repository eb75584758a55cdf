/*
 * Runs one cell of a number-placement grid. Cells with a nonzero solution hold coins. Cells with
 * solution 0 either show clue sums (sumX, sumY) or are drawn as frame decoration, chosen by which
 * neighbours g.filled reports. init builds the visuals once. Drop places, swaps or removes a Coin,
 * and both click (with Coin.lastClicked) and drag-and-drop lead into it. last points to the coin
 * in this cell and the coin's c points back; Drop keeps both links in step and calls
 * g.cellContentChanged after each change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Cell : MonoBehaviour, IEventSystemHandler, IPointerClickHandler, IDropHandler{
	public Game g;

	public int x;
	public int y;

	public int solution;

	public int sumX;
	public int sumY;

	public Text sumXG;
	public Text sumYG;
	public Image spriteX;
	public Image spriteY;

	public int hash;

	public Coin last;



	/// <summary>
	/// Adds a child Text to root, stretched over the anchorMin–anchorMax region with zero offsets.
	/// It uses g.cellKeyfont in bold white with an Outline and best-fit sizing between 2 and 80, so
	/// g must be assigned before this runs.
	/// </summary>
	Text createText(GameObject root, string name,
			Vector2 anchorMin,
			Vector2 anchorMax
			)
	{
		GameObject gg = new GameObject(
				name,
				new System.Type[]{typeof(RectTransform)}
				);

		gg.layer = gameObject.layer;
		gg.transform.SetParent(root.transform);
		gg.transform.localScale = Vector3.one;
		gg.transform.localPosition = Vector3.one;
		RectTransform t = gg.GetComponent<RectTransform>();
		t.anchorMax = anchorMax;
		t.anchorMin = anchorMin;
		t.offsetMax = t.offsetMin = Vector2.zero;
		Text txt = gg.AddComponent<Text>();
		txt.font = g.cellKeyfont;
		txt.color = Color.white;
		txt.fontStyle = FontStyle.Bold;
		txt.resizeTextMinSize = 2;
		txt.resizeTextMaxSize = 80;
		txt.resizeTextForBestFit = true;
		txt.gameObject.AddComponent<Outline>();
		return txt;
	} 

	//enleves le Coin,
	//les sprites de backgroud seront changés par Grille
	public void Reset()
	{
		if (last) {
			Destroy(last.gameObject);
			last = null;
		}
	}


	/// <summary>
	/// Creates a child that fills the whole cell (anchors 0 to 1, zero offsets). The new GameObject
	/// comes back through gg so callers can rotate or parent into it, and the added component is
	/// returned.
	/// </summary>
	public T AddChildComponent<T>(out GameObject gg, string name = "img") where T : UnityEngine.Component  {
		GameObject go = new GameObject(
				name,
				new System.Type[]{typeof(RectTransform)}
				);
		go.layer = gameObject.layer;
		go.transform.SetParent(transform);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.one;
		RectTransform rt = go.GetComponent<RectTransform>();
		rt.sizeDelta = rt.offsetMin = rt.offsetMax = Vector2.zero;
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		gg = go;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Picks one of three looks: a playable cell with an empty background, a clue cell when sumX +
	/// sumY &gt; 0, or decoration otherwise.
	/// </summary>
	public void init() {
		if (solution != 0) {
			Image img = gameObject.AddComponent<Image>();
			img.sprite = g.bgEmptyCell;
		} else {
			if (sumX + sumY > 0) {
				GameObject gg;
				spriteX = this.AddChildComponent<Image>(out gg, "spriteX");
				GameObject gg2;
				spriteY = this.AddChildComponent<Image>(out gg2, "spriteY");
				Vector2 minpos = new Vector2(0.1f, 0.1f);
				if (sumX != 0) {
					// The sumX label sits in the lower-left part (0.1 to 0.5) under spriteX's
					// object, and the sumY label in the upper-right part (0.5 to 0.9) under
					// spriteY's; a zero sum gets the "off" sprite and no label.
					sumXG = createText(gg, "sum x", minpos, Vector2.one / 2);
					sumXG.text = string.Empty + sumX;
					spriteX.sprite = g.bgSum_top;
				} else {
					spriteX.sprite = g.bgSum_top_off;
				}
				if (sumY != 0) {
					sumYG = createText(gg2, "sum y", Vector2.one / 2, Vector2.one - minpos);
					sumYG.text = string.Empty + sumY;
					spriteY.sprite = g.bgSum_left;
				} else {
					spriteY.sprite = g.bgSum_left_off;
				}
			} else {
				decorate();
			}
		}
	}

	/// <summary>
	/// Direction i is 0=(0,-1), 1=(1,0), 2=(0,1), 3=(-1,0), so i and i+1 are perpendicular
	/// neighbours and a rotation of i*90 degrees turns one base sprite to face each side.
	/// </summary>
	void decorate() {
		int[] horiz = new int[] {0, 1, 0, -1};
		int[] verti = new int[] {-1, 0, 1, 0};
		// for each side of the cell, draw it if there is no other cell
		// check for the 4 sides
		int count = 0;
		for (int i = 0; i < horiz.Length; ++i) {
			int nx = x + horiz[i];
			int ny = y + verti[i];
			if (g.filled(nx, ny)) {
				++count;
			}
		}
		// With all four neighbours filled, a single frame image goes on the cell itself and no
		// children are added.
		if (count == 4) {
			Image img1 = gameObject.AddComponent<Image>();
			img1.sprite = g.bgCadre;
			return;
		} else if (count == 3) {
			// trouver l'ouverture
			for (int i = 0; i < horiz.Length; ++i) {
				int nx = x + horiz[i];
				int ny = y + verti[i];
				if (!g.filled(nx, ny)) {
					GameObject gg;
					Image img3 = this.AddChildComponent<Image>(out gg);
					img3.sprite = g.bgCadreU;
					gg.transform.localEulerAngles = new Vector3(0f, 0f, (i + 2) * 90);
					return;
				}
			}
		}
		// Each pair of consecutive filled directions gets an L corner rotated i*90, and the modulo
		// wraps i=3 back to direction 0. For example, (x,y-1) and (x+1,y) both filled gives i=0
		// and no rotation.
		bool findL = false;
		for (int i = 0; i < horiz.Length; ++i) {
			int nx = x + horiz[i];
			int ny = y + verti[i];
			int nx2 = x + horiz[(i + 1) % horiz.Length];
			int ny2 = y + verti[(i + 1) % verti.Length];
			if (g.filled(nx, ny)
					&& g.filled(nx2, ny2)
					) {
				GameObject gg;
				Image img3 = this.AddChildComponent<Image>(out gg);
				img3.sprite = g.bgCadreBottomLeft;
				gg.transform.localEulerAngles = new Vector3(0, 0, i * 90);
				findL = true;
			}
		}
		// Straight edge strips are drawn only when no L corner was placed; two opposite filled
		// sides give two strips.
		if (!findL) {
			for (int i = 0; i < horiz.Length; ++i) {
				int nx = x + horiz[i];
				int ny = y + verti[i];
				if (g.filled(nx, ny)) {
					GameObject gg;
					Image img3 = this.AddChildComponent<Image>(out gg);
					img3.sprite = g.bgCadreLeft;
					gg.transform.localEulerAngles = new Vector3(0, 0, i * 90);
				}
			}

		}

		// nnx, nny is the diagonal between directions i and i+1; for i=0 that is (x+1,y-1). A
		// small corner piece is added only when that diagonal is filled and both orthogonal
		// neighbours beside it are empty.
		for (int i = 0; i < horiz.Length; ++i) {
			int nx = x + horiz[i];
			int ny = y + verti[i];
			int nx2 = x + horiz[(i + 1) % horiz.Length];
			int ny2 = y + verti[(i + 1) % verti.Length];
			int nnx = nx + nx2 - x;
			int nny = ny + ny2 - y;
			if (g.filled(nnx, nny)
					&& !g.filled(nx, ny)
					&& !g.filled(nx2, ny2)
					) {
				GameObject gg;
				Image img3 = this.AddChildComponent<Image>(out gg);
				img3.sprite = g.bgCadreCornerBottomLeft;
				gg.transform.localEulerAngles = new Vector3(0, 0, i * 90);

			}
		}
	} 

	/// <summary>
	/// Reads 0 when the cell is empty. Writing picks the first coin in g.coins with that value and
	/// sends it through Drop, so all of Drop's rules apply.
	/// </summary>
	public int value
	{
		get {
			return last == null ? 0 : last.value;
		}
		set {
			Drop(g.coins.Find(c => c.value == value));
		}
	}
	/// <summary>
	/// Does nothing while g is disabled or the coin is missing. The coin is unselected first, so
	/// even a rejected drop clears the selection. Dropping onto the coin's own cell changes nothing
	/// else.
	/// </summary>
	public void Drop(Coin CoinlastSelected)
	{
		if (!g.enabled || !CoinlastSelected) return;
		CoinlastSelected.ingameDrop = true;
		CoinlastSelected.unselect(CoinlastSelected);
		if (CoinlastSelected != null && solution != 0
				&& CoinlastSelected.c != this) {
			// Both cells hold coins, so the two coins trade places. Their last/c links and parents
			// are exchanged and no objects are cloned or destroyed.
			if (last && CoinlastSelected.c) {
				// trade les cells du coin déjà posé,
				// et le selectionné pour eviter l'aller retour
				SoundEventManager.I.PlayMulti(g.sfx_piece_posee);
				Coin car = CoinlastSelected, cal = last;
				Cell clr = this, clc = CoinlastSelected.c;
				clr.last = car;
				clc.last = cal;
				car.c = clr;
				cal.c = clc;
				car.origTransform = clr.transform;
				cal.origTransform = clc.transform;
				car.transform.SetParent(clr.transform);
				cal.transform.SetParent(clc.transform);
				car.remargin();
				cal.remargin();
				last.img.raycastTarget = true;
				CoinlastSelected.unselect(CoinlastSelected);
				g.cellContentChanged(true);
				return;
			}
			//Add CoinlastSelected To Cell
			SoundEventManager.I.PlayMulti(g.sfx_piece_posee);
			// Reached when this cell is empty or the coin is not yet in any cell; any coin already
			// here is replaced.
			if (last) Destroy(last.gameObject);
			//Instantiate a clone:
			last = Instantiate(CoinlastSelected);
			// If the source coin already sat in a cell, that cell is cleared and the source
			// destroyed, so the clone acts as a move; otherwise the source stays where it was.
			if (CoinlastSelected.c) {
				CoinlastSelected.ReFontSize();
				CoinlastSelected.c.last = null;
				Destroy(CoinlastSelected.gameObject);
				CoinlastSelected.unselect(CoinlastSelected);
			}
			last.c = this;
			last.transform.SetParent(transform);
			last.transform.localScale = Vector3.one;
			last.remargin();
			last.img.raycastTarget = true;
			g.cellContentChanged(true);
			return;
		}
		else if (solution == 0 && CoinlastSelected && CoinlastSelected.c)
		{
			// remove with immediate effect (without GameObject.destroy)
			CoinlastSelected.removeCoin(CoinlastSelected);
			CoinlastSelected.ReFontSize();
			g.cellContentChanged(true);
		}
		return;

	}

	/// <summary>
	/// Shows info for these coordinates, then places the last clicked coin, if there is one.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData) {
		if (!g.enabled) return;
		g.ShowInfo(x, y);
		if (Coin.lastClicked) {
			Drop(Coin.lastClicked);
		}
	}
	/// <summary>
	/// If the dragged object has no Coin component, Drop's null check ends the call.
	/// </summary>
	public void OnDrop(PointerEventData eventData) {
		Drop(eventData.pointerDrag.GetComponent<Coin>());
	}
}
