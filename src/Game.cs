/*
 * Runs a coin-sum crossword on a Unity UI grid. A level is a grid of solution values, and a clue
 * total is derived for each run along either axis; it shows on cells not flagged hidden. Levels
 * are parsed from Data strings, or generated at random in a dedicated scene and appended to a text
 * file. generatechilds builds the Cell objects, and cellContentChanged then rechecks every run
 * after each edit, updates sprites, saves progress and detects completion. Two hint modes fill
 * cells, either straight from the solution or by deduction over each run's coin combinations,
 * while ZoomMe animates the view toward the most informative region.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public partial class Game : MonoBehaviour, CommonAnalytics.LevelIdentifier
{
	public RefAudioClip sfx_piece_posee;
	public RefAudioClip sfx_piece_enlevee;
	public RefAudioClip sfx_piece_delete;


	public Color colorSelected;

	public Sprite bgEmptyCell;
	public Sprite bgSum_left;
	public Sprite bgSum_top;
	public Sprite bgSum_left_off;
	public Sprite bgSum_top_off;
	public Sprite bgSum_left_right;
	public Sprite bgSum_top_right;
	public Sprite bgSum_left_wrong;
	public Sprite bgSum_top_wrong;
	public Sprite bgCadreLeft;
	public Sprite bgCadreBottomLeft;
	public Sprite bgCadreCornerBottomLeft;
	public Sprite bgCadre;
	public Sprite bgCadreU;
	public Font cellKeyfont;

	/// <summary>
	/// Solution grid indexed [x][y], where 0 marks a cell with no coin and any other entry is the
	/// expected coin value. After loading it has exactly one zero row and column on every side.
	/// </summary>
	List<List<int>> level;

	GridLayoutGroup gridlg_;
	/// <summary>
	/// Lazily cached component lookup. A null or destroyed component fails Unity's bool test, so
	/// GetComponent is tried again.
	/// </summary>
	private GridLayoutGroup gridlg {
		get {
			if (!gridlg_) {
				gridlg_ = GetComponent<GridLayoutGroup> ();
			}
			return gridlg_;
		}
	}

	AspectRatioFitter aspect_;
	private AspectRatioFitter aspect {
		get {
			if (!aspect_) {
				aspect_ = GetComponent<AspectRatioFitter> ();
			}	
			return aspect_;
		}
	}

	RectTransform recttransform_;
	private RectTransform recttransform {
		get {
			if (!recttransform_) {
				recttransform_ = GetComponent<RectTransform> ();
			}
			return recttransform_;
		}
	}

	public RectTransform recttransform_parent;
	public Text text_info;
	public List<Coin> all_coins;
	/// <summary>
	/// Coins whose value appears somewhere in the current solution; combinaison enumerates only
	/// these.
	/// </summary>
	[System.NonSerialized] public List<Coin> coins;
	public GameObject HintButton;
	/// <summary>
	/// cells mirrors level with a one-step offset (see level_value). sumsX and sumsY hold run
	/// totals at each clue position, first from the solution and later from value plus solution.
	/// </summary>
	Cell[,] cells;
	int[,] sumsX;
	int[,] sumsY;
	public Stats stats;

	/// <summary>
	/// Number of playable cells: the per-row counts of non-zero level entries, combined with
	/// addition.
	/// </summary>
	public int countCoins {
		get {
			return Utils.fold1<int> (level.ConvertAll<int> ((x) => {
				return x.FindAll ((y) => {
					return y != 0;
				}).Count;
			}), (a, b) => a + b);
		}
	}

	
	/// <summary>
	/// One larger than level on each axis because level_value shifts indices by one, so index 0 of
	/// cells has no level entry and reads as 0.
	/// </summary>
	int sx {
		get {
			return level.Count + 1;
		}
	}

	int sy {
		get {
			return level [0].Count + 1;
		}
	}

	/// <summary>
	/// When (x,y) reads 0, returns the total of the run starting just after it along (dx,dy); the
	/// walk stops at the first 0 or the grid edge, and that final 0 adds nothing. Example: reading
	/// 0, 5, 3, 0 from x gives 8, and starting on the 5 gives 0.
	/// </summary>
	static int extract_sum (int sx, int sy, System.Func<int, int, int> f, int dx, int dy, int x, int y)
	{
		if (f (x, y) == 0) {
			int s = 0;
			x += dx;
			y += dy;
			int p = 1;
			while (p != 0 && x < sx && y < sy) {
				p = f (x, y);
				s += p;
				x += dx;
				y += dy;
			}
			return s;
		} else {
			return 0;
		}
	}

	static int[,] computeSums (int sx, int sy, System.Func<int, int, int> f, int dx, int dy)
	{
		int[,] l = new int[sx, sy];
		for (int x=0; x < sx; x++) {	
			for (int y=0; y < sy; y++) {
				l [x, y] = extract_sum (sx, sy, f, dx, dy, x, y);
			}
		}
		return l;
	}


	/// <summary>
	/// Depth-first search for n values from coins, sorted descending, that add up to sum. Passing i
	/// instead of i+1 lets a value repeat while keeping each result non-increasing. li is a shared
	/// buffer and is copied only on a full match. Example with coins 5, 2, 1, sum 7 and n 3: the
	/// only path reaching sum 0 with n 0 is 5,1,1.
	/// </summary>
	void combinaison (int sum, int n, List<List<int>> o, int[] li, int index_li, int index_coins, int[] coins)
	{
		if (sum < 0) {
			return;
		}
		if (sum == 0) {
			if (n == 0) {
				o.Add (new List<int> (li));
			}
			return;
		}
		if (n == 0) {
			return;
		}
		for (var i = index_coins; i < coins.Length; i++) {
			li [index_li] = coins [i];
			combinaison (sum - coins [i], n - 1, o, li, index_li + 1, i, coins);
		}
	}

	/// <summary>
	/// The b - a comparison sorts descending, so the largest coin is tried first and combinations
	/// list values from largest to smallest.
	/// </summary>
	List<List<int>> combinaison (int sum, int n)
	{
		List<List<int>> o = new List<List<int>> ();
		int[] li = new int[n];
		int[] coins2 = coins.ConvertAll<int> ((x) => x.value).ToArray ();
		System.Array.Sort (coins2, (a, b) => {
			return b - a;
		});
		combinaison (sum, n, o, li, 0, 0, coins2);
		return o;
	}


	public void ShowInfo (int x,
	                      int y)
	{
		text_info.text = ShowInfo (x, y, 1, 0, (c) => c.sumX) + "\n" + ShowInfo (x, y, 0, 1, (c) => c.sumY);
	}


	/// <summary>
	/// Distinct values across all combinations, in first-seen order; for example [[5,1,1],[3,2,2]]
	/// gives 5, 1, 3, 2.
	/// </summary>
	List<int> flatten (List<List<int>> l)
	{
		List<int> l1 = new List<int> ();
		foreach (var l2 in l) {
			foreach (var x in l2) {
				if (!l1.Contains (x)) {
					l1.Add (x);
				}
			}
		}
		return l1;
	}

	/// <summary>
	/// null means no constraint from that axis. Two nulls stay null, one null yields a copy of the
	/// other list, and otherwise the result is the values of l1 that are also in l2.
	/// </summary>
	List<int> intersection (List<int> l1, List<int> l2)
	{
		if (l1 == null && l2 == null) {
			return null;
		}	
		if (l2 == null) {
			return new List<int> (l1);
		}
		if (l1 == null) {
			return new List<int> (l2);
		}
		return l1.FindAll (l2.Contains);
	}


	/// <summary>
	/// Fixes v at (x,y) and narrows both runs through the cell: combinations lacking v are dropped,
	/// and one copy of v is removed from the rest. Every cell of a run shares the same list, so all
	/// of them see the narrowing. Example: [[5,1,1],[3,2,2]] with v = 1 becomes [[5,1]]. A cell
	/// already holding a different value only logs an error.
	/// </summary>
	void HintPlaceValue (List<List<int>>[,,] combinaisons, int[,] values, int x, int y, int v)
	{
		if (values [x, y] == 0) {
			values [x, y] = v;
			for (int k=0; k<2; k++) {
				if (combinaisons [x, y, k] == null) {
					continue;
				}
				combinaisons [x, y, k].RemoveAll ((c)=>!c.Contains (v));
				combinaisons [x, y, k].ForEach ((c) => {
					c.Remove (v);
				});
			}
		} else {
			if (values [x, y] != v) {
				Debug.LogError ("on place une mauvaise valeur " + v + " " + values [x, y] + " (" + x + ", " + y + ")");
			}
		}
	}

	/// <summary>
	/// Reveals the whole grid and records that the solution was used.
	/// </summary>
	public void GetSolution ()
	{
		stats.solutionUsed = true;
		for (int x=0; x<sx; x++) {
			for (int y=0; y<sy; y++) {
				cells [x, y].value = cells [x, y].solution;
			}
		}
	}

	/// <summary>
	/// Reveals one random cell, preferring playable cells that are still empty over those holding a
	/// wrong value. The hint counter goes up even when nothing is left to reveal.
	/// </summary>
	public void HintEldavan ()
	{
		stats.hintUsed++;

		List<int> empty_xs = new List<int> ();
		List<int> empty_ys = new List<int> ();
		List<int> bad_xs = new List<int> ();
		List<int> bad_ys = new List<int> ();

		for (int x=0; x<sx; x++) {
			for (int y=0; y<sy; y++) {
				if (cells [x, y].solution != 0 && cells [x, y].value == 0) {
					empty_xs.Add (x);
					empty_ys.Add (y);
				} else if (cells [x, y].solution != 0 && cells [x, y].value != cells [x, y].solution) {
					bad_xs.Add (x);
					bad_ys.Add (y);
				}
			}
		}
		
		List<int> xxs;
		List<int> yys;
		if (empty_xs.Count != 0) {
			xxs = empty_xs;
			yys = empty_ys;
		} else {
			xxs = bad_xs;
			yys = bad_ys;
		}
		if (xxs.Count == 0) {
			return;
		}
		int index = Random.Range (0, xxs.Count);
		int x1 = xxs [index];
		int y1 = yys [index];
		cells [x1, y1].value = cells [x1, y1].solution;
	}

	/// <summary>
	/// Deductive hint that works on its own grid (valeurs: 0 for unknown, -1 for not playable). It
	/// builds each run's candidate combinations, applies the player's entries, and then settles
	/// cells by the three rules below. One call can fill several cells.
	/// </summary>
	public void HintIntelligent ()
	{
		int[,] valeurs = new int[sx, sy];
		List<List<int>>[,,] combinaisons = new List<List<int>>[sx, sy, 2];

		
		for (int x=0; x<sx; x++) {
			for (int y=0; y<sy; y++) {
				valeurs [x, y] = cells [x, y].solution != 0 ? 0 : -1;
				if (cells [x, y].sumX != 0) {
					combinaisons [x, y, 0] = GetInfo (x, y, 1, 0, (c) => c.sumX).combinaisons;
				}
				if (cells [x, y].sumY != 0) {
					combinaisons [x, y, 1] = GetInfo (x, y, 0, 1, (c) => c.sumY).combinaisons;
				}
				// Playable cells take the list objects of the previous cell along each axis. x is
				// the outer loop and y the inner one, so both neighbours are already set and every
				// cell of a run shares the list built at its clue.
				if (cells [x, y].solution != 0) {
					combinaisons [x, y, 0] = combinaisons [x - 1, y, 0];
					combinaisons [x, y, 1] = combinaisons [x, y - 1, 1];
				}
			}
		}
		
		for (int x=0; x<sx; x++) {
			for (int y=0; y<sy; y++) {
				// Entered values count as settled and narrow the runs before any deduction.
				if (cells [x, y].value > 0) {
					HintPlaceValue (combinaisons, valeurs, x, y, cells [x, y].value);
				}
			}
		}
		
		// Rule 1: if one run's remaining combinations allow a single value, that value settles the
		// cell. Rule 2: otherwise, if both runs' candidates share exactly one value, that value is
		// used. Example: candidates 5,1 and 1,3 give 1.
		for (int x=0; x<sx; x++) {
			for (int y=0; y<sy; y++) {
				if (cells [x, y].solution != 0 && valeurs [x, y] == 0) {
					List<int>[] valss = new List<int>[2];
					bool placed = false;
					for (int k=0; k<2 && !placed; k++) {
						if (combinaisons [x, y, k] == null) {
							continue;
						}
						valss [k] = flatten (combinaisons [x, y, k]);
						if (valss [k].Count == 1) {
							HintPlaceValue (combinaisons, valeurs, x, y, valss [k] [0]);
							placed = true;
						}
					}
					if (!placed) {
						List<int> l = intersection (valss [0], valss [1]);
						if (l != null && l.Count == 1) {
							HintPlaceValue (combinaisons, valeurs, x, y, l [0]);
						}
					}
				}	
			}
		}
		
		// Rule 3 applies to a cell in one run only. It counts the unknown cells that belong only
		// to that same list, compared by reference. If that count equals the length of the first
		// remaining combination, the cell gets that combination's first value, which is its
		// largest because removal keeps the non-increasing order.
		for (int x=0; x<sx; x++) {
			for (int y=0; y<sy; y++) {
				if (cells [x, y].solution != 0 && valeurs [x, y] == 0) {
					int combinaisonsCount = 0;
					int combinaisonsCount2 = 0;
					List<List<int>> combinaison = null;
					for (int k=0; k<2; k++) {
						if (combinaisons [x, y, k] != null) {	
							combinaisonsCount++;
							combinaison = combinaisons [x, y, k];
						}
					}
					if (combinaisonsCount == 1 && combinaison.Count > 0) {
						for (int i=0; i<sx; i++) {
							for (int j=0; j<sy; j++) {
								if (cells [i, j].solution != 0 && valeurs [i, j] == 0) {
									int combinaisonsCount3 = 0;
									List<List<int>> combinaison3 = null;
									for (int k=0; k<2; k++) {
										if (combinaisons [i, j, k] != null) {	
											combinaisonsCount3++;
											combinaison3 = combinaisons [i, j, k];
										}
									}
									if (combinaison3 == combinaison && combinaisonsCount3 == 1) {
										combinaisonsCount2++;
									}
								}
							}
						}
						if (combinaison [0].Count == combinaisonsCount2) {
							HintPlaceValue (combinaisons, valeurs, x, y, combinaison [0] [0]);
						}
					}

				}
			}
		}

		// Only cells the player left empty are written; wrong entries stay as they are.
		for (int x=0; x<sx; x++) {
			for (int y=0; y<sy; y++) {
				if (valeurs [x, y] > 0 && cells [x, y].value == 0) {
					cells [x, y].value = valeurs [x, y];
				}
			}
		}
	}

	/// <summary>
	/// Every playable cell reads non-zero here because its solution does, so run lengths follow the
	/// solution and a run's total is its clue plus the entered values.
	/// </summary>
	int cells_value_add_solution (int x, int y)
	{
		return cells [x, y].value + cells [x, y].solution;
	}
	/// <summary>
	/// Maps cell coordinates into level with a one-step offset; a position at or below 0 on either
	/// axis reads 0.
	/// </summary>
	int level_value (int x, int y)
	{
		if (x > sx || y > sy || x <= 0 || y <= 0) {
			return 0;
		}
		if (x - 1 >= level.Count || y - 1 >= level [x - 1].Count) {
			Debug.LogError ("x=" + x + " y= " + y + " sx=" + sx + " sy=" + sy + "  -- " + level.Count + " -- " + level [x - 1].Count);	
		}
		return level [x - 1] [y - 1];
	}

	public bool cellExists (int x, int y)
	{
		if (x >= sx || y >= sy || x < 0 || y < 0) {
			return false;
		}
		return cells [x, y].sumX + cells [x, y].sumY + cells [x, y].solution > 0;
	}

	/// <summary>
	/// Trims all-zero outer columns and rows, then remarge restores exactly one zero border.
	/// Example: a 5x5 grid whose values fill rows 1-2 and columns 2-3 becomes 4x4, with that 2x2
	/// block surrounded by zeros.
	/// </summary>
	public static void removezeros (List<List<int>> level)
	{
		//delete zero l <------
		while (level.TrueForAll ((x) => x [0] == 0)) {
			level.ForEach ((x) => x.RemoveAt (0));
		}

		//delete zero l ^
		while (level [0].TrueForAll ((x) => x == 0)) {
			level.RemoveAt (0);
		}	
		//delete zero l ------->
		while (level.TrueForAll ((x) => x [x.Count - 1] == 0)) {
			level.ForEach ((x) => x.RemoveAt (x.Count - 1));
		}	
		//delete zero l v
		while (level [level.Count - 1].TrueForAll ((x) => x == 0)) {
			level.RemoveAt (level.Count - 1);
		}
		remarge (level, 0);
	}

	/// <summary>
	/// Pads both ends of every row first, so the new top and bottom rows, copied in length from row
	/// 0, match the padded width.
	/// </summary>
	private static void remarge<T> (List<List<T>> level, T zero)
	{
		level.ForEach((l)=>l.Insert(0,zero));
		level.ForEach((l)=>l.Insert(l.Count,zero));
		level.Insert(0, level[0].ConvertAll((i)=>zero) );
		level.Insert(level.Count, level[0].ConvertAll((i)=>zero) );
	}

	/// <summary>
	/// Trims hidden in lockstep with level so their entries stay aligned; hidden keeps its size
	/// difference, and both then get one border.
	/// </summary>
	void removezeros (List<List<int>> level, List<List<bool>> hidden)
	{
		//delete zero l <------
		while (level.TrueForAll ((x) => x [0] == 0)) {
			level.ForEach ((x) => x.RemoveAt (0));
			hidden.ForEach ((x) => x.RemoveAt (0));
		}	
		//delete zero l ^
		while (level [0].TrueForAll ((x) => x == 0)) {
			level.RemoveAt (0);
			hidden.RemoveAt (0);
		}	
		//delete zero l ------->
		while (level.TrueForAll ((x) => x [x.Count - 1] == 0)) {
			level.ForEach ((x) => x.RemoveAt (x.Count - 1));
			hidden.ForEach ((x) => x.RemoveAt (x.Count - 1));
		}	
		//delete zero l v
		while (level [level.Count - 1].TrueForAll ((x) => x == 0)) {
			level.RemoveAt (level.Count - 1);
			hidden.RemoveAt (hidden.Count - 1);
		}	
		remarge (level, 0);
		remarge (hidden, false);
	}

	public bool filled (int xi, int yi)
	{
		if (!cellExists(xi, yi)) {
			return false;
		}
		var c = cells [xi, yi];
		return c.solution != 0 || c.sumX != 0 || c.sumY != 0;
	}

	bool generatorScene {
		get { return SceneManager.GetActiveScene().name == "generator_croises"; }
	}

	/// <summary>
	/// In the generator scene, makes 500 random levels with each axis between 12 and 23 before
	/// trimming. Each is appended as a line "H" + hidden rows + "L" + level rows, with rows joined
	/// by '|' and entries by spaces, which is the format loadlevel reads. Example: z = 1 gives 15
	/// by 19.
	/// </summary>
	void Start ()
	{
		if (!captureAll && generatorScene) {
			coins = all_coins;
			for (int z = 0; z < 500; z++) {
				List<List<bool>> hidden = generate (12 + (z * 3) % 12, 12 + (z * 7) % 12);
				Debug.Log ("niveau OK");
				var strlevel = implode (level.ConvertAll<string> ((li) => {
					return implode (li.ConvertAll<string> ((x) => {
						return x + "";
					}), " ");
				}), "|");
				var strhidden = implode (hidden.ConvertAll<string> ((li) => {
					return implode (li.ConvertAll<string> ((x) => {
						return x ? "1" : "0";
					}), " ");
				}), "|");
				var s = "H" + strhidden + "L" + strlevel + "\n";
				System.IO.File.AppendAllText (Application.dataPath + "/Scripts/Editor/coinkuro_levels_crossed_NOWAY.txt", s);
				enabled = true;
			}
		}
		if (captureAll) {
			StartCoroutine (IEcaptureAll ());
		}
	}
	public bool captureAll;

	/// <summary>
	/// Screenshots every level into screenslevel, named by a four-digit index. Each yield waits a
	/// frame so the load and the whole-grid sizeCell take effect before capture.
	/// </summary>
	IEnumerator IEcaptureAll ()
	{
		Application.runInBackground = true;
		if(!System.IO.Directory.Exists("screenslevel")) {
			System.IO.Directory.CreateDirectory("screenslevel");
		}
		for (int i=0; i<Data.I.countLevels; i++) {
			loadlevel (i);
			yield return 1;
			sizeCell = Mathf.Min (gameScreenSize.x / sy, gameScreenSize.y / sx);
			yield return 1;
			Application.CaptureScreenshot ("screenslevel/level_" + i.ToString ("d4") + ".png");
			yield return 1;
		}		
	}

	/// <summary>
	/// Joins items with sep between them; for example "3","0","5" with " " gives "3 0 5".
	/// </summary>
	public string implode (List<string> li, string sep)
	{
		string s = "";
		for (int i = 0; i < li.Count; i++) {
			if (i != 0) {
				s += sep;
			}
			s += li [i];
		}
		return s;
	}

	/// <summary>
	/// Lays a random run through (x,y) along the second index when vertical is true, and along the
	/// first otherwise. It then recurses perpendicularly from each cell of the run with lim reduced
	/// by one. mx and my set how far the run reaches before and after the start, and runs totalling
	/// 2 or less are dropped.
	/// </summary>
	void generate (List<List<bool>> hidden, int x, int y, bool vertical, int lim, bool[] interditH, bool[] interditV)
	{
		if (lim == 0 || x < 1 || y < 1 || x >= sx - 2 || y >= sy - 2) {
			return;
		}
		int mx;
		int my;
		int keyOffset;
		int supY;
		int taille;
		int pos;
		bool[] tabX;
		bool[] tabX2;
		if (vertical) {
			mx = Random.Range (0, y - 1);	
			my = Random.Range (0, sy - y - 1);
			keyOffset = 0;
			supY = 1;
			tabX = interditV;
			tabX2 = interditH;
			taille = x;
			pos = y;
			y -= supY * mx;
		} else {
			mx = Random.Range (0, x - 1);
			my = Random.Range (0, sx - x - 1);
			keyOffset = 1;
			supY = 0;
			tabX = interditH;
			tabX2 = interditV;
			taille = y;
			pos = x;
			x -= keyOffset * mx;
		}
		if (mx + my <= 2) {
			return;
		}
		// Marks this line and both neighbours for this direction. Children skip any line already
		// marked, which keeps parallel runs from touching.
		for (int i = taille - 1; i <= taille + 1; i++) {
			if (i < 0 || i >= tabX.Length) {
				continue;
			}
			tabX [i] = true;
		}
		// Walks back past values already placed so that a run merging with an earlier one gets its
		// clue before the combined run. hidden is offset by one, like cells.
		int c = 1;
		while (level [x - keyOffset * c] [y - supY * c] != 0) {
			c++;
		}
		hidden [x - keyOffset * c + 1] [y - supY * c + 1] = false;

		for (int i = 0; i < mx + my; i++) {
			if (!hidden [x + 1] [y + 1]) {
				hidden [x - supY + 1] [y - keyOffset + 1] = false;
			}
			level [x] [y] = coins [Random.Range (0, coins.Count)].value;
			x += keyOffset;
			y += supY;
		}
		x -= (mx + my) * keyOffset;
		y -= (mx + my) * supY;
		for (int i = 0; i < mx + my; i++) {
			int ii = i + pos - mx;
			if (tabX2 [ii]) {
				continue;
			}
			generate (hidden, x + keyOffset * i, y + supY * i, !vertical, lim - 1, interditH, interditV);
		}
	}

	bool empty ()
	{
		for (int x = 0; x < level.Count; x++) {
			for (int y = 0; y < level [x].Count; y++) {
				if (level [x] [y] != 0) {
					return false;
				}
			}		
		}
		return true;
	}

	/// <summary>
	/// Builds an all-zero level and an all-true hidden grid one larger per axis, matching cells. It
	/// retries random starts until a value is placed, then trims, pads and builds the cells.
	/// </summary>
	List<List<bool>> generate (int sx, int sy)
	{
		level = new List<List<int>> ();
		for (int x = 0; x < sx; x++) {
			var l = new List<int> ();
			level.Add (l);
			for (int y = 0; y < sy; y++) {
				l.Add (0);
			}
		}

		List<List<bool>> hidden = new List<List<bool>> ();
		for (int x = 0; x < sx+1; x++) {
			hidden.Add (new List<bool> ());
			for (int y = 0; y < sy+1; y++) {
				hidden [x].Add (true);
			}
		}

		while (empty ()) {
			generate (hidden, Random.Range (0, sx), Random.Range (0, sy), Random.Range (0, 2) == 0, Random.Range (4, 8), new bool[sy + 1], new bool[sx + 1]);
		}
		removezeros (level, hidden);
		generatechilds (hidden);
		return hidden;
	}

	/// <summary>
	/// Clears entries and the timer, then refreshes sprites without writing a save.
	/// </summary>
	public void Reset ()
	{
		for (int x=0; x<sx; x++) {
			for (int y=0; y<sy; y++) {
				cells [x, y].Reset ();
			}
		}
		stats = new Stats (expectedTime);
		cellContentChanged (false);
	}

	/// <summary>
	/// Restores a save only when its header matches the requested ids. The layout is "d;p;l;t|"
	/// followed by one line per x of ';'-terminated values, with t in hundredths of a second.
	/// Example: a header ending 4550 sets the timer to 45.5 s.
	/// </summary>
	public void loadlevel (int difficulty, int pack, int level)
	{
		loadlevel (Data.I.indexLevel (difficulty, pack, level));
		var savedLevel = Data.I.savedGame.val;
		if (!string.IsNullOrEmpty (savedLevel)) {
			Debug.Log ("SAUVEGARDE " + savedLevel);
			var split = savedLevel.Split ('|');
			var li = new List<string> (split [0].Split (';')).ConvertAll<int> ((x) => int.Parse (x.Trim ()));
			if (li [0] == difficulty && li [1] == pack && li [2] == level) {
				Debug.Log (split [1]);
				var resume = new List<string> (split [1].Split ('\n')).ConvertAll<List<int>> ((line) => {
					return new List<string> (line.Split (';')).FindAll ((x) => {
						return !string.IsNullOrEmpty (x);
					}).ConvertAll<int> (int.Parse);
				});
				Debug.Log (resume.Count + "x" + resume [0].Count + " -- " + sx + "x" + sy);
				stats.time = li [3] / 100f;
				for (int x=0; x < sx; x++) {
					for (int y=0; y < sy; y++) {
						cells [x, y].value = resume [x] [y];
					}
				}
			}
		}

	}

	/// <summary>
	/// Strings starting with 'H' hold hidden flags before 'L' and values after it. Any other string
	/// holds values only and gets an all-false hidden grid, so every clue shows. Afterwards only
	/// the coins used by the solution are kept and shown, and the zoom animation restarts.
	/// </summary>
	void loadlevel (int levelIndex)
	{
		sizeCell = 0;
		
		var str = Data.I.strlevels [levelIndex];
		Debug.Log ("strlevel = " + str);
		if (str [0] == 'H') {
			var str1 = str.Substring (1, str.IndexOf ('L') - 1);
			var str2 = str.Substring (str.IndexOf ('L') + 1);
			level = new List<string> (str2.Split ('|')).ConvertAll<List<int>> ((line) => {
				return new List<string> (line.Split (' ')).FindAll ((x) => {
					return x != string.Empty;
				}).ConvertAll<int> (int.Parse);
			});
			
			var hidden = new List<string> (str1.Split ('|')).ConvertAll<List<bool>> ((line) => {
				return new List<string> (line.Split (' ')).FindAll ((x) => {
					return x != string.Empty;
				}).ConvertAll<bool> ((x) => {
					return x == "1";
				});
			});
			removezeros (level, hidden);
			generatechilds (hidden);
		} else {
			level = new List<string> (str.Split ('|')).ConvertAll<List<int>> ((line) => {
				return new List<string> (line.Split (' ')).FindAll ((x) => {
					return x != string.Empty;
				}).ConvertAll<int> (int.Parse);
			});
			//anciens fichiers de levels
			removezeros (level);
			generatechilds (new List<bool> (new bool[sx]).ConvertAll<List<bool>> ((i) => new List<bool> (new bool[sy])));
		}
		coins = new List<Coin> ();
		foreach (var c in all_coins) {
			if (useCoin (c)) {
				coins.Add (c);
				c.ReFontSize ();
			}
		}
		foreach (var c in all_coins) c.transform.parent.gameObject.SetActive(false);
		foreach (var c in coins) c.transform.parent.gameObject.SetActive(true);
		zoomStart = Time.time;
	}

	bool useCoin (Coin c)
	{
		for (int x = 0; x < sx; x++) {
			for (int y = 0; y < sy; y++) {
				if (cells [x, y].solution == c.value) {
					return true;
				}
			}
		}
		return false;
	}

	
	/// <summary>
	/// Thirty seconds per playable cell; 10 cells give 300, which strTime shows as 05:00.
	/// </summary>
	public float expectedTime
	{
		get {
			float min = 0;
			for (int x = 0; x < sx; x++) {
				for (int y = 0; y < sy; y++) {
					if (cells [x, y].solution > 0) {
						min += 30;
					}
				}
			}
			return min;
		}
	}

	
	public void Pause() {
		stats.Pause();
	}

	public void UnPause()
	{
		stats.UnPause();
	}

	/// <summary>
	/// Replaces all children with one Cell per position. Each cell gets its solution from level
	/// and, where hidden is false, its clue totals from the solution sums. stats is reset so the
	/// timer starts at build time.
	/// </summary>
	private void generatechilds (List<List<bool>> hidden)
	{
		//delete all !
		int count1 = this.transform.childCount;
		for (int i = count1 - 1; i >= 0; i--) {
			Destroy (transform.GetChild (i).gameObject);
		}
		cells = new Cell[sx, sy];
		sumsX = computeSums (sx, sy, level_value, 1, 0);
		sumsY = computeSums (sx, sy, level_value, 0, 1);
		for (int x=0; x<sx; x++) {
			for (int y=0; y<sy; y++) {
				var go = new GameObject ("cell", new System.Type[] { typeof(RectTransform) });
				go.layer = this.gameObject.layer;
				go.transform.SetParent (this.transform);
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				cells [x, y] = go.AddComponent<Cell> ();
				cells [x, y].g = this;
				cells [x, y].x = x;
				cells [x, y].y = y;
				cells [x, y].solution = level_value (x, y);
				if (!hidden [x] [y]) {
					cells [x,y].sumX = sumsX [x,y];
					cells [x,y].sumY = sumsY [x,y];
				}
			}
		}
		//après pour que l'arbre soit créé complètement
		for (int x=0; x<sx; x++) {
			for (int y=0; y<sy; y++) {
				cells [x, y].init ();
			}
		}
		stats = new Stats (expectedTime);
	}

	/// <summary>
	/// Scores the window [sx,ex) by [sy,ey). Each playable cell counts 1, and each clue whose run
	/// meets a blank cell before the window edge counts 100. Example: two such clues with 6
	/// playable cells score 206.
	/// </summary>
	int findScore (int sx, int sy, int ex, int ey)
	{
		int score = 0;
		for (int x = sx; x < ex; x++) {
			for (int y = sy; y < ey; y++) {
				if (cells [x, y].solution != 0) {
					score++;
				}
				if (cells [x, y].sumX != 0) {
					for (int x2 = x + 1; x2 < ex; x2++) {
						if (cells [x2, y].solution == 0) {
							score += 100;
							break;
						}
					}
				}
				if (cells [x, y].sumY != 0) {
					for (int y2 = y + 1; y2 < ey; y2++) {
						if (cells [x, y2].solution == 0) {
							score += 100;
							break;
						}
					}
				}
			}
		}
		return score;
	}

	/// <summary>
	/// Returns the top-left cell of the first best-scoring window. It returns cells[0,0] when no
	/// window scores above 0 or the window is not smaller than the grid.
	/// </summary>
	Cell findCenter (int sx, int sy)
	{
		int x0 = 0;
		int y0 = 0;
		int maxscore = 0;
		for (int x = 0; x < this.sx - sx; x++) {
			for (int y = 0; y < this.sy - sy; y++) {
				int score = findScore (x, y, x + sx, y + sy);
				if (score > maxscore) {
					x0 = x;
					y0 = y;
					maxscore = score;
				}
			}
		}
		return cells [x0, y0];
	}

	/// <summary>
	/// Backgrounding the app during play shows the pause overlay and freezes the timer unless
	/// FromVideoReward is set; the flag is cleared on every call.
	/// </summary>
	void OnApplicationPause (bool pause)
	{
		if (pause && enabled && !Data.I.FromVideoReward) {
			pauseGO.SetActive (true);
			Pause ();
		}
		Data.I.FromVideoReward = false;
	}

	/// <summary>
	/// Size at which the grid, minus one row and column, fits the screen; sy counts across the
	/// screen and sx down it.
	/// </summary>
	public float minSizeCell
	{
		get {
			return Mathf.Min (gameScreenSize.x / (sy - 1), gameScreenSize.y / (sx - 1));	
		}
	}

	public void ajustScreenSpace(){
		sizeCell = minSizeCell;
		ZoomMe (1f, true);
	}

	/// <summary>
	/// Lays out the grid for zoom progress f. During the intro, sizeCell blends toward width/7,
	/// starting from the full-fit size when either axis is 9 or more and from width/7 otherwise. It
	/// is then clamped between the full-fit size and width/5. If the fit size exceeds width/5,
	/// dragging is disabled and the fit size is used.
	/// </summary>
	public void ZoomMe (float f, bool forceZoom)
	{
		gridlg.spacing = Vector2.zero;

		gameScreenSize = movableParentParent.rect.size;
		if (gameScreenSize.sqrMagnitude <= 1) {
			return;
		}

		aspect.aspectRatio = (float)sy / (float)sx;

		float zoomForce = minSizeCell;

		float maxSize = gameScreenSize.x / 5;
		float minsize = gameScreenSize.x / 7;

		f = Mathf.Clamp01 (f);
		if (Time.time - zoomStart - timefstAnim < zoomAnimDuration) {
			float d = sx >= 9 || sy >= 9 ? zoomForce : minsize;
			sizeCell = d * (1 - f) + minsize * f;
		}
		sizeCell = Mathf.Max (Mathf.Min (sizeCell, maxSize), zoomForce);
		if (zoomForce <= maxSize) {
			moveme.enabled = true;
		} else {
			moveme.enabled = false;
			sizeCell = zoomForce;
		}

		float boarderWidthRate = 0.8f;

		movableParent.anchorMax = movableParent.anchorMin = Vector2.one / 2;

		dragSpaceSize = new Vector2 (sy * sizeCell, sx * sizeCell);
		movableParent.sizeDelta = dragSpaceSize;
		// 0.9999 keeps the summed cell sizes just under the container so sy cells fit across it.
		gridlg.cellSize = Vector2.Scale (dragSpaceSize, new Vector2 (0.9999f / sy, 0.9999f / sx));

		dragUsedSpaceSize = Vector2.Scale (gridlg.cellSize, new Vector2 (sy - boarderWidthRate * 2, sx - boarderWidthRate * 2));

		// The target is a window of width/7 cells centred on the region findCenter picks once per
		// animation. The offset is clamped so margins stay on screen, and an axis that already
		// fits is centred. f blends from the centred layout to this target.
		if (Time.time - zoomStart - timefstAnim < zoomAnimDuration || forceZoom) {
			int sx2 = (int)(gameScreenSize.y / minsize);
			int sy2 = (int)(gameScreenSize.x / minsize);

			if (cell_to_zoom == null) {
				cell_to_zoom = findCenter (sx2, sy2);
			}

			Vector2 marges = (dragSpaceSize - dragUsedSpaceSize) / 2;
			Vector2 distToRect2 = -new Vector2 (cell_to_zoom.y + sy2 / 2f - sy / 2f, sx / 2f - cell_to_zoom.x - sx2 / 2f) * sizeCell - dragSpaceSize / 2;


			Vector2 r1 = -dragSpaceSize + gameScreenSize / 2 + marges;
			Vector2 r2 = -gameScreenSize / 2 - marges;

			Vector2 minr = new Vector2 (Mathf.Min (r2.x, r1.x), Mathf.Min (r2.y, r1.y));
			Vector2 maxr = new Vector2 (Mathf.Max (r2.x, r1.x), Mathf.Max (r2.y, r1.y));
			


			if (distToRect2.x > maxr.x) {
				distToRect2.x = maxr.x;
			}
			if (distToRect2.y > maxr.y) {
				distToRect2.y = maxr.y;
			}
			if (distToRect2.x < minr.x) {
				distToRect2.x = minr.x;
			}
			if (distToRect2.y < minr.y) {
				distToRect2.y = minr.y;
			}
			if (gameScreenSize.x > dragUsedSpaceSize.x) {
				distToRect2.x = -dragSpaceSize.x / 2;
			}
			if (gameScreenSize.y > dragUsedSpaceSize.y) {
				distToRect2.y = -dragSpaceSize.y / 2;
			}

			Vector2 offset = -dragSpaceSize / 2;
			moveme.position (distToRect2 * f + offset * (1 - f), dragSpaceSize);

		} else {
			cell_to_zoom = null;
		}
		moveme.fixPos ();

	}

	public RectTransform movableParent;

	public RectTransform movableParentParent;
	
	public MoveMe moveme;
	[System.NonSerialized] public float sizeCell;
	public Vector2 gameScreenSize;
	public Vector2 dragSpaceSize;
	public Vector2 dragUsedSpaceSize;
	public float zoomStart;
	public float zoomAnimDuration = 2f;
	public float timefstAnim = 1f;

	
	public Text textTime;

	public GameObject pauseGO;
	/// <summary>
	/// A click or touch pushes zoomStart far back, which ends the intro at once. Otherwise f stays
	/// below 0 for timefstAnim seconds and reaches 1 after zoomAnimDuration; with the defaults, f =
	/// 0.5 two seconds after loading.
	/// </summary>
	void Update ()
	{	
		if (Input.GetMouseButtonDown (0) || Input.touchCount > 0) {
			zoomStart = Time.time - 1000;
		}

		float f = (Time.time - zoomStart - timefstAnim) / zoomAnimDuration;

		ZoomMe (f, false);
		textTime.text = stats.strTime;


	}

	Cell cell_to_zoom;
	
	/// <summary>
	/// Both tables sum value plus solution, so a clue of 8 over solutions 5 and 3 expects 16.
	/// Entries 5 and 0 give 13 (neutral), 5 and 3 give 16 (match), and 5 and 5 give 18 (wrong).
	/// With save set, a string in loadlevel's format is built and stored unless the level is
	/// finished.
	/// </summary>
	public void cellContentChanged (bool save)
	{
		sumsX = computeSums (sx, sy, cells_value_add_solution, 1, 0);
		sumsY = computeSums (sx, sy, cells_value_add_solution, 0, 1);
		bool finished = true;
		var pack = Data.I.currentDifficulty.val;
		int level = Data.I.currentPack [pack];
		string s = save ? pack + ";" + level + ";" + Data.I.currentLevel[pack, level] + ";" + (int)(stats.time * 100) + "|" : "";
		for (int x=0; x<sx; x++) {
			for (int y=0; y<sy; y++) {
				if (save) {
					s += cells [x, y].value + ";";
				}

				finished &= status (cells [x, y].sumX * 2, sumsX [x, y], cells [x, y].spriteX, bgSum_top_right, bgSum_top_wrong, bgSum_top);
				finished &= status (cells [x, y].sumY * 2, sumsY [x, y], cells [x, y].spriteY, bgSum_left_right, bgSum_left_wrong, bgSum_left);
				if (cells [x, y].value == 0 && cells [x, y].solution != 0) {
					finished = false;
				}
			}
			if (save) {
				s += "\n";
			}
		}

		// Finishing disables the component, which stops Update; outside the generator scene it
		// also reports the win.
		if (finished) {
			if (!generatorScene) {
				Data.I.OnGoodJob ();
				s = "";
			}
			enabled = false;
		} else if (save) {
			Data.I.savedGame.val = s;
		}
	}

	/// <summary>
	/// Returns true when there is no sprite or no clue. Otherwise it shows the OK sprite on a
	/// match, the wrong sprite on an overshoot and the neutral sprite while the total is short.
	/// </summary>
	bool status (int expected, int sum, Image s, Sprite spriteOK, Sprite spriteNOK, Sprite spriteNeutral)
	{
		if (s == null || expected == 0) {
			return true;
		}
		s.sprite = expected == 0 ? spriteNeutral : expected == sum ? spriteOK : expected < sum ? spriteNOK : spriteNeutral;
		return expected == sum;
	}

	/// <summary>
	/// Analytics id; for example difficulty 1, pack 5, level 12 gives "1-005-012".
	/// </summary>
	public string analystring ()
	{
		int pack = Data.I.currentDifficulty.val;
		int level = Data.I.currentPack [pack];
		return pack.ToString("D1")+"-"+level.ToString("D3")+"-"+Data.I.currentLevel[pack, level].ToString("D3");
	}

	/// <summary>
	/// Attempt timer plus hint and solution usage; timeStartPaused is -1 while running and holds
	/// the pause start otherwise.
	/// </summary>
	public class Stats
	{
		public int hintUsed;
		public bool solutionUsed;
		public float expectedTime;
		float timeStart;
		float timeStartPaused;

		public Stats (float expectedTime)
		{
			timeStart = Time.time;
			timeStartPaused = -1;
			this.expectedTime = expectedTime;
		}

		/// <summary>
		/// Pausing freezes time; a pause already running keeps its start. UnPause moves the start
		/// forward by the paused duration.
		/// </summary>
		public void Pause ()
		{
			if (timeStartPaused == -1)
				timeStartPaused = Time.time;
		}

		public void UnPause ()
		{
			timeStart += Time.time - timeStartPaused;
			timeStartPaused = -1;
		}

		/// <summary>
		/// Elapsed time excluding pauses, held at its pause-start value while paused; the setter
		/// shifts timeStart so the getter returns value.
		/// </summary>
		public float time {
			get {
				return (timeStartPaused == -1 ? Time.time : timeStartPaused) - timeStart;
			}
			set {
				timeStart = (timeStartPaused == -1 ? Time.time : timeStartPaused) - value;
			}
		}

		/// <summary>
		/// mm:ss of expectedTime minus elapsed, empty once time runs out; 300 expected and 75.4
		/// elapsed give "03:44".
		/// </summary>
		public string strTime {
			get {
				int seconds = (int)(expectedTime - time);
				if (seconds < 0) {
					return "";
				}
				int minutes = seconds / 60;
				seconds %= 60;
				return minutes.ToString ("d2") + ":" + seconds.ToString ("d2");
			}
		}
	}
}
