/*
 * Shows a window with tabs, where each BankSectionInfo ties a tab to a section id and a content
 * prefab. OpenWindow picks the tab from the "section" parameter, defaulting to Shop, marks it with
 * SetTab and shows its content with OpenSection. OpenSection hides the previous section, creates
 * each section from its prefab on first use and caches it by tab id. Section scroll events drive
 * the pager and raise OnPageChange.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IAPSystem;

namespace SuperBank {

	[IAPAttribute]
	public class SuperBankWindow: Window 
	{
		[SerializeField]
		private UILabel title;

		[SerializeField]
		private BankSectionInfo[] sections;

		[SerializeField]
		private SuperBankPager pager;

		private GameObject currentSection;

		private BankTabsList currentTabId;
	
		/// <summary>
		/// Section instances keyed by tab id as an int, so each prefab is instantiated once per
		/// window.
		/// </summary>
		private Dictionary<int, IBankSection> cash = new Dictionary<int, IBankSection>();

		public event Action OnSectionOpen;
		public event Action OnPageChange;

		[Header("Height of bottom border")]
		[SerializeField]
		private GameObject downBackFat;
		[SerializeField]
		private GameObject downBackThin;

		private void Awake ()
		{
			pager.gameObject.SetActive (false);
			foreach (var item in sections)
			{
				var btn = item.tab.gameObject.GetComponent<UIButton>();
				// Only tab buttons with no onClick handlers are wired, so handlers set in the
				// prefab are kept and none are added twice.
				if(btn.onClick.Count == 0)
				{
					btn.onClick.Add(new EventDelegate(()=>
					{
						OnSectionClick(item.tab);
					}));
				}
			}
		}

		void Start()
		{
			transform.localScale = new Vector3(.915f,.915f,1);
		}

		public override void OpenWindow(int id, Hashtable contentParams)
		{
			base.OpenWindow(id, null);

			var tabName = BankTabsList.Shop;
			if (contentParams != null && contentParams.ContainsKey("section"))
			{
				tabName = (BankTabsList) contentParams["section"];
			}
			SetTab(tabName);
			OpenSection (tabName, contentParams);
		}

		private void SetTab(BankTabsList id)
		{
			sections.ToList().ForEach(BankSectionInfo => 
			                          {
				                          BankSectionInfo.tab.SetCurrent(false);
			                          }
			                         );

			// Throws if no section has this id.
			var tab = sections.First(s => s.sectionId == id);
			tab.tab.SetCurrent (true);
			if(title != null)
			{
				title.text = tab.tab.Title;
			}
		}

		/// <summary>
		/// Returns the tab's position in sections.
		/// </summary>
		private int SetTab(SuperBankTab tab)
		{
			SetTab(tab.tabId);
			var current = sections.Where (s => s.tab == tab).First ();
			return Array.IndexOf (sections, current);
		}

		private void OpenSection (BankTabsList tabId, Hashtable contentParams = null)
		{
			var current = sections.Where (s => s.sectionId == tabId).First ();
			IBankSection script = null;
			if (currentSection != null)
			{
				// The previous section is hidden first, so the friend-world return below leaves
				// nothing shown.
				cash [(int)currentTabId].HideSection ();
				currentSection.SetActive (false);
			}

			if(WorldManager.instance.IsFriendWorld)
			{
				// In a friend's world the Shop and GoldenDecor sections are not opened.
				if(tabId == BankTabsList.Shop || tabId == BankTabsList.GoldenDecor)
				{
					Debug.Log("Closed section");
					return;
				}
			}

			if (cash.Keys.Contains ((int)tabId))
			{
				script = cash [(int)tabId];
				currentSection = ((MonoBehaviour)script).gameObject;
			} else 
			{
				currentSection = Instantiate (current.contentPrefab, grid.transform);
				currentSection.transform.localPosition = Vector3.zero;

				script = currentSection.GetComponent<IBankSection> ();
				if (pager != null) 
				{
					// Scroll handlers are attached only when a section is created, so cached
					// sections are not subscribed twice.
					script.OnScroll += pager.OnScroll;
					script.OnScroll += OnScroll;
				}
				cash.Add ((int)tabId, script);
			}
			

			currentTabId = tabId;
			if(contentParams == null)
			{
				contentParams = new Hashtable();
			}
			// Hashtable.Add throws on a duplicate key, so a caller's table must not already hold
			// these keys.
			if (tabId == BankTabsList.Shop)
			{
				contentParams.Add("shopCategoryException", new [] {ShopItemType.Golden});
			}
			else if(tabId == BankTabsList.GoldenDecor)
			{
				contentParams.Add("onlyShopCategory", ShopItemType.Golden);
				title.text = Lang.localeDictionary["flash:1479915454446"];
			}
			pager.Reset ();
			script.OpenWindow (-1, contentParams);

			NGUITools.SetActive(((MonoBehaviour)script).gameObject, true);
			ShakeSection(currentSection);
			UpdateFatDown(script);

			if(OnSectionOpen != null )
			{
				OnSectionOpen();
			}
		}

		private void UpdateFatDown(IBankSection script)
		{
			if(downBackThin != null && downBackFat != null)
			{
				// The section decides which bottom border shows; nothing changes unless both
				// objects are assigned.
				if(script.IsThinDown)
				{
					NGUITools.SetActive(downBackThin, true);
					NGUITools.SetActive(downBackFat, false);
				}
				else
				{
					NGUITools.SetActive(downBackThin, false);
					NGUITools.SetActive(downBackFat, true);
				}
			}
		}

		private void ShakeSection(GameObject win)
		{
			// Only sections that are Windows get the punch tweens, on whichever of background and
			// grid is set.
			var wind = win.GetComponent<Window> ();
			if (wind != null) 
			{
				if (wind.Background != null) 
				{
					Helper.TweenPunchScale(wind.Background, new Vector2 (0.0f, 0.08f));
					Helper.TweenPunchPosition (wind.Background, new Vector2 (0.0f, 0.1f));
				}
				if (wind.grid != null) 
				{
					Helper.TweenPunchPosition (wind.grid, new Vector2 (0.0f, 0.1f));
				}
			}
		}

		public void OnSectionClick(SuperBankTab tab)
		{
			int index = SetTab(tab);
			OpenSection (tab.tabId);
		}

		private void OnScroll(int page, int total)
		{
			// The page and total values are dropped; listeners only learn that the page changed.
			if(OnPageChange != null)
			{
				OnPageChange();
			}
		}
	}

}
