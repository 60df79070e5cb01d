/// <summary>
/// Holds a nested ReceiveState enum that declares no members.
/// </summary>
internal class Protocol
{
    internal enum ReceiveState
    {
    }
}
