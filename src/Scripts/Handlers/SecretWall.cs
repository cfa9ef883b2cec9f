/*
 * Plays the attached AudioSource, if one exists, each time an object tagged Player enters or
 * leaves this object's 2D trigger, so the same sound marks both entering and leaving.
 */
using UnityEngine;
using FMODUnity;

public class SecretWall : MonoBehaviour
{

	[SerializeField] public float fadeToValue = 0.2f;

	AudioSource audioSource;

	Material[] materials;

	Ferr2DT_PathTerrain terrain;

	private void Start(){
		audioSource = GetComponent<AudioSource>();
		materials = GetComponent<MeshRenderer>().materials;
		terrain = GetComponentInChildren<Ferr2DT_PathTerrain>();
	}

	private void PlayAudio(){
		if(audioSource != null){
			audioSource.Play();
		}
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if (col.gameObject.CompareTag("Player")) {
			PlayAudio();
		}
		
	}

	void OnTriggerExit2D(Collider2D col)
	{
		if (col.gameObject.CompareTag("Player")) {
			PlayAudio();
		}
	}
}
