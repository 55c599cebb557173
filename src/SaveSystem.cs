/*
 * Writes and reads the Player snapshot as DataContractSerializer XML at one fixed file path,
 * shared by every save and load.
 */
using System.IO;
using System.Runtime.Serialization;
public class SaveSystem
{
    public static void SavePlayer(Player player)
    {
        DataContractSerializer serializer = new DataContractSerializer(typeof(PlayerData));
        // FileMode.Create truncates any existing file, so each save fully replaces the previous
        // one.
        FileStream stream = new FileStream("C:/Users/Public/RizzMaker/player.rzz", FileMode.Create);

        PlayerData data = new PlayerData(player);

        serializer.WriteObject(stream, data);
        stream.Close();
    }

    public static PlayerData LoadPlayer()
    {
        string path = "C:/Users/Public/RizzMaker/player.rzz";
        if (File.Exists(path))
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(PlayerData));
            FileStream stream = new FileStream(path, FileMode.Open);

            PlayerData data = serializer.ReadObject(stream) as PlayerData;
            stream.Close();
            return data;
        }
        // Returns null when no save file exists, leaving that case to the caller.
        return null;
    }
}
