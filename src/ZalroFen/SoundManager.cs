/*
 * Singleton audio manager built on CRI ADX. The first instance waits for the CRI runtime and the
 * BGM and SE cue sheets, then adds one BGM CriAtomSource and fixed pools of SE, voice and
 * environment sources to its object, and finally marks itself initialized. The sources live in
 * static fields, so the static Play and Stop methods work from anywhere once Instance exists. Each
 * method maps an enum value to a cue name by using the value as an index into a list. BGM requests
 * carry a version so that only the latest one plays, and WaitForInitializeAsync lets callers wait
 * for setup to finish.
 */
using System.Collections.Generic;
using System.Linq;
using CriWare;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ZalroFen
{
    public class SoundManager : MonoBehaviour
    {
        #region enum

        public enum BGM
        {
            None = 0,

            Stage,
            Hypnosis,
        }

        public enum SE
        {
            None = 0,


            AchievementList_Open,
            AchievementList_Close,
            Achievement_Unlock,

            Submit,
            Cancel,

            Success,
            Order,
            Patience,
            Down,

            Door_Close,
            Door_Close_Strong,

            Water,
            Otibiri,
            Osikko,
            Cafe,

            Button_Select,
            Button_Submit,

            Voice_Player,
            Clock,

            WaterTrickle,
            WaterPour,
        }

        public enum Voice
        {
            None = 0,
        }

        public enum Env
        {
            None = 0,
        }

        #endregion enum

        /// <summary>
        /// Pool sizes: how many sounds of each kind can play at once. A request made while every
        /// source of that kind is playing is dropped.
        /// </summary>
        [SerializeField] private int m_seMax = 16;
        [SerializeField] private int m_voiceMax = 4;
        [SerializeField] private int m_envMax = 4;

        /// <summary>
        /// Indexed by the BGM enum value, so the list must keep enum order. For example, BGM.Stage
        /// is 1 and picks the second entry, and index 0 pairs with None.
        /// </summary>
        private List<string> m_bgmCueNames = new List<string>
        {
            "",
            "bgm_ステージ",
            "bgm_催眠",
        };

        /// <summary>
        /// Indexed by the SE enum value: 22 entries for values 0 to 21. For example,
        /// SE.Button_Select is 16 and picks entry 16. Any new enum member needs an entry at the
        /// same position.
        /// </summary>
        private List<string> m_seCueNames = new List<string>
        {
            "",
            "se_決定",
            "se_キャンセル",
            "se_実績",
            "se_決定",
            "se_キャンセル",
            "se_成功",
            "se_注文",
            "se_我慢",
            "se_ダウン",
            "se_ドアを閉める",
            "se_ドアを閉める_激しい",
            "se_水音",
            "se_おちびり",
            "se_おしっこ",
            "env_カフェ",
            "se_ボタン_選択",
            "se_ボタン_決定",
            "voice_プレイヤー",
            "se_時計の音",
            "se_水音_ちょろちょろ",
            "se_水が出る",
        };

        private List<string> m_voiceCueNames = new List<string>
        {
            "",
        };

        private List<string> m_envCueNames = new List<string>
        {
            "",
        };

        /// <summary>
        /// Filled in Start from the game variables that CRI reports, and searched by name in
        /// ChangeGameVariable.
        /// </summary>
        private List<CriAtomEx.GameVariableInfo> m_gameVariableInfoList = new List<CriAtomEx.GameVariableInfo>();

        /// <summary>
        /// Incremented by every PlayBgm and StopBgm call. A pending PlayBgmAsync that sees a newer
        /// value gives up.
        /// </summary>
        private static int m_bgmPlayRequestVersion = 0;

        public static SoundManager Instance { get; private set; }

        private static bool m_isInitialized = false;

        public static bool IsInitialized => m_isInitialized;
        /// <summary>
        /// Completed once setup finishes. ResetStaticState replaces it, so later waiters block
        /// until the next manager initializes.
        /// </summary>
        private static UniTaskCompletionSource m_initializeCompletionSource = new UniTaskCompletionSource();

        public static async UniTask WaitForInitializeAsync()
        {
            // Waits for the CRI runtime and then for the completion source, so callers are
            // released only when both are ready.
            await UniTask.WaitWhile(() => !CriWareInitializer.IsInitialized(), PlayerLoopTiming.Update);
            await m_initializeCompletionSource.Task;
        }

        /// <summary>
        /// The first Awake resets any static state left by an earlier manager. The Instance check
        /// is repeated after the awaits because another manager may have claimed the role in the
        /// meantime.
        /// </summary>
        private async void Awake()
        {
            if (Instance == null)
            {
                ResetStaticState();
            }

            await UniTask.WaitWhile(() => !CriWareInitializer.IsInitialized(), PlayerLoopTiming.Update);
            await UniTask.WaitUntil(() => CriAtom.GetCueSheet("BGM") != null && CriAtom.GetCueSheet("SE") != null, PlayerLoopTiming.Update);

            if (Instance == null)
            {
                Init();

                Instance = this;
                DontDestroyOnLoad(this);
            }
            else
            {
                // Destroys only this component, not its GameObject.
                Destroy(this);
                return;
            }

            UpdateVolume();

            // One frame passes after the volume is set before waiters are released.
            await UniTask.NextFrame();

            m_isInitialized = true;
            m_initializeCompletionSource.TrySetResult();
        }

        void Start()
        {
            // Indices are ushort to match GetGameVariableInfo.
            int gameVariablesInfoSum = CriAtomEx.GetNumGameVariables();
            for (ushort i = 0; i < gameVariablesInfoSum; i++)
            {
                CriAtomEx.GameVariableInfo gameVariableInfo;
                CriAtomEx.GetGameVariableInfo(i, out gameVariableInfo);
                m_gameVariableInfoList.Add(gameVariableInfo);
            }
        }

        void Init()
        {
            //BGM
            {
                m_bgm = gameObject.AddComponent<CriAtomSource>();
                m_bgm.cueSheet = "BGM";

                Bgm.playOnStart = false;
                Bgm.use3dPositioning = false;

                // The fader gives BGM playback a 2000 ms fade-in and fade-out.
                Bgm.player.AttachFader();
                Bgm.player.SetFadeInTime(2000);
                Bgm.player.SetFadeOutTime(2000);
            }

            //SE
            {
                m_ses = new List<CriAtomSource>();
                // Each source is a separate component on this object, bound to its cue sheet. The
                // pools are built once here and never resized.
                for (int i = 0; i < m_seMax; i++)
                {
                    var se = gameObject.AddComponent<CriAtomSource>();
                    se.cueSheet = "SE";
                    m_ses.Add(se);
                }
            }

            //Voice
            {
                m_voices = new List<CriAtomSource>();
                for (int i = 0; i < m_voiceMax; i++)
                {
                    var voice = gameObject.AddComponent<CriAtomSource>();
                    voice.cueSheet = "Voice";
                    m_voices.Add(voice);
                }
            }

            //Env
            {
                m_envs = new List<CriAtomSource>();
                for (int i = 0; i < m_envMax; i++)
                {
                    var env = gameObject.AddComponent<CriAtomSource>();
                    env.cueSheet = "Env";
                    m_envs.Add(env);
                }
            }
        }

        private static CriAtomSource m_bgm;
        private static CriAtomSource Bgm => m_bgm;

        private static List<CriAtomSource> m_ses;
        private static List<CriAtomSource> Ses => m_ses;

        private static List<CriAtomSource> m_voices;
        private static List<CriAtomSource> Voices => m_voices;

        private static List<CriAtomSource> m_envs;
        private static List<CriAtomSource> Envs => m_envs;

        /// <summary>
        /// Applies the saved BGM and SE volumes to the CRI categories of the same names. The voice
        /// and environment volumes are not applied here.
        /// </summary>
        public static void UpdateVolume()
        {
            CriAtom.SetCategoryVolume("BGM", DataManager.SystemData.m_bgmVolume);

            CriAtom.SetCategoryVolume("SE", DataManager.SystemData.m_seVolume);
        }

        #region BGM

        public static void PlayBgm(BGM bgm)
        {
            // Example: PlayBgm(Stage) followed by PlayBgm(Hypnosis) before setup gives versions 1
            // and 2. After waiting, the first task sees 1 != 2 and returns, so only Hypnosis
            // starts.
            m_bgmPlayRequestVersion++;
            PlayBgmAsync(bgm, m_bgmPlayRequestVersion).Forget();
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                ResetStaticState();
            }
        }

        /// <summary>
        /// Clears the singleton and the static source references so that a later manager starts
        /// fresh.
        /// </summary>
        private static void ResetStaticState()
        {
            Instance = null;
            m_isInitialized = false;
            m_initializeCompletionSource = new UniTaskCompletionSource();
            m_bgmPlayRequestVersion = 0;
            m_bgm = null;
            m_ses = null;
            m_voices = null;
            m_envs = null;
        }

        public static void StopBgm()
        {
            m_bgmPlayRequestVersion++;
            // Needs initialization, since Bgm is assigned only in Init.
            Bgm.Stop();
        }

        static async UniTaskVoid PlayBgmAsync(BGM bgm, int requestVersion)
        {
            await WaitForInitializeAsync();

            if (Instance == null || requestVersion != m_bgmPlayRequestVersion)
            {
                return;
            }

            string cueName = Instance.m_bgmCueNames[(int)bgm];
            // If the same cue is already playing or preparing, it is left running instead of being
            // restarted.
            if (Bgm.cueName == cueName && (Bgm.status == CriAtomSource.Status.Playing || Bgm.status == CriAtomSource.Status.Prep))
            {
                return;
            }

            // Makes up to 30 attempts, one per frame at LastPostLateUpdate, until the source
            // reports Playing or Prep for this cue. The version is checked around each await, so a
            // newer request stops the retries.
            for (int attempt = 0; attempt < 30; attempt++)
            {
                if (requestVersion != m_bgmPlayRequestVersion)
                {
                    return;
                }

                Bgm.cueName = cueName;
                Bgm.Play();
                await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

                if (requestVersion != m_bgmPlayRequestVersion)
                {
                    return;
                }

                if (Bgm.cueName == cueName && (Bgm.status == CriAtomSource.Status.Playing || Bgm.status == CriAtomSource.Status.Prep))
                {
                    return;
                }
            }
        }

        #endregion BGM

        #region SE

        /// <summary>
        /// Requires Instance to be set. Takes the first source not in the Playing state; if all 16
        /// are busy, the sound is dropped.
        /// </summary>
        public static void PlaySE(SE se)
        {
            string cueName = Instance.m_seCueNames[(int)se];
            var source = Ses.Find(x => x.status != CriAtomSource.Status.Playing);

            if (source == null)
            {
                return;
            }

            source.cueName = cueName;
            source.Play();
        }

        public static void StopSE(SE se)
        {
            string cueName = Instance.m_seCueNames[(int)se];
            // Stops only the first matching source; any other sources playing the same cue keep
            // playing.
            var source = Ses.Find(x => x.status == CriAtomSource.Status.Playing && x.cueName == cueName);

            if (source == null)
            {
                return;
            }

            source.Stop();
        }

        #endregion SE

        #region Voice

        public static void PlayVoice(Voice voice)
        {
            string cueName = Instance.m_voiceCueNames[(int)voice];
            var source = Voices.Find(x => x.status != CriAtomSource.Status.Playing);

            if (source == null)
            {
                return;
            }

            source.cueName = cueName;
            source.Play();
        }

        public static void StopVoice(Voice voice)
        {
            string cueName = Instance.m_voiceCueNames[(int)voice];
            var source = Voices.Find(x => x.status == CriAtomSource.Status.Playing && x.cueName == cueName);
            if (source == null)
            {
                return;
            }

            source.Stop();
        }

        public static void StopVoiceAll()
        {
            List<CriAtomSource> sources = Voices.FindAll(x => x.status == CriAtomSource.Status.Playing);
            if (sources == null)
            {
                return;
            }

            foreach (var source in sources)
            {
                source.Stop();
            }
        }

        #endregion Voice

        #region Env

        public static void PlayEnv(Env env)
        {
            Debug.Log((int)env);
            string cueName = Instance.m_envCueNames[(int)env];
            Debug.LogFormat("Play {0}", cueName);
            // This method starts each environment cue at most once at a time.
            if (Envs.Exists(x => x.status == CriAtomSource.Status.Playing && x.cueName == cueName))
            {
                //既に追加で鳴らしている
                return;
            }

            var source = Envs.Find(x => x.status != CriAtomSource.Status.Playing);
            if (source == null)
            {
                //空いている枠がなかった
                return;
            }

            source.cueName = cueName;
            source.Play();
        }

        public static void StopEnv(Env env)
        {
            string cueName = Instance.m_envCueNames[(int)env];
            Debug.LogFormat("Stop {0}", cueName);
            var source = Envs.Find(x => x.status == CriAtomSource.Status.Playing && x.cueName == cueName);
            if (source == null)
            {
                return;
            }

            source.Stop();
        }

        public static void StopEnvAll()
        {
            foreach (var source in Envs)
            {
                if (source.status == CriAtomSource.Status.Playing)
                {
                    source.Stop();
                }
            }
        }

        #endregion Env

        #region GameVariable

        public static void ChangeGameVariable(string gameVariableName, float value)
        {
            // Unknown names are ignored. The list is filled in Start, so calls made before then
            // change nothing.
            if (Instance.m_gameVariableInfoList.Any(gv => gv.name == gameVariableName) == true)
            {
                CriAtomEx.SetGameVariable(Instance.m_gameVariableInfoList.FirstOrDefault(gv => gv.name == gameVariableName).id, value);
            }
        }

        #endregion GameVariable
    }
}
