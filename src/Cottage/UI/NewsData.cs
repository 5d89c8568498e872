namespace Cottage.UI
{
    /// <summary>
    /// Body of a title news item, stored as JSON; the field names are its keys.
    /// </summary>
    [System.Serializable]
    public class NewsData
    {
        public string title;
        public string shortdescription;
        public string description;
    }
}
