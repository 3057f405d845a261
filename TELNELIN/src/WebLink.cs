/*
 * Opens a stored web address when the required Button is clicked, and SetLink swaps the address
 * while enabling the button only when one is present.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class WebLink : MonoBehaviour
{
    public string linkURL;

    void Awake()
    {
        Button btn = gameObject.GetComponent<Button>();
        if(btn != null)
        {
			btn.onClick.AddListener( OpenLink );
        }
    }

    /// <summary>
    /// An empty or null URL makes the button non-interactable.
    /// </summary>
    public void SetLink(string url)
    {
        linkURL = url;
        Button btn = gameObject.GetComponent<Button>();
        if(btn != null)
        {
            btn.interactable = !string.IsNullOrEmpty(linkURL);
        }
    }

    public void OpenLink()
    {
        // linkURL is read at click time, so a later SetLink takes effect without registering the
        // listener again.
        Application.OpenURL(linkURL);
    }
}
