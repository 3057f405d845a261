/*
 * Picks a sprite by device language, loads it asynchronously into the sibling Image and fades it
 * in. Awake hides the image, builds a language-to-asset map from the seven inspector fields and
 * starts the load. Languages not in the map fall back to the English entry. The loaded asset is
 * released on destroy or before another load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class LocalizedImage : MonoBehaviour
{
    [DBValue(typeof(SpriteAsset))] public string EnglishImage;
    [DBValue(typeof(SpriteAsset))] public string GermanImage;
    [DBValue(typeof(SpriteAsset))] public string SpanishImage;
    [DBValue(typeof(SpriteAsset))] public string FrenchImage;
    [DBValue(typeof(SpriteAsset))] public string ItalianImage;
    [DBValue(typeof(SpriteAsset))] public string RussianImage;
    [DBValue(typeof(SpriteAsset))] public string PortugueseImage;

    /// <summary>
    /// Name of the asset requested from AssetManager and not yet released; UnloadImage releases it
    /// and clears it.
    /// </summary>
    private string loadedImage;

    Dictionary<SystemLanguage, string> dictionary = new Dictionary<SystemLanguage, string>();

    Image uiImage;

    private void Awake ()
    {
        uiImage = GetComponent<Image>();
        // Clear until loaded, so nothing shows before the fade starts.
        uiImage.color = Color.clear;
        BuildDictionary();
        LoadImage();
    }
    
    /// <summary>
    /// Called once from Awake; Add throws on a duplicate key, so it must run only once per
    /// component.
    /// </summary>
    private void BuildDictionary ()
    {
        dictionary.Add(SystemLanguage.English, EnglishImage);
        dictionary.Add(SystemLanguage.German, GermanImage);
        dictionary.Add(SystemLanguage.Spanish, SpanishImage);
        dictionary.Add(SystemLanguage.French, FrenchImage);
        dictionary.Add(SystemLanguage.Italian, ItalianImage);
        dictionary.Add(SystemLanguage.Russian, RussianImage);
        dictionary.Add(SystemLanguage.Portuguese, PortugueseImage);
    }

    void UnloadImage()
    {
        if (!string.IsNullOrEmpty(loadedImage))
        {
            AssetManager.ReleaseAsset<SpriteAsset>(loadedImage);
            loadedImage = null;
            uiImage.sprite = null;
        }
    }

    private void LoadImage()
    {
        string image;
        // Example: a device set to Japanese has no entry, so the English asset name is used; if
        // that name is empty, an error is logged and nothing loads.
        if (!dictionary.TryGetValue(Application.systemLanguage, out image))
        {
            image = dictionary[SystemLanguage.English];
        }

        if (string.IsNullOrEmpty(image))
        {
            Debug.LogError("Unspecified image to load!");
            return;
        }

        // Release any earlier asset before recording the new name.
        UnloadImage();
        loadedImage = image;
        AssetManager.GetObjectAsync<SpriteAsset>(image, OnImageLoaded);
    }

    void OnImageLoaded(SpriteAsset obj)
    {
        // On an inactive object the sprite is still set, but no fade runs, so the colour is left
        // as it was.
        if (gameObject.activeInHierarchy)
        {
            StopCoroutine("Fade");
            StartCoroutine("Fade");
        }

        uiImage.sprite = obj.icon;
    }

    /// <summary>
    /// Raises alpha from 0 to 1 over about half a second, then sets it to exactly 1.
    /// </summary>
    private IEnumerator Fade()
    {
        float t = 0.0f;
        uiImage.color = GetColor(0.0f);
        while (t < 1.0f)
        {
            yield return null;
            uiImage.color = GetColor(t);
            t += Time.deltaTime / 0.5f;

        }
        uiImage.color = GetColor(1.0f);
    }

    private void OnDestroy()
    {
        UnloadImage();
    }

    Color GetColor(float alpha)
    {
        return new Color(1, 1, 1, alpha);
    }
}
