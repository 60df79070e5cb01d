/// <summary>
/// Two request outcomes, Completed and Failed.
/// </summary>
internal enum RequestContext
{
    Completed,
    Failed,
}
