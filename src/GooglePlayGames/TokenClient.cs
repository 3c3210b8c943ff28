/*
 * Internal contract for token requests: the Set and Add methods choose what to request,
 * FetchTokens runs the request and reports an int result, and GetEmail, GetAuthCode and GetIdToken
 * read what it produced.
 */
namespace GooglePlayGames {
  internal interface TokenClient {
    string GetEmail ();

    string GetAuthCode ();

    string GetIdToken ();

    void GetAnotherServerAuthCode (bool reAuthenticateIfNeeded, global::System.Action<string> callback);

    void Signout ();

    void SetRequestAuthCode (bool flag, bool forceRefresh);

    void SetRequestEmail (bool flag);

    void SetRequestIdToken (bool flag);

    void SetWebClientId (string webClientId);

    void SetAccountName (string accountName);

    void AddOauthScopes (string[] scopes);

    void SetHidePopups (bool flag);

    bool NeedsToRun ();

    void FetchTokens (global::System.Action<int> callback);
  }
}
