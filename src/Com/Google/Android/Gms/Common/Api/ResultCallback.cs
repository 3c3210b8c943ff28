/*
 * Generic callback contract whose implementers receive a value of type R, which must implement
 * Result, through onResult.
 */
namespace Com.Google.Android.Gms.Common.Api {
  /// <java-name>
  /// com/google/android/gms/common/api/ResultCallback
  /// </java-name>
  public interface ResultCallback<R> where R : global::Com.Google.Android.Gms.Common.Api.Result {
    void onResult (R arg_Result_1);
  }
}
