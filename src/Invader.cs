/*
 * A world unit that levels up by being fed materials and disappears once its last level is fed.
 * Start registers it with SpawnManager and loads its per-level requirements, then SetLevelState
 * shows a floating marker for the first required material. Clicking opens a feeding hand, and
 * OnFeed with the needed material runs Action. Action checks the stock, takes the materials and
 * grants that level's treasures, then either advances the level or removes the unit after the last
 * one. When stock is short, a purchase window opens instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomLogger;
using UnityEngine;


public class Invader : Unit, IHandCaller, ISpawnable
{
    /// <summary>
    /// Sid of the first material the current level requires; shown on the marker and handed to the
    /// feeding hand.
    /// </summary>
    private int needMaterial;
    private int startTime;
    private int finishTime;
    /// <summary>
    /// Rebuilt by CheckEnough on every Action and reused by OpenPurchaseWindow, which therefore
    /// runs after it.
    /// </summary>
    private Dictionary<int, int> need;

    private Dictionary<int, int> refBonus = new Dictionary<int, int>();

    private GameDataModel.InvaderData unitInfo;

    private FeedSample activeFeedSample;

    public override void Start()
    {
        AddToSpawner();
        base.Start();
        unitInfo = GameData.GetModel<GameDataModel.InvaderDataModel>().GetInvader(sid);
        // The number of development stages, so levels 0 to maxLevel - 1 can be fed; with 3 stages,
        // the third successful feed raises unitLevel to 3 and the unit is removed.
        maxLevel = unitInfo.Devel.Obj.Count;

        SetLevelState();
    }

    /// <summary>
    /// The marker is swapped only when the current level needs a different first material. The old
    /// marker is destroyed immediately because MarkNeedFeed builds one only when none exists.
    /// </summary>
    private void SetLevelState()
    {
        if (needMaterial == unitInfo.Devel.Obj[unitLevel].Keys.First())
        {
            return;
        }
        if (activeFeedSample != null)
        {
            GameObject.DestroyImmediate(activeFeedSample.gameObject);
            activeFeedSample = null;
        }
        needMaterial = unitInfo.Devel.Obj[unitLevel].Keys.First();
        MarkNeedFeed(false);
    }

    public override bool OnHelp(object param)
    {
        Clicked();
        return base.OnHelp(param);
    }

    public override void Clicked()
    {
        if (WorldManager.instance.IsFriendWorld)
        {
            return;
        }

        if (unitLevel >= maxLevel)
        {
            return;
        }

        OpenWindow();
    }

    public override void OpenWindow()
    {
        if (replace != null && !replace.isBlocked)
        {
            Hand.instance.CreateHand(this, Hand.HandStates.InvaderFeed, needMaterial);
        }
    }

    public void TakeHand(int inSid)
    {
    }

    public override void Action(string paramsString)
    {
        if (unitLevel >= maxLevel)
        {
            return;
        }

        if (CheckEnough())
        {
            Stock.instance.TakeAll(need);
            ParticleManager.instance.GenerateParticle(ParticleType.LightAir, this.transform);
            string treasuresSet = unitInfo.treasures[unitLevel];
			// Generated bonus items are animated from the unit's position and also added to the
			// stock straight away.
			var bonus = Treasures.instance.Generate(treasuresSet,false, ref refBonus,Treasures.TreasureType.SIMPLE);
			Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(bonus, this.transform.position, true));
			foreach(var item in bonus){
				Stock.instance.Add(item.sid, item.count);
				
			}
			refBonus.Clear ();
            QuestManager.instance.CheckAction(type, "feed", sid, 1, 0.5f);
            unitLevel++;

            // After the last level, the replace is removed from the world and Die fires if an
            // Animator exists. The parent is destroyed 2 seconds later, leaving time for that
            // animation, and the unit leaves the spawner list.
            if (unitLevel >= maxLevel)
            {
                WorldManager.instance.DestroyUnit(replace);
                var animator = this.GetComponent<Animator>();
                if (animator != null)
                {
                    animator.SetTrigger("Die");
                }
                GameObject.Destroy(transform.parent.gameObject, 2);

                if (activeFeedSample != null)
                {
                    GameObject.Destroy(activeFeedSample.gameObject);
                    activeFeedSample = null;
                }
                Remove();
            }
            else
            {
                WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
                SetLevelState();
            }
        }
        else
        {
            OpenPurchaseWindow();
        }
    }


    /// <summary>
    /// Creates the marker only when none exists, 1.1 units above the sprite's centre. Its x scale
    /// takes the sign of the unit's x scale, so a mirrored unit's marker still reads the right way
    /// round: a parent scale of -1 times a child scale of -1 gives +1.
    /// </summary>
    private void MarkNeedFeed(bool product)
    {
        if (activeFeedSample == null)
        {
            GameObject obj = GameObject.Instantiate(PrefabsManager.instance.feedSample, Vector3.zero, Quaternion.identity);
            activeFeedSample = obj.GetComponent<FeedSample>();
            activeFeedSample.tag = "Cloud";
            activeFeedSample.background.GetComponent<SpriteRenderer>().sprite = activeFeedSample.stage[0];
            obj.transform.parent = this.transform;
            var thisSpriteRenderer = this.GetComponent<SpriteRenderer>();
            float markX = thisSpriteRenderer.sprite.bounds.center.x;
            float markY = thisSpriteRenderer.sprite.bounds.center.y + 1.1f;
            obj.transform.localPosition = new Vector3(markX, markY, 0);
            var scale = obj.transform.localScale;
            scale.x = Mathf.Abs(scale.x) * Mathf.Sign(this.transform.localScale.x);
            obj.transform.localScale = scale;
            obj.transform.localEulerAngles = new Vector3(0, 0, 0);
            obj.GetComponent<FeedSample>().sid = needMaterial;
            obj.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(needMaterial);
            var spriteRendrers = obj.GetComponentsInChildren<SpriteRenderer>();
            foreach (var spriteRendrer in spriteRendrers)
            {
                // Cloud renderers keep their sorting; the rest move to the unit's layer and are
                // lifted above it while keeping their order among themselves, e.g. unit order 10
                // and child order 1 give 13.
                if (Cloud.CheckCloud(spriteRendrer)) continue;
                spriteRendrer.sortingLayerName = thisSpriteRenderer.sortingLayerName;
                spriteRendrer.sortingOrder = thisSpriteRenderer.sortingOrder + spriteRendrer.sortingOrder + 2;
            }
        }
    }

    private bool CheckEnough()
    {
        var obj = unitInfo.Devel.Obj[unitLevel];
        need = new Dictionary<int, int>();
        foreach (var item in obj.Keys)
        {
            need.Add(item, obj[item]);
        }

        return Stock.instance.CheckMaterial(need);
    }

    /// <summary>
    /// Opens a window for the first short material and stops, so only one window opens even when
    /// several are missing.
    /// </summary>
    private void OpenPurchaseWindow()
    {
        foreach(var pair in need)
        {
            if(!Stock.instance.CheckMaterial(pair.Key, pair.Value))
            {
                WindowManager.instance.helper.OpenPurchaseWindow(pair.Key);
                return;
            }
        }
    }

    public void AddToSpawner()
    {
        SpawnManager.instance.AddUnitToList(this);
    }

    public void Remove()
    {
        SpawnManager.instance.RemoveUnitFromList(this);
    }

    public int GetSid()
    {
        return sid;
    }

    public void SpawnInit()
    {
    }

    public void OnHarvest(int inSid)
    {
    }

    public void OnFeed(int inSid)
    {
        if (needMaterial == inSid)
        {
            // Feeding by hand is accepted only while the unit is idle (None) or Initializing.
            if (unitState == UnitState.None || unitState == UnitState.Initializing)
            {
                Action("feed");
            }
        }
    }

    public void OnPlant(int inSid)
    {
    }

    /// <summary>
    /// Возвращает sid материала принимаемого юнитом
    /// </summary>
    /// <value>The take sid.</value>
    public int takeSid
    {
        get
        {
            return needMaterial;
        }
    }
}
