/*
 * A floating marker that shows a resource sprite with a capacity/maximum label and its shadow. It
 * moves itself far away two seconds after Initialization.
 */
using UnityEngine;

public class ResourceHand : Cloud
{
    public GameObject calledUnit;
    public int replaceID;
    private int needSid;
    private int needCount;
    private bool canPlant;
    public SpriteRenderer spriteShadow;
    public SpriteRenderer background;
    public TextMesh text;
    public TextMesh textShadow;
    private float showTime;

    /// <summary>
    /// Left empty so that the base Cloud Start logic does not run.
    /// </summary>
    protected override void Start()
    {
    }

    public void Initialization(int sid, int capacity, int max_capacity)
    {
        showTime = 2f;
        background.color = Color.white;
        SpriteRenderer resourceRenderer = GetComponent<SpriteRenderer>();
        resourceRenderer.sprite = SpriteManager.instance.GetSprite(sid);
        spriteShadow.sprite = resourceRenderer.sprite;
        SetCapacityLabels(capacity, max_capacity);

        Renderer textRenderer = text.GetComponent<Renderer>();
        Renderer shadowRenderer = textShadow.GetComponent<Renderer>();
        // The text and its shadow share the resource sprite's sorting layer, with the shadow drawn
        // one order above the sprite and the text two above.
        textRenderer.sortingLayerName = resourceRenderer.sortingLayerName;
        shadowRenderer.sortingLayerName = resourceRenderer.sortingLayerName;
        textRenderer.sortingOrder = resourceRenderer.sortingOrder + 2;
        shadowRenderer.sortingOrder = resourceRenderer.sortingOrder + 1;
    }

    public void UpdateCapacity(int capacity, int max_capacity)
    {
        SetCapacityLabels(capacity, max_capacity);
    }

    private void SetCapacityLabels(int capacity, int max_capacity)
    {
        string capacityText = capacity + "/" + max_capacity;
        text.text = capacityText;
        textShadow.text = capacityText;
        text.color = Color.white;
        // The label reads like "3/10", in white over a dark brown shadow.
        textShadow.color = new Color32(78, 28, 1, 255);
    }

    private void FixedUpdate()
    {
        if (showTime <= 0f)
            return;

        // Calls MouseUp on the step that would take the timer to zero or below, after which
        // showTime is no longer positive and later steps return at once. For example, 2 seconds at
        // a 0.02 step gives 100 steps.
        if (showTime - Time.fixedDeltaTime <= 0f)
        {
            MouseUp();
        }
        showTime -= Time.fixedDeltaTime;
    }

    public override void MouseUp()
    {
        base.MouseUp();
        // Moves the marker to (999, 999, 999), far from its shown position, instead of
        // deactivating it.
        transform.position = Vector3.one * 999f;
    }
}
