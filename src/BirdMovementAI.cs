/*
 * Drives BirdMovement by choosing random movement types from BehaviourMotion and holding each for
 * a random time or until the spiral ends. When the bird reaches its end point, the bird's parent
 * object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public struct MinMaxValue
{
    public float min;
    public float max;

    public MinMaxValue(float minValue, float maxValue)
    {
        min = minValue;
        max = maxValue;
    }
    public float GetRandom()
    {
        // UnityEngine.Random's float Range includes both ends.
        return Random.Range(min, max);
    }
}

[RequireComponent(typeof(BirdMovement))]
public class BirdMovementAI : BaseAnimalAI
{

    public bool activateMovementAI;

    public MinMaxValue spiralDelay;
    public MinMaxValue linearTimeOfMovement;
    public MinMaxValue sinusoidTimeOfMovement;

    BirdMovement _birdMovement;
    Animator animator;

    List<float> _randomMovementTypes = new List<float>();
    public List<float> BehaviourMotion
    {
        get
        {
            return _randomMovementTypes;
        }

        set
        {
            _randomMovementTypes = value;
        }
    }

    void OnDisable()
    {
        // Unsubscribes what Start subscribed.
        _birdMovement.OnMovementFinished -= MovementFinished;
        
    }

    // Use this for initialization
    void Start()
    {
        _birdMovement = GetComponent<BirdMovement>();
        animator = GetComponent<Animator>();
        _birdMovement.OnMovementFinished += MovementFinished;
        if (activateMovementAI)
        {
            StartCoroutine(Move());
        }
    }
    [ContextMenu("ActivateMovementAI")]
    public void ActivateMovementAI(bool status)
    {
        // Setting false ends the running loop at its next check; each call with true starts
        // another loop.
        activateMovementAI = status;
        if (activateMovementAI)
        {
            StartCoroutine(Move());
        }
    }

    IEnumerator Move()
    {
        while (activateMovementAI)
        {
            var type = GetRandomBirdMovementType();
            _birdMovement.movementType = type;
            switch (type)
            {
                case BirdMovementType.Linear:
                    animator.SetTrigger("Fly");
                    yield return new WaitForSeconds(linearTimeOfMovement.GetRandom());
                    break;
                case BirdMovementType.Sinusoidal:
                    animator.SetTrigger("Fly");
                    yield return new WaitForSeconds(sinusoidTimeOfMovement.GetRandom());
                    break;
                case BirdMovementType.Spiral:
                    animator.SetTrigger(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle") ? "Fly" : "Glide");
                    // Set here so WaitWhile does not pass before BirdMovement's Update rebases and
                    // sets it itself.
                    _birdMovement.isSpiralMovement = true;
                    yield return new WaitWhile(() => _birdMovement.isSpiralMovement);
                    animator.SetTrigger("Landing");
                    yield return new WaitForSeconds(spiralDelay.GetRandom());
                    break;
                default:
                    break;
            }
        }
    }

    BirdMovementType GetRandomBirdMovementType()
    {
        // Entries are picked uniformly, so repeated values weigh a type more. An empty list gives
        // index 0 and throws; float entries are truncated when cast.
        int index = Random.Range(0, _randomMovementTypes.Count);
        return (BirdMovementType)_randomMovementTypes[index];
    }

    void MovementFinished()
    {
        StopAllCoroutines();
        // Destroys the parent, taking the bird with it.
        Destroy(transform.parent.gameObject);
    }
}
