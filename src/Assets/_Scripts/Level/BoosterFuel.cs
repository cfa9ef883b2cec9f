/*
 * A one-shot fuel pickup: the first collider carrying a BoostController that enters its trigger
 * receives fuelAmount, plays particles and an optional sound, and the graphics are hidden. It
 * registers with GameManager's activeObjects so room changes call Show and Hide, and Show for its
 * own room makes it collectable again.
 */
using UnityEngine;

public class BoosterFuel : MonoBehaviour, IActiveObject
{

    [SerializeField]
    private float fuelAmount = 10f;

    [SerializeField]
    private GameObject fuelGraphics;

    [SerializeField]
    private ParticleSystem collectParticles;

    [SerializeField]
    private FMODUnity.StudioEventEmitter collectSoundEmitter;

    /// <summary>
    /// Blocks repeat collection until Show for this object's room clears it.
    /// </summary>
    bool triggered = false;

    string levelIndex;

    void Start()
    {
        // The room ID comes from the nearest parent Checkpoint and is compared against the ID
        // passed to Show and Hide.
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();
        GameManager.Instance.activeObjects.Add(this);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        BoostController boostController = collision.gameObject.GetComponent<BoostController>();

        if (boostController != null)
        {
            if (!triggered)
            {
                boostController.AddFuel(fuelAmount);
                triggered = true;
                PlayEffects();
                fuelGraphics.SetActive(false);
            }
        }
    }

    private void PlayEffects()
    {
        if (collectSoundEmitter != null)
            collectSoundEmitter.Play();

        collectParticles.Play();
    }

    #region Gameplay interface

    public void Show(string roomID)
    {
        if (levelIndex == roomID)
        {
            fuelGraphics.SetActive(true);
            triggered = false;
        }
    }

    public void Hide(string roomID)
    {
        if (levelIndex != roomID)
            fuelGraphics.SetActive(false);
    }

    public void RestartToStartPosition()
    { }

    #endregion Gameplay interface
}
