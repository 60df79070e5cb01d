internal class Coordinates
{
    internal int X { get; set; }

    internal int Y { get; set; }
}
