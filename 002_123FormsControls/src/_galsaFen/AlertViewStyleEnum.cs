/*
 * Alert styles: no input, or secure, plain, or login-and-password text input.
 */
namespace _galsaFen
{
    public enum AlertViewStyleEnum
    {
        Default = 0,
        SecureTextInput = 1,
        PlainTextInput = 2,
        LoginAndPasswordInput = 3
    }
}
