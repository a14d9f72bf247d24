/*
 * Pairs an error message with the name of the property it concerns; the empty constructor leaves
 * both null.
 */
namespace Lorleno.Installer.Backend.Models
{
    public class Error
    {
        public Error() { }
        public Error(string property, string message)
        {
            this.Property = property;
            this.Message = message;
        }

        public string Message { get; set; }

        public string Property { get; set; }
    }
}
