/*
 * Keeps the first MasterManager as a static instance across scene loads and exposes its two master
 * assets.
 */
using UnityEngine;
using ZalroFen;

/// <summary>
/// MasterInfoを管理するクラス
/// </summary>
public class MasterManager : MonoBehaviour
{
    [SerializeField] private AchievementMasters achievementMasters;
    [SerializeField] private ItemMasters itemMasters;

    public AchievementMasters AchievementMasters => achievementMasters;
    public ItemMasters ItemMasters => itemMasters;

    public static MasterManager Instance { get; private set; }

    private void Awake()
    {
        // Later copies call Destroy(this), which removes only the component and leaves its
        // GameObject.
        if(Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }
        else
            Destroy(this);
    }
}
