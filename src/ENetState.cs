/// <summary>
/// The network state; MobileInterface.GetNetState gives invalid unless reachable by wifi or mobile.
/// </summary>
public enum ENetState
{
    invalid,
    wifi,
    mobile,
}
