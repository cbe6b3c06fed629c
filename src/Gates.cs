using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Parse;
using LevelDecoder;
using Soldevia;

/// <summary>
/// Builds the circular linked list of gates from its children in order; child 0 is the infinity
/// gate, child i is chapter i.
/// </summary>
public class Gates : MonoBehaviour {

    //The prices of fixing gates. Index is gate ID, value the price
    public static int[] GateFixCosts = {
		0,
		5,
		6,
		20,
		60,
		90,
		150,
		300
    };

	public static int[] ChapterChallenges = {
		0, //Infinity has no story levels
		12,
		24,
		24,
		24,
		24,
		24,
		24
	};

	//The current gate the player is "standing on" (camera and George will move here at all times when something is opened on top)
	public Gate CurrentGate;

	private void Awake() {
        //Find all gates
		FindGates();
	}

	/// <summary>
	/// Child order defines gate ids, neighbour links and the index used to restore the last gate.
	/// </summary>
	public void FindGates() {
		Gate gate = null;
		Gate prevGate = null;
		Gate firstGate = transform.GetChild(0).GetComponent<Gate>();
		//last gate
		Gate lastGate = transform.GetChild(transform.childCount - 1).GetComponent<Gate>();

		for (int i = 0; i < transform.childCount; ++i) {
			gate = transform.GetChild(i).GetComponent<Gate>();
            // Type is set before the null check, so every child needs a Gate component or this
            // throws.
            if (i != 0)
            {
                gate.GateType = LevelType.Story;
            }
            else
            {
                gate.GateType = LevelType.Infinite;
            }

			if (gate != null) {
				// Id must be assigned before GetLevels, which reads it to index level data and
				// prefs.
				gate.GateId = i;
                gate.GetLevels();

                if (prevGate != null)
                {
                    gate.PrevGate = prevGate;
                    prevGate.NextGate = gate;
                }

                prevGate = gate;
            }
		}

		// Close the ring so swiping past the last chapter wraps to the infinity gate and back.
		firstGate.PrevGate = lastGate;
		lastGate.NextGate = firstGate;

        //If at main menu
		if (PlayerRunStats.chapter == -1)
        {
			PlayerRunStats.chapter = Soldevia.PlayerPrefs.GetLastGate();
        }

		// No saved gate yet (-1) falls back to the infinity gate.
		if (PlayerRunStats.chapter == -1)
        {
            PlayerRunStats.chapter = 0;
        }

		// PlayerRunStats.chapter must be a valid child index here.
		CurrentGate = transform.GetChild(PlayerRunStats.chapter).GetComponent<Gate>();
	}
}
