/*
 * When debug buttons are enabled in GameOptions, each numeric keypad key sends the player to one
 * of the serialized SaveSpawn entries: Keypad1 to Keypad9 pick indices 0 to 8, and Keypad0 picks
 * index 9. Update checks the keys in an else-if chain, so only the first pressed key in that order
 * is handled in a frame. Spawn triggers the chosen entry and then kills the player.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnPointLoader : MonoBehaviour
{
    /// <summary>
    /// Indexed by keypad key, so only the first ten entries can be reached; a null or missing slot
    /// makes its key do nothing instead of throwing.
    /// </summary>
    [SerializeField] private List<SaveSpawn> saveSpawns;
    
    // Update is called once per frame
    void Update()
    {
        // Skips every keypad check unless the debug option is on.
        if(GameOptions.Instance.useDebugButtons)
        {
            if(Input.GetKeyDown(KeyCode.Keypad1))
            {
                // The Count check keeps short lists from throwing; for example, with 3 entries
                // Keypad4 (index 3) does nothing.
                if(saveSpawns.Count > 0 && saveSpawns[0] != null)
                {
                    Spawn(0);
                }
            }
            else if(Input.GetKeyDown(KeyCode.Keypad2))
            {
                if(saveSpawns.Count > 1 && saveSpawns[1] != null)
                {
                    Spawn(1);
                }
            }
            else if(Input.GetKeyDown(KeyCode.Keypad3))
            {
                if(saveSpawns.Count > 2 && saveSpawns[2] != null)
                {
                    Spawn(2);
                }
            }
            else if(Input.GetKeyDown(KeyCode.Keypad4))
            {
                if(saveSpawns.Count > 3 && saveSpawns[3] != null)
                {
                    Spawn(3);
                }
            }
            else if(Input.GetKeyDown(KeyCode.Keypad5))
            {
                if(saveSpawns.Count > 4 && saveSpawns[4] != null)
                {
                    Spawn(4);
                }
            }
            else if(Input.GetKeyDown(KeyCode.Keypad6))
            {
                if(saveSpawns.Count > 5 && saveSpawns[5] != null)
                {
                    Spawn(5);
                }
            }
            else if(Input.GetKeyDown(KeyCode.Keypad7))
            {
                if(saveSpawns.Count > 6 && saveSpawns[6] != null)
                {
                    Spawn(6);
                }
            }
            else if(Input.GetKeyDown(KeyCode.Keypad8))
            {
                if(saveSpawns.Count > 7 && saveSpawns[7] != null)
                {
                    Spawn(7);
                }
            }
            else if(Input.GetKeyDown(KeyCode.Keypad9))
            {
                if(saveSpawns.Count > 8 && saveSpawns[8] != null)
                {
                    Spawn(8);
                }
            }
            else if(Input.GetKeyDown(KeyCode.Keypad0))
            {
                // Keypad0 maps to the tenth slot, index 9, not index 0.
                if(saveSpawns.Count > 9 && saveSpawns[9] != null)
                {
                    Spawn(9);
                }
            }
        }
    }

    /// <summary>
    /// Callers must check the index and null first. Trigger runs before KillPlayer, so whatever
    /// Trigger sets is already in place when the player is killed.
    /// </summary>
    void Spawn(int spawnPoint)
    {
        saveSpawns[spawnPoint].Trigger();
        Player.Instance.KillPlayer();
    }


}
