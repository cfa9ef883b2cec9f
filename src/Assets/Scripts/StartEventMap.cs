/*
 * The first time the player enters this trigger while the game state is GAME or TRANSITION, all
 * ProCamera2D targets are replaced with targetObject. The started flag makes this happen only once
 * for this component; later entries do nothing.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;

public class StartEventMap : MonoBehaviour
{
    public Transform targetObject;
    private bool started = false;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("Player"))
        {
            if(GameManager.Instance.gameState == GameManager.GameState.GAME || GameManager.Instance.gameState == GameManager.GameState.TRANSITION)
            {
                if(!started)
                {
                    ProCamera2D.Instance.RemoveAllCameraTargets();
                    ProCamera2D.Instance.AddCameraTarget(targetObject);
                    started = true;
                }
            }
        }
    }
}
