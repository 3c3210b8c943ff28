namespace Com.Google.Android.Gms.Games.Stats {
  /// <java-name>
  /// com/google/android/gms/games/stats/Stats$LoadPlayerStatsResult
  /// </java-name>
  public interface Stats_LoadPlayerStatsResult : global::Com.Google.Android.Gms.Common.Api.Result {
    /// <java-name>
    /// getPlayerStats
    /// </java-name>
    global::Com.Google.Android.Gms.Games.Stats.PlayerStats getPlayerStats ();
  }
}
