/*
 * Fills one requirement row of a quest: the first target's icon, progress against need, and either
 * a check mark or a search button.
 */
using GameDataModel;
using UnityEngine;

public class QuestRequire : MonoBehaviour
{
    public UI2DSprite Icon;
    public UILabel CountlLabel;
    public GameObject CheckMark;
    public GameObject SearckButton;

    private int targetSid;

    public void Initialize(QuestData.MissionData data, int qID)
    {
        // Only the first target id is shown and searched for.
        targetSid = data.target[0];
        var need = data.need;
        var have = QuestManager.instance.openQuests[qID].missionAndCount[data.ID];

        Icon.sprite2D = SpriteManager.instance.GetSprite(targetSid);

        if(have >= data.need)
        {
            MakeAvailable();
        }
        else
        {
            MakeUnavailable();
        }

        // Clamp with min have and max need limits only overshoot: have 7, need 5 shows 5/5; have 3
        // shows 3/5.
        var count = Mathf.Clamp(have, have, need);
        CountlLabel.text = count + "/" + need;
    }

    void MakeAvailable()
    {
        CheckMark.SetActive(true);
        SearckButton.SetActive(false);
        CountlLabel.color = Color.white;
    }

    void MakeUnavailable()
    {
        CheckMark.SetActive(false);
        SearckButton.SetActive(true);
        CountlLabel.color = Color.red;
    }

    public void SearchMaterial()
    {
        SoundManager.Instance.PlaySingle("Click");
        Helper.HelperSearch(targetSid);
    }
}
