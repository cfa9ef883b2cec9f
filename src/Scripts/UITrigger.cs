/*
 * Each frame forwards the DynamicTriggerZone's value to UIHandler.UpdateUI under UIIndex while the
 * zone is active, and 0 while it is not.
 */
using UnityEngine;

[RequireComponent(typeof(DynamicTriggerZone))]
public class UITrigger : MonoBehaviour
{
    public int UIIndex;
    private DynamicTriggerZone triggerZone;

    void Start()
    {
        triggerZone = GetComponent<DynamicTriggerZone>();
    }

    void Update()
    {
        if (triggerZone.IsActive())
        {
            UIHandler.Instance.UpdateUI(UIIndex, triggerZone.Value);
        }
        else
        {
            UIHandler.Instance.UpdateUI(UIIndex, 0f);
        }
    }
}
