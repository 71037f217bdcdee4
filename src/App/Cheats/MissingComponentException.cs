namespace App.Cheats
{
    /// <summary>
    /// A component, resource or setting the code needs is missing.
    /// </summary>
    public class MissingComponentException : System.Exception
    {
        public MissingComponentException(string message) : base(message)
        {
        }
    }
}
