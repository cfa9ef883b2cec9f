/*
 * Turns the MovingObject's stop state into one-shot UnityEvents. While the platform moves,
 * enemyStopped fires once when the enemy halts and enemyContinueMovement once when it resumes.
 * enemyIsMoving starts false, so an enemy already moving reports a resume first.
 */
using UnityEngine;
using UnityEngine.Events;

public class MovingEnemyUnityEvent : MonoBehaviour
{
    public UnityEvent enemyStopped;
    public UnityEvent enemyContinueMovement;

    private MovingObject movingEnemy;
    private bool enemyIsMoving;

    // Start is called before the first frame update
    void Start()
    {
        movingEnemy = GetComponent<MovingObject>();
    }

    // Update is called once per frame
    void Update()
    {
        if (movingEnemy.IsPlatformMoving())
        {
            if(movingEnemy.IsEnemyStopped() && enemyIsMoving)
            {
                enemyStopped.Invoke();
                enemyIsMoving = false;
            }
            else if (!movingEnemy.IsEnemyStopped() && !enemyIsMoving)
            {
                enemyContinueMovement.Invoke();
                enemyIsMoving = true;
            }
        }
    }
}
