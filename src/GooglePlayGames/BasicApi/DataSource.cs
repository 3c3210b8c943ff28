/*
 * Read modes with fixed values: 0 allows cached data or network, 1 network only.
 */
namespace GooglePlayGames.BasicApi {
  public enum DataSource {
    ReadCacheOrNetwork = 0,
    ReadNetworkOnly = 1
  }
}
