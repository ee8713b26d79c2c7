/*
 * Builds a lookup at Awake from string keys to inspector-assigned prefabs. Each entry holds the
 * prefab's TrackObjectProperties and its index in a compact array. GetPrefabInfo returns null for
 * unknown keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PrefabLinkDefinitions : MonoBehaviour {
    [Serializable]
    public class PrefabKeyLink {
        public GameObject prefab;
        public string key = string.Empty;
    }
    
    public List<PrefabKeyLink> keyPrefabLinks;

	GameObject[] prefabTable = null;
	Dictionary<string, PrefabInfo> prefabDictionary = new Dictionary<string, PrefabInfo>();

    public class PrefabInfo {
		public GameObject prefab = null;
		public TrackObjectProperties topComponent = null;
		public int prefabIndex = -1;
	}

	void Awake() {
		CreatePrefabDictionary();
    }

	void CreatePrefabDictionary() {
		// creating the prefab dictionary
		int numPrefabEntries = keyPrefabLinks.Count;
		// The first pass counts valid entries so the array can be sized exactly. Entries that are
		// null, lack a prefab or have an empty key are skipped in both passes.
		int numCreatedEntries = 0;
		for( int i=0; i<numPrefabEntries; i++ ) {
			if( keyPrefabLinks[i] != null && keyPrefabLinks[i].prefab != null && keyPrefabLinks[i].key.Length > 0 ) {
				numCreatedEntries ++;	
			}
		}

		prefabTable = new GameObject[numCreatedEntries];
		int findex = 0;
		for( int i=0; i<numPrefabEntries; i++ ) {
			PrefabKeyLink prefabKeyLink = keyPrefabLinks[i];
			if( prefabKeyLink != null && prefabKeyLink.prefab != null && prefabKeyLink.key.Length > 0 ) {
				TrackObjectProperties topComponent = prefabKeyLink.prefab.GetComponent<TrackObjectProperties>();

				// A duplicate key overwrites the dictionary entry but still takes an array slot,
				// so the surviving index points to the last duplicate.
				prefabDictionary[prefabKeyLink.key] = new PrefabInfo(){prefab = prefabKeyLink.prefab, topComponent = topComponent, prefabIndex = findex};
				prefabTable[findex] = prefabKeyLink.prefab;
				findex ++; 
			}
		}
	}

	public PrefabInfo GetPrefabInfo(string prefabName ) {
		PrefabInfo info = null;
		if( prefabDictionary.TryGetValue(prefabName, out info) ) {
			return( info );
		}
		return(null);
	}
}
