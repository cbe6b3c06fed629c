/*
 * Base for components that collect the demigods under a track segment and choose which ones to
 * show. On enable, and only in the level scene, the subclass fills demigods and, if any were
 * found, activates a subset. DisableAllDemigods lets subclasses hide every cached demigod first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class DemigodGroup : MonoBehaviour
    {
        protected Demigod[] demigods;

        private TrackHandler _track;
        /// <summary>
        /// Lazily finds the TrackHandler on the parent's "Path" child and caches it; the setter
        /// replaces the cached value.
        /// </summary>
        public TrackHandler Track { get { _track = _track ?? transform.parent.FindChild("Path").GetComponent<TrackHandler>(); return _track; } set { _track = value; } }

        protected void OnEnable()
        {
            if (SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level)
               return;
           
            FindDemigods();

            if (demigods != null)
                EnableDemigods();

        }

        protected void DisableAllDemigods()
        {
            if (demigods == null)
                return;

            foreach (var demigod in demigods)
                demigod.gameObject.SetActive(false);
        }

        protected abstract void FindDemigods();
        protected abstract void EnableDemigods();
    }
