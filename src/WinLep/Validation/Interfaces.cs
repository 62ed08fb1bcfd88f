/*
 * Interfaces of the validation chain: a rule factory makes rules, a condition stage ends back in a
 * validator, and Validate yields the errors. Three declare no members.
 */
using System;
using System.Collections.Generic;

namespace WinLep.Validation
{
    internal interface IValidator
    {
        IEnumerable<IValidationError> Validate();
    }

    internal interface ITypedObject
    {
        Type GetObjectType();
    }

    internal interface IRuleFactory
    {
        ValidationRule CreateRule();
    }

    internal interface IRuleCommitter
    {
    }

    internal interface IRuleCondition
    {
        IValidator End();
    }

    internal interface IRuleCollection
    {
    }

    internal interface IValidationSource
    {
    }
}
