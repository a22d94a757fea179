/// <summary>
/// Unity tag names as string constants, for comparisons and lookups.
/// </summary>
public class UnityTags {
    public const string Ever = "Ever";
    public const string SceneTopLevel = "SceneTopLevel";
    public const string MainCamera = "MainCamera";
    public const string Untagged = "Untagged";

    public UnityTags() {
    }
}
