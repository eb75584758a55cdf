/*
 * Drives a scrolling list of level buttons for the current difficulty and pack. It builds the
 * items from two prefabs and keeps the header colors, sprites and title in step with the
 * difficulty and pack held in Data.I. It supplies the scroll fraction that the base class uses to
 * position the list. The base Start registers the scroll listener first; the item list must then
 * be complete before Reposition lays it out.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelList : LstItemsScaleHide {
	public Difficulty difficulty;
	public Image titleBG1, titleBG2;
	public Level prefabLevel1, prefabLevel2;
	public List<Image> difficultyImage;
	public Text title;

	/// <summary>
	/// Level index divided by the number of items gives the scroll fraction.
	/// </summary>
	public override float currentPercent() {
		// Example: level 25 with nbr 100 gives 0.25, so the container is scrolled a quarter of the
		// way.
		int d = Data.I.currentDifficulty.val;
		int pack = Data.I.currentPack[d];
		return Data.I.currentLevel[d, pack] / (float)nbr;
	}
	void SetDifficulty(int d) {
		SetTitle(d, Data.I.currentPack[d]);
		difficultyImage.ForEach(x => x.sprite = difficulty.difficulties_sprites[d]);
	}
	void SetPack(int d, int p) {
		SetTitle(d, p);
	}
	void SetTitle(int d, int p) {
		titleBG1.color = difficulty.colors1[d];
		titleBG2.color = difficulty.colors2[d];
		title.color = difficulty.titresColor[d];
		// The pack number is shown one-based, so pack 0 reads as "title - 1".
		TextManager.Affect(title, () => difficulty.titles[d].str + " - " + (p + 1));
	}
	protected override void Start() {
		base.Start();
		SetDifficulty(Data.I.currentDifficulty.val);
		// Both handlers stay subscribed, so later changes to difficulty or pack restyle the
		// header.
		Data.I.currentDifficulty.onchange += SetDifficulty;
		Data.I.currentPack.onchange += SetPack;

		lst = new List<Hidable>();
		lst.Add(prefabLevel1);
		lst.Add(prefabLevel2);
		// The two prefabs become items 0 and 1. Every further item clones prefabLevel1 at even
		// indices and prefabLevel2 at odd ones, so the two looks alternate down the list.
		for (int i = 2; i < nbr; i++) {
			var k = i % 2 == 0 ? prefabLevel1 : prefabLevel2;
			var l = Instantiate<Level>(k);
			l.transform.SetParent(k.transform.parent);
			l.transform.localScale = k.transform.localScale;
			l.transform.localPosition = Vector3.zero;
			lst.Add(l);
		}

		// Indices are set before LoadData, so each Level reads the data for its own position.
		for (int i = 0; i < nbr; i++) {
			var l = lst[i];
			l.indice = i;
			((Level)l).LoadData();
		}

		Reposition();
	}
}
