/*
 * Builds zone-colour grids for every Island in the scene. Initialize maps each palette index to a
 * Color, then gives each island a "Grid Container" child holding a MapContainer and an
 * IslandGridSwitcher linked to the recorded Grid pair. Start destroys this GameObject one frame
 * after it begins, so callers must use it before then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class IslandMarkup : MonoBehaviour {
	public GameObject CellPrefab;
	public Dictionary<int, Color> IDColor;

		/// <summary>
		/// Pairs one island with the map container created for it.
		/// </summary>
		public class Grid {
			public MapContainer mapCont { get; set; }
			public Island island { get; set; }
		}

		public List<Grid> containers { get; private set; }
		
		IEnumerator Start() {
			yield return null;
			Destroy(gameObject);
		}

		public void ShowGrid(MapContainer mapCont, bool show) {
			CellEdit cEdit;
			var cells = mapCont.Cells;
			// Every cell of the container's grid is switched on or off, whatever its size.
			int xSize = cells.GetLength(0);
			int ySize = cells.GetLength(1);
			for(int x = 0; x < xSize; x++) {
				for(int y = 0; y < ySize; y++) {
					cEdit = cells[x,y];
					cEdit.gameObject.SetActive(show);
				}
			}
		}

		public void Initialize() {
			// fill colors list
			IDColor = new Dictionary<int, Color>();
			int i = 0;
			foreach(var color in Colors.colors) {
				IDColor.Add(i, Colors.HexToColor(color));
				++i;
			}

			initIslands();
		}

		public void CreateGrid(MapContainer mapCont, Island island) {
			// Island cells give the column count and rows give the row count. Zone ids are read as
			// grid[column, row] and written as map blocks at the same coordinates.
			int xSize = island.cells;
			int ySize = island.rows;
			mapCont.CreateNewMap(xSize, ySize, mapCont.map);

			mapCont.transform.localPosition = Vector3.zero;
			// The container is shrunk to 0.01, so cell units map to small local distances under
			// the island.
			mapCont.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
			for (int i = 0; i < ySize; ++i) {
				for (int j = 0; j < xSize; ++j) {
					int cellID = island.grid[j,i].zoneId;
					mapCont.map.SetMapBlock(j, i, cellID);
				}
			}
		}

		private List<Island> GetIslandList() {
			var allIslands = FindObjectsOfType<Island>();
			return allIslands.ToList<Island>();
		}

		private void initIslands() {
			var islands = GetIslandList();
			containers = new List<Grid>(islands.Count);
			foreach (var island in islands) {
				var contObj = new GameObject("Grid Container");
				contObj.transform.parent = island.transform;
				var mapCont = contObj.AddComponent<MapContainer>();
				mapCont.Initialize(IDColor, CellPrefab);
				var g = new Grid() { mapCont = mapCont, island = island };
				containers.Add(g);
				// set grid
				IslandGridSwitcher switcher = island.gameObject.AddComponent<IslandGridSwitcher>();
				switcher.Initialize(g, this);
			}
		}
	}
