/*
 * Caches one komainu per child and, on enable, marks a difficulty-dependent number of them Acting,
 * each with a random prep lane. FindDemigods resets each komainu as it caches it.
 * CalculateSpawnDistances must run afterward so acting komainus record their path distance, since
 * their FixedUpdate waits on it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class KomainuGroup : DemigodGroup
    {
        private const int MAX_ACTIVE_KOMAINUS = 3;

        protected override void FindDemigods()
        {
            if (demigods != null)
                return;

            if (transform.GetChild(0).childCount == 0)
                return;

            demigods = new Komainu[transform.childCount];
            for (int i = 0; i < demigods.Length; i++)
            {
                var tr = transform.GetChild(i).GetChild(0);
                demigods[i] = tr.GetComponent<Komainu>();
                ((Komainu)demigods[i]).Reset();
            }
        }

        protected override void EnableDemigods()
        {
            int komainusToEnable = Difficulty.Instance.GetKomainuCount();
            int id;
            for (int i = 0; i < komainusToEnable; i++)
            {
                // Rerolls until it finds a komainu that is not acting, so GetKomainuCount must not
                // exceed the number of komainus or this loop never exits.
                do
                {
                    id = Track.TrackRandom.Next(0, demigods.Length);
                } while (((Komainu)demigods[id]).Acting);
                

                Komainu komainu = demigods[id] as Komainu;
                int sideId;
                do
                {
                    // Next(1, 3) returns 1 or 2.
                    komainu.TargetLane = Track.TrackRandom.Next(1, 3) /* 1 or 2 */;

                    // Komainus are paired as 0/1, 2/3 and so on, and sideId is the partner; for
                    // example, id 3 gives 2. Lane 2 is rerolled while the partner also has lane 2,
                    // so at most one of a pair uses the 15-unit prep offset.
                    int refId = id % 2;
                    if (refId == 0)
                        sideId = id + 1;
                    else
                        sideId = id - 1;
                }
                while (komainu.TargetLane == 2 && ((Komainu)demigods[sideId]).TargetLane == 2); //force only one komainu prep position to be in a middle

                komainu.Acting = true;
            }
        }

        public void CalculateSpawnDistances(TrackHandler track)
        {
            // Every komainu receives the track, but only acting ones compute their path distance.
            foreach (Komainu komainu in demigods)
            {
                komainu.track = track;

                if (komainu.Acting)
                    komainu.CalculateDistanceOnPath();
            }
        }
    }
