/*
 * A step that shows text, optionally with a check box; its name is fixed at construction, while
 * the text and the check box flag can change.
 */
namespace Lorleno.Installer.Backend.Steps
{
    public class TextStep : Step
    {
        #region Fields

        private readonly string _name;

        #endregion

        #region Constructors

        public TextStep(string name, string text, bool withCheckBox)
        {
            _name = name;
            this.Text = text;
            this.WithCheckBox = withCheckBox;
        }

        #endregion

        #region Properties

        public override string Name
        {
            get { return _name; }
        }

        public string Text { get; set; }

        public bool WithCheckBox { get; set; }

        #endregion
    }
}
