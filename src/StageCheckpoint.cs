/// <summary>
/// Saved checkpoint stage, stored as an int. None (0) means no checkpoint; StageNone marks the end of the game and is the same value.
/// </summary>
public enum StageCheckpoint
{
    None,
    StageNone = None,
    Industrial,
    Spaceport,
    Coast,
    Pitch,
    Military,
    Outskirts
}

namespace TheHunter.Scripting.Stages { }
