/*
 * Keeps the top panel's worker counter and stop button in step with a WorkersModel.
 */
using System.Linq;
using System.Text;

namespace Workers
{
    using System;
    
    public class WorkersView
    {
        WorkersModel _model;

        public WorkersView()
        {

        }
        
        /// <summary>
        /// Subscribes both handlers, then calls each once so the panel is correct before any event
        /// fires.
        /// </summary>
        public void Initialize(WorkersModel model)
        {
            _model = model;

            WorkersController.instance.SafeSubscribe(EventType.OnFedWorkersCountChange, (System.Action<int>)UpdateWorkersLabel);
            WorkersController.instance.SafeSubscribe(EventType.OnWorkersCollecting, (System.Action)OnWorkersCollecting);

            UpdateWorkersLabel(_model.FedWorkers.Count);
            OnWorkersCollecting();
        }

        /// <summary>
        /// Shows fed workers over the total, e.g. "3/5". The total comes from WorkersController,
        /// not from the model.
        /// </summary>
        public void UpdateWorkersLabel(int workersCount)
        {
            var sb = new StringBuilder();
            sb.Append(workersCount);
            sb.Append("/");
            sb.Append(WorkersController.instance.GetAllWorkers().Count);
            TopPanelBridge.UIPanel.SetWorkersCount(sb.ToString());
        }

        /// <summary>
        /// The stop button shows exactly when some personage is Collecting.
        /// </summary>
        public void OnWorkersCollecting()
        {
            var isAnyCollecting = _model.Personages.Any(personage => personage.Status.Equals(WorkerStatus.Collecting));
            TopPanelBridge.UIPanel.SetActiveStopButton(isAnyCollecting);
        }
    }
}
