using UnityEngine;

public class PlayerHealth : MonoBehaviour, IHittable {

    /// <summary>
    /// The setter clamps to 0..MaxHealth, so overkill yields 0 and healing never exceeds the
    /// maximum.
    /// </summary>
    public int Health { get => health; set => health = Mathf.Clamp(value, 0, MaxHealth); }

    public int MaxHealth = 1;

    private float restartTimer = 0; // Used to restart level
    private float invisibilityTimer = 0; // For invisibility frames during hits

    private int health;
    private Player player;

    private void Start() {
        player = GetComponent<Player>();
        Health = MaxHealth;
    }

    private void Update() {
        // Check for restart key
        if (GameManager.Instance.IsGameState(GameManager.GameState.GAME) && player.playerInput.GetButton("Suicide") && GameOptions.Instance.GetEnableRestartButton()) {
            // Restart requires holding for 0.5 s of unscaled time, so time scale does not change
            // the hold.
            if (restartTimer < 0.5f) {
                restartTimer += Time.unscaledDeltaTime;
            }
            else {
                GamePlatformHandler.Instance.TriggerAchievement("ACH_SUICIDE");
                Kill();
                // Holding on restarts the count. Kill ignores repeats once the player is killed.
                restartTimer = 0;
            }
        }
        else {
            restartTimer = 0;
        }

        // Check for invisibility frames duration
        if (invisibilityTimer > 0 && GameManager.Instance.IsGameState(GameManager.GameState.GAME)) {
            invisibilityTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Sets the player's health to max and resets the invisibility timer
    /// </summary>
    public void Respawn() {
        Health = MaxHealth;
        invisibilityTimer = 0;
    }

    private void Kill() {
        if (!player.IsKilled) {
            player.KillPlayer();
        }
    }



    /// <param name="damageTaken"> the amount of damage(health) the player should receive after hit </param>
    public void Hit(int damageTaken, Vector3 hitPosition, GameObject damager) {

        // After a non-lethal hit, further hits are ignored for 2 seconds. A lethal hit sets no
        // timer.
        if (invisibilityTimer <= 0) {
            Health -= damageTaken;
            if (Health <= 0) {
                Kill();
            }
            else {
                invisibilityTimer = 2;
            }
        }
    }
}
