using UnityEngine;

/// <summary>
/// Обертка над базовым классом катсцен
/// </summary>
public class CutSceneController
{
    private int csId;
    private CutSceneNew currentCutScene;
    private GameObject manager;

    public CutSceneController(int csId)
    {
        this.csId = csId;

        // Constructing the controller starts the scene at once.
        StartCutScene();
    }

    /// <summary>
    /// Дополнительный объект да базойом скрипте катсцены
    /// Если его не запускать - базовый не работает
    /// </summary>
    private void StartCutScene()
    {
        manager = new GameObject();
        manager.name = "CutScene_" + csId;

        currentCutScene = manager.AddComponent<CutSceneNew>();
        currentCutScene.currentSceneId = csId;

        // Static event, so each controller adds its own handler.
        BaseCutScene.OnSceneEnd += CutSceneEnd;
    }

    /// <summary>
    /// Callback события конца сцены 
    /// </summary>
    private void CutSceneEnd()
    {
        // Unsubscribing first matters because EndScene raises OnSceneEnd again. Without it, this
        // handler would call itself in a loop.
        BaseCutScene.OnSceneEnd -= CutSceneEnd;
        currentCutScene.EndScene();
        manager = null;
        currentCutScene = null;

        // Child quests open only after the scene component has been torn down.
        QuestManager.instance.OpenChildQuests(csId);
    }
}
