/// <summary>
/// Immutable pairing of a name with an integer value, set once at construction.
/// </summary>
internal class NamedValue
{
    internal NamedValue(string name, int value)
    {
        Name = name;
        Value = value;
    }

    internal string Name { get; }

    internal int Value { get; }
}
