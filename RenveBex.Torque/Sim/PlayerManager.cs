using RenveBex.Torque.SceneGraph;

namespace RenveBex.Torque.Sim
{
    /// <summary>
    /// A simple player that doesn't own any resources.  Each player
    /// has some attributes for access to information.
    /// 
    /// The player manager should contain all players created in the game
    /// and manage the few unique roles of local players versus shared players.
    /// 
    /// </summary>
    public class PlayerManager
    {
        #region Player

        /// <summary>
        /// A class containing player information
        /// </summary>
        public class Player
        {
            /// <summary>
            /// Type information this player carries about itself. It is a plain field with no
            /// disposal step, in keeping with a player that owns no resources.
            /// </summary>
            private RenveBex.Torque.Util.TypeInfo _typeInfo;
            
        }
        #endregion Player
    }
}
