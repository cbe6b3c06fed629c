/*
 * Every 2 seconds, sets the Animator's "TenglinIdle" integer to a random 0, 1 or 2 for as long as
 * the coroutine runs.
 */
using UnityEngine;
using System.Collections;

public class TenglinIdleAnimator : MonoBehaviour
{
    Animator animator;
    IEnumerator idleRandomizer;

    void Start()
    {
        animator = this.gameObject.GetComponent<Animator>();
        IdleStart();
    }

    void IdleStart()
    {
        // Started by name so that IdleStop's StopCoroutine with the same string can stop it.
        StartCoroutine("TenglinIdleRandomizer");
    }

    void IdleStop()
    {
        StopCoroutine("TenglinIdleRandomizer");
    }

    IEnumerator TenglinIdleRandomizer()
    {
        while (true)
        {
            // The integer Random.Range excludes its upper bound, so the values are 0 to 2.
            int x = Random.Range(0, 3);
            animator.SetInteger("TenglinIdle", x);
            yield return new WaitForSeconds(2f);
        }
    }
}
