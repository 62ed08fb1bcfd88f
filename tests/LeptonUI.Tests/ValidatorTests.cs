/*
 * Builds a Validator with four rules and checks which of them Validate applies, which errors it
 * yields, and that it reruns the checks on every pass.
 */
using System.Linq;
using WinLep.Model;
using WinLep.Validation;
using Xunit;

namespace LeptonUI.Tests
{
    public class ValidatorTests
    {
        private class Model : ModelBase
        {
        }

        [Fact]
        public void Validate_RunsEachAppliedRuleOnceAPassAndYieldsTheErrorsOfTheFailedOnes()
        {
            var checks = 0;
            var validator = new Validator(new Model());
            var expected = new ValidationError();

            // Its When(false) condition excludes this rule, so its counter never moves.
            validator.CreateRule().SetCheck(model => { checks++; return false; });
            validator.When(model => false).End();
            // Ended with no condition, this rule applies and fails, and with no error set it
            // yields a new ValidationError.
            validator.CreateRule().SetCheck(model => false);
            validator.End();
            // This rule applies and passes, and it is the only counted check, so checks reads 1
            // after one pass and 2 after two.
            validator.CreateRule().SetCheck(model => { checks++; return true; });
            validator.When(model => true).End();
            var last = validator.CreateRule();
            last.SetCheck(model => false);
            last.SetError(expected);

            var errors = validator.Validate().ToList();

            Assert.Equal(2, errors.Count);
            Assert.IsType<ValidationError>(errors[0]);
            Assert.NotSame(expected, errors[0]);
            Assert.Same(expected, errors[1]);
            Assert.Equal(1, checks);
            Assert.Equal(2, validator.Validate().Count());
            Assert.Equal(2, checks);
        }
    }
}
