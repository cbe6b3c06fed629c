/*
 * Shows the spiral power's child visuals and spawns collectables ahead of the player through the
 * level's CollectableSpawner. SpawnMythionBundles places five bundles in one pass along a
 * random-walk lane. SpawnSpiralMythions lays 100 mythions on a helix, two per frame, and waits
 * while the environment is paused. Coroutines are started and stopped by name so that the
 * string-based StopCoroutine calls can find them.
 */
using System.Collections;
using UnityEngine;

public class SpiralEffect : MonoBehaviour {
	public const int mythionsToSpawn = 100;
	private const float radius = 18f;
	private const float height = 15f;
	private const float compactness = 1f;

	private CollectableSpawner spawner;
	
	public void EnableVisualEffects(bool enable) {
		for(int i = 0; i < transform.childCount; ++i) {
			transform.GetChild(i).gameObject.SetActive(enable);
		}
		if(enable){
			//find collectable spawner
			spawner = GameObject.FindGameObjectWithTag("LevelConstructor").GetComponent<CollectableSpawner>();
			StartCoroutine("SpawnMythionBundles");
		}
	}
	
	public void ResetSpiralMythions() {
		StopCoroutine("SpawnMythionBundles");
		if(spawner != null) {
			spawner.ResetAllSpiralCollectables();
		}
	}
	
	private IEnumerator SpawnSpiralMythions() {
		bool singleSpiral = true;
		float startDistance = (float)PlayerMovement.Instance.Distance + 90f;
		for(int i = 0; i < mythionsToSpawn; ++i) {
			// t = 2i and the angle is t/8, so one turn takes about 12.6 steps or 25 units; at i =
			// 0 the mythion sits 18 to the side at lift 15.
			float t = (1f * 2 * i) * compactness;
			
			float distance = startDistance + t;
			float laneOffset, lift;
			if (singleSpiral) {
				laneOffset = Mathf.Cos(t/8f) * radius;
				lift = Mathf.Sin(t/8f) * radius + height;
			} else {
				laneOffset = Mathf.Cos(t) * radius;
				lift = Mathf.Sin(t) * radius + height;
			}
			
			spawner.SpawnCollectableAtDistance(Collectable.Type.SpiralMythion, distance, 0, laneOffset, lift, true);
			if(i%2 == 0) {
				yield return null;
			}
			while(!EnvironmentState.UpdateEnvironment) {
				yield return null;
			}
		}
	}
	
	private IEnumerator SpawnMythionBundles() {
		int mythionBundlesToSpawn = 5;
		// 300/5 + 50 = 110 and the spacing is 250/5 = 50, so bundles land 110, 160, 210, 260 and
		// 310 units ahead.
		float startDistance = (float)PlayerMovement.Instance.Distance + 300 / (mythionBundlesToSpawn *1f) + 50;
		int randomLane = 0;
		for(int i = 0; i < mythionBundlesToSpawn; ++i) {
			float distance = startDistance + i*(250/mythionBundlesToSpawn);
			spawner.SpawnCollectableAtDistance(Collectable.Type.SpiralMythionBundle, distance, randomLane, 0, radius, true);
			
			// The lane walks by one from 0 and bounces back inward from -2 and 2.
			if(randomLane == -2) { 
				randomLane = -1; 
			} else if(randomLane == 2){
				randomLane = 1;
			} else{
				randomLane += (UnityEngine.Random.Range(0, 2) == 0) ? 1 : -1;
			}
		}
		yield return null;
	}

	void OnLevelWasLoaded(int scene) {
		StopCoroutine("SpawnSpiralMythions");
	}
}
