/// <summary>
/// Compile-time string identifiers for Google Play Games: twenty achievements and five
/// leaderboards, named with an achievement_ or leaderboard_ prefix and listed in mixed order. Each
/// value is the constant's name in upper case with _ID appended, so achievement_open_world holds
/// ACHIEVEMENT_OPEN_WORLD_ID. Because the members are const, code in another assembly embeds the
/// string when it is built and keeps the old text until it is rebuilt after a change. The class is
/// static, so it only holds these names and cannot be instantiated.
/// </summary>
public static class GPGSIds
{
    public const string achievement_an_expert_gardener = "ACHIEVEMENT_AN_EXPERT_GARDENER_ID";
    public const string achievement_native_of_wild_west = "ACHIEVEMENT_NATIVE_OF_WILD_WEST_ID";
    public const string achievement_trading_partner = "ACHIEVEMENT_TRADING_PARTNER_ID";
    public const string achievement_owl_shelter = "ACHIEVEMENT_OWL_SHELTER_ID";
    public const string leaderboard_lucky_prospector = "LEADERBOARD_LUCKY_PROSPECTOR_ID";
    public const string achievement_everybodys_here = "ACHIEVEMENT_EVERYBODYS_HERE_ID";
    public const string achievement_experience_and_purposefulness = "ACHIEVEMENT_EXPERIENCE_AND_PURPOSEFULNESS_ID";
    public const string achievement_a_wise_collector = "ACHIEVEMENT_A_WISE_COLLECTOR_ID";
    public const string achievement_open_world = "ACHIEVEMENT_OPEN_WORLD_ID";
    public const string achievement_beauty_and_usability = "ACHIEVEMENT_BEAUTY_AND_USABILITY_ID";
    public const string achievement_frequent_guest = "ACHIEVEMENT_FREQUENT_GUEST_ID";
    public const string leaderboard_an_expert_at_cattle_breeding = "LEADERBOARD_AN_EXPERT_AT_CATTLE_BREEDING_ID";
    public const string achievement_prospectors_calendar = "ACHIEVEMENT_PROSPECTORS_CALENDAR_ID";
    public const string leaderboard_reliable_partner = "LEADERBOARD_RELIABLE_PARTNER_ID";
    public const string achievement_a_passionate_collector = "ACHIEVEMENT_A_PASSIONATE_COLLECTOR_ID";
    public const string achievement_master_chief = "ACHIEVEMENT_MASTER_CHIEF_ID";
    public const string achievement_hospitality = "ACHIEVEMENT_HOSPITALITY_ID";
    public const string achievement_calculated_economist = "ACHIEVEMENT_CALCULATED_ECONOMIST_ID";
    public const string achievement_rewarded_work = "ACHIEVEMENT_REWARDED_WORK_ID";
    public const string achievement_a_big_cleanup = "ACHIEVEMENT_A_BIG_CLEANUP_ID";
    public const string achievement_prospectors_tool = "ACHIEVEMENT_PROSPECTORS_TOOL_ID";
    public const string achievement_prosperous_farm = "ACHIEVEMENT_PROSPEROUS_FARM_ID";
    public const string leaderboard_experienced_golddigger = "LEADERBOARD_EXPERIENCED_GOLDDIGGER_ID";
    public const string achievement_almost_the_native_city = "ACHIEVEMENT_ALMOST_THE_NATIVE_CITY_ID";
    public const string leaderboard_the_best_farmer = "LEADERBOARD_THE_BEST_FARMER_ID";
}
