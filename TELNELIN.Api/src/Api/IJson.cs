namespace TELNELIN.Api
{
    /// <summary>
    /// The models' name for the global IJson contract.
    /// </summary>
    public interface IJson : global::IJson
    {
    }
}
