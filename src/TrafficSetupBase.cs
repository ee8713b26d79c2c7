/*
 * Base for assets that supply traffic spawn point definitions, and the serializable spawn point
 * description they share.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class TrafficSetupBase : ScriptableObject
{
    [Serializable]
    public class SpawnPoint
    {
        public enum PresetType { MANUAL, TOP_LANE, MIDDLE_LANE, BOTTOM_LANE, TOP_EDGE, BOTTOM_EDGE, BETWEEN_TOP_AND_MIDDLE_LANE, BETWEEN_MIDDLE_AND_BOTTOM_LANE, TOP_LANE_OBJECT, MIDDLE_LANE_OBJECT, BOTTOM_LANE_OBJECT };
        public enum Type { SpawnObject, SpawnPattern, SpawnObjectSet };
        public enum TriggerMode { Distance, Time };
        /// <summary>
        /// preset, prefab and distance are quick inputs that TrafficSetup expands into fullSettings
        /// whenever the preset is not MANUAL.
        /// </summary>
        public PresetType preset;
        public GameObject prefab;
        public float distance;
        
        /// <summary>
        /// Key with column and row labels held as strings; isValid defaults to false.
        /// </summary>
        [Serializable]
        public class MetaData
        {
            public bool isValid = false;

            public string key = string.Empty;

            public string columnIndex = string.Empty;

            public string rowIndex = string.Empty;
        }
        
        /// <summary>
        /// Complete spawn description: what to spawn (a prefab, an object set or a nested pattern),
        /// its lane, speed and rotation, and when, by distance or time with optional repeats.
        /// </summary>
        [Serializable]
        public class FullSetup
        {
            public Type type;
            public GameObject prefab;
            public TrafficObjectSet objectSet;
            public TrafficSetupBase pattern;
            
            public bool overrideLanePositions;
            public bool overrideSpeeds;
            public bool overrideRotation;
            
            public bool speedIsRelative = false;
            public float objectSpeed = 0;
            public float lanePosition = 0;
            public bool rotateObjects = false;
            public bool isRepeating = false;
            public TriggerMode triggerMode = TriggerMode.Distance;
            public float startDistance = 0;
            public float repeatDistance = 0;
            public float startTime = 0;
            public float repeatTime = 0;
            public float positionOffset;
            public bool enforceSpawn = false;
            public int numberOfTriggerTimes = 1;
        }
        
        public FullSetup fullSettings = new FullSetup();
    }
    
    /// <summary>
    /// Implementations set supportsOptimization: TrafficSetup gives false and TrafficSetupFromFile
    /// gives true.
    /// </summary>
    public abstract List<SpawnPoint> GetSpawnPointDefinitions(PrefabLinkDefinitions prefabLinkDefinitions, out bool supportsOptimization);
}
