namespace Core
{
    /// <summary>
    /// Something the UpdateManager drives each frame.
    /// </summary>
    public interface IUpdatable
    {
        int UpdateOrder { get; }
        int StartOrder { get; }
        void Tick();
        void LateTick();
        void Initialize();
        void Cleanup();
    }
}
