/*
 * Keeps two binary-serialized files in the persistent data folder: settings in config.dat and
 * usage counters in stats.dat. Awake loads both and falls back to fresh defaults when a file is
 * missing, unreadable or holds another type. A new install gets an ID that is saved at once.
 * SaveConfig and SaveStats overwrite the whole file with the current object.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[Serializable]
public class SavedConfig
{
    public int roleSelection = 0;
    public string[] bannedEvents = new string[0];
    public string[] bannedRoles = new string[0];
    public string[] lastPlayerList = new string[0];
}

[Serializable]
public class SavedStats
{
    public string installId = string.Empty;
    public int timesLaunched;
    public int gamesStarted;
    public int gamesPlayed;
    public bool overviewSeen;
    public bool reviewDismissed;
    public int lastReviewScreenGameCount = -2;
}

public class SaveData : MonoBehaviour
{
    public static SaveData Singleton;

    public SavedConfig config;
    public SavedStats stats;

    private const string FilenameConfig = "config.dat";
    private const string FilenameStats = "stats.dat";

    private sealed class SaveDataBinder : SerializationBinder
    {
        /// <summary>
        /// Only the two save classes may be deserialized; any other type name throws, and LoadFile
        /// turns that into null.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(SavedConfig).FullName)
            {
                return typeof(SavedConfig);
            }
            if (typeName == typeof(SavedStats).FullName)
            {
                return typeof(SavedStats);
            }
            throw new SerializationException("Unexpected type in save data: " + typeName);
        }
    }

    private void Awake()
    {
        Singleton = this;
        // as yields null for a wrong type, and ?? then supplies defaults.
        config = LoadFile(FilenameConfig) as SavedConfig ?? new SavedConfig();
        stats = LoadFile(FilenameStats) as SavedStats ?? new SavedStats();

        if (stats.installId == string.Empty)
        {
            stats.installId = Guid.NewGuid().ToString();
            SaveStats();
        }
    }

    public void SaveConfig()
    {
        SaveFile(FilenameConfig, config);
    }

    public void SaveStats()
    {
        SaveFile(FilenameStats, stats);
    }

    private static void SaveFile(string path, object data)
    {
        BinaryFormatter bf = new BinaryFormatter();
        // File.Create replaces any existing file; using closes it even if serializing throws.
        using (FileStream file = File.Create(Path.Combine(Application.persistentDataPath, path)))
        {
            bf.Serialize(file, data);
        }
    }

    private static object LoadFile(string path)
    {
        if (!File.Exists(Path.Combine(Application.persistentDataPath, path)))
        {
            return null;
        }

        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new SaveDataBinder();
        FileStream file = File.Open(Path.Combine(Application.persistentDataPath, path), FileMode.Open);
        object save;
        try
        {
            save = bf.Deserialize(file);
        }
        catch (Exception)
        {
            // Corrupt or rejected data is treated like a missing file.
            save = null;
        }
        file.Close();
        return save;
    }
}
