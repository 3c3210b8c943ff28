namespace Com.Google.Android.Gms.Common.Api {
  /// <java-name>
  /// com/google/android/gms/common/api/Result
  /// </java-name>
  public interface Result {
    /// <java-name>
    /// getStatus
    /// </java-name>
    global::Com.Google.Android.Gms.Common.Api.Status getStatus ();
  }
}
