/*
 * Declares an empty class whose only member is a private four-value label enum.
 */
namespace ObtaZo
{

    public  class ObtaZo
    {
        private enum Label
        {
            ShowNothing,
            ShowLoginOk,
            ShowLoginFailed,
            ShowLogoutOk,
        };
    }
}
