/*
 * When the player enters before the cinematic has finished, this sets a configured player state
 * and plays a ProCamera2D cinematic over the target transforms. The camera's start and finish
 * events are forwarded to this trigger's UnityEvents. cinematicTriggered is set only in
 * CinematicFinished, so entering again before the finish replays the cinematic.
 */
using UnityEngine;
using UnityEngine.Events;
using Com.LuisPedroFonseca.ProCamera2D;

public class CinematicTrigger : BaseTrigger
{
    public Transform[] cinematicTargets;
    public Player.PlayerState playerState;
    public bool cinematicTriggered;

    public UnityEvent cinematicStarted;
    public UnityEvent cinematicFinished;

    protected override void EnteredTrigger()
    {
        base.EnteredTrigger();
        if (!cinematicTriggered) 
        {
            Player.Instance.SetPlayerState(playerState);
            var cinematics = ProCamera2D.GetComponent<ProCamera2DCinematics>();
            cinematics.CinematicTargets.Clear();

            cinematics.OnCinematicStarted.AddListener(CinematicStarted);
            cinematics.OnCinematicFinished.AddListener(CinematicFinished);

            for (int i = 0; i < cinematicTargets.Length; i++)
            {
                // Every target shares the same ease-in, hold, zoom and ease settings.
                cinematics.AddCinematicTarget(cinematicTargets[i], 1f, -1, 1.5f, EaseType.EaseOut);
            }
            cinematics.Play();
        }
    }

    public void CinematicStarted()
    {
        // The listeners stay on the camera's cinematics component. This check stops the events
        // once this trigger's cinematic has finished.
        if (!cinematicTriggered)
            this.cinematicStarted.Invoke();
    }

    public void CinematicFinished()
    {
        if (!cinematicTriggered)
        {
            this.cinematicFinished.Invoke();
            // Set after invoking, so the finished event fires exactly once.
            cinematicTriggered = true;
        }
    }

    protected override void ExitedTrigger()
    {
        base.ExitedTrigger();
    }

}
