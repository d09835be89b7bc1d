namespace ZalroFen
{
    /// <summary>
    /// アチーブメントのマスター
    /// </summary>
    public class AchievementMasters : MasterBase
    {
    }
}
