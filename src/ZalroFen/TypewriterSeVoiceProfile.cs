namespace ZalroFen
{
    /// <summary>
    /// タイプライターのボイス: which SoundManager SE each voice plays per character.
    /// </summary>
    public static class TypewriterSeVoiceProfile
    {
        public enum VoiceActor
        {
            None = 0,
            Player,
        }

        public static SoundManager.SE GetSe(VoiceActor voice)
        {
            return voice == VoiceActor.Player ? SoundManager.SE.Voice_Player : SoundManager.SE.None;
        }
    }
}
