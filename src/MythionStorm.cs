/*
 * Spends its run handing out mythion bundles. While it is collected and not yet used, each frame
 * it turns the nearest enemy into a bundle when that enemy is within 75 units, or drops a bundle
 * ahead of the player at most every two seconds when no enemy is found or the enemy is beyond 300.
 * After ten bundles from either source it clears its counters, resets itself and fades the lights
 * back. ToggleEffect(true) tints the ambient light cyan and starts the spawn timer.
 */
using System;
using UnityEngine;
using Soldevia;

public class MythionStorm : PowerUp {
	private const int bundlesToSpawn = 10;
	private const float bundleSpawnInterval = 2f;
	
	private CollectableSpawner collectableSpawner;
	private int spawnedCounter;
	private float lastBundleSpawnTime;
	private GameObject closestEnemy;
	
		
	private void Start() {
		// base.Start sets used to true, so it must run before used is cleared here.
		base.Start();
		
		used = false;
		collectableSpawner = GameObject.FindGameObjectWithTag("LevelConstructor").GetComponent<CollectableSpawner>();
		spawnedCounter = 0;
		lastBundleSpawnTime = 0;
		closestEnemy = null;
	}
	
	
	protected override void SetDistance() {
	}
	
	
	void Update() {
		//pause the powerup if an encounter is active
		if(EnvironmentState.UpdateEnvironment && EnvironmentState.CurrentEncounter != null) { return; }
		
		base.Update();

		if(collected && !used) {
			if(closestEnemy == null) {
				closestEnemy = EnemyBarrack.Instance.GetClosestEnemyToPlayer();
			}
			
			if(closestEnemy != null) {
				// A target deactivated since it was chosen is dropped, and a new one is picked
				// next frame.
				if(!closestEnemy.activeInHierarchy) {
					closestEnemy = null;
					return;
				}
				float distanceToTarget = Vector3.Distance(PlayerController.Instance.playerTransform.position, closestEnemy.transform.position);
				// Between 75 and 300 units nothing happens; the code waits for the enemy to come
				// closer.
				if(distanceToTarget < 75) {
					TurnEnemyIntoMythionBundle(closestEnemy);
				} else if(distanceToTarget > 300) {
					SpawnMythionBundleRandomly();
				}
			} else {
				SpawnMythionBundleRandomly();
			}
			
			if(spawnedCounter >= bundlesToSpawn) {
				spawnedCounter = 0;
				lastBundleSpawnTime = 0;
				used = false;
				Reset();
				EffectManager.Instance.ResetAmbientLight(.5f);
				EffectManager.Instance.ResetOutdoorLight(.5f);
			}
		}
	}

	public override void ToggleEffect(bool activate) {
		base.ToggleEffect(activate);
		lastBundleSpawnTime = GameTime.time;
		
		if(activate) {
			EffectManager.LightSettings cyanLightSettings = new EffectManager.LightSettings();
			cyanLightSettings.color = Color.cyan;
			cyanLightSettings.intensity = 1f;
			EffectManager.Instance.ChangeAmbientLight(cyanLightSettings, .5f);
			EffectManager.Instance.customAmbientLightInUse = true;
			
		}
	}
	
	private void SpawnMythionBundleRandomly() {
		if(GameTime.time - lastBundleSpawnTime > 2) {
			StartCoroutine(collectableSpawner.SpawnCollectablesAtCurrentDistance(Collectable.Type.MythionBundle, 1, 200));
			spawnedCounter ++;
			lastBundleSpawnTime = GameTime.time;
			AudioManager.Instance.Play(AudioClipSettingsBank.Instance.MythionStormAction);
			EffectManager.Instance.FlashOutdoorLight(3f,.1f,.3f);
		}
	}
	
	
	
	private void TurnEnemyIntoMythionBundle(GameObject enemy) {
		collectableSpawner.SpawnCollectableAtPosition(Collectable.Type.MythionBundle, enemy.transform.position);
		AudioManager.Instance.Play(AudioClipSettingsBank.Instance.MythionStormAction);
		EffectManager.Instance.FlashOutdoorLight(3f,.1f,.3f);

		enemy.GetComponent<MinorEnemy>().Die();
		// Clearing the target and the timer makes the next frame pick a fresh enemy and keeps any
		// random bundle at least two seconds away.
		closestEnemy = null;
		spawnedCounter ++;
		lastBundleSpawnTime = GameTime.time;
	}
}
