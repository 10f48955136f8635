/*
 * Star time thresholds for one level, parsed from the level CSV.
 */
using MyClasses;

public class LevelData
{
    public int Level;
    public float Time1Star;
    public float Time2Star;
    public float Time3Star;
}
