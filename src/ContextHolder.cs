/// <summary>
/// Wraps one RequestContext, fixed at construction, for passing to error handlers.
/// </summary>
internal class ContextHolder
{
    internal ContextHolder(RequestContext context)
    {
        Context = context;
    }

    internal RequestContext Context { get; }
}
