/*
 * Each time the player enters this trigger, StopAudio is called on every listed LaserConstant.
 */
using System.Collections.Generic;
using UnityEngine;

public class StopLaserAudioTrigger : MonoBehaviour
{
    [SerializeField] private List<LaserConstant> lasers;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("Player"))
        {
            foreach(LaserConstant laser in lasers)
            {
                laser.StopAudio();
            }
        }
    }
}
