using UnityEngine;
using TelnoFen.MagicCraft.Actors;   

/// <summary>
/// Links the scene object to its actor so events can be passed on.
/// </summary>
public class PlayerHierarchy : MonoBehaviour
{
    // Ссылка на актор, чтобы с ним работать дальше
    // и пробрасывать события
    public ActorBase Actor;
}
