namespace Cottage.Data
{
    using System.Collections.Generic;

    /// <summary>
    /// The ids of the news the player has opened, kept as JSON in the "Read News" user data.
    /// </summary>
    [System.Serializable]
    public class ReadNewsData
    {
        public List<string> newsIDs;
    }
}
