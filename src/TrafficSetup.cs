/*
 * Traffic setup whose spawn points are edited by hand in the inspector. Each point can use a
 * preset that, on every inspector change, rewrites its full settings with a lane position, speed
 * and rotation, while MANUAL leaves the full settings as entered. The list is returned as is, with
 * optimization reported as unsupported.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[CreateAssetMenu(menuName = "Game data/Traffic setup")]
public class TrafficSetup : TrafficSetupBase
{
    public List<SpawnPoint> spawnPoints;

    public override List<TrafficSetupBase.SpawnPoint> GetSpawnPointDefinitions(PrefabLinkDefinitions prefabLinkDefinitions, out bool supportsOptimization) {
        supportsOptimization = false;
        return spawnPoints;
    }
    
    private static void HandlePresetChange(SpawnPoint spawnPoint)
    {
        // Reset data before doing anything else
        if (spawnPoint.preset != SpawnPoint.PresetType.MANUAL)
        {
            // Any preset other than MANUAL copies the quick distance and prefab fields into the
            // full settings; the type becomes SpawnObject only when a prefab is assigned, so an
            // empty prefab keeps the previous type.
            spawnPoint.fullSettings.startDistance = spawnPoint.distance;
            spawnPoint.fullSettings.prefab = spawnPoint.prefab;
                
            if (spawnPoint.fullSettings.prefab != null)
            {
                spawnPoint.fullSettings.type = SpawnPoint.Type.SpawnObject;
            }
        }

        switch (spawnPoint.preset)
        {
        case SpawnPoint.PresetType.TOP_LANE:
            // Lane positions run from -3.3 at the top edge through -2.25, -1.125, 0, 1.125 and
            // 2.25 to 3.3 at the bottom edge, the same values TrafficSetupFromFile gives rows 0 to
            // 6.
            spawnPoint.fullSettings.lanePosition = -2.25f;
            spawnPoint.fullSettings.objectSpeed = 4.0f;
            spawnPoint.fullSettings.rotateObjects = false;
            break;
        case SpawnPoint.PresetType.MIDDLE_LANE:
            spawnPoint.fullSettings.lanePosition = 0;
            spawnPoint.fullSettings.objectSpeed = 6.0f;
            spawnPoint.fullSettings.rotateObjects = false;
            break;
        case SpawnPoint.PresetType.BOTTOM_LANE:
            // Bottom-lane vehicles get a negative speed and are rotated, unlike the two other
            // driving lanes.
            spawnPoint.fullSettings.lanePosition = 2.25f;
            spawnPoint.fullSettings.objectSpeed = -2.0f;
            spawnPoint.fullSettings.rotateObjects = true;
            break;
        case SpawnPoint.PresetType.TOP_EDGE:
            // Edge, between-lane and lane-object presets all use speed 0.
            spawnPoint.fullSettings.lanePosition = -3.3f;
            spawnPoint.fullSettings.objectSpeed = 0;
            spawnPoint.fullSettings.rotateObjects = false;
            break;
        case SpawnPoint.PresetType.BOTTOM_EDGE:
            spawnPoint.fullSettings.lanePosition = 3.3f;
            spawnPoint.fullSettings.objectSpeed = 0;
            spawnPoint.fullSettings.rotateObjects = false;
            break;
        case SpawnPoint.PresetType.BETWEEN_TOP_AND_MIDDLE_LANE:
            spawnPoint.fullSettings.lanePosition = -1.125f;
            spawnPoint.fullSettings.objectSpeed = 0;
            spawnPoint.fullSettings.rotateObjects = false;
            break;
        case SpawnPoint.PresetType.BETWEEN_MIDDLE_AND_BOTTOM_LANE:
            spawnPoint.fullSettings.lanePosition = 1.125f;
            spawnPoint.fullSettings.objectSpeed = 0;
            spawnPoint.fullSettings.rotateObjects = false;
            break;
        case SpawnPoint.PresetType.TOP_LANE_OBJECT:
            spawnPoint.fullSettings.lanePosition = -2.25f;
            spawnPoint.fullSettings.objectSpeed = 0;
            spawnPoint.fullSettings.rotateObjects = false;
            break;
        case SpawnPoint.PresetType.MIDDLE_LANE_OBJECT:
            spawnPoint.fullSettings.lanePosition = 0;
            spawnPoint.fullSettings.objectSpeed = 0;
            spawnPoint.fullSettings.rotateObjects = false;
            break;
        case SpawnPoint.PresetType.BOTTOM_LANE_OBJECT:
            spawnPoint.fullSettings.lanePosition = 2.25f;
            spawnPoint.fullSettings.objectSpeed = 0;
            spawnPoint.fullSettings.rotateObjects = false;
            break;
        case SpawnPoint.PresetType.MANUAL:
        default:
            break;
        }
    }
    
    
    /// <summary>
    /// Unity calls OnValidate in the editor when the asset loads or an inspector value changes, so
    /// presets are reapplied to every spawn point on each edit.
    /// </summary>
    private void OnValidate() {
        for (int i = 0; i < spawnPoints.Count; i++) {
            HandlePresetChange(spawnPoints[i]);
        }
    }
}
