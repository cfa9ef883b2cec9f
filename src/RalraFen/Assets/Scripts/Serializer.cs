using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class Serializer
{
    public static T Load<T>(string filename) where T : class
    {
        if (File.Exists(filename))
        {
            try
            {
                using (var file = File.OpenRead(filename))
                {
                    var formatter = new BinaryFormatter();
                    var data = formatter.Deserialize(file) as T;

                    return data;
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }

        return null;
    }

    public static void Save<T>(string filename, T data) where T : class
    {
        using (var file = System.IO.File.OpenWrite(filename))
        {
            var formatter = new BinaryFormatter();
            formatter.Serialize(file, data);
        }
    }
}
