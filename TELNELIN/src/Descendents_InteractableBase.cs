/// <summary>
/// Interactable placed in a room by hand; without an id set in the scene it is known by its
/// object name.
/// </summary>
public class Descendents_InteractableBase : InteractableBase
{
    protected virtual void Awake()
    {
        if (string.IsNullOrEmpty(objectID))
        {
            objectID = name;
        }
    }
}
