namespace ZalroFen
{
    /// <summary>
    /// Initialized by the scene's GameInitializer once the saved data is loaded.
    /// </summary>
    public interface IInitializable
    {
        void Init();
    }
}
