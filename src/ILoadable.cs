/// <summary>
/// Something Main loads in the background: Load starts it, and it reports to the loader when done.
/// </summary>
public interface ILoadable
{
    bool IsLoaded();
    void Load(ILoader loader);
}
