/*
 * Runs a harvestable map object that gives materials when tapped (Collect) or damaged
 * (MakeDamage). Each pass costs either the required materials or a guest action, and its reward
 * mixes treasure rolls with fixed outputs added to the stock. Resource data is looked up lazily by
 * sid and copied once by ParseUnitInfo, which only MouseDown calls here, into the require and
 * output dictionaries that the collection paths read. Clicked opens a one-second window in which
 * MouseDown starts a loop that re-reports the click to the workers controller every 0.1 s until
 * collecting stops. Unless capacity is infinite, collecting lowers capacity, and the last unit of
 * capacity frees the grid cells, deletes the unit and removes it from the spawn manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameDataModel;

public class Resource : Unit, ISpawnable
{
    public enum CollectInstrument
    {
        Pick,
        Axe,
        Gather
    }
    
    /// <summary>
    /// Required materials for one collection, mapping material sid to amount, filled once from
    /// resource data by ParseUnitInfo.
    /// </summary>
    public Dictionary<int, int> require = new Dictionary<int, int>();
    public CollectInstrument collectInstrument;
    public ResourceHand _resourceHand;
    /// <summary>
    /// Set by initTake to "1" when require has entries and "0" otherwise.
    /// </summary>
    public string take;
    
    private ResourceData _unitInfo; 
    /// <summary>
    /// Loads the resource data for sid on first access and caches it. A null lookup result is not
    /// cached, so the next access tries again.
    /// </summary>
    private ResourceData unitInfo {get {
            if( _unitInfo == null )
                _unitInfo = GameData.GetModel<ResourceDataModels>().GetResource(sid);
            return _unitInfo;
        }}
    public bool IsBlocked { get; private set; }
    
    public ResourceHand ResourceHand {
        // Finds the scene object named ResourceHand on first use and caches its component in
        // _resourceHand for later calls.
        get { return _resourceHand = _resourceHand ?? GameObject.Find("ResourceHand").GetComponent<ResourceHand>(); }
    }

    public int damage;
    public SpriteRenderer spriteRenderer;

    public bool Highlighted;
    public bool IsHandling;
    
    private Material base_mat;
    private Material outline_mat;
    
    private bool clicked;
    private bool firstClick;
    private bool isInitialized;
    
    /// <summary>
    /// Fixed outputs per collection, mapping output material sid to count. It stays empty in a
    /// friend world because ParseUnitInfo does not fill it there.
    /// </summary>
    private Dictionary<int, int> sidCountProductMaterial = new Dictionary<int, int>();

    /// <summary>
    /// Seconds that UnderAll keeps the renderers on the raised layer before ResetSorting runs.
    /// </summary>
    private float TIME_UNDERLAYER = 6f;
    private string prevLayerName = string.Empty;
    private string UnderlayerLayerName = "OverUnits";
    private int underlayerSortingOrder;
    private int prevSortingOrder;
    private string HudTextMessage;

    private Coroutine addResourceCoroutine;
    
    public override void Start()
    {
        AddToSpawner();
        base.Start();
        if (spriteRenderer == null)
            spriteRenderer = GetComponent<SpriteRenderer>();
        base_mat = spriteRenderer.sharedMaterial;
        // The outline material is tinted opaque yellow here. Highlight(bool) swaps it in, and
        // swaps base_mat back to turn the highlight off.
        outline_mat = MaterialManager.instance.outlineMaterial;
        outline_mat.color = new Color(1f, 1f, 0f, 1f);
	}

    /// <summary>
    /// Linear search that returns the index of the first match, or -1 when the value is absent or
    /// the array is empty.
    /// </summary>
    private static int IndexOfInt(int[] arr, int value) {
        for(int i = 0; i < arr.Length; i++) {
            if (arr[i] == value)
                return i;
        }
        return -1;
    }
    
    /// <summary>
    /// The isInitialized guard makes this run only once per instance. Only MouseDown calls it here,
    /// so require, take and the outputs stay empty until the first press.
    /// </summary>
    private void ParseUnitInfo() {
        if (isInitialized)
            return;
        isInitialized = true;
        // Units placed from the shop take the resource data's capacity, and all others keep the
        // capacity stored in their saved unit data.
        capacity = replace.fromShop ? unitInfo.Capacity : unitData.capacity;
        initDic(require, unitInfo.Require);
        initTake();
        unitLevel = unitInfo.Level;
        var keys = unitInfo.Outs.Keys;
				if (!WorldManager.instance.IsFriendWorld) {
					foreach(var key in keys) {
						sidCountProductMaterial.Add(key, unitInfo.Outs[key]);
					}
				}
    }

    private void HideResource() {
        var spriteRenderer = this.spriteRenderer;
        if (spriteRenderer != null)
            spriteRenderer.material = ResourceHighlight.Instance.Transparancy;
    }

    /// <summary>
    /// Hides the resource when any cell under its footprint has a nonzero zoneId. The footprint
    /// starts at positionInGrid and spans lengthXwidth, so position (3,4) with size (2,2) checks
    /// columns 3–4 and rows 4–5.
    /// </summary>
    private void CheckPlace() {
        if (replace != null) {
            bool hide = false;
            int x = (int)replace.positionInGrid.x;
            int y = (int)replace.positionInGrid.y;
			
			int maxX = x + lengthXwidth.x;
			int maxY = y + lengthXwidth.y;
			
            for (int column = x; column < maxX; column++) {
				for (int row = y; row < maxY; row++) {
                    GridNode g = replace.unitIsland.grid[column, row];
                    bool a = true;
                    bool b = g.zoneId == 0;
                    if (a && !b) {
                        hide = true;
                        break;
                    }
                }
            }
            if (hide) {
                HideResource();
            }
        }
    }

    IEnumerator LoadResources()
    {
        yield return new WaitForSeconds(1.2f);
        if (replace != null && !replace.isBlocked) {
        }
    }
    
    public void Highlight(bool light)
    {
        if (light)
        {
            spriteRenderer.material = outline_mat;
        }
        else
        {
            spriteRenderer.material = base_mat;
        }
        Highlighted = light;
    }

    /// <summary>
    /// Copies this sprite's main texture into the given material, so a shared highlight material
    /// shows this resource. The texture is written even when light is false.
    /// </summary>
    public void Highlight(bool light, Material material)
    {
        material.SetTexture("_MainTex", base_mat.GetTexture("_MainTex"));
        if (light)
        {
            spriteRenderer.material = material;
        }
        else
        {
            spriteRenderer.material = base_mat;
        }
        Highlighted = light;
    }

    public override void AfterPurchase()
    {
        capacity = unitInfo.Capacity;
    }

    public override bool NeedCheckZone { get { return false; } }

    /// <summary>
    /// Among all units with this sid whose grid is open, picks the one nearest the camera in 2D. It
    /// then raises that unit above other sprites, marks it as picked, highlights it and centers the
    /// camera when GetViewportPos returns true. Returns false when no unit is chosen.
    /// </summary>
    public override bool OnHelp(object param)
		{
			var actions = (OnHelpParameter) param;
            var units = UnitsManager.instance.FindAllBySid(sid);
            var units_no_zone = new List<Unit>();
            bool isHard = false;
            // bool.Parse throws FormatException unless the text is "true" or "false", ignoring
            // case.
            if (actions.jsonData.Keys.Contains("isHard"))
            {
                isHard = bool.Parse(actions.jsonData["isHard"].ToString());
            }

            Unit closest = null;
            var closestDistance = 1e9f;
            foreach (var t in units)
            {
                if (t.IsThisGridIsOpen())
                    units_no_zone.Add(t);
            }
            foreach (var unit in units_no_zone)
            {
                var distance = Vector2.Distance(unit.transform.position, Camera.main.transform.position);
                if (distance < closestDistance) {
                    closestDistance = distance;
                    closest = unit;
                }
            }
            // With isHard and no open-grid pick, the loop leaves closest set to the last unit of
            // the full list, so a resource inside a closed zone can still be chosen.
            if (isHard)
            {
                if (units_no_zone.Count == 0 || closest == null)
                    foreach (var unit in units)
                    {
                        closest = unit;
                    }
            }

            if (closest != null)
            {
                var resource = (Resource)closest;
                resource.UnderAll();
                RaycastThrow.Instance.pickedUnit = resource.gameObject;
                HighlightUtil.HighlightObject(resource.gameObject, true, true, true, true, true);
                bool b = resource.GetViewportPos();
                if (b)
                {
                    MonoSingleton<CameraScale>.Instance.cameraControl.CenterToGameObject(resource.gameObject, true);
                }
                return true;
            }

            return false;
        }

    /// <summary>
    /// In a friend world, collecting needs material sid 5 in stock or a free guest action;
    /// otherwise the purchase window for 5 opens. At home, every required amount must be in stock,
    /// and the first shortfall returns false and opens a purchase window only for keys 4 and 6.
    /// </summary>
    public bool CanCollect() {
        if (WorldManager.instance.IsFriendWorld) {
            bool b = false;
            if (Stock.instance.GetMaterialCount(5) <= 0 && Stock.instance.freeGuestAction <= 0) {
                WindowManager.instance.helper.OpenPurchaseWindow(5, WindowPriority.Normal);
            } else {
                b = true;
            }
            if (!b)
                return false;
        } else {
					var keys = require.Keys;
					foreach (var key in keys) {
						if (!Stock.instance.CheckMaterial(key, require[key])) {
							if (key == 4 || key == 6)
								WindowManager.instance.helper.OpenPurchaseWindow(key, WindowPriority.Normal);
							return false;
						}
					}
        }

        return true;
    }

    /// <summary>
    /// Sends friend worlds to the guest-action check and all other worlds to the material check.
    /// </summary>
    public bool RequiredForCollect () {
        return WorldManager.instance.IsFriendWorld ? RequiredForCollectFriendWorld() : RequiredForCollectHomeWorld();
    }

    /// <summary>
    /// Checks all requirements in one call. On failure, the loop breaks after its first pass, so
    /// the message and purchase window cover only the first entry of require.
    /// </summary>
    private bool RequiredForCollectHomeWorld () {
        var res = Stock.instance.CheckMaterial(require);
        if (!res) {
            foreach (var requiredMaterial in require)
            {
                if (requiredMaterial.Key == 4)
                {
                    HudTextMessage = Lang.localeDictionary["flash:1505298682696"];
                }
                else
                {
                    // The message joins a localized prefix with the storage title of the required
                    // material.
                    HudTextMessage = Lang.localeDictionary["flash:1505310617090"]+" "+Lang.localeDictionary[GameData.GetModel<StorageDataModel>().GetTitle(requiredMaterial.Key)];
                }
                
                GenerateHudText(HudTextMessage);

                // The purchase window opens 0.8 s later through a coroutine running on this
                // object.
                StartCoroutine(OpenPurchaseWindow(requiredMaterial.Key));
                
                break;
            }
        }

        return res;
    }

    void GenerateHudText(string message)
    {
        Color color = Colors.HexToColor("e1826dff");

        // Converts the input position to a world point 10 units from the camera, then makes it
        // relative to this resource because the text is created under this transform.
        Vector3 mousePosition = InputController.InputPosition ;
        mousePosition.z =10.0f; // Set the z-coordinate to the depth you want your element to be created at
        Vector3 objectPosition = Camera.main.ScreenToWorldPoint(mousePosition) - transform.position;
        Vector3 position = objectPosition;

        GameObject hud = HUDText.CreateTextUnparent(message, 1, position, transform);
        // Shifts the text 5 units left in the resource's local space.
        hud.transform.localPosition -= new Vector3(5, 0, 0);
        HUDText.SetTextParams(hud, color, 0.04f);
    }

    IEnumerator OpenPurchaseWindow(int key)
    {
        yield return new WaitForSeconds(0.8f);
        WindowManager.instance.helper.OpenPurchaseWindow(key, WindowPriority.Count);
    }

    private bool RequiredForCollectFriendWorld () {
        var res = Stock.instance.CheckGuestAction();
        if (!res)
            WindowManager.instance.helper.OpenPurchaseWindow(5, WindowPriority.Normal);
        return res;
    }

    /// <summary>
    /// Builds a reward from a treasure roll, the land treasure on treasure islands and the fixed
    /// outputs, adds it to stock, pays the cost, then lowers capacity. Returns true only when this
    /// call deleted the unit.
    /// </summary>
    public bool Collect() {
			TreeCollectTween.AnimateResource(gameObject);
		
		    bool deleted = false;
		
        var treasureStr = unitInfo.Treasure;
        Dictionary<int, int> treasureItems = new Dictionary<int, int>();

        // base reward on sid
        if (WorldManager.instance.IsMainWorld) {
            // Only main and friend worlds roll the resource's own treasure, with a different flag
            // for each. Other worlds start from an empty reward.
            Treasures.instance.Generate(treasureStr, false, ref treasureItems);
        } else if (WorldManager.instance.IsFriendWorld) {
            Treasures.instance.Generate(treasureStr, true, ref treasureItems);
        }

        // world reward
        if (WorldManager.instance.IsTreasureIslandWorld) {
            var land = GameData.GetModel<LandsDataModel>().GetLand(int.Parse(WorldManager.instance.currentWorldName));
            var landTreasure = land.Treasure;
            var landTreasureItems = new Dictionary<int, int>();
            Treasures.instance.Generate(landTreasure, false, ref landTreasureItems);
            foreach (var item in landTreasureItems) {
                // Land rewards only fill keys that the resource roll did not produce. Amounts for
                // a shared key are not summed.
                if (!treasureItems.ContainsKey(item.Key)) {
                    treasureItems.Add(item.Key, item.Value);
                }
            }
        }


        foreach (var productMaterial in sidCountProductMaterial) {
            // Outputs likewise fill only missing keys, but quest progress is reported for every
            // output even when its key was already present.
            if (!treasureItems.ContainsKey(productMaterial.Key))
            {
                treasureItems.Add(productMaterial.Key, productMaterial.Value);
            }

            QuestManager.instance.CheckAction("resource", "kick", productMaterial.Key, productMaterial.Value, .5f);
        }
				
        Stock.instance.AddAll(treasureItems);
				if (!WorldManager.instance.IsFriendWorld) {
          var sp = require;
          // Requirements are taken only if the stock still holds all of them after the reward was
          // added; otherwise nothing is taken.
          if(Stock.instance.CheckMaterial(sp)) {
              var actions = new StatData
              {
                  StatType = StatisticType.actions,
                  Controller = type,
                  Action = "kick"
              };
              Stock.instance.TakeAll(sp, actions);
          }
        } else {
            // Friend worlds consume a guest action instead of materials.
            Stock.instance.MakeGuestAction();
        }

        GameServicesManager.instance.ReportAchievementProgress(AchievementType.Resource, action: "increase");
        IngameAchievementManager.SetIngameAchievementProgress("resource", "kick");

        // Reward pickups spawn one unit above the resource.
        Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(Treasures.instance.ConvertToTreasureFormat(treasureItems), transform.position + new Vector3(0, 1, 0)));

        Vector3 pos = new Vector3();
        SpriteRenderer sprRend = spriteRenderer;
        if (sprRend != null)
        {
            // Sprite pixel size scaled by 0.01 places the cost labels near the sprite's top-left.
            // For example, a 200×150 px sprite gives sprX 1 and sprY 1.5, so pos is (-0.8, 1.3,
            // 0).
            float sprX = sprRend.sprite.rect.width * 0.01f * 0.5f;
            float sprY = sprRend.sprite.rect.height * 0.01f;
            pos = new Vector3(-sprX + 0.2f, sprY - 0.2f, 0.0f);
        }
			
				if (!WorldManager.instance.IsFriendWorld) {
					foreach(var item in require) {
								string text = string.Empty;
								// An amount of 1 shows only the material icon, with no number.
								if (item.Value > 1)
										text = "-" + item.Value;
								
								GameObject hud = HUDText.CreateTextUnparent(text, 32000, pos, transform);
								HUDText.SetTextParams(hud, Color.white, 0.03f);
								HUDText.AttachSprite(hud, item.Key, Vector2.one * 0.5f);
					}
        }
        // Infinite-capacity resources are never used up, so the unit stays and false is returned.
        if (unitInfo.InfiniteCapacity == 1)
            return deleted;

        // Removal happens only when capacity is exactly 1 on entry. Any other value is decremented
        // and saved through UpdateUnit.
        if (capacity != 1) {
            capacity--;
            WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
        } else {
            GameServicesManager.instance.ReportAchievementProgress(AchievementType.CleanAllResource, action: "increase");

            // Detaches the hand object from its parent before the unit is deleted.
            ResourceHand.transform.parent = null;
            QuestManager.instance.CheckAction("resource", "remove", sid, 1, .5f);
            replace.FreeAfterDelete();
            replace.DeleteUnit();
            Remove();
            if (WorldManager.instance.IsTreasureIslandWorld) {
                replace.unitIsland.CheckTreasureResource(replace.id);
            }
            // The final treasure is rolled after removal, on top of the normal collection reward.
            GetFinalTreasure();
            deleted = true;
        }
        return deleted;
    }
    
    /// <summary>
    /// Rolls the resource treasure with the RESOURCE_REMOVE type, adds it to stock and spawns its
    /// pickups at the resource position.
    /// </summary>
    private void GetFinalTreasure() {
        
        var treasureItems = new Dictionary<int, int>();
        Treasures.instance.Generate(unitInfo.Treasure, false, ref treasureItems, Treasures.TreasureType.RESOURCE_REMOVE);
        Stock.instance.AddAll(treasureItems);
        Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(Treasures.instance.ConvertToTreasureFormat(treasureItems), transform.position));
    }
    
		/// <summary>
		/// Subtracts take_cap from capacity at once. With capacity 3, take_cap 2 leaves 1, while
		/// take_cap 3 drops below 1 and deletes the unit. Unlike Collect, deleting here gives no
		/// final treasure, achievement report or hand detach.
		/// </summary>
		public void CheckCapacity(int take_cap) {
				int newCap = capacity - take_cap;
				
				if (newCap < 1) {
						QuestManager.instance.CheckAction("resource", "remove", sid, 1, .5f);
						replace.FreeAfterDelete();
						replace.DeleteUnit();
						Remove();
						if (WorldManager.instance.IsTreasureIslandWorld) {
								replace.unitIsland.CheckTreasureResource(replace.id);
						}
				} else {
						capacity = newCap;
				}
		}

    /// <summary>
    /// Clicks are ignored for one second after an accepted click, while firstClick is set. The
    /// RaycastThrow gate is checked first, and the TutorialRaycastThrow gate is used only when
    /// RaycastThrow exists but canEnter is false.
    /// </summary>
    public override void Clicked () {
        clicked = false;
        if(!firstClick) {
          var raycast = Camera.main.GetComponent<RaycastThrow>();
          var raycastThrow = Camera.main.GetComponent<TutorialRaycastThrow>();
            if(raycast != null)
            {
                if (raycast.canEnter)
                {
                    // While the unit is dragged, no one-second window starts, so MouseDown cannot
                    // begin the hold loop, but the worker is still notified.
                    if(!replace.isDrag)
                    {
										clicked = false;
                    StartCoroutine(checkSeconds());
                    }
										Workers.WorkersController.instance.OnResourceClick(this);
                    }
                else if(raycastThrow != null)
                {
                    if (raycastThrow.canEnter)
                    {
                        if (!replace.isDrag)
                        {
                            clicked = false;
                            StartCoroutine(checkSeconds());
                        }
                        Workers.WorkersController.instance.OnResourceClick(this);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts the hold-to-collect loop only inside the one-second window opened by Clicked.
    /// Removing the handler before adding it keeps repeated presses from attaching it twice. Any
    /// running loop is stopped first, so only one runs at a time.
    /// </summary>
    public void MouseDown() {
        ParseUnitInfo();

        if (firstClick) {
						Workers.WorkersController.instance.OnStopCollecting -= resetClickedTrigger;
						Workers.WorkersController.instance.OnStopCollecting += resetClickedTrigger;
            clicked = true;
            if (addResourceCoroutine != null) {
                StopCoroutine(addResourceCoroutine);
            }
            addResourceCoroutine = StartCoroutine(addResource());
        }
    }
		
		/// <summary>
		/// Ends the hold loop by clearing clicked, then unsubscribes itself so later stop events no
		/// longer reach this resource.
		/// </summary>
		private void resetClickedTrigger() {
				clicked = false;
				Workers.WorkersController.instance.OnStopCollecting -= resetClickedTrigger;
		}
		
		/// <summary>
		/// Unsubscribes when disabled, so the controller stops calling back into an inactive
		/// resource.
		/// </summary>
		private void OnDisable() {
				if (Workers.WorkersController.instance != null) {
						Workers.WorkersController.instance.OnStopCollecting -= resetClickedTrigger;
				}
		}

    /// <summary>
    /// Holds firstClick true for one second, which both blocks further Clicked handling and lets
    /// MouseDown start the loop.
    /// </summary>
    IEnumerator checkSeconds() {
        firstClick = true;
        yield return new WaitForSeconds(1f);
        firstClick = false;
    }

    /// <summary>
    /// Re-sends the click to the workers controller every 0.1 s while clicked stays set, no window
    /// is queued, nothing is dragged and replace mode is off. It stops as soon as another object
    /// becomes the picked unit.
    /// </summary>
    IEnumerator addResource() {
        while (clicked && WindowManager.instance.WindowsQueue.Count == 0 && !replace.isDrag && !App.instance.replaceMode) {
            yield return new WaitForSeconds(0.1f);
            if (RaycastThrow.Instance.pickedUnit == gameObject) {
                Workers.WorkersController.instance.OnResourceClick(this);
            } else {
                break;
            }
        }
        yield return null;
    }
		
    /// <summary>
    /// Does nothing when no hand exists or the resource has infinite capacity.
    /// </summary>
    public void CreateHand(int capacity, int max_capacity) {
			if (ResourceHand == null) return;
			
			if (unitInfo.InfiniteCapacity == 1) return;

			ResourceHand.replaceID = replace.id;
			var hand = ResourceHand;
			hand.calledUnit = gameObject;
			// Parenting to this resource first makes the offset and scale relative to it, before
			// the hand moves under the resource's parent.
			hand.transform.parent = transform; //! by default
			hand.transform.position += new Vector3(-.75f, .5f); //! by default
			// At this point the hand's parent is this resource, so the sign follows the resource's
			// own horizontal flip.
			float multiplier = hand.transform.parent.localScale.x < 0 ? -1 : 1;
			hand.transform.localScale = new Vector3(.75f * multiplier, .75f, 1f);//! by default
			hand.transform.parent = transform.parent;
			// Offsets grow with sprite size but have minimums. A 300×80 px sprite gives addY 0.4,
			// which is raised to 1, and addX 2.25.
			float addY = (spriteRenderer.sprite.rect.height * 0.01f) * 0.5f;
			if (addY < 1) addY = 1f;
			float addX = (spriteRenderer.sprite.rect.width * 0.01f) * 0.75f;//! by default
			if (addX < .75f) addX = .75f;
			hand.transform.localPosition = new Vector3(-addX, addY, 0f);//! by default
			hand.transform.localRotation = Quaternion.Euler(new Vector3(-20, 0, 0));//! by default
			int sid = 0;
			// The icon uses the first output key in dictionary order, falling back to sid 2 when
			// there are no outputs, as in a friend world.
			foreach (var item in sidCountProductMaterial){sid = item.Key; break;}
			if (sid == 0) sid = 2;
			hand.Initialization(sid, capacity, max_capacity);
		}

    /// <summary>
    /// Runs one reward pass per point of damage, merging the resource treasure, the land treasure
    /// on treasure islands and the fixed outputs into materials, and lowers capacity each pass.
    /// Each drop bonus comes from three times the merged amount, so an amount of 2 calls
    /// FindDropCount(6, true).
    /// </summary>
    public IEnumerator MakeDamage()
    {
        spriteRenderer.color = Color.white;
        Dictionary<int, int> materials = new Dictionary<int, int>();
        Dictionary<int, int> dropBonusItems = new Dictionary<int, int>();
        for (var i = 0; i < damage; i++)
        {
            Dictionary<int, int> refBonusallMaterials = new Dictionary<int, int>();
            
            Treasures.instance.Generate(unitInfo.Treasure, false, ref refBonusallMaterials);

            foreach (var prod in refBonusallMaterials)
            {
                if (materials.ContainsKey(prod.Key))
                {
                    materials[prod.Key] += prod.Value;
                }
                else
                {
                    materials.Add(prod.Key, prod.Value);
                }
            }
            

            if (WorldManager.instance.IsTreasureIslandWorld)
            {
                string landTreasureId = GameData.GetModel<LandsDataModel>()
                    .GetLand(int.Parse(WorldManager.instance.currentWorldName)).Treasure;
                Dictionary<int, int> landNewMaterials = new Dictionary<int, int>();
                Treasures.instance.Generate(landTreasureId, false, ref landNewMaterials);
                foreach (var proc in landNewMaterials)
                {
                    if (materials.ContainsKey(proc.Key))
                    {
                        materials[proc.Key] += proc.Value;
                    }
                    else
                    {
                        materials.Add(proc.Key, proc.Value);
                    }
                }
                
            }

            foreach (var productMaterial in sidCountProductMaterial)
            {
                if (materials.ContainsKey(productMaterial.Key))
                {
                    materials[productMaterial.Key] += productMaterial.Value;
                }
                else
                {
                    materials.Add(productMaterial.Key, productMaterial.Value);
                }
            }

            foreach (var materialAll in materials)
            {
                if (dropBonusItems.ContainsKey(materialAll.Key))
                {
                    dropBonusItems[materialAll.Key] = Treasures.instance.FindDropCount(materialAll.Value * 3, true); //! drop with all items x3
                }
                else
                {
                    dropBonusItems.Add(materialAll.Key, Treasures.instance.FindDropCount(materialAll.Value * 3, true)); //! drop with all items x3
                }
            }

            
            Stock.instance.AddAll(materials);
            // On the last capacity point, this spawns pickups for materials, waits 0.5–0.7 s,
            // deletes the unit and ends the coroutine. In that case damage is not reset and
            // dropBonusItems never spawn.
            if (unitInfo.InfiniteCapacity != 1)
            {
                if (capacity > 1)
                {
                    capacity--;
                    WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
                }
                else
                {
                    var timeToWait = Random.Range(0.5f, 0.7f);
                    Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(Treasures.instance.ConvertToTreasureFormat(materials), transform.position));
                    yield return new WaitForSeconds(timeToWait);
                    replace.FreeAfterDelete();
                    replace.DeleteUnit();
                    Remove();
                    // Destroy takes effect at the end of the frame, so replace is still readable
                    // for the island check below.
                    Destroy(gameObject);
                    if (WorldManager.instance.IsTreasureIslandWorld)
                    {
                        replace.unitIsland.CheckTreasureResource(replace.id);
                    }

                    yield break;
                }
            }
        }
        // Reached only when the unit survives every pass. Zero damage skips the loop and spawns an
        // empty drop set after the wait.
        damage = 0;
        {
            var timeToWait = Random.Range(0.2f, 0.6f);
            yield return new WaitForSeconds(timeToWait);
        }

        Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(Treasures.instance.ConvertToTreasureFormat(dropBonusItems), transform.position));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Only resources that have a Replace and are not blocked are removed from the App's open
        // resource list.
        if (App.instance != null && replace != null && !replace.isBlocked)
        {
            App.instance.RemoveOpenResource(this);
        }
    }

    /// <summary>
    /// Saves the main renderer's layer and order, moves it and its child renderers to OverUnits,
    /// and schedules ResetSorting after TIME_UNDERLAYER seconds.
    /// </summary>
    public void UnderAll () {
        var spriteRenderer = this.spriteRenderer;
        prevLayerName = spriteRenderer.sortingLayerName;
        prevSortingOrder = spriteRenderer.sortingOrder;
        
        SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        foreach (var sp in spriteRenderers) {
            // Only renderers with a parent are moved here. The main renderer is set explicitly
            // below, which covers it when it sits on a root object.
            if (sp.transform.parent != null)
                sp.sortingLayerName = UnderlayerLayerName;
        }
        spriteRenderer.sortingLayerName = UnderlayerLayerName;
        
        InvokeProxy.Invoke(this, ResetSorting, TIME_UNDERLAYER);
    }

    void ResetSorting() {
        var spriteRenderer = this.spriteRenderer;
        SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        // A second UnderAll within six seconds saves OverUnits as the previous layer. In that case
        // the main and child renderers fall back to Unit instead of staying on OverUnits.
        if (prevLayerName != UnderlayerLayerName) {
            spriteRenderer.sortingLayerName = prevLayerName;
            spriteRenderer.sortingOrder = prevSortingOrder;
        } else {
            spriteRenderer.sortingLayerName = "Unit";
            foreach (var sp in spriteRenderers) {
                if (sp.transform.parent != null)
                    sp.sortingLayerName = "Unit";
            }
        }
    }

    /// <summary>
    /// Add throws ArgumentException for a key already in curDic. The once-only guard in
    /// ParseUnitInfo keeps require from being filled twice.
    /// </summary>
    void initDic (Dictionary<int, int> curDic, DictInt_Int dicToCopy) {
        foreach(int key in dicToCopy.Keys) {
            curDic.Add(key, dicToCopy[key]);   
        }
    }

    void initTake() {
        if(require.Count > 0) {
            take = "1";
        } else  {
            take = "0";
        }
    }

    /// <summary>
    /// Tints the sprite by the zoneId of the grid cell at the unit's origin, wrapping the id over
    /// the palette so zoneId 10 with 8 colors picks index 2. It forces full opacity by replacing
    /// the last two hex digits with FF.
    /// </summary>
    void SwitchZoneColor () {
        Replace r = GetComponent<Replace>();
        var n = r.unitIsland.grid[(int)r.positionInGrid.x, (int)r.positionInGrid.y];
        int id = n.zoneId;
        var color = Colors.colors[id % Colors.colors.Length];
        color = color.Substring(0, color.Length - 2) + "FF";
        GetComponent<SpriteRenderer>().color = Colors.HexToColor(color);
    }
    
    /// <summary>
    /// Registers with the spawn manager. Remove undoes this and is called on every deletion path in
    /// this class.
    /// </summary>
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

    /// <summary>
    /// Resets capacity from freshly read resource data rather than through the cached unitInfo.
    /// </summary>
    public void SpawnInit()
    {
        ResourceData resMode = GameData.GetModel<ResourceDataModels>().GetResource(sid);
        capacity = resMode.Capacity;
    }
}
