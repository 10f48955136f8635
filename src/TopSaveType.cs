/// <summary>
/// The three winning-deal best-time slots that DataManager.GetBestTime takes, fastest first.
/// </summary>
public static class TopSaveType {
    public const int Fast = 0;
    public const int Medium = 1;
    public const int Slow = 2;
}
