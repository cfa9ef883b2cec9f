/*
 * A pedestal that grants a player skill. While the grounded player stands in its trigger and the
 * skill is not yet collected, Update shows a button prompt. On Interact, Collect enables the
 * skill, enters cinematic mode, closes the invisible wall, optionally triggers a save spawn and
 * plays the transition animation. A coroutine shows the text and starts the engine sounds 1.25
 * seconds later. Start and Show pick the idle animation and loop sound from whether PlayerSkills
 * already has the skill. The item is registered as an active object and shown or hidden by
 * comparing room IDs from its parent Checkpoint.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using Spine.Unity;
using UnityEngine;

public class SkillItem : MonoBehaviour, IActiveObject
{
    [SerializeField] PlayerSkills.Skill skill;
    [SerializeField] WalkTrigger walkTrigger;
    [SerializeField] Animator textAnimator;
    [SerializeField] Animator buttonAnimator;

    [SerializeField] Collider2D invisibleWall;

    [SerializeField] SaveSpawn saveSpawn;

    [Header("Audio")]
    [SerializeField] private StudioEventEmitter startSockEngineSoundEmitter;
    [SerializeField] private StudioEventEmitter sockEngineSoundEmitterLoop;

    /// <summary>
    /// Set in Start, Show and Collect. It blocks both the prompt and a second collection.
    /// </summary>
    private bool skillCollected = false;
    /// <summary>
    /// Set only while the player is on the ground inside the trigger. It is cleared when the player
    /// leaves the ground or the trigger, or once the skill is collected.
    /// </summary>
    private bool playerOnTrigger = false;

    string roomID;
    SkeletonAnimation skeletonAnimation;

    void Start()
    {
        roomID = GetComponentInParent<Checkpoint>().GetRoomID();
        GameManager.Instance.activeObjects.Add(this);
        skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
        // Without a SkeletonAnimation child, skillCollected stays false here even if the skill is
        // already owned, and the loop emitter is not toggled.
        if (skeletonAnimation != null)
        {
            if (PlayerSkills.Instance.IsSkillAcquired(skill))
            {
                skillCollected = true;
                skeletonAnimation.AnimationState.SetAnimation(0, "Skillitem_ON", true);
                sockEngineSoundEmitterLoop.gameObject.SetActive(true);
            }
            else
            {
                skeletonAnimation.AnimationState.SetAnimation(0, "Skillitem_OFF", false);
                sockEngineSoundEmitterLoop.gameObject.SetActive(false);
            }
        }
    }

    void Update()
    {
        if (playerOnTrigger)
        {
            if (!skillCollected)
            {
                if (buttonAnimator != null)
                {
                    buttonAnimator.SetBool("show", true);
                }

                if (Player.Instance.playerInput.GetButtonDown("Interact"))
                {
                    if (buttonAnimator != null)
                    {
                        // "press" is true on the frame of the press and is reset to false on later
                        // frames without one.
                        buttonAnimator.SetBool("press", true);
                    }

                    Collect();
                }
                else
                {
                    if (buttonAnimator != null)
                    {
                        buttonAnimator.SetBool("press", false);
                    }
                }
            }
            else
            {
                // After collection, Update hides the prompt while playerOnTrigger is still true.
                // The next OnTriggerStay2D then clears the flag.
                if (buttonAnimator != null)
                {
                    buttonAnimator.SetBool("show", false);
                }
            }

        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // Stay callbacks re-check this every physics step, so a jumping player loses the
            // prompt until landing.
            if (Player.Instance.controller.collisions.below && skillCollected == false)
            {
                playerOnTrigger = true;
            }
            else
            {
                if (playerOnTrigger)
                {
                    playerOnTrigger = false;
                    if (buttonAnimator != null)
                    {
                        buttonAnimator.SetBool("show", false);
                    }
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            if (playerOnTrigger)
            {
                playerOnTrigger = false;
                if (buttonAnimator != null)
                {
                    buttonAnimator.SetBool("show", false);
                }
            }

        }
    }

    private void Collect()
    {
        Player.Instance.StopWalk();
        Player.Instance.GetNewSkill((int)skill);
        // The text and engine sounds start 1.25 seconds after collection, while the transition
        // animation plays.
        StartCoroutine(WaitAndPlaySound(1.25f));

        if (walkTrigger != null)
        {
            walkTrigger.gameObject.SetActive(false);
        }

        PlayerSkills.Instance.EnableSkill(skill);
        GameManager.Instance.SwitchToCinematicMode();
        // Unlike most of the other references here, invisibleWall is not null-checked, so it must
        // be assigned.
        invisibleWall.enabled = true;
        skillCollected = true;

        if (saveSpawn != null)
        {
            saveSpawn.Trigger();
        }

        if (skeletonAnimation != null)
        {
            skeletonAnimation.AnimationState.SetAnimation(0, "Skillitem_Transition", false);
            // The transition plays once, then the ON animation loops.
            skeletonAnimation.AnimationState.AddAnimation(0, "Skillitem_ON", true, 0);
        }
    }

    IEnumerator WaitAndPlaySound(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (textAnimator != null)
        {
            textAnimator.SetTrigger("show");
        }
        startSockEngineSoundEmitter.Play();
        sockEngineSoundEmitterLoop.gameObject.SetActive(true);
    }

    public void Show(string roomID)
    {
        if (roomID == this.roomID)
        {
            gameObject.SetActive(true);

            if (skeletonAnimation != null)
            {
                if (PlayerSkills.Instance.IsSkillAcquired(skill))
                {
                    skillCollected = true;
                    skeletonAnimation.AnimationState.SetAnimation(0, "Skillitem_ON", true);
                    sockEngineSoundEmitterLoop.gameObject.SetActive(true);
                }
                else
                {
                    // Unlike Start, this branch also clears skillCollected, so the item becomes
                    // collectable again whenever PlayerSkills does not report the skill.
                    skillCollected = false;
                    skeletonAnimation.AnimationState.SetAnimation(0, "Skillitem_OFF", false);
                    sockEngineSoundEmitterLoop.gameObject.SetActive(false);
                }
            }
        }
    }

    public void Hide(string roomID)
    {
        if (roomID != this.roomID)
        {
            // Deactivating the GameObject stops Update and the trigger callbacks until Show
            // activates it again.
            gameObject.SetActive(false);
        }
    }

    public void RestartToStartPosition()
    {

    }
}
