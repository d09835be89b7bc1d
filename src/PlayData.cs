/*
 * Play data holding the level; copying clamps it through SystemData.ClampPlayableLevel, and null
 * input resets it to 1.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// ゲームプレイデータ
/// </summary>
public class PlayData
{
    public int level = 1;

    public PlayData(PlayData playData = null)
    {
        if (playData == null)
        {
            level = 1;
            return;
        }

        level = SystemData.ClampPlayableLevel(playData.level);
    }
}
