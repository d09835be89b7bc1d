using UnityEngine;

namespace ZalroFen
{
    /// <summary>
    /// The scene's root: loads the settings, then the progress, then initializes every
    /// IInitializable under it.
    /// </summary>
    public class GameInitializer : MonoBehaviour
    {
        private void Start()
        {
            DataManager.LoadSystemData();
            DataManager.LoadPlayData();

            foreach (var initializable in GetComponentsInChildren<IInitializable>(true))
            {
                initializable.Init();
            }
        }
    }
}
