/*
 * Holds a process-wide GUI switch; escape-to-exit is off until set.
 */
namespace Runner.GUI
{
    public static class Preferences
    {
        public static bool Exit_On_Escape { get; set; }

        static Preferences()
        {
            Exit_On_Escape=false;
        }
    }
}
