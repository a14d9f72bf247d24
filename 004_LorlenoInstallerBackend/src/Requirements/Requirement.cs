/*
 * Stores a requirement's text and a nullable status exactly as given; it checks nothing itself.
 */
namespace Lorleno.Installer.Backend.Requirements
{
    public class Requirement : IRequirement
    {
        public Requirement(string text, bool? status)
        {
            Text = text;
            Status = status;
        }

        public string Text { get; set; }

        public bool? Status { get; set; }
    }
}
