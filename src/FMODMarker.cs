/// <summary>
/// Markers on the music timeline.
/// </summary>
public enum FMODMarker
{
    WaveA,
    WaveB,
    WaveC,
    LullA,
    LullAEnd,
    LullB,
    LullBEnd,
    Outro,
    Loop,
    Finish
}
