// The data step: writes the readable tables under Assets/Data into the binary tables the game's Data classes read.
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using ProtoBuf.Meta;
using UnityEngine;

public static class DataTables
{
    /// <summary>Stands for the server stand-in's port in the tables' text (the version_url table).</summary>
    public const string PortMark = "{GAME_SERVER_PORT}";

    /// <summary>
    /// Each Assets/Data/NAME.json is {"type": a class of namespace Data, "rows": {key: row}}; its rows
    /// become that class's Dictionary (the type of its static items field), written with protobuf-net
    /// as Resources new_data/NAME.bin.
    /// </summary>
    public static void Write(int serverPort)
    {
        string target = Application.dataPath + "/Resources/new_data";
        Directory.CreateDirectory(target);
        foreach (var file in Directory.GetFiles(Application.dataPath + "/Data", "*.json"))
        {
            var table = JObject.Parse(File.ReadAllText(file).Replace(PortMark, serverPort.ToString()));
            var type = typeof(Data.Loading).Assembly.GetType("Data." + (string)table["type"], true);
            var items = type.GetField("items");
            var rows = table["rows"].ToObject(items.FieldType);
            // Written aside and moved into place, so that a game reading the table at the same time sees a whole file.
            // A table naming the server's port goes to the run folder, which the game reads first, so runs on other ports keep their own.
            string dir = File.ReadAllText(file).Contains(PortMark) ? Application.persistentDataPath + "/new_data" : target;
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, Path.GetFileNameWithoutExtension(file) + ".bin.bytes"), part = path + "." + Guid.NewGuid().ToString("N");
            using (var stream = File.Create(part))
                RuntimeTypeModel.Default.Serialize(stream, rows);
            File.Move(part, path, true);
            // As after a data update (ResUpdate.reloadData), the game reads the table anew.
            items.SetValue(null, null);
        }
    }
}
