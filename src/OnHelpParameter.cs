/*
 * Carries the inputs of a help request: a quest id, raw JSON, a target unit, a collect flag and a
 * nested action-and-window descriptor; ToString prints each field except the descriptor on its own
 * line.
 */
using System.Text;
using LitJson;


public class OnHelpParameter
    {
        public OnHelpParameterNew HelpParam { get; set; }

        public string QuestID { get; set; }
        public JsonData jsonData { get; set; }
        public Unit Unit { get; set; }

        public bool Collect { get; set; }

        public override string ToString()
        {
            var resultStr = new StringBuilder();
            resultStr.Append("\nQuestID:" + QuestID);
            resultStr.Append("\njsonData:" + jsonData);
            resultStr.Append("\nUnit:" + Unit);
            resultStr.Append("\nCollect:" + Collect);
            return resultStr.ToString();
        }
    }
