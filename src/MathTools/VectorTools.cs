namespace MathTools
{
    /// <summary>
    /// Vector helpers. Nothing in the game needs a table built up front, so Initialize has no
    /// work to do.
    /// </summary>
    static class VectorTools
    {
        public static void Initialize()
        {
        }
    }
}
