/*
 * Collects validation rules for one model object through a fluent chain and then checks them
 * against it. CreateRule opens a pending rule, When sets its condition, and CommitRule or End puts
 * it in the queue. Validate then yields one error for each applicable rule whose check fails, in
 * queue order.
 */
using System;
using System.Collections.Generic;
using WinLep.Model;

namespace WinLep.Validation
{
    internal class Validator : IValidator, ITypedObject, IRuleFactory, IRuleCommitter, IRuleCondition, IRuleCollection, IValidationSource
    {
        private readonly Queue<ValidationRule> rules;
        private ValidationRule currentRule;
        private readonly ModelBase target;

        public Validator(ModelBase target)
        {
            this.target = target;
            rules = new Queue<ValidationRule>();
        }

        public ValidationRule CreateRule()
        {
            return currentRule = new DefaultValidationRule();
        }

        public void CommitRule()
        {
            if (currentRule == null)
            {
                return;
            }

            rules.Enqueue(currentRule);
            currentRule = null;
        }

        /// <summary>
        /// Must follow CreateRule, because it writes to the pending rule.
        /// </summary>
        public IRuleCondition When(Predicate<ModelBase> predicate)
        {
            currentRule.SetCondition(predicate);
            return this;
        }

        public IValidator End()
        {
            CommitRule();
            return this;
        }

        /// <summary>
        /// Runs lazily: the pending rule is committed and the checks run only when the result is
        /// enumerated, and each enumeration runs every queued rule again.
        /// </summary>
        public IEnumerable<IValidationError> Validate()
        {
            CommitRule();

            foreach (var rule in rules)
            {
                // skip rules whose condition does not apply
                if (rule.GetCondition() != null && !rule.GetCondition().Invoke(target))
                {
                    continue;
                }

                if (rule.GetCheck().Invoke(target))
                {
                    continue;
                }

                // A rule with no error of its own still reports a default ValidationError, so
                // every failing rule yields exactly one item.
                var error = rule.GetError();
                if (error == null)
                {
                    var defaultError = new ValidationError();
                    defaultError.SetMessage("");
                    error = defaultError;
                }

                yield return error;
            }
        }

        Type ITypedObject.GetObjectType()
        {
            return GetType();
        }
    }
}
