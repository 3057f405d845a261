using UnityEngine;

/// <summary>
/// Base of the things in a room that can be interacted with or collected.
/// </summary>
public class EntityBase : MonoBehaviour
{
    /// <summary>
    /// Tells every IInteractionEvent component on this object (this one included) that it fired.
    /// </summary>
    protected void FireInteractionEvents()
    {
        foreach (IInteractionEvent interactionEvent in GetComponents<IInteractionEvent>())
            interactionEvent.FireEvent(this);
    }
}

/// <summary>
/// Marks a component that loads its data by name through AssetManager.
/// </summary>
public interface ILoadableEntity
{
}
