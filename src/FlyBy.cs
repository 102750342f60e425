namespace Fields
{
    /// <summary>
    /// One fly-past of the Jungle level, which keeps a list of them but never fills it.
    /// </summary>
    class FlyBy
    {
    }
}
