/*
 * Supplies Invert, which flips an installer action so that its do and undo steps swap.
 */
namespace Lorleno.Installer.Backend.InstallerActions
{
    public static class InvertableActionExtensions
    {
        #region Methods

        public static InstallerAction Invert<T>(this T action)
            where T : InstallerAction
        {
            // Only an InverseAction whose type argument is exactly this T is unwrapped; anything
            // else gets wrapped.
            var inverseAction = action as InverseAction<T>;
            return inverseAction != null ? (InstallerAction)inverseAction.Invert() : new InverseAction<T>(action);
        }

        #endregion
    }
}
