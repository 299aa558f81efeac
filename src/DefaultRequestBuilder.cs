/*
 * Builds and starts one request. The factory picks the controller's actions, and the action turns
 * the names, item and unit into request fields. RequestManager then sends them along with the
 * callback.
 */
using Networking.Actions;
using Networking.Builders;
using Networking.Data;
using Networking.Factorys;
using Networking.Managers;

public class DefaultRequestBuilder : IRequestBuilder
{
    public void CreateRequest(string controllerName, string actionName, Unit unit, IItemRequestData item,
        RequestComplete callback)
    {
        var requestFactory = new UnitRequestFactoryController();
        // The factory maps only Floors; any other name yields null here.
        IFactoryAction ctr = requestFactory.CreateController(controllerName);
        IControllerData contrData = new DefaultControllerData
        {
            ActionName = actionName,
            ControllerName = controllerName
        };
        IAction action = ctr.GetAction(contrData);
        var request = action.Request(contrData, item, unit);
        RequestManager.Instance.StartRequest(request, contrData, callback);
    }
}
