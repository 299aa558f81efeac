/*
 * Computes how much time is left until a unit's current production finishes, in the units UnixTime
 * returns. GetLeftTimeForCurrentRecipe picks a calculation by the unit's crafted type. A single
 * item ends at the stored crafted time. A recipe list walks the durations of each formula in the
 * unit's list, taken from the crafting data. Mining uses the time and count entries of the storage
 * level in the game data.
 */
using System;
using System.Linq;

public static class UnitExtensions
{
    private delegate int GetLeftTimeForCurrentRecipeDelegate(Unit unit);

    /// <summary>
    /// Read once when the type is initialized, so GameData.instance must be loaded before any
    /// method here is first used.
    /// </summary>
    private static readonly LitJson.JsonData Data = GameData.instance.jsonData;

    public static int GetLeftTimeForCurrentRecipe(this Unit unit)
    {
        var algorithm = ChooseLeftTimeAlghoritm(unit);
        return algorithm(unit);
    }

    /// <summary>
    /// Here crafted is the finish time, and the result turns negative once it has passed, e.g.
    /// crafted 1000 at now 1030 gives -30.
    /// </summary>
    private static int SingleGetLeftTimeForCurrentRecipe(Unit unit)
    {
        var crafted = unit.crafted;
        var now = UnixTime.instance.GetNowTime();
        return crafted - now;
    }

    /// <summary>
    /// Here crafted is the start time; the elapsed time since then is walked through the recipe
    /// durations in list order.
    /// </summary>
    private static int RecipeGetLeftTimeForCurrentRecipe(Unit unit)
    {
        var crafted = unit.crafted;
        var now = UnixTime.instance.GetNowTime();
        var diff = now - crafted;
        var durList = GetCraftedListDurations(unit);

        var timeLeft = GetTimeLeft(durList, diff);
        getLeftTimeForCurrentRecipe = true;
        return timeLeft;
    }

    private static bool first = false;

    /// <summary>
    /// Subtracts each duration from the elapsed time; the first one that cannot be covered is the
    /// running recipe, and its remainder is returned. E.g. durations 60, 120, 30 with 100 elapsed:
    /// 100-60=40 stays non-negative, 40-120 goes negative, so 120-40=80 is left. With 300 elapsed
    /// every duration is covered and the result is 0, as it is for an empty list.
    /// </summary>
    private static int GetTimeLeft(System.Collections.Generic.IEnumerable<int> durList, int startDiff)
    {
        var currentDiff = startDiff;
        foreach (var dur in durList)
        {
            var diffCache = currentDiff;
            currentDiff -= dur;

            const int receptIsFinishedId = 0;
            if (currentDiff >= receptIsFinishedId)
            {
                continue;
            }

            first = true;

            return dur - diffCache;
        }

        first = true;

        return 0;
    }

    /// <summary>
    /// A formula missing from the crafting data, or one without a time entry, counts as 0 and adds
    /// nothing to the chain; a time that is not an integer makes int.Parse throw.
    /// </summary>
    private static int GetTimeFromFormulaSid(LitJson.JsonData craftingData, string formulaId)
    {
        if(craftingData.Keys.Contains(formulaId) == false)
        {
            return 0;
        }

        var data = craftingData[formulaId];
        if(data.Keys.Contains("time") == false)
        {
            return 0;
        }

        var timeData = data["time"].ToString();
        return int.Parse(timeData);
    }

    private static System.Collections.Generic.List<int> GetCraftedListDurations(Unit unit)
    {
        var craftingData = Data["crafting"];
        var durList = unit.formulaId
            .Select(formulaSid => GetTimeFromFormulaSid(craftingData, formulaSid))
            .ToList();
        return durList;
    }

    /// <summary>
    /// Here crafted is the start time; the key uses unitLevel minus 1, so level 1 reads entry 0.
    /// </summary>
    private static int GetTimeForProductOneItem(Unit unit)
    {
        var sid = unit.sid;
        var bLevel = unit.unitLevel - 1;
        var capasity = unit.capacity;
        var start = unit.crafted;
        var timeCapKeyString = "storage" + "/" + sid + "/" + "devel" + "/" + "req" + "/" +
                               bLevel + "/" + "tm";
        var timeCapKeyData = IAPSystem.UnitTest.App.GetTokenData(Data, timeCapKeyString);
        var timeCapKeyStringDate = timeCapKeyData.ToString();
        var timeCap = int.Parse(timeCapKeyStringDate);
        var unitCapKeyString = "storage" + "/" + sid + "/" + "devel" + "/" + "req" + "/" +
                               bLevel + "/" + "cm";
        var unitCapKeyData = IAPSystem.UnitTest.App.GetTokenData(Data, unitCapKeyString);
        var unitCapKeyStringDate = unitCapKeyData.ToString();
        var unitCap = int.Parse(unitCapKeyStringDate);
        // Integer division runs before the multiplication, e.g. tm 600, cm 4, capacity 3:
        // 600/4=150, times 3 gives 450 after start; tm 10 with cm 4 truncates to 2 per item, and a
        // cm of 0 throws DivideByZeroException.
        var temp = start + timeCap / unitCap * capasity;
        var now = UnixTime.instance.GetNowTime();
        return temp - now;
    }

    /// <summary>
    /// Maps the unit's crafted type to one calculation; an enum value outside the listed cases
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    private static GetLeftTimeForCurrentRecipeDelegate ChooseLeftTimeAlghoritm(Unit unit)
    {
        GetLeftTimeForCurrentRecipeDelegate algorithm = null;
        switch (unit.GetCraftedType())
        {
            case Unit.UnitCratedType.Recipe:
                algorithm = RecipeGetLeftTimeForCurrentRecipe;
                break;
            case Unit.UnitCratedType.Single:
                algorithm = SingleGetLeftTimeForCurrentRecipe;
                break;
            case Unit.UnitCratedType.Mining:
                algorithm = GetTimeForProductOneItem;
                break;
            case Unit.UnitCratedType.None:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return algorithm;
    }

    private static bool getLeftTimeForCurrentRecipe = false;
}
