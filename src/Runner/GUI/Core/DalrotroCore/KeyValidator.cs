namespace DalrotroCore
{
    /// <summary>
    /// Licence check run before the GUI does anything. No licence key is issued with this build,
    /// so it always refuses.
    /// </summary>
    public static class KeyValidator
    {
        public static void Validate()
        {
            throw new InvalidDalrotroException("No valid licence key was found; the test runner cannot start.");
        }
    }
}
