/*
 * Base component for player abilities. Start caches the Player and PlayerParticleController on the
 * same object, plus Rewired player 0 for input. Subclasses use CanDoAction to allow an ability
 * only in the player states listed in CanInterrupt.
 */
using UnityEngine;
using Rewired;

public class PlayerAbility : MonoBehaviour
{
    [HideInInspector]
    public Player player;
    [HideInInspector]
    public Rewired.Player playerInput;
    [HideInInspector]
    public PlayerParticleController particleController;
    [HideInInspector]
    public Vector2 velocity;

    public Player.PlayerState[] CanInterrupt;

    /// <summary>
    /// Virtual so subclasses can extend it. An override must call base.Start, otherwise player
    /// stays null and CanDoAction throws.
    /// </summary>
    public virtual void Start()
    {
        player = GetComponent<Player>();
        particleController = GetComponent<PlayerParticleController>();
        playerInput = ReInput.players.GetPlayer(0);
        
    }

    //Checks if an ability is allowed to start. This is defined per State
    public bool CanDoAction()
    {
        // Linear scan over the states this ability may interrupt. An empty CanInterrupt array
        // makes CanDoAction always return false.
        for(int i = 0; i < CanInterrupt.Length; i++)
        {
            if(CanInterrupt[i] == player.playerState)
            {
                return true;
            }
        }

        return false;
    }

    public void PlayAudio(string soundEvent)
    {
        FMODUnity.RuntimeManager.PlayOneShot(soundEvent, transform.position);
    }

    public void StopAudio(string soundEvent)
    {
    }

}
