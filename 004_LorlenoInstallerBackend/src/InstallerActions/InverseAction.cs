/*
 * Wraps an installer action and swaps its two halves: running the wrapper rolls the wrapped action
 * back, and rolling the wrapper back runs it. The display names are swapped to match.
 */
namespace Lorleno.Installer.Backend.InstallerActions
{
    public class InverseAction<T> : InstallerAction
        where T : InstallerAction
    {
        #region Fields

        private readonly T _baseAction;

        #endregion

        #region Constructors

        public InverseAction(T baseAction)
        {
            _baseAction = baseAction;
        }

        #endregion

        #region Properties

        public override string InvertedName
        {
            get
            {
                return _baseAction.Name;
            }
        }

        public override string Name
        {
            get
            {
                return _baseAction.InvertedName;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// As an instance method, this is chosen over the Invert extension on a variable typed
        /// InverseAction&lt;T&gt;, and it returns the wrapped action.
        /// </summary>
        public T Invert()
        {
            return _baseAction;
        }

        protected internal override void ActionI()
        {
            _baseAction.RollbackI();
        }

        protected internal override void RollbackI()
        {
            _baseAction.ActionI();
        }

        #endregion
    }
}
