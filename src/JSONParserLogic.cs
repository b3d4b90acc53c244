/*
 * Loads the map list from JSON, read either from the bundled maps resource or from a file at a
 * given path. Each array element becomes a GameDBDef, and the whole array is registered with
 * GameManager's WorldManager before it is returned. When isXperia() is true, each map's Group
 * number is first renumbered to its position in a fixed table and then used as the WorldID.
 */
using System.IO;
using UnityEngine;

public class JSONParserLogic
{
    public JSONParserLogic()
    {
    }

    public static GameDBDef[] GetMapData()
    {
        return GetMapData(string.Empty);
    }

    public static GameDBDef[] GetMapData(string path)
    {
        string mapsFileString = string.Empty;
        // Group numbers in renumbered world order: a group's position here becomes its WorldID,
        // e.g. group 100 becomes 3 and group 3 becomes 4.
        int[] worldException = { 0, 1, 2, 100, 3, 4, 101, 5, 102, 6, 7, 8, 9 };

        // An empty path selects the TextAsset named maps from Resources; any other path is read
        // from disk.
        if (path.Length == 0)
        {
            mapsFileString = Resources.Load<TextAsset>("maps").text;
        }
        else
        {
            StreamReader sr = new StreamReader(path);
            mapsFileString = sr.ReadToEnd();
            sr.Close();
        }

        SimpleJSON.JSONNode parsedJson = SimpleJSON.JSONNode.Parse(mapsFileString);

        // The top level must be a JSON array; each element becomes the GameDBDef at the same
        // position.
        SimpleJSON.JSONArray ourArray = parsedJson.AsArray;

        int iLength = ourArray.Count;

        GameDBDef[] def = new GameDBDef[iLength];
        for (int i = 0; i < iLength; i++)
        {
            SimpleJSON.JSONNode node = ourArray[i];

            int originalGroupIndex = node["Group"].AsInt;
            if (GameManager.Instance.isXperia())
            {
                int wi = 0;
                // A group number not in the table leaves wi at the table length, 13.
                for (int j = 0; j < worldException.Length; j++)
                {
                    if (worldException[wi] == originalGroupIndex) // match found, break from loop
                    {
                        break;
                    }
                    wi++;
                }
                // set new world to more accurate value
                originalGroupIndex = wi;
            }

            def[i] = new GameDBDef
            {
                Name = node["Name"],
                Id = node["Id"],
                Solution = node["Solution"],
                WorldID = originalGroupIndex,
                Comment = node["Comment"],
                BestMovesOffset = node["BMOffs"].AsInt,
                BestMovesLen = node["BMLen"].AsInt
            };

            // A null Comment is replaced by an empty string, so later code can use it without a
            // null test.
            if (def[i].Comment == null)
                def[i].Comment = string.Empty;
        }

        // The maps are registered with WorldManager on every call, before the array is returned.
        GameManager.Instance.Wmanager.AddMaps(def);
        return def;
    }

    public static void WriteMapData(string path)
    {
    }

    public static void ReadWorldData(ref WorldManager manager)
    {
    }

    public static void WriteWorldData(ref WorldManager manager, string path)
    {
    }
}
