using System;

namespace MelteVan
{
    /// <summary>
    /// An achievement: the name the game uses and its id on Google Play Games.
    /// </summary>
    [Serializable]
    public class Achievement
    {
        public string name;
        public string googleResourceID;
    }
}
