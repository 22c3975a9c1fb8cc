/*
 * Fail dialog that sets its title from GameHud.failReasonIndex when shown, and keeps its ad button
 * visible only while a video ad is available.
 */
using UnityEngine;
using UnityEngine.UI;

public class HitContinuePanel : MonoBehaviour {

    public Text titleLabel;
    public GameObject adsButton;

    /// <summary>
    /// Indexed by failReasonIndex, where 1 is the time-out set by GameHud.
    /// </summary>
    private readonly string[] titleStrings = new string[] { "CRASHED", "Time over", "Busted", "Cargo Dropped" };
    void OnEnable()
    {
        titleLabel.text = titleStrings[CustomUnitySingleton<GameHud>.Instance.failReasonIndex];
    }
    void Update()
    {
        if (adsButton.activeSelf != CustomUnitySingletonPersistent<GlobalAdManager>.Instance.hasVideoAds)
        {
            adsButton.SetActive(CustomUnitySingletonPersistent<GlobalAdManager>.Instance.hasVideoAds);
        }
    }
}
