/// <summary>
/// A value type whose static Assign method takes target and source pointers.
/// </summary>
internal struct Handle
{
    public static unsafe void Assign(Handle* target, Handle* source)
    {
    }
}
