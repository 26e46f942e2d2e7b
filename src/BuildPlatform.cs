/// <summary>
/// The platform the game was built for; its lower-case name is sent to the server.
/// </summary>
public enum BuildPlatform
{
    Android,
    IOS,
}
