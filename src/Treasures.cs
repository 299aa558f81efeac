/*
 * Turns a named treasure definition into a randomly rolled list of dropped items and plays the
 * drop effects in the scene. Generate picks which treasure set applies and rolls each visible
 * item's tries against its probability. It adds the counts into the caller's bonus dictionary,
 * swaps visible collection ids there for random member materials, and may add one random material.
 * The returned list has one entry per successful roll, and InstantiateBonus animates it. The
 * remaining methods map amounts to drop sizes and timings or hand item dictionaries to a
 * FallingProduct, and Generate relies on the data models fetched in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameDataModel;
using UnityEngine;

public class Treasures : MonoBehaviour {
	
	public enum TreasureType {
		SIMPLE,
		FRIEND,
		RESOURCE_REMOVE
	}

	private static Treasures _instance;
	/// <summary>
	/// Cached on first access by searching the scene for a Treasures component; it stays null while
	/// none exists.
	/// </summary>
	public static Treasures instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<Treasures> ();
			} return _instance;
		}
	}

	public GameObject bonusItem;

	public Dictionary <string, List<int>> collections;
	private Dictionary <string, List <string>> collectionMaterials;

	private TreasureDataModel treasureData;
	private CollectionDataModel collectionDataModel;
	private MaterialsDataModel materialsDataModel;

	private List<TreasuresItemVO> treasureItem;

	/// <summary>
	/// Fetches the three data models that Generate reads, so Generate must not be called before
	/// this has run.
	/// </summary>
	void Start () {
		treasureData = GameData.GetModel<TreasureDataModel>();
		collectionDataModel = GameData.GetModel<CollectionDataModel>();
		materialsDataModel = GameData.GetModel<MaterialsDataModel>();
	}

	/// <summary>
	/// bonus is both input and output. Counts already in it are added to, so repeated calls
	/// accumulate. It ends with collection ids replaced by materials, while the returned list keeps
	/// one entry per successful roll with ids as rolled.
	/// </summary>
	public List<TreasuresItemVO> Generate (string stringTreasure, bool needAdditional, ref Dictionary<int, int> bonus, TreasureType treasureType = TreasureType.SIMPLE) {
		TreasureData td = treasureData.GetTreasureData(stringTreasure);
		Treasure main = null;
		Treasure additional = null;
		// In a friend's world, a request for extra items yields only the guest treasure. Otherwise
		// the kick treasure is preferred as main with the main treasure as the extra set, and the
		// main treasure is used when there is no kick treasure.
		if (WorldManager.instance.IsFriendWorld && needAdditional) {
			needAdditional = false;
			main = td.GetGuestTreasure();
		} else if (treasureType == TreasureType.RESOURCE_REMOVE) {
			main = td.GetRemoveTreasure();
		} else {
			main = td.GetKickTreasure();
			if (main == null) {
				main = td.GetMainTreasure();
				if (needAdditional) {
					additional = td.GetKickTreasure();
				}
			} else if (needAdditional) {
				additional = td.GetMainTreasure();
			}
		}
		// The extra items are appended into main's own Items list before rolling, so they are
		// rolled exactly like main's items.
		if (needAdditional && additional != null) {
			main.Items.AddRange (additional.Items);
		}
		List<TreasuresItemVO> result = new List<TreasuresItemVO>();
		
		for(int i = 0; i < main.Items.Count; i++) {
			// Items whose collection or material has Visible 0 are skipped. An id found in neither
			// model is logged and still rolled.
			if (collectionDataModel.Contains(main.Items[i].Id)) {
				if (collectionDataModel.GetCollection(main.Items [i].Id).Visible == 0) {
					continue;
				}
			} else {
				if (materialsDataModel.Contains(main.Items[i].Id)) {
					if (materialsDataModel.GetMaterial(main.Items [i].Id).Visible == 0) {
						continue;
					}
				} else {
					Debug.LogError("some wrong");
				}
			}
			for (int j = 0; j < main.Items[i].Try; j++) {
				// Random.Range with integer bounds returns 0 to 999, so Probability works as a
				// percentage. For example, Probability 25 gives a threshold of 250, which rolls 0
				// to 250 meet, 251 chances in 1000. Each of the Try attempts rolls separately.
				if (main.Items[i].Probability * 10 >= UnityEngine.Random.Range(0, 1000)) {
					if(bonus.ContainsKey(main.Items[i].Id))
						bonus[main.Items[i].Id] += main.Items[i].Count;
					else
						bonus.Add(main.Items[i].Id, main.Items[i].Count);
					result.Add(new TreasuresItemVO(main.Items[i].Id, main.Items[i].Count));
				}
			}
		}
		// Iterates a copy because the loop adds and removes keys in bonus, which would break
		// enumeration of the live dictionary.
		Dictionary<int,int> tempBonus = new Dictionary<int,int>( bonus );
		foreach (KeyValuePair<int, int> kvp in tempBonus) {
			if (collectionDataModel.Contains (kvp.Key)) {
				if (collectionDataModel.GetCollection (kvp.Key).Visible == 0) {
					continue;
				} else {
					// Each unit of a collection's count becomes one randomly drawn member
					// material. A count of 3 makes three draws, which may hit the same material
					// more than once, and the collection key is then removed. Invisible
					// collections stay in bonus unchanged.
					for (int i = 0; i < kvp.Value; i++) {
						int sidCount = collectionDataModel.GetCollection (kvp.Key).Materials [UnityEngine.Random.Range (0, collectionDataModel.GetCollection (kvp.Key).Materials.Count)];
						if (bonus.ContainsKey (sidCount)) {
							bonus [sidCount] += 1;
						} else {
							bonus.Add (sidCount, 1);
						}
					}
					bonus.Remove (kvp.Key);
				}
			}
		}

		// One key of RandomMaterial is chosen uniformly, and its amount is added both to bonus and
		// to the result.
		if (main.RandomMaterial != null && main.RandomMaterial.Count > 0) {
			List<int> randomSids = new List<int> ();
			foreach (KeyValuePair<int,int> kvp in main.RandomMaterial) {
				randomSids.Add (kvp.Key);
			}
			int index = UnityEngine.Random.Range (0, randomSids.Count);
			// The amount is summed onto any count that material id already has in bonus.
			bonus [randomSids [index]] = (bonus.ContainsKey (randomSids [index]) ? bonus [randomSids [index]] : 0) + main.RandomMaterial [randomSids [index]];
			result.Add (new TreasuresItemVO (randomSids [index], main.RandomMaterial [randomSids [index]]));
		}
		
		
		return result;
	}

	/// <summary>
	/// Coroutine that spawns one bonus object per entry at position, tilted to the camera angle. It
	/// waits only before an entry whose sid differs from the previous one, so runs of one sid
	/// appear together. The wait is 0.1 s for fewer than five entries and 0.2 s otherwise.
	/// </summary>
	public IEnumerator InstantiateBonus (List<TreasuresItemVO> treasureItemVO, Vector3 position, bool showHUD = true) {

		SoundManager.Instance.PlaySingle("TreasureCollect");

		for (int i = 0; i < treasureItemVO.Count; i++) {

			float time = treasureItemVO.Count < 5 ? 0.1f : 0.2f;
			GameObject parentToObject = null;
			
			GameObject go = Instantiate(bonusItem, position, Quaternion.Euler(new Vector3(CameraControl.CAMERA_Z_ROTATION, 0f, 0f)));
			BonusItemResource bonusItemResource = go.GetComponent<BonusItemResource>();
			bonusItemResource.sid = treasureItemVO [i].sid;
			SpriteRenderer bonusItemSprite = bonusItemResource.SpriteRenderer;
			bonusItemSprite.sortingLayerName = "OverUnits";
			bonusItemSprite.sortingOrder = 32000;

			parentToObject = go;

			if (i < treasureItemVO.Count - 1) {
				if (treasureItemVO [i].sid != treasureItemVO [i + 1].sid) {
					yield return new WaitForSeconds (time);
				}
			}

			if (parentToObject != null && showHUD) {
				// Each +count label gets a random horizontal offset between -2.5 and 2.5 so labels
				// of simultaneous drops do not stack.
				Vector3 worldPoint = new Vector3(UnityEngine.Random.Range(-2.5f,2.5f), 0f, 0f);
				HUDText.CreateTextUnparent("+" + treasureItemVO[i].count, 32000, worldPoint, parentToObject.transform, true);
			}
		}
	}

	/// <summary>
	/// Produces one entry per dictionary key, in the dictionary's enumeration order.
	/// </summary>
	public List<TreasuresItemVO> ConvertToTreasureFormat (Dictionary<int,int> dict) {
		List<TreasuresItemVO> itemList = new List<TreasuresItemVO>();
		
		foreach (KeyValuePair<int, int> kvp in dict) {
			itemList.Add(new TreasuresItemVO(kvp.Key, kvp.Value));
		}
		return itemList;
	}

	/// <summary>
	/// Maps an amount to how many pieces to spawn, with separate bands for experience. For example,
	/// 45 gives 5 pieces, or 3 when isExp. Counts of zero or below fall to the last branch, like
	/// counts above the top band: 15, or 12 for experience.
	/// </summary>
	public int FindDropCount (int Count, bool isExp = false) {
		int dropCount = 1;
		
		if (!isExp) {
			if (Count > 0 && Count <= 10) {
				dropCount = 1;
			} else if (Count > 10 && Count <= 30) {
				dropCount = 2;
			} else if (Count > 30 && Count <= 40) {
				dropCount = 3;
			} else if (Count > 40 && Count <= 50) {
				dropCount = 5;
			} else if (Count > 50 && Count <= 70) {
				dropCount = 7;
			} else if (Count > 70 && Count <= 150) {
				dropCount = 10;
			} else {
				dropCount = 15;
			}
		} else {
			if (Count > 0 && Count <= 10) {
				dropCount = 1;
			} else if (Count > 10 && Count <= 25) {
				dropCount = 2;
			} else if (Count > 25 && Count <= 75) {
				dropCount = 3;
			} else if (Count > 75 && Count <= 125) {
				dropCount = 5;
			} else if (Count > 125 && Count <= 200) {
				dropCount = 7;
			} else if (Count > 200 && Count <= 300) {
				dropCount = 10;
			} else {
				dropCount = 12;
			}
		}
		
		return dropCount;
	}

	/// <summary>
	/// Returns a factor that grows with count in bands: 8 gives 1.2, 30 gives 2, and anything above
	/// 80 gives 5.
	/// </summary>
	public float CalculateDivider (int count) {
		float divider = 0;

		if (count <= 5) {
			divider = 1;
		} else if (count > 5 && count <= 10) {
			divider = 1.2f;
		} else if (count > 11 && count <= 21) {
			divider = 1.5f;
		} else if (count > 22 && count <= 40) {
			divider = 2f;
		} else if (count > 40 && count <= 80) {
			divider = 3f;
		} else {
			divider = 5f;
		}

		return divider;
	}
	
	/// <summary>
	/// Coroutine that drops one sid in a fixed amount. dropSize 1 to 6 selects 10 to 50 pieces,
	/// spaced 1/count seconds apart so the whole drop lasts about a second. For example, dropSize 4
	/// spawns 30 pieces about 0.033 s apart. Any other dropSize leaves count at 0 and spawns
	/// nothing.
	/// </summary>
	public IEnumerator BankWindowDrop(int dropSize, int sid, Vector3 position) 
	{
		int count = 0;
		switch (dropSize)
		{
		case 1: count = 10; break;
		case 2: count = 15; break;
		case 3: count = 20; break;
		case 4: count = 30; break;
		case 5: count = 40; break;
		case 6: count = 50; break;
		}
		
		float time;
		if (count < 5) {
			time = 0.1f;
		} else {
			time = 1f / count;
		}

		for (int i = 0; i < count; i++) {
			
			GameObject go = Instantiate (PrefabsManager.instance.bonusItemResource, position, Quaternion.Euler(new Vector3(CameraControl.CAMERA_Z_ROTATION, 0f, 0f)));
			go.GetComponent<BonusItemResource>().sid = sid;
			
			SpriteRenderer bonusItemSprite = go.GetComponent<SpriteRenderer>();
			bonusItemSprite.sortingLayerName = "OverCloud";
			bonusItemSprite.sortingOrder = 32000;
			
			yield return new WaitForSeconds (time);
		}
	}

	/// <summary>
	/// Creates a host object carrying FallingProduct and passes it the items and parent.
	/// GenerateAskanceObjects does the same through InitializationAskance.
	/// </summary>
	public void GenerateFallingObjects (Dictionary<int,int> dict, GameObject parent) {
		GameObject falling = new GameObject();
		falling.AddComponent<FallingProduct>();
		falling.GetComponent<FallingProduct>().InitializationFalling(dict, parent);
	}

	public void GenerateAskanceObjects (Dictionary<int,int> dict, GameObject parent) {
		GameObject falling = new GameObject();
		falling.AddComponent<FallingProduct>();
		falling.GetComponent<FallingProduct>().InitializationAskance(dict, parent);
	}
}
