/*
 * Builds traffic spawn points from text grids, one TextAsset per pattern, laid end to end along
 * the road. Each line is a lane row from top edge to bottom edge, and each comma-separated cell is
 * one distance unit whose text names a prefab through PrefabLinkDefinitions. ProcessFile tokenizes
 * a grid, and FillSpawnPointData turns one cell into a spawn point.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;


[CreateAssetMenu(menuName = "Game data/Traffic setup from file")]
public class TrafficSetupFromFile : TrafficSetupBase
{
    public List<TextAsset> setupFiles;
    
    private static string[] letters = new string[] { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };
	
    /// <summary>
    /// Distance at which the file being processed begins; it grows by each file's column count.
    /// </summary>
    private float patternStartDistance;

    /// <summary>
    /// Speeds given to vehicles in rows 1, 3 and 5; other rows and non-vehicles start at 0.
    /// </summary>
    public float topLaneSpeed = 4.0f;
    
    public float middleLaneSpeed = 4.0f;
    
    public float bottomLaneSpeed = -2.0f;
    
    /// <summary>
    /// Added to every start distance, so with the default of 50, cell 1 of the first file spawns at
    /// 51.
    /// </summary>
    public float startOffset = 50.0f;
    
    public override List<TrafficSetupBase.SpawnPoint> GetSpawnPointDefinitions(PrefabLinkDefinitions prefabLinkDefinitions, out bool supportsOptimization) {
        // Reset on each call so repeated calls give the same distances; after a 40-column file,
        // the next file starts at 40.
        patternStartDistance = 0;
        
        List<SpawnPoint> spawnPoints = new List<SpawnPoint>();
        for (int i = 0; i < setupFiles.Count; i++) {
            int colCount = ProcessFile(setupFiles[i], prefabLinkDefinitions, spawnPoints);
            patternStartDistance = patternStartDistance + colCount;
        }
        
        supportsOptimization = true;
        return spawnPoints;
    }
    
    private int ProcessFile(TextAsset file, PrefabLinkDefinitions prefabLinks, List<SpawnPoint> spawnPoints) {
        int maxCellIndex = 0;

        string contents = file.text;
        contents = contents.Replace("\r\n", "\n");
        contents = contents.Replace("\r", "\n");
        
        string[] lines = contents.Split('\n');
        StringBuilder definition = new StringBuilder(10);
        for (int rowIndex = 0; rowIndex < lines.Length; rowIndex++) {
            if (rowIndex >= 7) {
                // Highway only has 7 lanes
                break;
            }
            
            int cellIndex = 0;
            string l = lines[rowIndex];
            // Holds the cell being read, which is never longer than its line; it is created anew
            // for each line, so a cell never spans two lines.
            char[] currentDefinition = new char[l.Length];
            int defPtr = 0;
            for (int charIndex = 0; charIndex < l.Length; charIndex++) {
                char c = l[charIndex];

                // ignore noise characters; a $ cell keeps its dots as decimal points
                if (c == '.' && (defPtr == 0 || currentDefinition[0] != '$')) {
                    continue;
                }
				
				if (c == ',') {
                    // A cell is handled only when its closing comma is read, and cellIndex is
                    // incremented first, so the first cell has index 1. The line CAR,,TRUCK, gives
                    // CAR at 1, TRUCK at 3 and a row count of 3. Text after a line's last comma
                    // never becomes a spawn point.
                    cellIndex++;
                    if (defPtr > 0) {
                        SpawnPoint newSpawnPoint = new SpawnPoint();

                        // Create definition
                        definition.Append(currentDefinition, 0, defPtr);
                        
                        // parse it
                        if (FillSpawnPointData(prefabLinks, rowIndex, cellIndex, definition.ToString(), newSpawnPoint)) {
                            // add to the list
                            spawnPoints.Add(newSpawnPoint);
                        }
                        
                        definition.Length = 0;
                        defPtr = 0;
                    }
                }
				else {
                    // Store character until it's time to handle the whole definition
                    currentDefinition[defPtr] = c;
                    defPtr++;
                }
            }
            
            if (cellIndex > maxCellIndex) {
                maxCellIndex = cellIndex;
            }
        }
        
        return maxCellIndex;
    }


    private bool FillSpawnPointData(PrefabLinkDefinitions prefabLinks, int trackIndex, int cellIndex, string definition, SpawnPoint spawnPoint) {
        if (definition.Length == 0) {
            return false;
        }
		
		string objectLabel = null;
        string[] extraSettings = null;
        
        // Check if there are extra settings
        if (definition[0] == '$') {
            // A leading $ marks extra settings separated by underscores, and the first part,
            // including the $, is the prefab label. For example, $CAR_s3_o0.5 looks up $CAR, sets
            // speed 3 and shifts the lane position by 0.5.
            extraSettings = definition.Split('_');
            objectLabel = extraSettings[0];
        }
        else {
            objectLabel = definition;
        }
        
        // Check for prefab
        PrefabLinkDefinitions.PrefabInfo prefabInfo = prefabLinks.GetPrefabInfo(objectLabel);
        // Unknown labels produce no spawn point, and the caller drops them.
        if (prefabInfo == null) {
            return false;
        }
        
        // Fill first values
        spawnPoint.fullSettings.startDistance = cellIndex + startOffset + patternStartDistance;
        spawnPoint.fullSettings.type = SpawnPoint.Type.SpawnObject;
        spawnPoint.fullSettings.prefab = prefabInfo.prefab;

        // Initialize to 0 speed, for unspecified speeds
        spawnPoint.fullSettings.objectSpeed = 0f;

        TrackObjectProperties trackObjectProperties = prefabInfo.topComponent;
        // Only vehicles in the top, middle or bottom lane rows get a lane speed; rows 0, 2, 4 and
        // 6 keep speed 0.
        if (trackObjectProperties != null && trackObjectProperties.isVehicle) {
            if (trackIndex == 1) {
                spawnPoint.fullSettings.objectSpeed = topLaneSpeed;
            }
            else if (trackIndex == 3) {
                spawnPoint.fullSettings.objectSpeed = middleLaneSpeed;
            }
            if (trackIndex == 5) {
                spawnPoint.fullSettings.objectSpeed = bottomLaneSpeed;
            }
        }

        // Vehicles in row 5 are rotated; everything else keeps the default false.
        if (trackIndex == 5 && trackObjectProperties != null && trackObjectProperties.isVehicle) {
            spawnPoint.fullSettings.rotateObjects = true;
        }

        switch (trackIndex) {
            case 0:
                spawnPoint.fullSettings.lanePosition = -3.3f;
                break;
            case 1:
                spawnPoint.fullSettings.lanePosition = -2.25f;
                break;
            case 2:
                spawnPoint.fullSettings.lanePosition = -1.125f;
                break;
            case 3:
                spawnPoint.fullSettings.lanePosition = 0f;
                break;
            case 4:
                spawnPoint.fullSettings.lanePosition = 1.125f;
                break;
            case 5:
                spawnPoint.fullSettings.lanePosition = 2.25f;
                break;
            case 6:
                spawnPoint.fullSettings.lanePosition = 3.3f;
                break;
        }
        
        // Ambulances replace the lane speed with relative speed 5 and get a position offset of
        // -50.
        if (trackObjectProperties != null && trackObjectProperties.isAmbulance) {
            spawnPoint.fullSettings.positionOffset = -50f;
            spawnPoint.fullSettings.speedIsRelative = true;
            spawnPoint.fullSettings.objectSpeed = 5f; // speed relative to objects around
        }

        // Parse extra settings
        if (extraSettings != null) {
            // Extra settings apply last, so s overrides lane and ambulance speeds and o adds to
            // the row's lane position; other letters are ignored, and float.Parse throws on a
            // non-numeric value.
            for (int i = 1; i < extraSettings.Length; i++) {
                string extraSetting = extraSettings[i];
                string setting = extraSetting.Substring(0, 1);
                float value = float.Parse(extraSetting.Substring(1), System.Globalization.CultureInfo.InvariantCulture);
                
                if (setting.Equals("s")) // Speed
                {
                    spawnPoint.fullSettings.objectSpeed = value;
                }
                else if (setting.Equals("o")) // Lane position offset
                {
                    spawnPoint.fullSettings.lanePosition += value;
                }
            }
        }

        return true;
    }
    


    /// <summary>
    /// Row labels are 1-based, so row 0 gives "1".
    /// </summary>
    private string GetRowName(int rowIndex) {
        return (rowIndex + 1).ToString();
    }
    
    
    /// <summary>
    /// Columns map to letters like spreadsheet headers: 0 gives A, 25 gives Z and 27 gives AB.
    /// </summary>
    private string GetColumnName(int columnIndex) {
        int colLetterIndex = columnIndex / letters.Length;
        int colIndex = columnIndex % letters.Length;
        
        string res = string.Empty;
        if (colLetterIndex > letters.Length) {
            res = res + letters[(colLetterIndex / letters.Length) - 1];
            colLetterIndex = (colLetterIndex - 1) % letters.Length;
            res = res + letters[colLetterIndex];
        }
        else {
            if (colLetterIndex > 0) {
                res = res + letters[colLetterIndex - 1];
            }
        }
        res = res + letters[colIndex];
        
        return res;
    }
}
