/*
 * A cloud-style bonus sprite tied to a unit: clicking it forwards the click to that unit, and
 * MakeBonus turns a material-to-count dictionary into treasure drops at its position, then
 * destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using LitJson;

public class BonusItem : Cloud {
    
    private Unit parentUnit;
    public Dictionary<int, int> sidAndCount;

    void Awake()
    {
        sidAndCount = new Dictionary<int, int>();
    }
    
    // Use this for initialization
    override protected void Start()
    {
        base.Start();
        StartCoroutine(PunchPosition());
    }
    
	/// <summary>
	/// Must be called before MouseUp, which uses parentUnit.
	/// </summary>
	public void Create(Unit unit, int materialSid) {
		GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(materialSid);
		
		parentUnit = unit;
	}
	
	override public void MouseUp () {
		// Marks the parent unit as picked before forwarding the click to it.
		RaycastThrow.Instance.pickedUnit = parentUnit.gameObject;
		parentUnit.Clicked();
	}
	
	
    public void MakeBonus(Dictionary<int, int> bonus) {
        Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(Treasures.instance.ConvertToTreasureFormat(bonus), transform.position, true));
        Destroy(gameObject);
    }

    //css position bonus if unit change

    public void SetPos(GameObject parent)
    {
        // Positions the bonus at the bottom-center anchor relative to the parent's sprite.
        Vector3 v = getTopOfSprite(parent, gameObject, CloudPos.BOTTOMCENTER);
        transform.localPosition = v;
    }
}
