using System.Collections.Generic;

/// <summary>
/// The assets of one bundle (a Resources folder), loaded by name on request and kept until released.
/// </summary>
public class AssetContainer
{
    private readonly string m_bundleName;
    private readonly Dictionary<string, object> m_assets = new Dictionary<string, object>();

    public AssetContainer(string bundleName)
    {
        m_bundleName = bundleName;
    }

    public T GetAsset<T>(string assetName)
    {
        object asset;
        if (!m_assets.TryGetValue(assetName, out asset))
        {
            asset = AssetManager.Load(m_bundleName + "/" + assetName, typeof(T));
            if (asset == null)
                return default(T);
            m_assets.Add(assetName, asset);
        }
        return (T)asset;
    }

    public void ReleaseAsset(string assetName)
    {
        m_assets.Remove(assetName);
    }
}
