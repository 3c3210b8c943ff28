/*
 * Internal platform contract: builds a platform configuration from client settings, creates a
 * TokenClient (optionally reset), fetches player stats through a native API client pointer with a
 * status-coded callback, and places popups by gravity.
 */
namespace GooglePlayGames {
  internal interface IClientImpl {
    global::GooglePlayGames.Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration (global::GooglePlayGames.BasicApi.PlayGamesClientConfiguration clientConfig);
    global::GooglePlayGames.TokenClient CreateTokenClient (bool reset);
    void GetPlayerStats (global::System.IntPtr apiClientPtr, global::System.Action<global::GooglePlayGames.BasicApi.CommonStatusCodes, global::GooglePlayGames.BasicApi.PlayerStats> callback);
    void SetGravityForPopups (global::System.IntPtr apiClient, global::GooglePlayGames.BasicApi.Gravity gravity);
  }
}
