/*
 * Gives one scene-wide instance that drives screen effects: camera transitions on the ProCamera2D
 * transitions component, shockwaves, a stomp post-process volume and a smoke effect. Start
 * snapshots the transition component's enter and exit settings so SetDefaultTransitions can write
 * them back after TransitionToWhite overrides them. The smoke methods store the requested state in
 * smokeEffectActive but enable the component only when the smoke option is on. That lets
 * SmokeSettingChanged reapply the request when the option changes.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Com.LuisPedroFonseca.ProCamera2D;

public class ScreenEffectController : MonoBehaviour {

	public static ScreenEffectController Instance;

	public Shockwave[] shockWaves;

	public PostProcessVolume stompPostProcessEffect;

	public UB.D2FogsPE smokeEffect;
	[SerializeField] private Color[] smokeColors;
	[SerializeField] private Color[] darkSmokeColors;
	/// <summary>
	/// Last requested smoke state, kept even while the option hides smoke.
	/// </summary>
	private bool smokeEffectActive;


	TransitionsFXShaders transitionFXEnter;
	float transitionDurationEnter;
	float transitionDelayEnter;
	TransitionsFXShaders transitionFXExit;
	float transitionDurationExit;
	float transitionDelayExit;
	Color transitionColor;

	/// <summary>
	/// The first instance to wake becomes Instance; any later one destroys its own GameObject.
	/// </summary>
	private void Awake() {
		if (Instance == null) {
			Instance = this;
		} else {
			GameObject.Destroy(gameObject);
		}
	}

	// Use this for initialization
	void Start () {
		transitionFXEnter = ProCamera2DTransitionsFX.Instance.TransitionShaderEnter;
		transitionDurationEnter = ProCamera2DTransitionsFX.Instance.DurationEnter;
		transitionDelayEnter = ProCamera2DTransitionsFX.Instance.DelayEnter;

		transitionFXExit = ProCamera2DTransitionsFX.Instance.TransitionShaderExit;
		transitionDurationExit = ProCamera2DTransitionsFX.Instance.DurationExit;
		transitionDelayExit = ProCamera2DTransitionsFX.Instance.DelayExit;
		transitionColor = ProCamera2DTransitionsFX.Instance.BackgroundColorExit;
	}

	public void SetDefaultTransitions() {
		ProCamera2DTransitionsFX.Instance.TransitionShaderEnter = transitionFXEnter;
		ProCamera2DTransitionsFX.Instance.DurationEnter = transitionDurationEnter;
		ProCamera2DTransitionsFX.Instance.DelayEnter = transitionDelayEnter;
		// Both enter and exit background colors are restored from the one exit color captured in
		// Start.
		ProCamera2DTransitionsFX.Instance.BackgroundColorEnter = transitionColor;

		ProCamera2DTransitionsFX.Instance.TransitionShaderExit = transitionFXExit;
		ProCamera2DTransitionsFX.Instance.DurationExit = transitionDurationExit;
		ProCamera2DTransitionsFX.Instance.DelayExit = transitionDelayExit;
		ProCamera2DTransitionsFX.Instance.BackgroundColorExit = transitionColor;

		ProCamera2DTransitionsFX.Instance.UpdateTransitionsShaders();
		ProCamera2DTransitionsFX.Instance.UpdateTransitionsColor();
	}

	/// <summary>
	/// Sets enter and exit to a white fade with the same duration and delay, and starts the exit at
	/// once; these settings stay until SetDefaultTransitions runs.
	/// </summary>
	public void TransitionToWhite(float duration, float delay) {
		ProCamera2DTransitionsFX.Instance.TransitionShaderExit = TransitionsFXShaders.Fade;
		ProCamera2DTransitionsFX.Instance.DurationExit = duration;
		ProCamera2DTransitionsFX.Instance.DelayExit = delay;
		ProCamera2DTransitionsFX.Instance.BackgroundColorExit = Color.white;

		ProCamera2DTransitionsFX.Instance.TransitionShaderEnter = TransitionsFXShaders.Fade;
		ProCamera2DTransitionsFX.Instance.DurationEnter = duration;
		ProCamera2DTransitionsFX.Instance.DelayEnter = delay;
		ProCamera2DTransitionsFX.Instance.BackgroundColorEnter = Color.white;

		ProCamera2DTransitionsFX.Instance.UpdateTransitionsShaders();
		ProCamera2DTransitionsFX.Instance.UpdateTransitionsColor();
		ProCamera2DTransitionsFX.Instance.TransitionExit();
	}

	/// <summary>
	/// Does nothing when the shockwave option is off; otherwise every Shockwave gets the same
	/// position and index.
	/// </summary>
	public void PlayShockwaves(Vector3 position, int index = 0) {
		if (GameOptions.Instance.GetShockwaveEffect()) {
			for (int i = 0; i < shockWaves.Length; i++) {
				shockWaves[i].Shock(position, index);
			}
		}
	}

	public void ActivateStompPostProcess() {
        stompPostProcessEffect.weight = 1f;
    }

    public void DeactivateStompPostProcess() {
        stompPostProcessEffect.weight = 0f;
    }

	/// <summary>
	/// Turning the option on restores the last request; turning it off disables smoke whatever was
	/// requested.
	/// </summary>
	public void SmokeSettingChanged() {
		if (GameOptions.Instance.GetShowSmokeEffect()) {
			smokeEffect.enabled = smokeEffectActive;
		} else {
			smokeEffect.enabled = false;
		}
	}

	public void SetSmokeEffect(bool isActive) {
		smokeEffectActive = isActive;
		if (GameOptions.Instance.GetShowSmokeEffect() && smokeEffect != null) {
			smokeEffect.enabled = isActive;
		}
	}

	/// <summary>
	/// colorIndex indexes smokeColors in STORY mode or darkSmokeColors in DARKWORLD; in other modes
	/// the color is left as it was.
	/// </summary>
	public void SetSmokeEffect(int colorIndex) {
		smokeEffectActive = true;
		if (smokeEffect != null) {
			if (GameOptions.Instance.GetShowSmokeEffect()) {
				smokeEffect.enabled = true;
			}
			if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY)) {
				smokeEffect.Color = smokeColors[colorIndex];
			} else if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD)) {
				smokeEffect.Color = darkSmokeColors[colorIndex];
			}
		}
	}

	/// <summary>
	/// The color is applied even while the option hides smoke, so it is already correct if the
	/// option is turned on.
	/// </summary>
	public void SetSmokeEffect(Color smokeColor) {
		smokeEffectActive = true;
		if (smokeEffect != null) {
			smokeEffect.Color = smokeColor;
			if (GameOptions.Instance.GetShowSmokeEffect()) {
				smokeEffect.enabled = true;
			}
		}
	}

}
