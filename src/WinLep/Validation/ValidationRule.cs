using System;
using WinLep.Model;

namespace WinLep.Validation
{
    /// <summary>
    /// A rule applies when its condition holds (or it has none) and fails when its check is false,
    /// yielding its error.
    /// </summary>
    internal abstract class ValidationRule
    {
        private Predicate<ModelBase> condition;
        private Predicate<ModelBase> check;
        private IValidationError error;

        public void SetCondition(Predicate<ModelBase> condition)
        {
            this.condition = condition;
        }

        public Predicate<ModelBase> GetCondition()
        {
            return condition;
        }

        public void SetCheck(Predicate<ModelBase> check)
        {
            this.check = check;
        }

        public Predicate<ModelBase> GetCheck()
        {
            return check;
        }

        public void SetError(IValidationError error)
        {
            this.error = error;
        }

        public IValidationError GetError()
        {
            return error;
        }
    }

    internal class DefaultValidationRule : ValidationRule
    {
    }
}
