/*
 * The error a failed rule yields; its only state is a message set through SetMessage.
 */
namespace WinLep.Validation
{
    internal interface IValidationError
    {
    }

    internal class ValidationError : IValidationError
    {
        private string message;

        public void SetMessage(string message)
        {
            this.message = message;
        }
    }
}
