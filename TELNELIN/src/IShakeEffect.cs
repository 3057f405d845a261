using UnityEngine;

/// <summary>
/// A camera shake: each frame Update returns the offset to add to the camera, until isDone.
/// </summary>
public interface IShakeEffect
{
	bool isDone { get; }
	Vector2 Update(float deltaTime);
	void Stop();
}
