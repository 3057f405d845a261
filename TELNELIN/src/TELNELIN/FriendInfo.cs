namespace TELNELIN {
    /// <summary>
    /// A friend as read from the server: the player record, their wallet (for the spirit rank) and
    /// their current outfit.
    /// </summary>
    public class FriendInfo {
        public Model.Player player;
        public Model.Wallet wallet;
        public Model.CurrentOutFit outfit;
    }
}
