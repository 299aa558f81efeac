/*
 * Resolves the GameObject a cutscene step acts on from its parameters. A positive SID with a
 * positive ID looks up that unit. A positive SID with ID 0 takes the unit currently chosen for
 * replacement. All other cases, including a negative ID, fall back to finding an active object by
 * Name. The instance property finds the scene's manager on first use and caches it.
 */
using TutorialScripts.NewCutScene;
using UnityEngine;

public class TutorialTargetManager : MonoBehaviour
{
    static TutorialTargetManager _instance;

    public static TutorialTargetManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TutorialTargetManager>();
            }
            return _instance;
        }
    }

    public static GameObject getTarget(BaseParameters parameters)
    {
        if (parameters.SID > 0 && parameters.ID > 0)
        {
            return TutorialTargetManager.getTargetByID(parameters);
        }
        else
        if (parameters.SID > 0 && parameters.ID == 0)
        {
            return RaycastThrow.Instance.activeUnitForReplace;
        }
        return TutorialTargetManager.getTargetByName(parameters);
    }

    static GameObject getTargetByID(BaseParameters parameters)
    {
        GameObject target = null;

        // Yields null when no unit matches.
        Unit unit = UnitsManager.instance.FindById(parameters.SID, parameters.ID);

        if (unit != null)
        {
            target = unit.gameObject;
        }

        return target;
    }

    static GameObject getTargetByName(BaseParameters parameters)
    {
        GameObject target = null;
        // GameObject.Find returns only active objects, so an inactive object with that name gives
        // null.
        target = GameObject.Find(parameters.Name);
        return target;
    }
}
