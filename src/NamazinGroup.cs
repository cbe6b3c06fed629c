/*
 * Gathers the Demigod found on the first child of each direct child, then on enable places each
 * one in a random lane before activating it.
 */
using UnityEngine;

public class NamazinGroup : DemigodGroup
{
    protected override void FindDemigods()
    {
        // Collection runs once. It is also skipped while the first child has no children of its
        // own, and in that case demigods stays null.
        if (demigods != null || transform.GetChild(0).childCount == 0)
            return;

        demigods = new Demigod[transform.childCount];

        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i).GetChild(0);
            demigods[i] = child.GetComponent<Demigod>();
        }
    }

    protected override void EnableDemigods()
    {
        DisableAllDemigods();

        for (int i = 0; i < demigods.Length; i++)
        {
            var demigod = demigods[i].transform;

            var localPosition = demigod.parent.localPosition;
            // Next(-1, 2) returns -1, 0 or 1, so each demigod's parent lands at x = -5, 0 or 5.
            localPosition.x = Track.TrackRandom.Next(-1, 2) * 5;
            demigod.parent.localPosition = localPosition;

            demigod.gameObject.SetActive(true);
        }
    }

}
