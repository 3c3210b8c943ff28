/// <summary>
/// Compile-time string constants, five for achievements and eight for leaderboards, which callers
/// pass as identifiers instead of repeating the strings. Because they are const, each value is
/// copied into the calling code when that code is compiled, so a change here takes effect only
/// after the code that uses it is rebuilt.
/// </summary>
public static class GPGSIds{
    public const string achievement_champion = "YOUR_ACHIEVEMENT_CHAMPION_ID";
    public const string leaderboard_rock_1 = "YOUR_LEADERBOARD_ROCK_1_ID";
    public const string leaderboard_rock_2 = "YOUR_LEADERBOARD_ROCK_2_ID";
    public const string leaderboard_rock_3 = "YOUR_LEADERBOARD_ROCK_3_ID";
    public const string leaderboard_rock_4 = "YOUR_LEADERBOARD_ROCK_4_ID";
    public const string leaderboard_rock_5 = "YOUR_LEADERBOARD_ROCK_5_ID";
    public const string leaderboard_rock_6 = "YOUR_LEADERBOARD_ROCK_6_ID";
    public const string leaderboard_rock_7 = "YOUR_LEADERBOARD_ROCK_7_ID";
    public const string achievement_disabled = "YOUR_ACHIEVEMENT_DISABLED_ID";
    public const string achievement_collector = "YOUR_ACHIEVEMENT_COLLECTOR_ID";
    public const string leaderboard_all_rocks = "YOUR_LEADERBOARD_ALL_ROCKS_ID";
    public const string achievement_climber = "YOUR_ACHIEVEMENT_CLIMBER_ID";
    public const string achievement_bonebreaker = "YOUR_ACHIEVEMENT_BONEBREAKER_ID";
}
