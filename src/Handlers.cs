/// <summary>
/// Callback signatures for errors, counts, paths and found files.
/// </summary>
internal delegate void ErrorHandler(ContextHolder holder);

internal delegate void IntHandler(int value);

internal delegate void PathHandler(string path);

internal delegate void FileFoundHandler(NamedValue value);
