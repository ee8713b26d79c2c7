/*
 * Saves and loads PermanentPlayerData as a binary file under Application.persistentDataPath, and
 * wraps Unity's PlayerPrefs for single settings. SaveData snapshots the live player, challenge and
 * level objects and serializes them. LoadData deserializes the file through a binder that admits
 * only the listed types, then pushes the values back onto the live objects. The setting getters
 * report whether a key exists, and the setters write through at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class DataManager
{
	private static readonly string playerDataFilename = "playerInfo.dat";

	
	/// <summary>
	/// Limits deserialization to the saved class and the dictionary, key-value and comparer types
	/// it contains; any other type name in the stream makes BindToType throw, which LoadData
	/// handles as a failed load.
	/// </summary>
	private sealed class PermanentPlayerDataBinder : SerializationBinder
	{
		private static readonly Type[] allowedTypes = new Type[]
		{
			typeof(PermanentPlayerData),
			typeof(Dictionary<string, bool>),
			typeof(Dictionary<string, int>),
			typeof(KeyValuePair<string, bool>),
			typeof(KeyValuePair<string, int>),
			typeof(KeyValuePair<string, bool>[]),
			typeof(KeyValuePair<string, int>[]),
			EqualityComparer<string>.Default.GetType()
		};
		
		public override Type BindToType(string assemblyName, string typeName)
		{
			foreach (Type allowedType in allowedTypes)
			{
				// Matching uses only the full type name and ignores the assembly name passed in.
				if (allowedType.FullName == typeName)
				{
					return allowedType;
				}
			}
			
			throw new SerializationException("Unexpected type in player data: " + typeName);
		}
	}
	
	
	public static string GetFullPlayerDataFilename()
	{
		return Application.persistentDataPath + "/" + playerDataFilename;
	}
	
	public static void SaveData(PlayerData playerData, List<ChallengeBase> challengeData, List<LevelData> levelData)
	{
		string filename = GetFullPlayerDataFilename();
		// FileMode.Create replaces an existing save before the snapshot is written.
		using (FileStream f = File.Open(filename, FileMode.Create))
		{
			// Only SerializationException is handled here; any other exception from ReadFrom or
			// the stream reaches the caller after the file is disposed.
			try
			{
				// Prepare / fill serializable data class
				PermanentPlayerData permanentData = new PermanentPlayerData();
				permanentData.ReadFrom(playerData, challengeData, levelData);
				
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(f, permanentData);
			}
			catch (SerializationException e)
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("Failed to serialize the data to file. Reason: " + e.Message);
				}
			}
			finally
			{
				f.Close();
			}
		}
	}
	
	
	public static void LoadData(PlayerData playerData, List<ChallengeBase> challengeData, List<LevelData> levelData)
	{
		string filename = GetFullPlayerDataFilename();
		// With no save file, the live objects are left untouched.
		if (File.Exists(filename))
		{
			using (FileStream f = File.Open(filename, FileMode.Open))
			{
				PermanentPlayerData permanentData = new PermanentPlayerData();
				bool success = true;
				
				try
				{
					BinaryFormatter bf = new BinaryFormatter();
					bf.Binder = new PermanentPlayerDataBinder();
					permanentData = (PermanentPlayerData)bf.Deserialize(f);
				}
				catch (SerializationException e)
				{
					success = false;
					if (Debug.isDebugBuild)
					{
						Debug.Log("Failed to deserialize the data frome file. Reason: " + e.Message);
					}
				}
				finally
				{
					f.Close();
				}
				
				// WriteTo runs only after a successful deserialize, so a corrupt or rejected file
				// leaves the live objects with their current values.
				if (success)
				{
					permanentData.WriteTo(playerData, challengeData, levelData);
				}
			}
		}
	}
	
	


	/// <summary>
	/// Returns true and the stored value when the key exists, otherwise false and the default;
	/// bools are stored as ints, and only exactly 1 reads as true.
	/// </summary>
	public static bool GetPlayerSettingBool(string settingName, out bool value)
	{
		if (PlayerPrefs.HasKey(settingName))
		{
			int flag = PlayerPrefs.GetInt(settingName, 0);
			value = (flag == 1);
			return true;
		}
		
		value = false;
		return false;
	}
	
	public static bool GetPlayerSettingInt(string settingName, out int value)
	{
		if (PlayerPrefs.HasKey(settingName))
		{
			value = PlayerPrefs.GetInt(settingName, 0);
			return true;
		}
		
		value = 0;
		return false;
	}
	
	public static bool GetPlayerSettingFloat(string settingName, out float value)
	{
		if (PlayerPrefs.HasKey(settingName))
		{
			value = PlayerPrefs.GetFloat(settingName, 0.0f);
			return true;
		}
		
		value = 0.0f;
		return false;
	}
	
	public static bool GetPlayerSettingString(string settingName, out string value)
	{
		if (PlayerPrefs.HasKey(settingName))
		{
			value = PlayerPrefs.GetString(settingName, string.Empty);
			return true;
		}
		
		value = string.Empty;
		return false;
	}
	
	
	/// <summary>
	/// Stores true as 1 and false as 0 to match GetPlayerSettingBool; Save writes the preferences
	/// to disk right away instead of waiting for the application to exit.
	/// </summary>
	public static void UpdatePlayerSettingBool(string settingName, bool value)
	{
		PlayerPrefs.SetInt(settingName, value == false ? 0 : 1);
		PlayerPrefs.Save();
	}
	
	public static void UpdatePlayerSettingInt(string settingName, int value)
	{
		PlayerPrefs.SetInt(settingName, value);
		PlayerPrefs.Save();
	}
	
	public static void UpdatePlayerSettingFloat(string settingName, float value)
	{
		PlayerPrefs.SetFloat(settingName, value);
		PlayerPrefs.Save();
	}
	
	public static void UpdatePlayerSettingString(string settingName, string value)
	{
		PlayerPrefs.SetString(settingName, value);
		PlayerPrefs.Save();
	}
}
