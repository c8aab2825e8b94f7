/// <summary>
/// Base of the ride, road and traffic tests: each starts on the default bike, in normal time and with no checkpoint,
/// whatever game statics an earlier test left behind.
/// </summary>
public abstract class RideTest : GameTest
{
    protected RideTest()
    {
        DataManager.saveData = new SaveData();
        Slomo.State = SlowMotionState.Normal;
        WaveHandler.ResetCheckpointWave();
    }
}
