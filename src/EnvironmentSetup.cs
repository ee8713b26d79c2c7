/*
 * Produces a level's environment prefabs as a run of areas, each repeated a chosen number of
 * times. Prepare must run first: it resets the counters, picks the first area and its count, and
 * in random mode builds lookup tables of core and transition blocks. Each GetNextEnvironmentPiece
 * call returns a random prefab of the current area and moves to the next area once the count is
 * used up.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu (menuName = "Game data/Environment setup")]
public class EnvironmentSetup : ScriptableObject {
    [System.Serializable]
    public class EnvironmentArea {
        public EnvironmentBlock environmentBlock;

        public int minRepetitions = 1;

        public int maxRepetitions = 1;
    }

    public bool randomAreaSelection;

    public List<EnvironmentArea> environmentAreas;

	/// <summary>
	/// These counters live on the asset instance, so every user of the asset shares them until
	/// Prepare resets them.
	/// </summary>
	private int repetitionCounter;

	private int areaCounter;

    private int requiredNumberOfRepetitions;
    
    private EnvironmentArea currentArea;
    
    private List<string> coreBlockNames;

    private Dictionary<string, List<int>> coreBlockMap;

    private Dictionary<string, List<int>> transitionMap;

	
	public void Prepare() {
        if (randomAreaSelection) {
            PrepareOptimizationData();
        }

		repetitionCounter = 0;
        requiredNumberOfRepetitions = 0;
		// Starting at -1 makes the first sequential SelectNextArea land on index 0.
		areaCounter = -1;
        currentArea = null;
        
		SelectNextArea();
        CalculateNumberOfRepetitions();
	}
	
	public GameObject GetNextEnvironmentPiece(out string name, out int areaPassed, out int areaRemaining, out bool isTransitionNode) {
		if (currentArea == null || currentArea.environmentBlock.objectSet.Count == 0)
		{
			name = string.Empty;
			areaPassed = -1;
			areaRemaining = -1;
			isTransitionNode = false;
			return null;
		}
		
		int index = Random.Range(0, currentArea.environmentBlock.objectSet.Count);
		GameObject nextObject = currentArea.environmentBlock.objectSet[index];
        name = currentArea.environmentBlock.environmentName;
        isTransitionNode = currentArea.environmentBlock.isTransitionBlock;
		// Counts are reported before switching. With three required repetitions, successive calls
		// give passed 1, 2, 3 and remaining 2, 1, 0, and the third call also selects the next
		// area.
		repetitionCounter++;
		areaPassed = repetitionCounter;
		areaRemaining = requiredNumberOfRepetitions - repetitionCounter;
		if (repetitionCounter >= requiredNumberOfRepetitions) {
			SelectNextArea();
            CalculateNumberOfRepetitions();
			repetitionCounter = 0;
		}
		return nextObject;
	}
	
    
    private void CalculateNumberOfRepetitions() {
        if (currentArea == null) {
            requiredNumberOfRepetitions = 0;
            return;
        }

        // Sequential mode plays a transition block exactly once, whatever its min and max.
        if (!randomAreaSelection && currentArea.environmentBlock.isTransitionBlock) {
            requiredNumberOfRepetitions = 1;
        }
        else
        {
		    // Random.Range with ints excludes its upper bound, so adding 1 makes maxRepetitions
		    // reachable; min 2 and max 4 yield 2, 3 or 4.
		    requiredNumberOfRepetitions = Random.Range(currentArea.minRepetitions, currentArea.maxRepetitions + 1);
        }
	}
    
    
	private void SelectNextArea() {
		if (environmentAreas.Count == 0)
		{
			currentArea = null;
			areaCounter = 0;
			return;
		}
        
        if (!randomAreaSelection) {
            areaCounter = (areaCounter + 1) % environmentAreas.Count;
            currentArea = environmentAreas[areaCounter];
        }
        else {
            List<int> nextAreaIndexes = null;

            if (currentArea == null) {
                nextAreaIndexes = coreBlockMap[coreBlockNames[Random.Range(0, coreBlockNames.Count)]];
            }
            else {
                // After a transition block, continue with a core block of its transitionTo
                // environment, or of any environment if no core block has that name.
                if (currentArea.environmentBlock.isTransitionBlock) {
                    if (!coreBlockMap.TryGetValue(currentArea.environmentBlock.transitionTo, out nextAreaIndexes)) {
                        nextAreaIndexes = coreBlockMap[coreBlockNames[Random.Range(0, coreBlockNames.Count)]];
                    }
                }
                else {
                    // After a core block, pick the next environment at random and play a
                    // transition into it first when one exists. From Forest, choosing City uses
                    // Forest_City, while choosing Forest finds no Forest_Forest and stays on a
                    // Forest core block.
                    string nextEnvironmentName = coreBlockNames[Random.Range(0, coreBlockNames.Count)];
                    string mapname = currentArea.environmentBlock.environmentName + "_" + nextEnvironmentName;

                    if (!transitionMap.TryGetValue(mapname, out nextAreaIndexes)) {
                        nextAreaIndexes = coreBlockMap[nextEnvironmentName];
                    }
                }
            }

            if (nextAreaIndexes != null) {
                currentArea = environmentAreas[nextAreaIndexes[Random.Range(0, nextAreaIndexes.Count)]];
            }
            else {
                currentArea = null;
            }
        }
	}


    /// <summary>
    /// Indexes core blocks by environmentName and transition blocks by transitionFrom_transitionTo,
    /// each key listing every matching position in environmentAreas.
    /// </summary>
    private void PrepareOptimizationData() {
        coreBlockNames = new List<string>();
        coreBlockMap = new Dictionary<string, List<int>>();
        transitionMap = new Dictionary<string, List<int>>();

        for (int i = 0; i < environmentAreas.Count; i++) {
            EnvironmentBlock block = environmentAreas[i].environmentBlock;

            if (block.isTransitionBlock) {
                string mapname = block.transitionFrom + "_" + block.transitionTo;
                if (!transitionMap.ContainsKey(mapname)) {
                    transitionMap.Add(mapname, new List<int>());
                }

                transitionMap[mapname].Add(i);
            }
            else {
                if (!coreBlockNames.Contains(block.environmentName)) {
                    coreBlockNames.Add(block.environmentName);
                }

                if (!coreBlockMap.ContainsKey(block.environmentName)) {
                    coreBlockMap.Add(block.environmentName, new List<int>());
                }

                coreBlockMap[block.environmentName].Add(i);
            }
        }
    }
}
