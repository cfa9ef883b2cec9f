/*
 * Loads key/value text pairs from a JSON file in StreamingAssets into a dictionary owned by one
 * scene-wide instance, and answers key lookups from it. Start loads the English file, and calling
 * LoadLocalizerText again replaces the whole table, with isReady false while it runs.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using I2.Loc;

[System.Serializable]
public class LocalizationData
{
    public LocalizationItem[] items;
}
[System.Serializable]
public class LocalizationItem
{
    public string key;
    public string value;
}

public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager Instance;

    public List<LocalizedText> localizedTexts = new List<LocalizedText>();

    private bool isReady;
    private string missingTextString = "Localized text not found";

    private Dictionary<string, string> localizedText;

    private void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
        }else if(Instance != this)
        {
            // A second instance destroys its own GameObject at once, so Instance keeps the first.
            DestroyImmediate(gameObject);
            return;
        }

        
    }

    private void Start()
    {
        LoadLocalizerText("localizationText_en.json");
    }

    public void LoadLocalizerText(string fileName)
    {
        isReady = false;

        // A fresh dictionary replaces the old one, so keys from an earlier file are gone. A
        // duplicate key in the JSON makes Add throw, which leaves isReady false.
        localizedText = new Dictionary<string, string>();
        string filePath = Path.Combine(Application.streamingAssetsPath, fileName);

        if(File.Exists(filePath))
        {
            string dataAsJson = File.ReadAllText(filePath);
            LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(dataAsJson);

            for(int i = 0;  i < loadedData.items.Length; i++)
            {
                localizedText.Add(loadedData.items[i].key, loadedData.items[i].value);
            }
        }
        else
        {
            // A missing file still ends with isReady true and an empty table, so every lookup then
            // returns missingTextString.
            Debug.LogError("Cannot find file!");
        }

        isReady = true;
    }

    public void UpdateTexts()
    {
        for(int i = 0; i < localizedTexts.Count; i++)
        {
            localizedTexts[i].UpdateText();
        }
    }

    public string GetLocalizedValue (string key)
    {
        // Unknown keys get the fixed missing-text message. localizedText must already have been
        // created by LoadLocalizerText.
        string result = missingTextString;

        if(localizedText.ContainsKey(key))
        {
            result = localizedText[key];
        }

        return result;
    }

    public bool LoadIsReady()
    {
        return isReady;
    }
}
