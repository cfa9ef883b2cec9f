/*
 * Switches the Beautify effect between three profiles and turns a separate dark-world post-process
 * volume on or off to match; other code reaches it through the static Instance set in Awake.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class PostProcessController : MonoBehaviour
{
    public static PostProcessController Instance;
    [SerializeField]
    private PostProcessVolume darkWorldPostProcessVolume = default;
    [SerializeField]
    private BeautifyEffect.BeautifyProfile gameProfile = default;
    [SerializeField]
    private BeautifyEffect.BeautifyProfile darkWorldProfile = default;
    [SerializeField]
    private BeautifyEffect.BeautifyProfile eventLevelProfile = default;
    private BeautifyEffect.Beautify beautify;

    void Awake()
    {
        // Each Awake overwrites Instance, so the last controller to wake wins.
        Instance = this;
        beautify = GetComponent<BeautifyEffect.Beautify>();
    }

    public void DisablePostProcess()
    {
        beautify.enabled = false;
    }

    public void SetGameBeautifyProfile()
    {
        beautify.enabled = true;
        beautify.profile = gameProfile;
        darkWorldPostProcessVolume.enabled = false;
    }

    public void SetDarkWorldBeautifyProfile()
    {
        // Only SetGameBeautifyProfile turns the effect back on, so after DisablePostProcess this
        // swaps the profile while the effect stays off.
        beautify.profile = darkWorldProfile;
        darkWorldPostProcessVolume.enabled = true;
    }

    public void SetEventLevelBeautifyProfile()
    {
        beautify.profile = eventLevelProfile;
        darkWorldPostProcessVolume.enabled = false;
    }
}
