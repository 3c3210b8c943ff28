using UnityEngine;

/// <summary>
/// Lives across scene loads on the object tagged "Loader". Carries the chosen rock and climber from
/// the menu into the level, and keeps whether no-ads was bought.
/// </summary>
public class Loader : MonoBehaviour
{
    public int rockID;
    public int peopleID;

    public bool CheckNoAds()
    {
        return PlayerPrefs.GetInt("NoAds") == 1;
    }

    /// <summary>
    /// Called only for a bought (or restored) no-ads product. The state is saved, so it holds in
    /// later runs.
    /// </summary>
    public void SetNoAds()
    {
        PlayerPrefs.SetInt("NoAds", 1);
        PlayerPrefs.Save();
    }
}
