using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class SaveUtils
{
    public static void Save(string fileName, object savingObject)
    {
        string fullPath = Path.Combine(Application.persistentDataPath, fileName);

        using (FileStream fileStream = File.Open(fullPath, FileMode.Create))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(fileStream, savingObject);
        }
    }

    public static T Load<T>(string fileName, T defaultObject)
    {
        T loadedObject;
        string fullPath = Path.Combine(Application.persistentDataPath, fileName);

        if (File.Exists(fullPath))
        {
            using (FileStream fileStream = File.Open(fullPath, FileMode.Open))
            {
                BinaryFormatter bf = new BinaryFormatter();
                loadedObject = (T) bf.Deserialize(fileStream);
            }
        }
        else
        {
            loadedObject = defaultObject;
        }

        return loadedObject;
    }

    public static void SaveJSON(string fileName, string dataJson)
    {
        string fullPath = Path.Combine(Application.persistentDataPath, fileName);
        File.WriteAllText(fullPath, dataJson);
    }

    public static string LoadJSON(string fileName, string defautJson)
    {
        string fullPath = Path.Combine(Application.persistentDataPath, fileName);
        return File.Exists(fullPath) ? File.ReadAllText(fullPath) : defautJson;
    }

    public static void Delete(string fileName)
    {
        string fullPath = Path.Combine(Application.persistentDataPath, fileName);
        File.Delete(fullPath);
    }
}
