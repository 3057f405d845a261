using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Loads every asset of type T listed in its EntityDatabase and keeps them in Assets.
/// </summary>
public class AssetDBHandler<T>
{
    public List<T> Assets { get; private set; }
    public bool IsReady { get; private set; }

    public AssetDBHandler()
    {
        Assets = new List<T>();
    }

    public void Initialize(Action onLoaded)
    {
        AssetManager.GetObjectListAsync<T>(AssetManager.GetDatabase<T>().entityList, loaded =>
        {
            Assets = loaded.Where(asset => asset != null).ToList();
            IsReady = true;
            if (onLoaded != null)
                onLoaded();
        });
    }
}
