/*
 * Moves a clickable lantern across the scene between points picked by LanternSpawner, tweening its
 * parent object with iTween. Each time a path ends, the lantern starts a new path from a fresh
 * spawn point. A click reports quest and achievement progress, generates the lamp's treasure into
 * Stock, shows it at the lantern and respawns it at once.
 */
using System.Collections.Generic;
using UnityEngine;
using GameDataModel;

/// <summary>
/// Plays on building that has mechanics of lights.
/// </summary>
public class Lantern : Unit 
{
    public string treasure;

    private int speed;
    private float delay;

    private GameObject parent;
    private LampData unitInfo;

    private SpriteRenderer spriteRenderer;

    public override void Start()
    {
        unitInfo = GameData.GetModel<LampDataModels>().GetLamp(sid);
        parent = gameObject.transform.parent.gameObject;
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        Initialization(LanternSpawner.instance.lanternSpeed, LanternSpawner.instance.lanternDelay);
    }

    /// <summary>
    /// Initializes owls.
    /// </summary>
    /// <param name="speed">Speed.</param>
    /// <param name="delay">Delay.</param>
    public void Initialization(int speed, int delay)
    {
        this.speed = speed;
        // The delay is drawn once per lantern, between half and one and a half times the spawner's
        // value (for example, 4 gives 2 to 6 s), and is applied before every move.
        this.delay = UnityEngine.Random.Range(delay * 0.5f, delay * 1.5f);
		Vector3 position = LanternSpawner.instance.GetPositionToSpawn();
		StartMove(position, LanternSpawner.instance.GetPostionToMove(position));
    }

    /// <summary>
    /// Starts movement.
    /// </summary>
    /// <param name="from">From.</param>
    /// <param name="to">To.</param>
    public void StartMove(Vector3 from, Vector3 to)
    {
        from.z = 0f;
        to.z = 0f;

        parent.transform.localPosition = from;
        // The sprite is flipped when moving right or straight up or down, and left unflipped when
        // moving left.
        if (to.x < from.x)
        {
            spriteRenderer.flipX = false;
        }
        else
        {
            spriteRenderer.flipX = true;
        }
        // On completion iTween calls Respawn by name on this object, which chains the next path.
        iTween.MoveTo(gameObject.transform.parent.gameObject, iTween.Hash("position", to, "speed", speed, "easetype", iTween.EaseType.linear, "oncomplete", "Respawn", "oncompletetarget", gameObject, "delay", delay));
    }

    public override void Clicked()
    {
        QuestManager.instance.CheckAction("lamp", "kick", this.sid, 1, 0.5f);        
        Collect(false);
    }

    /// <summary>
    /// Reports its grid as open wherever the lantern is.
    /// </summary>
    public override bool IsThisGridIsOpen()
    {
        return true;
    }

    /// <summary>
    /// Play particle, collects and adds treasure and also increments quest counter.
    /// </summary>
    /// <param name="isConstruct">If set to <c>true</c> is construct.</param>
    public override void Collect(bool isConstruct)
    {
        StatData data = new StatData
        {
            StatType = StatisticType.objects,
            Controller = type,
            Action = "collect",
            Sid = sid.ToString()
        };
        GameServicesManager.instance.ReportAchievementProgress(AchievementType.Owls, "increase", 1, 0);
        IngameAchievementManager.SetIngameAchievementProgress("lamp", "kick", 0, 1, true);
        // The treasure is read again from the data with surrounding double quotes trimmed, then
        // generated into collectedFood through the ref parameter.
        treasure = GameData.GetModel<LampDataModels>().GetLamp(sid).Treasure.Trim('"');
        Dictionary<int, int> collectedFood = new Dictionary<int, int>();
        Treasures.instance.Generate(treasure, false, ref collectedFood, Treasures.TreasureType.SIMPLE);
        Stock.instance.AddAll(collectedFood);
        Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(Treasures.instance.ConvertToTreasureFormat(collectedFood), transform.position));
        QuestManager.instance.CheckAction("gift", "light", this.sid, 1, 0.5f);
        Respawn();
    }

	private void Respawn()
	{
		// Stops the running tween first, so a click mid-flight does not leave the old path running
		// alongside the new one.
		iTween.Stop(parent);
		Vector3 position = LanternSpawner.instance.GetPositionToSpawn();
        Vector3 to = LanternSpawner.instance.GetPostionToMove(position);
        StartMove(position, to);
	}
}
