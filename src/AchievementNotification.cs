/*
 * Holds the icon and the two TextMeshPro fields used to show an achievement notification.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アチーブメント通知を管理する
/// </summary>
public class AchievementNotification : MonoBehaviour
{
    public Image icon;
    public TextMeshProUGUI nameTextUGUI;
    public TextMeshProUGUI explainTextUGUI;
}
