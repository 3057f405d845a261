/// <summary>
/// Downloads content that depends on the asset version. Only the Android build starts it
/// (TELNELINGateway, under UNITY_ANDROID); a standalone build ships its content in Resources.
/// </summary>
public class AssetDeliveryManager
{
}
