/*
 * Finds the run of playable cells through a cell along one axis, along with its clue total, its
 * length and the coin multisets that could fill it. It also formats those multisets as lines of
 * text for display.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public partial class Game
{


	public struct Info{
		public int n;
		public int sum;
		public List<List<int>> combinaisons;
		public Info (int n,int sum, List<List<int>> combinaisons){
			this.n = n;
			this.sum = sum;
			this.combinaisons = combinaisons;
		}
	}

	public Info GetInfo (int x,int y,int dx,int dy,System.Func<Cell,int> fsum)
	{
		while (cells[x,y].solution!=0) {
			x-=dx;
			y-=dy;
		}
		int sum = fsum(cells[x,y]);
		// n starts at -1 because the first step only leaves the clue cell. For example, a clue
		// followed by three playable cells and then a blank gives n = 3.
		int n = -1;
		do {
			x+=dx;
			y+=dy;
			n++;
		} while (x<sx && y<sy && cells[x,y].solution!=0);
		return new Info (n,sum,combinaison(sum,n));
	}

	public string ShowInfo (int x,int y,int dx,int dy,System.Func<Cell,int> fsum)
	{
		Info info = GetInfo(x,y,dx,dy,fsum);
		string s = "";
		foreach (var comb in info.combinaisons) {
			s+=info.sum + "="; 
			for (int i = 0; i < comb.Count; i++) {
				s+=(i==0?"":"+")+comb[i];
			}
			s+="\n";
		}
		return s;
	}
}
