/*
 * A quest list window that fills a grid with pooled QuestItemController rows. Each row is an open
 * quest available in the current world that is not a cut scene or dialog. OpenWindow reads an
 * optional highlight id. Initialization then creates the pool once, updates the rows and toggles
 * the empty label through QuestWindowView. The container slides in on open and slides back to its
 * cached x on close. A QuestManager.OnQuestComplete event or a row's OnTimerExpired closes the
 * window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameDataModel;
using UnityEngine;

public class QuestWindowController : Window
{
    [SerializeField] GameObject questsContainer;
    [SerializeField] GameObject questItem; 
    [SerializeField] QuestWindowView view;

    UIPool pool;
    GameDataModel.QuestDataModel _questData;
    /// <summary>
    /// Fetched from GameData on first read and reused after that.
    /// </summary>
    GameDataModel.QuestDataModel questData
    {
        get
        {
            if (_questData == null)
            {
                _questData = GameData.GetModel<GameDataModel.QuestDataModel>();
            }
            return _questData;
        }
    }
    /// <summary>
    /// 0 means no highlight. A non-zero id makes its row shine, skips the delayed reposition and
    /// makes CloseWindow use the plain base close.
    /// </summary>
    int highlightQuestId; 
    bool poolCreated;

	float cachedPosX;

    void Awake() {
        // Subscribed in Awake and removed in OnDisable; OnEnable subscribes again after a disable.
        QuestManager.OnQuestComplete += OnQuestComplete;
    }

    void OnEnable() {
        QuestManager.OnQuestComplete -= OnQuestComplete;
        QuestManager.OnQuestComplete += OnQuestComplete;
    }

    void OnQuestComplete(System.Object sender, QuestEventArgs args)
    {
        CloseWindow();
    }

    protected override void Initialization()
    {
        CreatePool();
        UpdateMissionItems();
        CheckEmptyWindow();
    }

    void CreatePool()
    {
        if (poolCreated)
        {
            return;
        }

        pool = new UIPool();
        pool.CreatePool(questItem, 1);
        poolCreated = true;
    }

    void UpdateMissionItems()
    {
        Dictionary<int, QuestItemData> openQuestsCopy = QuestManager.instance.openQuests;

        foreach (var qId in openQuestsCopy.Keys)
        {
            // Rows are updated only for quests available in the current world that are not a cut
            // scene or dialog.
            if (!IsQuestAvailable(qId) || QuestManager.instance.IsCutSceneOrDialog(qId))
            {
                continue;
            }
            UpdateItem(qId);
        }

        pool.ResetPool();

		// With a highlight set, DelayedReposition does not start.
		if (highlightQuestId != 0)
		{
			return;
		}

		StartCoroutine(DelayedReposition());
    }

    void CheckForHighlight(int qId)
    {
        if (IsQuestAvailable(qId) || !QuestManager.instance.IsCutSceneOrDialog(qId))
        {
            QuestItemController quest = pool.Get<QuestItemController>();
            quest.ShineItem();
        }
    }
    
    IEnumerator DelayedReposition()
    {
        yield return new WaitForSeconds(0.1f);
        grid.GetComponent<UITable>().Reposition();

        UIScrollView scroll = grid.GetComponentInParent<UIScrollView>();
        scroll.ResetPosition();

        // This counts every open quest, including the hidden ones. With two or more, dragging
        // stays enabled. With one or none, dragging is disabled when the content fits.
        if (QuestManager.instance.openQuests.Count > 1)
        {
            scroll.disableDragIfFits = false;
        }
        else
        {
            scroll.disableDragIfFits = true;
        }
    }

    void CheckEmptyWindow()
    {
        // The check runs right after UpdateMissionItems, so it counts the rows that were just
        // parented to the grid.
        bool empty = grid.transform.childCount == 0;
        view.UpdateEmptyLabel(empty);
    }

    bool IsQuestAvailable(int qId) {
        // currentWorldName must be a numeric string, or Int32.Parse throws.
        int worldId = Int32.Parse(WorldManager.instance.currentWorldName);
        return questData.QuestAvailableInWorld(qId, worldId);
    }

    /// <summary>
    /// add new questItem to queue and setup him
    /// </summary>
    void UpdateItem(int qId)
    {
        QuestItemController quest = pool.Get<QuestItemController>();
        quest.Initialize(qId);
		quest.transform.SetParent(grid.transform);
		// The handler is removed before it is added, so a pooled row reused across openings keeps
		// a single subscription.
		quest.OnTimerExpired -= OnQuestItemTimerExpired;
		quest.OnTimerExpired += OnQuestItemTimerExpired;
		if (qId == highlightQuestId)
        {
            StartCoroutine(quest.ShineItem());
        }

        // Rows without a sorting entry keep whatever name they already had.
        if (QuestManager.instance.GetQuestSortingDictionary().ContainsKey(qId))
        {
            quest.name = QuestManager.instance.GetQuestSortingDictionary()[qId].ToString();
        }
	}
	
    /// <summary>
    /// if contentParams exist and contain "highlight" pair
    /// converting on int and save in field highlightQuestId, at Initialization method they add to highlightedQuest
    /// </summary>
    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        base.OpenWindow(id, null);
        // Reset on every open, so an earlier highlight does not carry over.
        highlightQuestId = 0;

        if (contentParams != null && contentParams.ContainsKey("highlight"))
        {
            highlightQuestId = Int32.Parse(contentParams["highlight"].ToString());
            // pool is null until Initialization has run once.
            if (pool != null && pool.Count > 0)
            {
                pool.ResetPool();
            }
        }

        Initialization();
        MakeOpenTween();
    }

	void MakeOpenTween()
	{
		// Stores the container's starting x so MakeCloseTween can slide it back there.
		cachedPosX = questsContainer.transform.localPosition.x;

		iTween.Stop(gameObject);
		iTween.MoveTo(questsContainer, iTween.Hash(
		"islocal", true,
		"x", 0,
		"movetopath", false,
		"time", 0.55f,
		"easetype", iTween.EaseType.linear,
		"oncomplete", "OnShowTweenEnd",
		"oncompletetarget", gameObject));
	}

	public override void CloseWindow(bool CascadeClose = false)
    {
        // With a highlight, the base close runs at once, and ClearListAfterOpen and the slide-out
        // tween are skipped.
        if (highlightQuestId != 0) {
            base.CloseWindow(CascadeClose);
            return;
        }

		// очищаем список что бы при следующем окрытии старые квесты еще раз не обрабатывались
		// те в окно должна попадать только новая пачка квестов
		QuestManager.instance.ClearListAfterOpen();
		CloseWindowWithDelay(false);
		// When the slide-out tween completes, it calls DelayCloseWindowBase through oncomplete,
		// which deactivates the window.
		MakeCloseTween();
    }

	void MakeCloseTween()
	{
		iTween.Stop(gameObject);
		iTween.MoveTo(questsContainer, iTween.Hash(
		"islocal", true,
		"x", cachedPosX,
		"movetopath", false,
		"time", 0.5f,
		"oncomplete", "DelayCloseWindowBase",
		"oncompletetarget", gameObject));
	}

	void DelayCloseWindowBase()
	{
		NGUITools.SetActive(gameObject, false);
	}
    void OnDisable() {
        // Together with OnEnable, this keeps the window subscribed only while it is enabled.
        QuestManager.OnQuestComplete -= OnQuestComplete;
    }

    void OnQuestItemTimerExpired()
    {
        CloseWindow();
    }
}
