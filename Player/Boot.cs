// The start's part of the engine: what the game's boot scene holds, built as the scene would load it.
using System.Collections.Generic;
using System.Reflection;
using TELNELIN;
using UnityEngine;
using UnityEngine.UI;

public static class Boot
{
    /// <summary>
    /// Joins the billing plug-in to the message center and creates the boot scene's objects: the gateway (its local host pointed at serverBase), the sound player,
    /// the message popup, the time manager, the wallet, the trigger system and the game's root, World.
    /// </summary>
    public static World CreateScene(string serverBase)
    {
        // The billing plug-in's answers reach the game as messages.
        IAPListener.messageSink = (name, parameters) =>
        {
            Message message = new Message(name);
            foreach (KeyValuePair<string, object> parameter in parameters) message.AddParameter(parameter.Key, parameter.Value);
            MessageCenter.QueueMessage(message);
        };
        GameObject network = new GameObject("Network");
        network.SetActive(false);
        TELNELINGateway gateway = network.AddComponent<TELNELINGateway>();
        gateway.apiHost = TELNELINGateway.Host.Local;
        ((Dictionary<TELNELINGateway.Host, string>)Field(gateway, "kURLLookup").GetValue(gateway))[TELNELINGateway.Host.Local] = serverBase;
        new GameObject("SoundPlayer", typeof(SoundPlayer));
        CreatePopup();
        network.SetActive(true);

        new GameObject("TimeManager", typeof(TimeManager));
        new GameObject("Wallet", typeof(Wallet));
        new GameObject("TriggerSystem", typeof(TriggerSystem));
        return new GameObject("World", typeof(World)).GetComponent<World>();
    }

    // The popup prefab: an overlay, and a panel with its texts, images and buttons, wired as the prefab is.
    static void CreatePopup()
    {
        GameObject root = new GameObject("UI Alert");
        root.SetActive(false);
        GenericMessagePopup popup = root.AddComponent<GenericMessagePopup>();
        GameObject panel = Child(root, "Panel");
        Set(popup, "m_messagePopUpObject", Child(root, "Overlay"));
        Set(popup, "m_canvasGroup", root.AddComponent<CanvasGroup>());
        Set(popup, "m_messageTexts", new[] { Child(panel, "Message").AddComponent<Text>(), Child(panel, "Message2").AddComponent<Text>() });
        Set(popup, "m_messageImages", new[] { Child(panel, "Image").AddComponent<Image>(), Child(panel, "Image2").AddComponent<Image>() });
        Set(popup, "m_headerText", Child(panel, "Header").AddComponent<Text>());
        Set(popup, "m_acceptText", ButtonText(panel, "Accept", popup.OnAcceptSelected));
        Set(popup, "m_rejectText", ButtonText(panel, "Reject", popup.OnRejectSelected));
        Set(popup, "m_rejectButtonObject", panel.transform.Find("Reject").gameObject);
        Set(popup, "m_utilityText", ButtonText(panel, "Utility", popup.OnUtilitySelected));
        Set(popup, "m_utilityButtonObject", panel.transform.Find("Utility").gameObject);
        Set(popup, "m_CurrencyImages", new[] { Child(panel, "Coins").AddComponent<Image>(), Child(panel, "Gems").AddComponent<Image>(), Child(panel, "Energy").AddComponent<Image>() });
        Set(popup, "m_CurrencyAmountText", Child(panel, "Amount").AddComponent<Text>());
        Set(popup, "m_CurrencyTimesImage", Child(panel, "Times").AddComponent<Image>());
        GenericFlyin flyin = panel.AddComponent<GenericFlyin>();
        Set(flyin, "m_animator", panel.AddComponent<Animator>());
        Set(popup, "m_flyinController", flyin);
        root.SetActive(true);
    }

    static Text ButtonText(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
    {
        GameObject button = Child(parent, name);
        button.AddComponent<Button>().onClick.AddListener(onClick);
        return Child(button, "Text").AddComponent<Text>();
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    static FieldInfo Field(object target, string name)
    {
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
    }

    // A serialized field as the scene sets it.
    static void Set(object target, string name, object value)
    {
        Field(target, name).SetValue(target, value);
    }
}
