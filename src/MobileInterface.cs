using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// What the game asks of the device: the engine answers most of it, the device's Java side
/// (com.melrinia.base.Device) the rest, and the settings file the build number and channel.
/// </summary>
public class MobileInterface
{
    const string JAVA_CLASS_NAME = "com.melrinia.base.Device";

    static T CallNativeFunc<T>(string name, params object[] args)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass(JAVA_CLASS_NAME))
        {
            return jc.CallStatic<T>(name, args);
        }
    }

    public static ENetState GetNetState()
    {
        switch (Application.internetReachability)
        {
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                return ENetState.wifi;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                return ENetState.mobile;
            default:
                return ENetState.invalid;
        }
    }

    public static int GetNetType()
    {
        return (int)GetNetState();
    }

    public static int GetBuildVersion()
    {
        int build;
        int.TryParse(Definition.Setting("build_version"), out build);
        return build;
    }

    public static string GetApplicationVersion()
    {
        return Application.version;
    }

    public static string GetChannel()
    {
        return Definition.Setting("channel");
    }

    public static string GetDeviceId()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    public static string GetDeviceModel()
    {
        return SystemInfo.deviceModel;
    }

    public static string GetDeviceName()
    {
        return SystemInfo.deviceName;
    }

    public static string GetOS()
    {
        return SystemInfo.operatingSystem;
    }

    /// <summary>
    /// Memory in MB.
    /// </summary>
    public static int GetRam()
    {
        return SystemInfo.systemMemorySize;
    }

    public static int GetPlatform()
    {
        return (int)Util.runtimePlatform;
    }

    public static string GetPhoneBrand()
    {
        return CallNativeFunc<string>("getPhoneBrand") ?? "";
    }

    public static string GetSIMOperator()
    {
        return CallNativeFunc<string>("getSIMOperator") ?? "";
    }

    /// <summary>
    /// Whether the screen has a notch: its safe area is smaller than the screen.
    /// </summary>
    public static bool IsMatchNotch()
    {
        Rect safe = Screen.safeArea;
        return safe.width < Screen.width || safe.height < Screen.height;
    }

    /// <summary>
    /// Free bytes on the disk that holds the game's data.
    /// </summary>
    public static ulong GetAvailableExternalStorageSize()
    {
        DriveInfo drive = new DriveInfo(Path.GetFullPath(string.IsNullOrEmpty(Paths.rootPath) ? "." : Paths.rootPath));
        return (ulong)drive.AvailableFreeSpace;
    }

    /// <summary>
    /// Hands the package to the device's installer; the answer is an EInstallError.
    /// </summary>
    public static int InstallApplication(string path)
    {
        return CallNativeFunc<int>("installApplication", path);
    }

    /// <summary>
    /// The address and its family; an address that doesn't parse falls back to backupIP.
    /// </summary>
    public static void ConvertIPAddress(string ip, string backupIP, out string address, out AddressFamily family)
    {
        IPAddress parsed;
        if (!string.IsNullOrEmpty(ip) && IPAddress.TryParse(ip, out parsed))
        {
            address = ip;
            family = parsed.AddressFamily;
            return;
        }
        address = backupIP;
        family = !string.IsNullOrEmpty(backupIP) && IPAddress.TryParse(backupIP, out parsed) ? parsed.AddressFamily : AddressFamily.InterNetwork;
    }
}
