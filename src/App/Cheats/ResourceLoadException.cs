namespace App.Cheats
{
    /// <summary>
    /// A resource could not be loaded.
    /// </summary>
    public class ResourceLoadException : System.Exception
    {
        public ResourceLoadException(string message) : base(message)
        {
        }
    }
}
