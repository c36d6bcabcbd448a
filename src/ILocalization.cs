/// <summary>
/// Text lookup by key: the loaded Localization, or its dummy before one exists.
/// </summary>
public interface ILocalization
{
    string this[string name] { get; }

    bool HasString(string name);
}
