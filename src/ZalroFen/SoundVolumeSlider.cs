/*
 * Binds one UI slider to all four saved volume settings. Init shows the stored BGM volume.
 * OnChangedSoundVolume clamps the slider value to 0..1, writes it to every volume field, saves,
 * and reapplies volumes through SoundManager.
 */
using DG.Tweening;
using R3;
using R3.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace ZalroFen
{
    public class SoundVolumeSlider : MonoBehaviour, IInitializable
    {
        [SerializeField] private Slider m_soundVolumeSlider = default;

        public void Init()
        {
            m_soundVolumeSlider.value = DataManager.SystemData.m_bgmVolume;

            SoundManager.UpdateVolume();
        }

        public void OnChangedSoundVolume()
        {
            Debug.Log("OnChangedSoundVolume");

            float value = Mathf.Clamp01(m_soundVolumeSlider.value);
            Debug.Log(value);
            DataManager.SystemData.m_bgmVolume = value;
            DataManager.SystemData.m_seVolume = value;
            DataManager.SystemData.m_envVolume = value;
            DataManager.SystemData.m_voiceVolume = value;

            DataManager.SaveSystemData();

            SoundManager.UpdateVolume();
        }
    }
}
