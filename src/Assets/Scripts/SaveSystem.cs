/*
 * Writes the whole list of save slots to one binary file under the persistent data path and reads
 * it back. The last list is kept in the static savedGames, and a load hands that same list to
 * PlayerDataHandler.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class SaveSystem
{
    public static List<SaveData> savedGames = new List<SaveData>();
    public static void Save(List<SaveData> saveSlots, string saveFileName)
    {
        savedGames = saveSlots;

        BinaryFormatter bf = new BinaryFormatter();
        // The file name is appended with no separator, so it must begin with one, such as
        // "/saves.dat".
        FileStream file = File.Create(Application.persistentDataPath + saveFileName);

        bf.Serialize(file, savedGames);
        file.Close();
    }

    public static void Load(string saveFileName)
    {
        if (File.Exists(Application.persistentDataPath + saveFileName))
        {
            BinaryFormatter bf = new BinaryFormatter();
            // The binder limits deserialization to types reachable from List<SaveData>; any other
            // type throws, and nothing here catches it.
            bf.Binder = new SaveFileBinder(typeof(List<SaveData>));
            using FileStream file = File.Open(Application.persistentDataPath + saveFileName, FileMode.Open);
            savedGames = (List<SaveData>)bf.Deserialize(file);

            for (int i = 0; i < savedGames.Count; i++)
            {
                // A missing skin list is replaced with an empty one, for which GetAcquiredSkin
                // returns false at every index.
                if (savedGames[i].acquiredSkins == null)
                {
                    savedGames[i].acquiredSkins = new List<bool>(21);
                }
            }

            PlayerDataHandler.Instance.saveSlots = savedGames;

            file.Close();
        }
    }
}
