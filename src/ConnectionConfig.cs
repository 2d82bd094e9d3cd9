using System.IO;

/// <summary>
/// Who connects and to what: the access message carries it. Service says which server part is
/// wanted (lobby, table or tournament room); the password is the MD5 hash or a session id.
/// </summary>
public class ConnectionConfig : NetStructure
{
    public const byte SERVICE_LOBBY = 0;
    public const byte SERVICE_TABLE = 1;
    public const byte SERVICE_TOURNAMENT_ROOM = 2;

    public byte Service;
    public string Login;
    public string Password;
    public int GameNumber;
    public int GameVersion = Constants.GAME_VERSION_NUMBER;
    public int AffiliateID;
    public string Locale;
    public uint Room;
    public int GameInstance;
    public int TournamentID;

    public override void Deserialize(BinaryReader reader)
    {
        Service = reader.ReadByte();
        Login = reader.ReadUTFString();
        Password = reader.ReadUTFString();
        GameNumber = reader.ReadInt32();
        GameVersion = reader.ReadInt32();
        AffiliateID = reader.ReadInt32();
        Locale = reader.ReadUTFString();
        Room = reader.ReadUInt32();
        GameInstance = reader.ReadInt32();
        TournamentID = reader.ReadInt32();
    }

    public override void Serialize(BinaryWriter writer)
    {
        writer.Write(Service);
        writer.WriteUTFString(Login);
        writer.WriteUTFString(Password);
        writer.Write(GameNumber);
        writer.Write(GameVersion);
        writer.Write(AffiliateID);
        writer.WriteUTFString(Locale);
        writer.Write(Room);
        writer.Write(GameInstance);
        writer.Write(TournamentID);
    }
}
