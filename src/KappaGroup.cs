/*
 * Shows one kappa per row, choosing the first or second slot with the track's seeded random, while
 * preventing three rows in a row from using the same slot. FindDemigods flattens each row's two
 * slots into demigods: the first slot at even indices, the second at odd ones.
 */
using UnityEngine;
public class KappaGroup : DemigodGroup
    {
        protected override void FindDemigods()
        {
            if (demigods != null)
                return;

            if (transform.GetChild(0).childCount == 0)
                return;

            // Row i maps its first slot to index 2i and its second slot to 2i+1.
            demigods = new Kappa[transform.childCount * 2];
            for (int i = 0; i < transform.childCount; i++)
            {
                var tr = transform.GetChild(i);
                demigods[2 * i] = tr.GetChild(0).GetChild(0).GetComponent<Kappa>();
                demigods[2 * i + 1] = tr.GetChild(1).GetChild(0).GetComponent<Kappa>();
            }
        }

        protected override void EnableDemigods()
        {
            DisableAllDemigods();

            //we want to make sure there aren't two kappas next to each other
            for (int i = 0; i < demigods.Length; i += 2)
            {
                //check only two sides, to not mess up everything
                if (i >= 4)
                {
                    if (demigods[i - 2].gameObject.activeInHierarchy && demigods[i - 4].gameObject.activeInHierarchy)
                    {
                        demigods[i + 1].gameObject.SetActive(true);
                        continue;
                    }
                    else if (demigods[i - 1].gameObject.activeInHierarchy && demigods[i - 3].gameObject.activeInHierarchy)
                    {
                        demigods[i].gameObject.SetActive(true);
                        continue;
                    }
                }

                // Next(0, 2) returns 0 or 1, picking one of the row's two slots.
                demigods[i + Track.TrackRandom.Next(0, 2)].gameObject.SetActive(true);
            }
        }
    }
