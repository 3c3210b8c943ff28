namespace Com.Google.Android.Gms.Games.Stats {
  /// <java-name>
  /// com/google/android/gms/games/stats/Stats
  /// </java-name>
  public interface Stats {
    /// <java-name>
    /// loadPlayerStats
    /// </java-name>
    global::Com.Google.Android.Gms.Common.Api.PendingResult<global::Com.Google.Android.Gms.Games.Stats.Stats_LoadPlayerStatsResultObject> loadPlayerStats (global::Com.Google.Android.Gms.Common.Api.GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
  }
}
