namespace App.Cheats
{
    /// <summary>
    /// An argument or value the method cannot work with (null, out of range, or unknown).
    /// </summary>
    public class NullArgumentException : System.Exception
    {
        public NullArgumentException(string message) : base(message)
        {
        }
    }
}
