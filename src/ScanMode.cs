/// <summary>
/// Three scan modes; SetupRunner visits all of them in declared order.
/// </summary>
internal enum ScanMode
{
    Service,
    Extra,
    Full,
}
