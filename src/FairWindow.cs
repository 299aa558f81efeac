/*
 * Shows a fair's material rows with a countdown to its end, and switches to a collect-all mode
 * once the fair is over. OpenWindow builds the rows from the inspector list only when the fair sid
 * changes, and closes the window again if the fair has not begun. While the fair runs, OnTick is
 * subscribed to Timer and updates the countdown until the end time passes. After that the rows are
 * locked and OnGetAll collects from every row.
 */
using System.Collections;
using UnityEngine;
using GameDataModel;

public class FairWindow : Window
{
	public UILabel title;

	[Header("Timer")]
	public GameObject timerCanvas;

	public UILabel lastLabel;
	public UILabel timerLabel;

	[Header("Get all button")]
	public GameObject getAllCanvas;

	public UILabel getAllLabel;

	public UIButton getAllButton;

	public UILabel getAllButtonLabel;
	[Header("Rows")]
	public GameObject rowPrefab;
	public FairRowProperty[] rowsData;

	private FairRow[] rows;
	private FairData model;
	private bool isEnded;

	void Start()
	{
		title.text = Lang.localeDictionary["flash:1537188879685"];
		getAllLabel.text = Lang.localeDictionary["flash:1536760239983"];
		lastLabel.text = Lang.localeDictionary["flash:1536759456495"];
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id);
		int sid = (int) contentParams["sid"];

		// Rows are reused when the same fair is opened again; a new sid destroys the old rows and
		// builds new ones.
		if (model == null || model.fairSid != sid)
		{
			model = GameData.GetModel<FairDataModel>().GetFair(sid);
			if (rows != null)
			{
				ClearWindow();
			}

			rows = new FairRow[rowsData.Length];

			int i = 0;
			foreach (var data in rowsData)
			{
				var spawned = NGUITools.AddChild(grid, rowPrefab);
				// Each row is placed at its configured y offset, with x left at 0.
				spawned.transform.localPosition = new Vector3(0, data.y);

				var row = spawned.GetComponent<FairRow>();
				rows[i] = row;
				row.Init(data, model.GetBarBySid(data.material), FairManager.instance.GetBarSaveBySid(model.fairSid, data.material));

				i++;
			}
		}

		var now = UnixTime.instance.GetNowTime();
		if (now < model.beginTime)
		{
			Debug.LogWarning("Ярмарка еще не началась");
			CloseWindow();
			return;
		}

		// The fair counts as active up to and including its end time, since only a negative
		// remaining time ends it.
		isEnded = !IsActive;

		UpdateByEnd();
		UpdateBars();
	}

	private void UpdateBars()
	{
		foreach (var row in rows)
		{
			row.Redraw();
		}
	}

	private void UpdateByEnd()
	{
		if (isEnded)
		{
			NGUITools.SetActive(getAllCanvas, true);
			NGUITools.SetActive(timerCanvas, false);

			Timer.OnTick -= OnTick;

			for (int i = 0; i < rows.Length; i++)
			{
				rows[i].LockButtons();
			}
		}
		else
		{
			NGUITools.SetActive(getAllCanvas, false);
			NGUITools.SetActive(timerCanvas, true);

			// Removing before adding keeps a single subscription when the window is opened more
			// than once.
			Timer.OnTick -= OnTick;
			Timer.OnTick += OnTick;
		}
	}

	public void OnGetAll()
	{
		for (int i = 0; i < rows.Length; i++)
		{
			rows[i].GetAll();
		}
	}

	private void OnTick()
	{
		var now = UnixTime.instance.GetNowTime();
		var delta = model.endTime - now;

		if (delta < 0)
		{
			Timer.OnTick -= OnTick;
			isEnded = true;
			UpdateByEnd();
		}
		else
		{
			timerLabel.text = TimeConverter.timeToDays(delta);
		}
	}

	void OnDisable()
	{
		// Stops the countdown while the window is hidden; OpenWindow subscribes again on the next
		// opening.
		Timer.OnTick -= OnTick;
	}

	private bool IsActive
	{
		get
		{
			var now = UnixTime.instance.GetNowTime();
			var delta = model.endTime - now;

			if (delta < 0)
			{
				return false;
			}

			return true;
		}
	}

	private void ClearWindow()
	{
		if (rows != null)
		{
			for (int i = 0; i < rows.Length; i++)
			{
				Destroy(rows[i].gameObject);
			}
			rows = null;
		}
	}
}

[System.Serializable]
public class FairRowProperty
{
	public int y;
	public int unitSid;
	public int material;
	public FairColor color;
}
