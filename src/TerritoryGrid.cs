using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Occupancy grid indexed [x, y]. Each cell keeps the units standing on it and a flag that marks it
/// as blocked.
/// </summary>
public class TerritoryGrid {
	class GridNode {
		public int zoneId;//неиспользуемая переменная
		public bool isWall;
		public List<Unit> obj;//юнит в ячейке

		public GridNode() {
			this.zoneId = 0;
			this.isWall = false;
			obj = new List<Unit>();
		}

		public GridNode(int setId, bool setWall) {
			this.zoneId = setId;
			this.isWall = setWall;
			obj = new List<Unit>();
		}
	}

	private GridNode[,] grid;

	public TerritoryGrid() {
	}

	/// <summary>
	/// A map value of 0 makes a blocked cell with zone 0. Any other value becomes the cell's zone
	/// and leaves the cell open. islandMap must be at least cells by rows.
	/// </summary>
	public void InitGrid(int cells, int rows, int[,] islandMap) { //X, Y, карта 0 и 1
		grid = new GridNode[cells, rows];
		for (int i = 0; i < cells; i++) {
			for (int j = 0; j < rows; j++) {
				if (islandMap[i, j] == 0) {
					grid[i, j] = new GridNode(0,true);
				} else {
					grid[i, j] = new GridNode(islandMap[i, j],false);
				}
			}
		}
	}

	/// <summary>
	/// Removes the unit from every cell of the rectangle. A cell opens again only once no unit is
	/// left in it. There is no bounds check.
	/// </summary>
	public void FreePlaceOnIsland(Vector2 positionInGrid, Vector2 lengthXwidth, Unit removeUnit) {
		for (int i = (int) positionInGrid.x; i < positionInGrid.x + lengthXwidth.x; i++) {
			for (int j = (int) positionInGrid.y; j < positionInGrid.y + lengthXwidth.y; j++) {
				if (grid[i, j].obj.Contains(removeUnit)) {
					grid[i, j].obj.Remove(removeUnit);
				}
				if (grid[i, j].obj.Count <= 0) {
					grid[i, j].isWall = false;
				}
			}
		}
	}

	/// <summary>
	/// Adds the unit to each cell at most once. With takePlace false the unit is still recorded,
	/// but the cells are set open.
	/// </summary>
	public void TakePlaceOnIsland(Vector2 positionInGrid, Vector2 lengthXwidth, Unit addUnit, bool takePlace = true) {
		for (int i = (int)positionInGrid.x; i < positionInGrid.x + lengthXwidth.x; i++) {
			for (int j = (int)positionInGrid.y; j < positionInGrid.y + lengthXwidth.y; j++) {
				if (!grid[i, j].obj.Contains(addUnit)) {
					grid[i, j].obj.Add(addUnit);
				}
				grid[i, j].isWall = takePlace;
			}
		}
	}

	public bool CheckPlace(Vector2 positionInGrid, Vector2 lengthXwidth) { //LengthXwidth 1,1 - для единичных юнитов, ставим старт - старт
		bool result = true;//по левому низу (например для домов)

		//Вытаскиваем старт и лимиты X и Y
		int lengthX = (int)positionInGrid.x + (int)lengthXwidth.x;
		int widthY = (int)positionInGrid.y + (int)lengthXwidth.y;

		// The end index must stay below the grid length. On a grid 10 wide, x 7 with length 2
		// gives 9 and passes, while x 8 gives 10 and returns false. Negative starts are not
		// checked.
		if (lengthX < grid.GetLength(0) && widthY < grid.GetLength(1)) {//Если лимиты по X и Y не больше длины массива (индекс вне массива)

			for (int i = (int)positionInGrid.x; i < positionInGrid.x + lengthXwidth.x; i++) {//От старта и до конца объекта по X
				for (int j = (int)positionInGrid.y; j < positionInGrid.y + lengthXwidth.y; j++) {//От старта и до конца объекта по Y
					if (this.grid[i, j].isWall) {//проверяем проходимость - занано или нет
						result = false;
						// This only leaves the inner loop, but result stays false.
						break;
					}
				}
			}
	
		} else {
			result = false;//иначе false
		}

		return result;
	}

	/// <summary>
	/// True means blocked. There is no bounds check.
	/// </summary>
	public bool CheckTile(int x, int y) {
		return grid[x, y].isWall;
	}
}//TerritoryGrid
