/*
 * Lets the player pass through a LowObstacle trigger, calling GoThroughObstacle once per danger
 * tagged LowObstacle.
 */
using UnityEngine;
using System;

public class Shield : MonoBehaviour
{
    void OnTriggerEnter(Collider collider)
    {
        if (collider.tag != "LowObstacle")
        {
            return;
        }

        foreach (Danger d in Lists.Instance.dangersList)
        {
            if(d.tag.Equals(collider.tag))
            {
                PlayerController.Instance.GoThroughObstacle(collider);
            }
        }
    }
}
