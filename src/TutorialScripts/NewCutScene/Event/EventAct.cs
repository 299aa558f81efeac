/*
 * Defines a cutscene act that waits for a quest to finish and then fires the
 * soft-tutorial-complete callback. Also defines its parameter type, which adds no fields.
 */
using System;
namespace TutorialScripts.NewCutScene.Event
{
    public class EventAct : BaseAct
    {
        public override void OnDestroyEvent()
        {
        }

        public override void Execute(BaseParameters parameters)
        {
            base.Execute(parameters);
        }

        public override void onQuestCompletemplete(object sender, QuestEventArgs e)
        {
            // Only the quest whose ID matches QID unsubscribes and fires the callback. The base
            // handler runs for every quest.
            if (e.QuestID == parameters.QID)
            {
                QuestManager.OnQuestComplete -= onQuestCompletemplete;
                if (UserController.onSoftTutorialComplete != null)
                {
                    UserController.onSoftTutorialComplete();
                }
            }
            base.onQuestCompletemplete(sender, e);
        }
    }
    [Serializable]
    public class EventParameters : BaseParameters
    {
    }
}
