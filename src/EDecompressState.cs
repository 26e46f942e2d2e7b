/// <summary>
/// The stages of decompressing a file, Init through WriteFile to Finsh.
/// </summary>
public enum EDecompressState
{
    Init,
    Decompressing,
    WriteFile,
    Finsh,
}
