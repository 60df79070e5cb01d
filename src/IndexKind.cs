/// <summary>
/// Two-valued kind, None or Remaster; None is the default value.
/// </summary>
internal enum IndexKind
{
    None,
    Remaster,
}
