/*
 * Numbers the engine callbacks and application events as explicit values, from Update at 0 to
 * ApplicationPause at 6.
 */
namespace TelnoFen.Infrastructure
{
    /// <summary>
    /// Типы событий Unity.
    /// </summary>
    public enum UnityEventType
    {
        Update = 0,
        FixedUpdate = 1,
        LateUpdate = 2,
        ScreenResize = 3,
        ApplicationQuit = 4,
        ApplicationFocus = 5,
        ApplicationPause = 6,
    }
}
