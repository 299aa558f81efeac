/*
 * Maps a controller and action pair to a help parameter that says which action to run and which
 * window to open. The pair is joined as "controller:action" and matched exactly against known
 * keys. Every known key sets both ActionType and WindowOpenType, and in each case at least one of
 * them is Null. So a key either names an action or names a window, never both. Unknown keys return
 * null instead of a parameter, so callers must check for null before reading either field.
 */
using SearchUnit;
using UnityEngine;

public class HelperFactory
{
    public static OnHelpParameterNew GetHelpParameter(string controller, string action)
    {
        OnHelpParameterNew helpParameter = new OnHelpParameterNew();
        // For example, "field" and "harvest" give "field:harvest". Matching is ordinal and
        // case-sensitive, so "Field:harvest" falls to the default case. A null controller or
        // action concatenates as empty text, which matches no case.
        string combinedString = controller + ":" + action;
        switch (combinedString)
        {
            // Action-only keys for fields: harvesting maps to Collect, planting to Craft and
            // boosting to Boost. The window stays Null.
            case "field:harvest":
                helpParameter.ActionType = ActionEnum.Collect;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            case "field:plant":
                helpParameter.ActionType = ActionEnum.Craft;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            case "field:boost":
                helpParameter.ActionType = ActionEnum.Boost;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            // Default is used for actions that are neither Collect, Craft, Boost nor Upgrade, and
            // here still opens no window.
            case "box:storage":
                helpParameter.ActionType = ActionEnum.Default;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            // Window-only keys: the action is Null and the window type alone carries the result.
            // Here that is Toucans.
            case "gift:light":
                helpParameter.ActionType = ActionEnum.Null;
                helpParameter.WindowOpenType = WindowsHelperEnum.Toucans;
                break;
            // Every "buy" key in this switch maps to ShopWindow with a Null action. That covers
            // decor, building, wigwam, tribute, animal, tree and floors.
            case "decor:buy":
                helpParameter.ActionType = ActionEnum.Null;
                helpParameter.WindowOpenType = WindowsHelperEnum.ShopWindow;
                break;
            case "decor:move":
                helpParameter.ActionType = ActionEnum.Default;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            // "user:visit" and "user:state" lead to the same LumiosHelp window.
            case "user:visit":
                helpParameter.ActionType = ActionEnum.Null;
                helpParameter.WindowOpenType = WindowsHelperEnum.LumiosHelp;
                break;
            case "user:guestkick":
                helpParameter.ActionType = ActionEnum.Null;
                helpParameter.WindowOpenType = WindowsHelperEnum.GuestKickHelp;
                break;
            case "user:state":
                helpParameter.ActionType = ActionEnum.Null;
                helpParameter.WindowOpenType = WindowsHelperEnum.LumiosHelp;
                break;
            case "user:load":
                helpParameter.ActionType = ActionEnum.Null;
                helpParameter.WindowOpenType = WindowsHelperEnum.BackPack;
                break;
            // Building keys show the split: boost, upgrade, crafting and stock or storage each map
            // to an action. Only "building:buy" maps to a window.
            case "building:boost":
                helpParameter.ActionType = ActionEnum.Boost;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            case "building:upgrade":
                helpParameter.ActionType = ActionEnum.Upgrade;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            case "building:crafting":
                helpParameter.ActionType = ActionEnum.Craft;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            case "building:stock":
                helpParameter.ActionType = ActionEnum.Collect;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            case "building:storage":
                helpParameter.ActionType = ActionEnum.Collect;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            case "building:buy":
                helpParameter.ActionType = ActionEnum.Null;
                helpParameter.WindowOpenType = WindowsHelperEnum.ShopWindow;
                break;
            // "building:finished" shares Upgrade with "building:upgrade".
            case "building:finished":
                helpParameter.ActionType = ActionEnum.Upgrade;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            case "wigwam:buy":
                helpParameter.ActionType = ActionEnum.Null;
                helpParameter.WindowOpenType = WindowsHelperEnum.ShopWindow;
                break;
            case "wigwam:hire":
                helpParameter.ActionType = ActionEnum.Default;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            // Unlike an unknown key, this returns a non-null parameter with both fields Null.
            // Callers can tell a known key with no help apart from an unrecognised one. The two
            // resource keys below behave the same way.
            case "techno:auto":
                helpParameter.ActionType = ActionEnum.Null;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            case "resource:kick":
                helpParameter.ActionType = ActionEnum.Null;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            case "resource:remove":
                helpParameter.ActionType = ActionEnum.Null;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            // All storage and stock keys map to Collect with no window. That covers mining,
            // tribute, animal, tree, golden and bfloors.
            case "mining:storage":
                helpParameter.ActionType = ActionEnum.Collect;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            // Stock keys open windows instead: selling opens Stock and exchanging opens
            // Collection.
            case "stock:sell":
                helpParameter.ActionType = ActionEnum.Null;
                helpParameter.WindowOpenType = WindowsHelperEnum.Stock;
                break;
            case "stock:exchange":
                helpParameter.ActionType = ActionEnum.Null;
                helpParameter.WindowOpenType = WindowsHelperEnum.Collection;
                break;
            case "tribute:buy":
                helpParameter.ActionType = ActionEnum.Null;
                helpParameter.WindowOpenType = WindowsHelperEnum.ShopWindow;
                break;
            case "tribute:upgrade":
                helpParameter.ActionType = ActionEnum.Upgrade;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            case "tribute:storage":
                helpParameter.ActionType = ActionEnum.Collect;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            case "animal:storage":
                helpParameter.ActionType = ActionEnum.Collect;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            // Feeding and watering share Craft with planting and crafting.
            case "animal:feed":
                helpParameter.ActionType = ActionEnum.Craft;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            case "animal:buy":
                helpParameter.ActionType = ActionEnum.Null;
                helpParameter.WindowOpenType = WindowsHelperEnum.ShopWindow;
                break;
            case "tree:buy":
                helpParameter.ActionType = ActionEnum.Null;
                helpParameter.WindowOpenType = WindowsHelperEnum.ShopWindow;
                break;
            case "tree:water":
                helpParameter.ActionType = ActionEnum.Craft;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            case "tree:storage":
                helpParameter.ActionType = ActionEnum.Collect;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            case "floors:buy":
                helpParameter.ActionType = ActionEnum.Null;
                helpParameter.WindowOpenType = WindowsHelperEnum.ShopWindow;
                break;
            case "floors:kick":
                helpParameter.ActionType = ActionEnum.Default;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            // Barter exchange opens Tradeshop.
            case "barter:exchange":
                helpParameter.ActionType = ActionEnum.Null;
                helpParameter.WindowOpenType = WindowsHelperEnum.Tradeshop;
                break;
            case "firework:boom":
                helpParameter.ActionType = ActionEnum.Default;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            case "zoner:upgrade":
                helpParameter.ActionType = ActionEnum.Default;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            // The world zone key opens the Map window.
            case "world:zone":
                helpParameter.ActionType = ActionEnum.Null;
                helpParameter.WindowOpenType = WindowsHelperEnum.Map;
                break;
            case "port:upgrade":
                helpParameter.ActionType = ActionEnum.Upgrade;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            case "golden:stock":
                helpParameter.ActionType = ActionEnum.Collect;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            case "golden:storage":
                helpParameter.ActionType = ActionEnum.Collect;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            case "bfloors:storage":
                helpParameter.ActionType = ActionEnum.Collect;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
            case "bfloors:upgrade":
                helpParameter.ActionType = ActionEnum.Upgrade;
                helpParameter.WindowOpenType = WindowsHelperEnum.Null;
                break;
			// Any key not listed yields null rather than a parameter with Null fields.
			default:
				helpParameter = null;
				break;
        }
        return helpParameter;
    }
}
