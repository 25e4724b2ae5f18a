/// <summary>
/// Hears from each ILoadable it started once that one has loaded.
/// </summary>
public interface ILoader
{
    void LoadableLoaded(ILoadable loadable);
}
